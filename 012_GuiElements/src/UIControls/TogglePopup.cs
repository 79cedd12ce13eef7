/*
 * A popup whose IsOpen is two-way bound to the IsChecked of the ToggleButton set in Toggle.
 * Checking the button opens the popup, and closing the popup unchecks the button. On Loaded it
 * puts the button into release click mode, turns off StaysOpen and wires the mouse, Opened and
 * Closed handlers; Unloaded unwires them. While the popup is open, ClosePopup is registered
 * through BindOnClosePopup, so a close request from outside unchecks the button. Toggle must be
 * set before Loaded, or nothing is wired.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using GuiElements.Utils;
using static GuiElements.ApplicationCommands.GuiCommands;

namespace GuiElements.UIControls
{
    /// <summary>
    /// Soll ein Kontextmenu (Popup) mittels eines ToggleTasters auf/zumachen
    /// </summary>
    internal class TogglePopup : PopupEmbedded
    {
        /// <summary>
        /// Schließt das Popup wenn es offen ist und der Klick außerhalb des Popups stattfand. 
        /// (Dann würde es einen MouseUp-Event am Popup-Overlay-Grid geben.)
        /// </summary>
        public static readonly DependencyProperty ToggleProperty;


        static TogglePopup()
        {
            // Registered without metadata, so the default is null; a value set after Loaded takes
            // effect only at the next Loaded.
            ToggleProperty = DependencyProperty.Register("Toggle", typeof(ToggleButton), typeof(TogglePopup));
        }


        public ToggleButton Toggle
        {
            get { return GetValue(ToggleProperty) as ToggleButton; }
            set { SetValue(ToggleProperty, value); }
        }


        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            Loaded += PopupControl_Loaded;
            Unloaded += PopupControl_Unloaded;
        }

        private void PopupControl_Unloaded(object sender, RoutedEventArgs e)
        {
            PreviewMouseDown -= Popup_PreviewMouseDown;
            Opened -= Popup_Opened;
            Closed -= Popup_Closed;

            if (Toggle != null)
            {
                Toggle.PreviewMouseUp -= Button_MouseUp;
            }
        }


        private void PopupControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (Toggle != null)
            {
                // In release mode the button changes state on mouse up, which Button_MouseUp
                // intercepts in the preview phase.
                Toggle.ClickMode = ClickMode.Release;
                // With StaysOpen false, WPF closes the popup on a click outside it.
                StaysOpen = false;

                Binding binding = new Binding("IsChecked")
                {
                    Source = Toggle,
                    Mode = BindingMode.TwoWay,
                };

                // The two-way binding writes a close caused by StaysOpen back to the button as
                // unchecked.
                SetBinding(IsOpenProperty, binding);

                Toggle.PreviewMouseUp += Button_MouseUp;

                PreviewMouseDown += Popup_PreviewMouseDown;
                Opened += Popup_Opened;
                Closed += Popup_Closed;
            }
        }



        private void Button_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Runs only while the button is checked, that is while the popup is open. Capture is
            // released, and if the pointer is not over popup, handling the event stops the
            // button's own click from toggling. Setting IsChecked to false then closes the popup
            // through the binding.
            if (Toggle.IsChecked.HasValue)
            {
                if (Toggle.IsChecked.Value)
                {
                    Toggle.ReleaseMouseCapture();

                    if (!popup.IsMouseOver)
                    {
                        e.Handled = true;
                        
                        Toggle.IsChecked = false;                     
                    }
                }
            }
        }


        private void Popup_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Wenn der Pref.Mousedown auf das ToggleBtn (Bsp: Statusleiste-Warnings, QuickPanelSettings) kommt, dann darf kein Popup.StaysOpen=False ausgelöst werden.
            // Bei einem anderen PrevMouserDown als auf eine linke Maustaste (rechte, mittlere, über das Maus-Rad), wird das Popup geschlossen.
            if (FrameworkElementEx.IsMouseOverThis(Toggle))
            {                
                // A left press on the button sets StaysOpen true, so the outside-click close does
                // not fire first and the mouse up then closes the popup. Other buttons leave
                // StaysOpen false, so the popup closes.
                if (e.ChangedButton == MouseButton.Left && e.LeftButton == MouseButtonState.Pressed)
                {
                    popup.StaysOpen = true;
                }
            }
        }


        private void Popup_Closed(object? sender, EventArgs e)
        {
            // Unregisters the external close request and restores StaysOpen to false, so the next
            // opening again closes on outside clicks.
            UnbindOnClosePopup(ClosePopup);

            popup.StaysOpen = false;
        }


        private void Popup_Opened(object? sender, EventArgs e)
        {
            BindOnClosePopup(ClosePopup);
        }


        private void ClosePopup()
        {
            // Unchecking the button closes the popup through the IsOpen binding.
            Toggle.IsChecked = false;
        }
    }
}
