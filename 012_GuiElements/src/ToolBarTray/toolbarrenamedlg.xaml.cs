using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GuiElements.Common;
using GuiElements.UICustomization;
using GuiResources;

namespace GuiElements.ToolBarTray
{
    /// <summary>
    /// Content of rename toolbar's dialog
    /// </summary>
    public partial class ToolBarRenameDlg : System.Windows.Controls.UserControl
    {
        #region Private fields

        /// <summary>
        /// Host window containing content
        /// </summary>
        private RoamingWindow _hostWindow;

        /// <summary>
        /// Id of toolbar
        /// </summary>
        private string _toolBarId;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ToolBarRenameDlg"/> class.
        /// </summary>
        /// <param name="toolBarId">Id of toolbar</param>
        public ToolBarRenameDlg(string toolBarId)
        {
            InitializeComponent();

            Loaded += RenameDlgContent_Loaded;

            _toolBarId = toolBarId;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Handles key down event
        /// </summary>
        /// <param name="e"></param>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);

            // Apply must run before CloseWindow, because Apply reads the host window's layout
            // manager.
            if (e.Key == Key.Return)
            {
                //Accept renaming and close dialog
                Apply();
                CloseWindow();
            }
            else if (e.Key == Key.Escape)
            {
                //Reject renaming and close dialog
                CloseWindow();
            }
        }

        /// <summary>
        /// Handles losing focus event 
        /// </summary>
        /// <param name="e">Arguments of losing focus event</param>
        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnLostKeyboardFocus(e);

            // Applies only while the host is still shown and focus has left it. Focus moving to a
            // context menu, such as the text box's own, does not count as leaving. After Escape or
            // the close button hides the window, losing focus does not apply the name.
            if (_hostWindow.IsVisible &&
                 !_hostWindow.IsKeyboardFocusWithin &&
                 Keyboard.FocusedElement as ContextMenu == null)
            {
                //Apply and close dialog if window loses focus and dialog is not active
                Apply();
                CloseWindow();
            }
        }

        /// <summary>
        /// Handles RenameDlgContent content's loaded event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RenameDlgContent_Loaded(object sender, RoutedEventArgs e)
        {
            // The host window is only reachable once the control is in the visual tree. It stays
            // null if the host is not a RoamingWindow, so the drag and close paths check for null.
            _hostWindow = Window.GetWindow(this) as RoamingWindow;

            _dragWidget.MouseLeftButtonDown += DragWidget_MouseLeftButtonDown;
        }

        /// <summary>
        /// Handles text box loaded event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBox_Loaded(object sender, RoutedEventArgs e)
        {
            // If the id matches no toolbar, the box stays empty and gets no focus.
            ToolBarDescription tbd = ResourcesManager.ResourcesData.GetToolBar(_toolBarId);
            if (tbd != null)
            {
                _textBox.Text = tbd.Header;

                Keyboard.Focus(_textBox);
            }
        }

        /// <summary>
        /// Handles dragging widget mouse left button down event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DragWidget_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            BeginWndDrag();
        }

        /// <summary>
        /// Begins draging of host window
        /// </summary>
        private void BeginWndDrag()
        {
            // Starts a drag only when no other drag holds the shared lock and this window is not
            // already captured.
            if (!FeedbackDrag.Lock && _hostWindow != null && !_hostWindow.IsCaptured)
            {
                FeedbackDrag.RoamingWindow = _hostWindow;
                _hostWindow.IsCaptured = true;
                FeedbackDrag.Lock = true;
            }
        }

        /// <summary>
        /// Handles close button "on click" event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            CloseWindow();
        }

        /// <summary>
        /// Closes window with widget
        /// </summary>
        private void CloseWindow()
        {
            // Several paths can call this, so a window that is already hidden is not closed again.
            if (_hostWindow != null && _hostWindow.IsVisible)
            {
                _hostWindow.Close();
            }
        }

        /// <summary>
        /// Applies renaming
        /// </summary>
        private void Apply()
        {
            ToolBarDescription tbd = ResourcesManager.ResourcesData.GetToolBar(_toolBarId);
            if (tbd != null)
            {
                string oldName = tbd.Header;

                // If a new name is entered
                if (!String.IsNullOrEmpty(_textBox.Text) &&
                    String.Equals(oldName, _textBox.Text, StringComparison.Ordinal) == false)
                {
                    // Add undo operation
                    ToolBarChangedOperation undo = new ToolBarChangedOperation(_toolBarId, _hostWindow.WindowLayoutManager);
                    UndoStack.Add(undo);

                    // Keep AddUndo before the header assignment and AddRedo after the UI update,
                    // so the rename sits between the two calls.
                    undo.AddUndo();
                    tbd.Header = _textBox.Text;
                    // Update UI
                    ResourcesManager.UpdateUI();

                    // Add redo operation
                    undo.AddRedo();
                }
            }
        }

        #endregion
    }
}
