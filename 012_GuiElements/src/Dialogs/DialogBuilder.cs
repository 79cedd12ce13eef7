using System;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Threading;
using GuiElements.ApplicationCommands;
using GuiElements.Common;
using GuiElements.Common.Models;
using GuiElements.Dialogs.BaseDialogControls;
using GuiElements.ToolBarElements;
using GuiThemes;
using GuiUtils;
using GuiUtils.Test;
using static GuiUtils.WinAPI;
using static GuiElements.ApplicationCommands.GuiCommands;

namespace GuiElements.Dialogs
{
    /// <summary>
    /// Build content dialog
    /// </summary>
    public class DialogBuilder : DependencyObject
    {
        #region Events

        /// <summary>
        /// Informs about command execution
        /// </summary>
        public event Action<Commands.CommandParams>? CommandExecuted;

        /// <summary>
        /// Informs about checking whether command is available
        /// </summary>
        public event Action<IStateAware>? CommandCanExecute;

        /// <summary>
        /// Informs, that the dialog is loaded
        /// </summary>
        public event Action? DialogLoaded;

        /// <summary>
        /// Informs, that the dialog is closing
        /// </summary>
        public event Action? DialogClosing;

        /// <summary>
        /// Informs, that the dialog is closed
        /// </summary>
        public event Action? DialogClosed;

        #endregion

        #region Private fields

        private ContentDialog? _dialog;

        #endregion

        #region Public properties

        public DialogButtonBar? ButtonBar => _dialog?.ButtonBar;
        public bool UpperCaption { get; set; } = true;
        public bool DialogInOtherThread { get; set; }
        public bool DialogCanClose { get; set; } = true;

        #endregion

        /// <summary>
        /// Basic constructor
        /// </summary>
        public DialogBuilder()
        {
            Clear();
        }

        #region Private methods

        private void Dialog_CommandExecuted(Commands.CommandParams obj)
        {
            CommandExecuted?.Invoke(obj);
        }

        private void Dialog_CommandCanExecute(IStateAware obj)
        {
            CommandCanExecute?.Invoke(obj);
        }

        private void Dialog_Loaded(object sender, RoutedEventArgs e)
        {
            DialogLoaded?.Invoke();
        }

        private void Dialog_Closing(object? sender, CancelEventArgs e)
        {
            // Cancelling here keeps the window open for every close request, including CloseDialog
            // and Clear, while DialogCanClose is false. DialogClosing is still raised even when
            // the close is cancelled.
            e.Cancel = !DialogCanClose;
            DialogClosing?.Invoke();
        }

