/*
 * Runs an import dialog on its own STA thread with its own dispatcher loop, driven by the model's
 * InProcess property. The constructor reads the parent window rectangle and starts the thread. The
 * thread builds and sizes the dialog, centres it over the parent, signals initialization and then
 * runs its dispatcher. When InProcess becomes true, the dialog is repositioned over the parent and
 * shown on that dispatcher. DialogResult is set to true only for a Positive result, and then
 * completion is signalled. When InProcess becomes false, the dialog is closed and the dispatcher
 * shut down. Callers block on WaitForInitialization before using DialogBuilder and on
 * WaitForComplete for the result.
 */
using GuiElements.Dialogs.BaseDialogControls;
using GuiElements.Dialogs.CustomDialogs;
using GuiUtils;
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace GuiElements.Dialogs.Models
{
    public class ModelImportControl : DependencyObject
    {
        #region Fields
        /// <summary>
        /// _initEvent is signalled once the dialog thread has built the dialog, and _completeEvent
        /// once ShowDialog has returned.
        /// </summary>
        private AutoResetEvent _initEvent;
        private AutoResetEvent _completeEvent;
        private Thread _dialogThread;
        private ModelImportModel _dialogModel;
        private DialogBuilder _dialogBuilder;
        private ModelImportDlg _modelImportDlg;
        private WinAPI.RECT _parentWindowRect;
        #endregion

        /// <summary>
        /// The parent rectangle is read before the thread starts, because CreateModelImportWindow
        /// uses it to centre the dialog.
        /// </summary>
        public ModelImportControl(ModelImportModel model)
        {
            _initEvent = new AutoResetEvent(false);
            _completeEvent = new AutoResetEvent(false);
            this.DialogResult = false;
            _dialogModel = model;
            if (_dialogModel.Parent != IntPtr.Zero)
            {
                WinAPI.GetWindowRect(_dialogModel.Parent, out _parentWindowRect);
            }
            _dialogModel.PropertyChanged += ModelImportDialogModel_PropertyChanged;
            CreateDialogThread();
        }

        private void ModelImportDialogModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(_dialogModel.InProcess))
            {
                ControlDialogRun();
            }
        }

        /// <summary>
        /// When InProcess is true the dialog is shown. When it is false the dialog is closed and
        /// the builder's dispatcher is shut down, which ends Dispatcher.Run in
        /// CreateModelImportWindow and with it the thread.
        /// </summary>
        private void ControlDialogRun()
        {
            try
            {
                if (_dialogModel.InProcess)
                {
                    // _initEvent is disposed here, so WaitForInitialization must have returned
                    // before InProcess first becomes true; a later wait on the disposed handle
                    // throws.
                    _initEvent.Reset();
                    _initEvent.Dispose();
                    if (_dialogModel.Parent != IntPtr.Zero)
                    {
                        WinAPI.RECT parentRect = new WinAPI.RECT();
                        WinAPI.GetWindowRect(_dialogModel.Parent, out parentRect);
                        if (parentRect != WinAPI.RECT.Empty)
                        {
                            _dialogBuilder.SetDialogOwnerPosition(parentRect);
                        }
                    }
                    _dialogBuilder.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(delegate
                    {
                        // ShowDialog blocks inside this dispatcher callback until the dialog
                        // closes, and only then are the waiting callers released.
                        this.DialogResult = (_dialogBuilder.ShowDialog() == Buttons.Positive);
                        _completeEvent.Set();
                        // If processing has already ended, the event is disposed right after being
                        // signalled, since no further show will follow.
                        if (!_dialogModel.InProcess)
                        {
                            _completeEvent.Reset();
                            _completeEvent.Dispose();
                        }
                    }));
                }
                else
                {
                    _dialogBuilder.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(delegate
                    {
                        _dialogBuilder.CloseDialog();
                    }));
                    _dialogBuilder.Dispatcher.BeginInvokeShutdown(DispatcherPriority.Normal);
                }
            }
            catch (Exception)
            {
            }
        }

        public void WaitForInitialization()
        {
            _initEvent.WaitOne();
        }

        public void WaitForComplete()
        {
            _completeEvent.WaitOne();
        }

        void CreateDialogThread()
        {
            if (_dialogThread == null)
            {
                _dialogThread = new Thread(new ParameterizedThreadStart(CreateModelImportWindow));
                _dialogThread.Name = "ModelImportDialogThread";
                _dialogThread.SetApartmentState(ApartmentState.STA);
                _dialogThread.Start(_dialogModel);
            }
        }

        private void CreateModelImportWindow(Object dialogModel)
        {
            try
            {
                if (_modelImportDlg == null)
                {
                    ModelImportModel model = (dialogModel as ModelImportModel);
                    _modelImportDlg = new ModelImportDlg() { DataContext = model };
                    _dialogBuilder = new DialogBuilder() { DialogInOtherThread = true };
                    _dialogBuilder.SetCaption(model.Title, true);
                    _dialogBuilder.SetPositiveButton(model.PositiveButton, true, false);
                    _dialogBuilder.SetCancelButton(model.CancelButton, false, true);
                    _dialogBuilder.SetHelpButton(model.HelpId);
                    _dialogBuilder.SetResizable();
                    _dialogBuilder.SetSizeToContent(SizeToContent.Manual);
                    _dialogBuilder.SetWidth(550);
                    _dialogBuilder.SetMinWidth(550);
                    _dialogBuilder.SetHeight(380);
                    _dialogBuilder.SetMinHeight(360);
                    _dialogBuilder.SetContent(_modelImportDlg);
                    _dialogBuilder.SetShowInTaskbar(true);
                    if (!_parentWindowRect.IsEmpty)
                    {
                        // Centres the dialog on the parent. For example, with the parent rectangle
                        // spanning left 100 to right 900 and top 50 to bottom 650, and GetWidth
                        // and GetHeight reporting 550 and 380, the result is centerX = 100 + (800
                        // - 550) * 0.5 = 225 and centerY = 50 + (600 - 380) * 0.5 = 160.
                        double width = _parentWindowRect.right - _parentWindowRect.left;
                        double height = _parentWindowRect.bottom - _parentWindowRect.top;
                        double centerX = _parentWindowRect.left + (width - _dialogBuilder.GetWidth()) * 0.5;
                        double centerY = _parentWindowRect.top + (height - _dialogBuilder.GetHeight()) * 0.5;
                        _dialogBuilder.SetWindowStartupLocation(System.Windows.WindowStartupLocation.Manual);
                        _dialogBuilder.SetWindowCoordinates(centerX, centerY);
                    }
                    // Signalled before Dispatcher.Run, which blocks this thread processing
                    // messages until the dispatcher is shut down.
                    _initEvent.Set();
                    Dispatcher.Run();
                }
            }
            catch (Exception)
            {
                // Even after a failure, the event is set and the dispatcher runs, so a caller
                // blocked in WaitForInitialization is still released.
                _initEvent.Set();
                Dispatcher.Run();
            }
        }

        public DialogBuilder DialogBuilder
        {
            get
            {
                return _dialogBuilder;
            }
        }

        public bool DialogResult { get; set; }
    }
}
