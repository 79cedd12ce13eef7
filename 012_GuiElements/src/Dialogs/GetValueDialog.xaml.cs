/*
 * Shows a dialog that asks for one value, either free text or a number (integer or double), and
 * ends with a positive or cancel result. The constructor stores the type, header and help id and
 * hooks only Loaded and Unloaded. Loaded wires the other handlers, shows and focuses one of the
 * two boxes, and sets a regex mask for numeric input; Unloaded detaches those handlers again. The
 * numeric box keeps a backup of its last non-empty text, which is written back when the box is
 * found empty on focus loss, on window deactivation or on positive close. Both buttons go through
 * ButtonClick, which checks the visible box's validator before setting the result.
 */
using GuiElements.Dialogs.BaseDialogControls;
using GuiElements.UIControls;
using GuiElements.Utils;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using GuiElements.GuiSettings;
using GuiUtils.Test;

namespace GuiElements.Dialogs
{
    /// <summary>
    /// Interaction logic for GetValueDialog.xaml
    /// </summary>
    public partial class GetValueDialog : DialogWindow
    {
        /// <summary>
        /// Selects which box is used; Int and Double both count as numeric through IsNumber and
        /// differ only in the input mask.
        /// </summary>
        public enum Type
        {
            String, Double, Int
        };

        Type _type;
        /// <summary>
        /// Backup of the numeric box's text, taken on Loaded and again on each focus gain while the
        /// box is non-empty.
        /// </summary>
        string _lastNumericValue;

        /// <summary>
        /// Host window whose Deactivated event is hooked in Loaded; kept so Unloaded can detach it,
        /// and null until Loaded has run.
        /// </summary>
        Window _dialogWindow;
        
        public GetValueDialog(Type type, string header, Validator validator, IntPtr parent, int helpId)
        {
            SetOwnerHwnd(parent);
            Header = header;
            HelpId = helpId;

            _type = type;

            // The remaining handlers are attached in Loaded and removed in Unloaded, so each load
            // is paired with one unload.
            this.Loaded += GetValueDialog_Loaded;
            this.Unloaded += GetValueDialog_Unloaded;
        }

        private void GetValueDialog_Loaded(object sender, RoutedEventArgs e)
        {
            _lastNumericValue = NumericValue.Text;

            _dialogWindow = Window.GetWindow(this);
            _dialogWindow.Deactivated += DialogWindow_Deactivated;

            NumericValue.GotFocus += NumericValue_GotFocus;
            NumericValue.PreviewLostKeyboardFocus += NumericValue_PreviewLostKeyboardFocus;

            DragWidget.MouseMove += DragWidget_MouseMove;

            PositiveButton.Click += PositiveButton_Click;
            CancelButton.Click += CancelButton_Click;

            this.PreviewMouseMove += GetValueDialog_PreviewMouseMove;

            if(IsNumber(_type))
            {
                // The Double mask allows an optional minus, digits, one dot or comma, then digits,
                // so "-12,5" and "3." match; the Int mask only allows text like "-42". Both also
                // match an empty string.
                NumericValue.RegExMask = _type == Type.Double ? @"-?\d*(\.|,)?\d*" : @"-?\d*";

                StringValue.Visibility = Visibility.Collapsed;

                NumericValue.Focus();
            }
            else
            {
                NumericValue.Visibility = Visibility.Collapsed;

                //After all controls are set
                //We can't focus instantly cause focus changes G-controls
                Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new Action(() =>
                {
                    StringValue.Focus();
                }));
            }                
        }

        private void GetValueDialog_Unloaded(object sender, RoutedEventArgs e)
        {
            if(_dialogWindow != null)
            {
                _dialogWindow.Deactivated -= DialogWindow_Deactivated;
            }

            NumericValue.GotFocus -= NumericValue_GotFocus;
            NumericValue.PreviewLostKeyboardFocus -= NumericValue_PreviewLostKeyboardFocus;

            PositiveButton.Click -= PositiveButton_Click;
            CancelButton.Click -= CancelButton_Click;

            DragWidget.MouseMove -= DragWidget_MouseMove;

            this.PreviewMouseMove -= GetValueDialog_PreviewMouseMove;
        }