        private void Dialog_Closed(object? sender, EventArgs e)
        {
            DialogClosed?.Invoke();
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Shows dialog as modal window
        /// </summary>
        /// <returns></returns>
        public Buttons ShowDialog()
        {
            DialogOpening.Execute(_dialog!.TitleDlg.GetCaption());
            // In test runs or when the dialog lives on its own thread the owner is left untouched,
            // because its window may belong to another dispatcher thread and could not be changed
            // from here.
            if (App.IsTesting || DialogInOtherThread)
            {
                ((Window)_dialog).ShowDialog();
            }
            else
            {
                // The owner comes from the dialog's Win32 owner handle, so it is found even when
                // only a handle was set through SetOwnerHwnd. The lookup gives null when that
                // handle is not a WPF HwndSource or its root visual is not a Window; then no
                // window is disabled.
                Window? w = HwndSource.FromHwnd(new WindowInteropHelper(_dialog).Owner)?.RootVisual as Window;
                if (w != null)
                {
                    // The owner is disabled for the whole modal loop and re-enabled after
                    // ShowDialog returns. An exception thrown from ShowDialog skips the re-enable
                    // and leaves the owner disabled.
                    w.IsEnabled = false;
                }

                ((Window)_dialog).ShowDialog();
                if (w != null)
                {
                    w.IsEnabled = true;
                }
            }

            // The result is read after the window has closed; ResultButton keeps whichever button
            // the dialog recorded, including its initial value when the window was closed without
            // a button.
            GuiCommands.DialogClosed.Execute(_dialog.TitleDlg.GetCaption(), _dialog.ResultButton.ToString());
            return _dialog.ResultButton;
        }

        /// <summary>
        /// Shows dialog with Show()
        /// </summary>
        /// <returns></returns>
        public Buttons DialogShow()
        {
            DialogOpening.Execute(_dialog!.TitleDlg.GetCaption());
            if (App.IsTesting || DialogInOtherThread)
            {
                ((Window)_dialog).Show();
                GuiCommands.DialogClosed.Execute(_dialog.TitleDlg.GetCaption(), _dialog.ResultButton.ToString());
                return _dialog.ResultButton;
            }

            Window? w = HwndSource.FromHwnd(new WindowInteropHelper(_dialog).Owner)?.RootVisual as Window;
            if (w != null)
            {
                w.IsEnabled = false;
            }

            // Recorder wait actions bracket the modeless Show so that a recorded session pauses
            // around the dialog's appearance; the value passed is 1500.
            Recorder.Instance.AddWaitAction(1500);

            ((Window)_dialog).Show();
            Recorder.Instance.AddWaitAction(1500);

            if (w != null)
            {
                w.IsEnabled = true;
            }

            GuiCommands.DialogClosed.Execute(_dialog.TitleDlg.GetCaption(), _dialog.ResultButton.ToString());
            return _dialog.ResultButton;
        }

        /// <summary>
        /// Shows dialog as modal window
        /// If the owner is not null, then the WindowStartupLocation is retrieved from the owner
        /// </summary>
        /// <param name="owner">Owner window</param>
        /// <returns></returns>
        public Buttons ShowDialog(IntPtr owner)
        {
            DialogOpening.Execute(_dialog!.TitleDlg.GetCaption());
            // In test runs the dialog is shown here without an owner and the method returns.
            if (App.IsTesting)
            {
                ((Window)_dialog!).ShowDialog();
                GuiCommands.DialogClosed.Execute(_dialog!.TitleDlg.GetCaption(), _dialog.ResultButton.ToString());
                return _dialog.ResultButton;
            }

            // The owner must be set before ShowDialog; WPF rejects a change of Owner on a window
            // that is already shown. IntPtr.Zero leaves the owner unset.
            SetOwnerHwnd(owner);

            Window? w = null;
            if (owner != IntPtr.Zero)
            {
                w = HwndSource.FromHwnd(owner)?.RootVisual as Window;
            }

            if (w != null)
            {
                w.IsEnabled = false;
            }

            ((Window)_dialog!).ShowDialog();
            if (w != null)
            {
                w.IsEnabled = true;
            }

            GuiCommands.DialogClosed.Execute(_dialog!.TitleDlg.GetCaption(), _dialog.ResultButton.ToString());
            return _dialog.ResultButton;
        }

        /// <summary>
        /// Closes dialog
        /// </summary>
        public void CloseDialog()
        {
            ((Window)_dialog!).Close();
        }

        /// <summary>
        /// Sets topmost property for dialog
        /// </summary>
        /// <param name="val">True or false</param>
        public void SetDialogTopmost(bool val)
        {
            // Topmost is queued on this builder's dispatcher instead of being set directly, so the
            // change is applied only after the current dispatcher work finishes. It fails when
            // that dispatcher is not the dialog's thread.
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(() =>
             {
                 ((Window)_dialog!).Topmost = val;
             }));
        }


        /// <summary>
        /// Finds out whether check box is chosen
        /// </summary>
        /// <returns></returns>
        public bool IsChecked()
        {
            return _dialog!.ButtonBar.IsChecked();
        }

        /// <summary>
        /// Gets user data as selected ORM data
        /// </summary>
        /// <returns></returns>
        public object? GetData()
        {
            return _dialog!.GetData();
        }

