/*
 * Runs a progress dialog on its own STA thread with its own WPF dispatcher, and shows or closes it
 * when the model's InProcess property changes. The constructor subscribes to the model and starts
 * the thread. That thread builds the dialog through DialogBuilder, sets _initEvent and then pumps
 * messages in Dispatcher.Run. A caller blocks in WaitInitialization until setup is done, then sets
 * InProcess true to place the dialog over the Parent window and show it. Setting InProcess false
 * closes the dialog and shuts the dispatcher down, which ends the thread.
 */
using System;
using System.Threading;
using System.Windows;

using GuiElements.Dialogs.CustomDialogs;

using Threading = System.Windows.Threading;

namespace GuiElements.Dialogs.Models
{
	public class PrintProgressControl : DependencyObject
	{

		public DialogBuilder DialogBuilder
		{
			get { return _dialogBuilder; }
		}

		/// <summary>
		/// Returns as soon as the worker thread has started; the dialog is built asynchronously, so
		/// _dialogBuilder stays null until that thread reaches its setup.
		/// </summary>
		public PrintProgressControl(PrintProgressModel model)
		{
			_initEvent = new AutoResetEvent(false);
			_progressBarModel = model;
			_progressBarModel.PropertyChanged += ProgressBarModel_PropertyChanged;
			CreateProgressBarThread();
		}

		void ProgressBarModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			// Only InProcess is acted on, and the handler runs on whichever thread raised the
			// notification, so showing and closing are queued on the dialog's own dispatcher.
			if (e.PropertyName == "InProcess")
			{
				try
				{
					if (_progressBarModel.InProcess)
					{
						// The event is released here for good, so WaitInitialization has to be
						// called before InProcess is first set true.
						_initEvent.Reset();
						_initEvent.Dispose();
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
						// Close is queued before the shutdown at the same priority, so it runs
						// first; the shutdown then ends Dispatcher.Run and with it the worker
						// thread.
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
				_progressBarThread.SetApartmentState(ApartmentState.STA);
				_progressBarThread.Start(_progressBarModel);
			}
		}

		void CreateProgressBarWindow(object progressBarModel)
		{
			// Records whether the event was set, so a failure during setup still releases a caller
			// blocked in WaitInitialization without setting the event twice.
			bool initSignalled = false;
			try
			{
				if (_progressBarDlg == null)
				{
					PrintProgressModel model = progressBarModel as PrintProgressModel;
					_progressBarDlg = new PrintProgressDlg()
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
					_dialogBuilder.SetSizeToContent(System.Windows.SizeToContent.Height);
					_dialogBuilder.SetMinWidth(400);
					_dialogBuilder.SetMaxWidth(600);
					_dialogBuilder.SetContent(_progressBarDlg);
					_initEvent.Set();
					initSignalled = true;
					// Set comes before this call because Run blocks here, pumping this thread's
					// messages until the shutdown queued by the handler.
					Threading.Dispatcher.Run();

				}
			}
			catch (Exception ex)
			{
				if (!initSignalled)
				{
					_initEvent.Set();
				}
			}
		}

		AutoResetEvent _initEvent;
		Thread _progressBarThread;
		PrintProgressModel _progressBarModel;
		DialogBuilder _dialogBuilder;
		PrintProgressDlg _progressBarDlg;
	}
}
