/*
 * Hosts a progress dialog on a dedicated STA thread with its own WPF dispatcher and drives it from
 * the model's change notifications. The constructor subscribes to the model and starts the thread.
 * That thread builds the dialog through DialogBuilder with a caption, a help button, a localized
 * Cancel button and a width of 450, then sets _initEvent and runs its dispatcher. Callers wait in
 * WaitInitialization; after that, setting InProcess true positions the dialog over the Parent
 * window and shows it, while setting it false closes the dialog and shuts the dispatcher down. A
 * change of the cancel-visibility property shows or hides the Cancel button on the dialog's
 * thread.
 */
using System;
using System.Threading;
using System.Windows;

using GuiElements.Dialogs.CustomDialogs;
using GuiElements.Dialogs.BaseDialogControls;
using GuiElements.Localization.Provider;
using Threading = System.Windows.Threading;

namespace GuiElements.Dialogs.Models
{
	using Utils = GuiElements.Localization.Provider.Utils;
	public class ReadDwgProgressControl : DependencyObject
	{

		public DialogBuilder DialogBuilder
		{
			get { return _dialogBuilder; }
		}

		/// <summary>
		/// The handler is attached before the thread starts, but it dereferences _dialogBuilder,
		/// which exists only once the worker thread has finished building the dialog.
		/// </summary>
		public ReadDwgProgressControl(ReadDwgProgressModel model)
		{
			_initEvent = new AutoResetEvent(false);
			_progressBarModel = model;
			_progressBarModel.PropertyChanged += ProgressBarModel_PropertyChanged;
			CreateProgressBarThread();
		}

		void ProgressBarModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "InProcess")
			{
				try
				{
					if (_progressBarModel.InProcess)
					{
						// After this the event cannot be waited on again, so WaitInitialization
						// belongs before the first InProcess = true.
						_initEvent.Reset();
						_initEvent.Dispose();
						// With a zero Parent handle, or when GetWindowRect leaves an Empty
						// rectangle, no owner position is set and the builder's own placement is
						// used.
						if (_progressBarModel.Parent != IntPtr.Zero)
						{
							GuiUtils.WinAPI.RECT rect = new GuiUtils.WinAPI.RECT();
							GuiUtils.WinAPI.GetWindowRect(_progressBarModel.Parent, out rect);
							if (rect != GuiUtils.WinAPI.RECT.Empty)
							{
								_dialogBuilder.SetDialogOwnerPosition(rect);
							}
						}
						_dialogBuilder.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new ThreadStart(() =>
						{
							_dialogBuilder.ShowDialog();
						}));
					}
					else
					{
						_dialogBuilder.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new ThreadStart(() =>
						{
							_dialogBuilder.CloseDialog();
						}));
						_dialogBuilder.Dispatcher.BeginInvokeShutdown(System.Windows.Threading.DispatcherPriority.Normal);
					}
				}
				catch (Exception ex)
				{
				}
			}
			else if (e.PropertyName == "СancelButtonIsVisible")
			{
				try
				{
					// The visibility is read from the model inside the queued delegate, so the
					// button gets the model's value at the time the dispatcher runs it, not at
					// notification time.
					_dialogBuilder.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new ThreadStart(() =>
					{
						_dialogBuilder.SetButtonVisibility(Buttons.Cancel, _progressBarModel.СancelButtonIsVisible);
					}));
				}
				catch (Exception ex)
				{

				}
			}
		}

		public void WaitInitialization()
		{
			_initEvent.WaitOne();
		}

		void CreateProgressBarThread()
		{
			if (_progressBarThread == null)
			{
				_progressBarThread = new Thread(CreateProgressBarWindow)
				{
					Name = "ProgressBarThread"
				};
				// WPF windows need an STA thread; the null check above keeps one worker thread per
				// instance.
				_progressBarThread.SetApartmentState(ApartmentState.STA);
				_progressBarThread.Start(_progressBarModel);
			}
		}

		void CreateProgressBarWindow(object progressBarModel)
		{
			bool initSignalled = false;
			try
			{
				if (_progressBarDlg == null)
				{
					// A model of another type makes this null, so model.Title throws and the catch
					// below still sets the event.
					ReadDwgProgressModel model = progressBarModel as ReadDwgProgressModel;
					_progressBarDlg = new ReadDwgProgressDlg()
					{
						DataContext = progressBarModel
					};
					_dialogBuilder = new DialogBuilder
					{
						DialogInOtherThread = true,
						DialogCanClose = false
					};

					_dialogBuilder.RenameSingleButton(false);
					_dialogBuilder.SetCaption(model.Title, true);
					_dialogBuilder.SetHelpButton(model.HelpId);
					_dialogBuilder.SetCancelButton(Utils.LocText(Properties.Resources.DialogButton_Cancel, "Braverio"), false, true);
					_dialogBuilder.SetSizeToContent(System.Windows.SizeToContent.Height);
					_dialogBuilder.SetWidth(450);
					_dialogBuilder.SetContent(_progressBarDlg);
					_initEvent.Set();
					initSignalled = true;
					Threading.Dispatcher.Run();

				}
			}
			catch (Exception ex)
			{
				// Sets the event only if setup failed before the normal Set, so waiters are
				// released exactly once.
				if (!initSignalled)
				{
					_initEvent.Set();
				}
			}
		}

		AutoResetEvent _initEvent;
		Thread _progressBarThread;
		ReadDwgProgressModel _progressBarModel;
		DialogBuilder _dialogBuilder;
		ReadDwgProgressDlg _progressBarDlg;
	}
}