        /// <summary>
        /// Sets dialog heder caption
        /// </summary>
        /// <param name="caption">Caption</param>
        /// <param name="underlineCaption">Whether to underline dialog caption</param>
        /// <returns></returns>
        public DialogBuilder SetCaption(string caption, bool underlineCaption = true)
        {
            // All errors are swallowed so that a fluent chain keeps going; a failed caption set
            // leaves the previous caption unchanged without any notice.
            try
            {
                // UpperCaption is read when the caption is set, so it must be changed before
                // SetCaption to have an effect.
                _dialog!.TitleDlg.SetCaption(caption, UpperCaption);
                if (underlineCaption)
                {
                    // Clearing the local value brings back the border thickness from the style
                    // rather than forcing a value.
                    _dialog.TitleDlg.ClearValue(Border.BorderThicknessProperty);
                }
                else
                {
                    _dialog.TitleDlg.BorderThickness = new Thickness(0);
                }
            }
            catch (Exception)
            {
            }

            return this;
        }

        /// <summary>
        /// Sets positive button
        /// </summary>
        /// <param name="caption">Button caption</param>
        /// <param name="isDefault">Whether to respond to enter key</param>
        /// <param name="isCancel">Whether to respond to escape key</param>
        /// <returns></returns>
        public DialogBuilder SetPositiveButton(string? caption, bool isDefault, bool isCancel = false)
        {
            try
            {
                _dialog!.ButtonBar.SetPositiveButton(caption, isDefault, isCancel);
            }
            catch (Exception)
            {
            }

            return this;
        }

        /// <summary>
        /// Sets negative button
        /// </summary>
        /// <param name="caption">Button caption</param>
        /// <param name="isDefault">Whether to respond to enter key</param>
        /// <param name="isCancel">Whether to respond to escape key</param>
        /// <returns></returns>
        public DialogBuilder SetNegativeButton(string? caption, bool isDefault, bool isCancel)
        {
            try
            {
                _dialog!.ButtonBar.SetNegativeButton(caption, isDefault, isCancel);
            }
            catch (Exception)
            {
            }

            return this;
        }

        /// <summary>
        /// Sets cancel button
        /// </summary>
        /// <param name="caption">Button caption</param>
        /// <param name="isDefault">Whether to respond to enter key</param>
        /// <param name="isCancel">Whether to respond to escape key</param>
        /// <returns></returns>
        public DialogBuilder SetCancelButton(string? caption, bool isDefault, bool isCancel)
        {
            try
            {
                _dialog!.ButtonBar.SetCancelButton(caption, isDefault, isCancel);
            }
            catch (Exception)
            {
            }

            return this;
        }

        /// <summary>
        /// Sets additional button
        /// </summary>
        /// <param name="caption">Button caption</param>
        /// <returns></returns>
        public DialogBuilder SetAdditionalButton(string? caption)
        {
            try
            {
                _dialog!.ButtonBar.SetAdditionalButton(caption);
            }
            catch (Exception)
            {
            }

            return this;
        }


        /// <summary>
        /// Sets help button
        /// </summary>
        /// <param name="helpId">Help id</param>
        /// <returns></returns>
        public DialogBuilder SetHelpButton(int helpId)
        {
            try
            {
                _dialog!.ButtonBar.SetHelpButton(helpId);
                // The help id is stored on the dialog as well as the button bar. When
                // SetHelpButton on the bar throws, HelpId is left unchanged.
                _dialog.HelpId = helpId;
            }
            catch (Exception)
            {
            }

            return this;
        }

        /// <summary>
        /// Sets read more button
        /// </summary>
        /// <param name="caption">Button caption</param>
        /// <param name="text">Button text</param>
        /// <returns></returns>
        public DialogBuilder SetReadMoreButton(string? caption, string? text)
        {
            try
            {
                _dialog!.ButtonBar.SetReadMoreButton(caption, text);
            }
            catch (Exception)
            {
            }

            return this;
        }

