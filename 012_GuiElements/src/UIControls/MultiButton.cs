/*
 * Keeps radio-type toggle buttons inside this items control mutually exclusive. While the control
 * is loaded, it listens for the radio-check routed event from ToggleButtonBase. When a radio
 * button is checked, it unchecks every other item. Those items are either the buttons themselves
 * or the StateAwareModel data objects they were generated from. The handler is attached on Loaded
 * and detached on Unloaded.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using GuiElements.Common.Models;

namespace GuiElements.UIControls
{
    public class MultiButton : ItemsControl
    {
        internal static readonly DependencyProperty OrientationProperty;
        private RoutedEventHandler _commandExecutedHandler;

        static MultiButton()
        {
            // Override the metadata to inform the element about its default style key.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(MultiButton),
                new FrameworkPropertyMetadata(typeof(MultiButton)));
            // Registered with a Horizontal default in the static constructor, so the field is set
            // before any instance reads Orientation.
            OrientationProperty = DependencyProperty.Register("Orientation", typeof(Orientation),
                typeof(MultiButton), new UIPropertyMetadata(Orientation.Horizontal));
        }

        internal Orientation Orientation
        {
            get { return (Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            // Attaching on Loaded rather than here means the handler is re-added each time the
            // control re-enters the tree after Unloaded removed it.
            Loaded += MultiButton_Loaded;
            Unloaded += MultiButton_Unloaded;
        }

        private void MultiButton_Loaded(object sender, RoutedEventArgs e)
        {
            // The delegate is stored so RemoveHandler gets the same instance that was added.
            _commandExecutedHandler = OnRadioButtonCheck;
            AddHandler(ToggleButtonBase.RadioButtonCheckEvent, _commandExecutedHandler);
        }

        private void MultiButton_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_commandExecutedHandler != null)
            {
                RemoveHandler(ToggleButtonBase.RadioButtonCheckEvent, _commandExecutedHandler);
            }
        }

        private void OnRadioButtonCheck(object sender, RoutedEventArgs e)
        {
            // Marking the event handled keeps later handlers on the route from running unless they
            // opt into handled events.
            e.Handled = true;
            var button = e.OriginalSource as ToggleButtonBase;
            if (button != null && button.ButtonType == ButtonTypeEnum.Radio)
            {
                // A button that is itself one of the items means buttons were placed directly;
                // otherwise items were generated from StateAwareModel data.
                if (Items.Contains(button))
                {
                    // In this branch every item must be a ToggleButtonBase, because the foreach
                    // cast throws on any other type. For example, with items A, B and C, checking
                    // B sets A and C to false and leaves B unchanged.
                    foreach (ToggleButtonBase itemButton in Items)
                    {
                        if (itemButton != button)
                        {
                            itemButton.IsChecked = false;
                        }
                    }
                }
                else
                {
                    // If the DataContext is not a StateAwareModel, model is null and every item is
                    // unchecked.
                    var model = button.DataContext as StateAwareModel;
                    foreach (StateAwareModel itemModel in Items)
                    {
                        if (itemModel != model)
                        {
                            itemModel.IsChecked = false;
                        }
                    }
                }
            }
        }
    }
}