        private void GetValueDialog_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // Only in test mode: reports the full uid of the named element nearest the mouse, or
            // an empty string when none is found, plus the mouse position relative to the main
            // window.
            if (ProductInfo.IsTestMode)
            {
                var m = TestUtil.FindNearNamedElementByMouse();
                var s = string.Empty;
                if (m != null) { s = GuiUtils.Test.UIElementExtentions.ConstructFullUid(m); } 
                var c = e.GetPosition(Application.Current.MainWindow);
                TestUtil.ViewUidInfoCallback(string.Format("{0} X:{1}  Y:{2}", s, c.X, c.Y));
            }
        }

        private void DialogWindow_Deactivated(object sender, EventArgs e)
        {
            var tb = Keyboard.FocusedElement as System.Windows.Controls.TextBox;

            // Only the numeric box is restored; an empty string box is left as it is.
            if(tb != null && tb == NumericValue)
            {
                CheckAndRestoreBackUpValue(tb);
            }
        }

        private void NumericValue_GotFocus(object sender, RoutedEventArgs e)
        {
            // Empty text is not backed up, so clearing the box cannot overwrite the last real
            // value.
            if (!string.IsNullOrEmpty(NumericValue.Text))
            {
                _lastNumericValue = NumericValue.Text;
            }
        }

        private void NumericValue_PreviewLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            var contextMenu = e.NewFocus as System.Windows.Controls.ContextMenu;

            // Focus moving to the box's own context menu does not count as leaving it; focus
            // moving anywhere else, including another element's context menu, triggers the
            // restore.
            if(contextMenu == null || contextMenu.PlacementTarget != NumericValue)
            {
                CheckAndRestoreBackUpValue(NumericValue);
            }
        }

        private void CheckAndRestoreBackUpValue(System.Windows.Controls.TextBox tb)
        {
            // Example: backup "5", the user clears the box and tabs away, and the text becomes "5"
            // again; a box holding "7" is left unchanged.
            if (tb != null && string.IsNullOrEmpty(tb.Text))
            {
                tb.Text = _lastNumericValue;
            }
        }

        protected override bool CanPositiveClose()
        {
            // Positive closing is allowed only while the positive button is actually visible;
            // IsVisible is false when the button or any ancestor is hidden.
            return PositiveButton.IsVisible;
        }

        public Buttons ResultButton { get; private set; }
        public string Header { get; private set; }

        private void ResizeRectangle_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var r = sender as System.Windows.Shapes.Rectangle;
            // Dispatches on the sender rectangle's name; any name other than "left" or "right"
            // does nothing.
            switch (r.Name)
            {
                case "left":
                    {
                        ResizeWindow(ResizeDirection.Left);
                        break;
                    }
                case "right":
                    {
                        ResizeWindow(ResizeDirection.Right);
                        break;
                    }
            }
        }

        private void DragWidget_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                // DragMove needs the left button held, so plain hovering returns early; the empty
                // catch swallows exceptions from DragMove, such as when the button is released in
                // between.
                if (Mouse.LeftButton != MouseButtonState.Pressed)
                {
                    return;
                }

                Window.GetWindow(this).DragMove();
            }
            catch{ }
        }

        public override void ButtonClick(Buttons b)
        {
            switch (b)
            {
                case Buttons.Positive:
                    {
                        //After editing NumericValue through dragging mouse, spin button get focus. And it will remain focus after dragging mouse.
                        //If we type some values before solving this problem and then close dialog, such values will be lost.
                        //Due to it there is lost focus.
                        if (string.IsNullOrEmpty(NumericValue.Text))
                        {
                            NumericValue.Text = _lastNumericValue;
                        }

                        // Only the visible box's validator is checked. On failure it focuses the
                        // box, shows the message and returns, leaving the dialog open with no
                        // result set.
                        if (IsNumber(_type))
                        {
                            if (NumericValue.Validator != null && !NumericValue.Validator.IsValid)
                            {
                                NumericValue.Focus();
                                NumericValue.Validator.ShowMessage();
                                return;
                            }
                        }
                        else
                        {
                            if (StringValue.Validator != null && !StringValue.Validator.IsValid)
                            {
                                StringValue.Focus();
                                StringValue.Validator.ShowMessage();
                                return;
                            }
                        }

                        DialogResult = true;

                        // ResultButton records which button ended the dialog, so callers can read
                        // it after the dialog closes.
                        ResultButton = Buttons.Positive;

                        Close();

                        break;
                    }
                case Buttons.Cancel:
                    {
                        DialogResult = false;

                        ResultButton = Buttons.Cancel;

                        Close();

                        break;
                    }
                case Buttons.Help:
                    {
                        // Help keeps the dialog open and changes no result.
                        ShowHelp();

                        break;
                    }
            }
        }

        void PositiveButton_Click(object sender, RoutedEventArgs e)
        {
            ButtonClick(Buttons.Positive);
        }

        void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            ButtonClick(Buttons.Cancel);
        }

        private static bool IsNumber(Type t)
        {
            return t == Type.Int || t == Type.Double;
        }
    }
}