        /// <summary>
        /// Sets check box
        /// </summary>
        /// <param name="caption">Check box caption</param>
        /// <param name="isChecked">Is initially checked</param>
        /// <returns></returns>
        public DialogBuilder SetCheckBox(string? caption, bool isChecked)
        {
            try
            {
                _dialog!.ButtonBar.SetCheckBox(caption, isChecked);
            }
            catch (Exception)
            {
            }

            return this;
        }


        /// <summary>
        /// Sets whether to highlight default buttons
        /// </summary>
        /// <param name="isOn">True or false</param>
        public void SetHighlightDefaultButton(bool isOn)
        {
            _dialog!.ButtonBar.HighlightDefaultButton = isOn;
        }

        /// <summary>
        /// Sets visibility of dialog button bar
        /// </summary>
        /// <param name="visibility"></param>
        public void SetButtonBarVisibility(Visibility visibility)
        {
            _dialog!.ButtonBar.Visibility = visibility;
        }

        /// <summary>
        /// Sets button visibility
        /// </summary>
        /// <param name="button"></param>
        /// <param name="visible"></param>
        public bool SetButtonVisibility(Buttons button, bool visible)
        {
            return _dialog!.ButtonBar.SetButtonVisibility(button, visible);
        }

        /// <summary>
        /// Sets visibility of dialog close button
        /// </summary>
        /// <param name="visibility">Visibility</param>
        public void SetCloseButtonVisibility(Visibility visibility)
        {
            _dialog!.TitleDlg.CloseButtonVisibility = visibility;
        }

        /// <summary>
        /// Sets user content for plain dialog
        /// </summary>
        /// <param name="cnt">Gui element, e.g. a valid data input form</param>
        public void SetContent(IBaseDialogControl cnt)
        {
            try
            {
                _dialog!.SetContent(cnt);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Sets content margin
        /// </summary>
        /// <param name="margin">Margin</param>
        public void SetContentMargin(Thickness margin)
        {
            _dialog!.ContentCtrl.Margin = margin;
        }

        /// <summary>
        /// Sets size to content
        /// </summary>
        /// <param name="val">Size to content value</param>
        public void SetSizeToContent(SizeToContent val)
        {
            try
            {
                ((Window)_dialog!).SizeToContent = val;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Makes dialog resizable
        /// </summary>
        /// <returns></returns>
        public DialogBuilder SetResizable()
        {
            try
            {
                _dialog!.MakeResizable(true);
            }
            catch (Exception)
            {
            }

            return this;
        }

        /// <summary>
        /// Sets dialog minimum width from resources
        /// </summary>
        /// <param name="resourceName">Resource name</param>
        public void SetMinWidth(string resourceName)
        {
            try
            {
                // The resource must be a double; any other type or a missing key throws, is
                // caught, and leaves the minimum width unchanged.
                SetMinWidth((double)_dialog!.FindResource(resourceName));
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Sets dialog minimum width
        /// </summary>
        /// <param name="w">Minimum width</param>
        public void SetMinWidth(double w)
        {
            try
            {
                // Widths and heights are passed through ScaleHelper, so callers give default-scale
                // values rather than device pixels.
                _dialog!.MinWidth = ScaleHelper.ScaleDefaultValue(w);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Sets dialog maximum width from resources
        /// </summary>
        /// <param name="resourceName">Resource name</param>
        public void SetMaxWidth(string resourceName)
        {
            try
            {
                SetMaxWidth((double)_dialog!.FindResource(resourceName));
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Sets dialog maximum width
        /// </summary>
        /// <param name="w">Maximum width</param>
        public void SetMaxWidth(double w)
        {
            try
            {
                _dialog!.MaxWidth = ScaleHelper.ScaleDefaultValue(w);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Sets dialog minimum heihgt from resources
        /// </summary>
        /// <param name="resourceName">Resource name</param>
        public void SetMinHeight(string resourceName)
        {
            try
            {
                SetMinHeight((double)_dialog!.FindResource(resourceName));
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Sets dialog minimum heihgt
        /// </summary>
        /// <param name="h">Minimum height</param>
        public void SetMinHeight(double h)
        {
            try
            {
                _dialog!.MinHeight = ScaleHelper.ScaleDefaultValue(h);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Sets dialog maximum heihgt from resources
        /// </summary>
        /// <param name="resourceName">Resource name</param>
        public void SetMaxHeight(string resourceName)
        {
            try
            {
                SetMaxHeight((double)_dialog!.FindResource(resourceName));
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Sets dialog maximum height
        /// </summary>
        /// <param name="h">Maximum height</param>
        public void SetMaxHeight(double h)
        {
            try
            {
                _dialog!.MaxHeight = ScaleHelper.ScaleDefaultValue(h);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Sets dialog width
        /// </summary>
        /// <param name="w">New width</param>
        public void SetWidth(double w)
        {
            try
            {
                _dialog!.Width = ScaleHelper.ScaleDefaultValue(w);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Gets dialog width
        /// </summary>
        public double GetWidth()
        {
            return _dialog!.Width;
        }

        /// <summary>
        /// Sets dialog height
        /// </summary>
        /// <param name="h">New height</param>
        public void SetHeight(double h)
        {
            try
            {
                _dialog!.Height = ScaleHelper.ScaleDefaultValue(h);
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// Gets dialog height
        /// </summary>
        public double GetHeight()
        {
            return _dialog!.Height;
        }

        /// <summary>
        /// Sets dialog startup location
        /// </summary>
        /// <param name="val">Location</param>
        public void SetWindowStartupLocation(WindowStartupLocation val)
        {
            try
            {
                ((Window)_dialog!).WindowStartupLocation = val;
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// Sets dialog coordinates
        /// </summary>
        /// <param name="left">Left coordinate</param>
        /// <param name="top">Top coordinate</param>
        public void SetWindowCoordinates(double left, double top)
        {
            ((Window)_dialog!).Left = left;
            ((Window)_dialog!).Top = top;
        }

        /// <summary>
        /// Gets dialog win32 handle
        /// </summary>
        /// <returns>Win32 handle</returns>
        public IntPtr GetHwnd()
        {
            // The handle is IntPtr.Zero until the window has been shown or its handle created.
            var wndHelper = new WindowInteropHelper((Window)_dialog!);
            return wndHelper.Handle;
        }

        /// <summary>
        /// Sets win32 owner handle 
        /// </summary>
        /// <param name="hwnd">Owner win32 </param>
        public void SetOwnerHwnd(IntPtr hwnd)
        {
            // The handle goes to the dialog first; a WPF Owner is also set only when the handle
            // belongs to a WPF window in this process.
            _dialog!.SetOwnerHwnd(hwnd);
            if (hwnd != IntPtr.Zero)
            {
                HwndSource? src = HwndSource.FromHwnd(hwnd);
                if (src != null)
                {
                    ((Window)_dialog!).Owner = src.RootVisual as Window;
                }
            }
        }

        /// <summary>
        /// Clears dialog content
        /// </summary>
        public void Clear()
        {
            // Handlers are detached before Close so that closing the old dialog raises no Closing
            // or Closed events for this builder's subscribers.
            if (_dialog != null)
            {
                _dialog.CommandExecuted -= Dialog_CommandExecuted;
                _dialog.CommandCanExecute -= Dialog_CommandCanExecute;
                ((Window)_dialog).Closing -= Dialog_Closing;
                ((Window)_dialog).Loaded -= Dialog_Loaded;
                ((Window)_dialog).Closed -= Dialog_Closed;
                ((Window)_dialog).Close();
            }
            // Every Clear creates a fresh window, because a closed WPF window cannot be shown
            // again. Settings made earlier through this builder are lost and must be applied
            // again.
            _dialog = new ContentDialog();
            // DialogInOtherThread is read when the window is created, so it has to be set before
            // Clear for the taskbar setting to apply; the constructor's call always sees false.
            if (DialogInOtherThread)
            {
                ((Window)_dialog).ShowInTaskbar = false;
            }
            // Handlers are attached to the new window after creation so that the builder's events
            // always follow the current dialog.
            _dialog!.CommandExecuted += Dialog_CommandExecuted;
            _dialog.CommandCanExecute += Dialog_CommandCanExecute;
            ((Window)_dialog).Loaded += Dialog_Loaded;
            ((Window)_dialog).Closing += Dialog_Closing;
            ((Window)_dialog).Closed += Dialog_Closed;
        }

        /// <summary>
        /// Sets dialog position after loading
        /// </summary>
        /// <param name="position">Position</param>
        /// <returns></returns>
        public void SetDialogOwnerPosition(RECT position)
        {
            if (_dialog != null)
            {
                _dialog.SetPredefinedOwnerPosition(position);
            }
        }

        /// <summary>
        /// Sets whether to show dialog in taskbar
        /// </summary>
        /// <param name="show">Show dialog in taskbar</param>
        public void SetShowInTaskbar(bool show)
        {
            ((Window)_dialog!).ShowInTaskbar = show;
        }


        /// <summary>
        /// Gets menu model for dialog
        /// </summary>
        /// <returns></returns>
        public MenuModel? GetDialogMenuModel()
        {
            // Returns null only when no dialog exists; after construction one always exists.
            if (_dialog == null)
            {
                return null;
            }
            return _dialog.DialogMenuModel;
        }

        /// <summary>
        /// Sets whether to rename single button in dialog
        /// </summary>
        /// <param name="rename">Rename single button</param>
        public void RenameSingleButton(bool rename)
        {
            // ButtonBar is checked for null here, while most other methods assume it is present.
            if (_dialog != null && _dialog.ButtonBar != null)
            {
                _dialog.ButtonBar.RenameSingleButton = rename;
            }
        }

        /// <summary>
        /// Enables window
        /// </summary>
        public void EnableWindow()
        {
            _dialog!.IsEnabled = true;
        }

        /// <summary>
        /// Disables window
        /// </summary>
        public void DisableWindow()
        {
            _dialog!.IsEnabled = false;
        }

        /// <summary>
        /// Adds left tool button
        /// </summary>
        /// <param name="toolBarElement">Tool button model</param>
        public void AddLeftToolButton(ToolBarElementModel toolBarElement)
        {
            _dialog!.AddLeftToolButton(toolBarElement);
        }

        /// <summary>
        /// Adds left toolbar separator
        /// </summary>
        public void AddLeftSeparator()
        {
            _dialog!.AddLeftSeparator();
        }

        /// <summary>
        /// Gets left button from tool bar
        /// </summary>
        /// <param name="commandID"></param>
        /// <returns></returns>
        public ToolBarElementModel? GetLeftButton(int commandID)
        {
            return _dialog!.GetLeftButton(commandID);
        }

        /// <summary>
        /// Clears left tool bar
        /// </summary>
        public void ClearLeftToolBar()
        {
            _dialog!.ClearLeftToolBar();
        }

        /// <summary>
        /// Adds right tool button
        /// </summary>
        /// <param name="toolBarElement">Tool button model</param>
        public void AddRightToolButton(ToolBarElementModel toolBarElement)
        {
            _dialog!.AddRightToolButton(toolBarElement);
        }

        /// <summary>
        /// Adds right toolbar separator
        /// </summary>
        public void AddRightSeparator()
        {
            _dialog!.AddRightSeparator();
        }

        /// <summary>
        /// Gets right button from tool bar
        /// </summary>
        /// <param name="commandID"></param>
        /// <returns></returns>
        public ToolBarElementModel? GetRightButton(int commandID)
        {
            return _dialog!.GetRightButton(commandID);
        }

        /// <summary>
        /// Clears right tool bar
        /// </summary>
        public void ClearRightToolBar()
        {
            _dialog!.ClearRightToolBar();
        }
        
        #endregion
    }
}
