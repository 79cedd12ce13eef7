/*
 * A toggle button whose template holds a popup and a separate toggle part that opens it. While the
 * control is loaded it listens for the routed Property.CommandExecutedEvent. Each executed command
 * closes the popup by unchecking that part. When the command came from a menu item bound to a
 * MenuItem model, the model's Command is passed to a QuickPanelComboSplitButtonModel DataContext
 * through SetCurrentCommand. Escape also closes the popup, and the popup opens below the control
 * or, failing that, above it.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using GuiElements.Common.Models;
using GuiElements.QuickPanel.Model;

namespace GuiElements.UIControls
{
    /// <summary>
    /// Ist ein Toggle-Button mit  dem sich ein Ui-Overlay-Popup (ComboPopup.xaml) anzeigen lässt.
    /// Dieses Popup  zeigt den Inhalt des ItemsSource-Property in Ui Controls "MenuItem - (in ListOfMenuItems umbenannt) an die per Cmd in ApplicationHandler ausgeführt werden.
    /// </summary>
    public class ComboSplitButton : ToggleButtonBase
    {
        /// <summary>
        /// Both dependency properties are registered in the static constructor with a default of
        /// null.
        /// </summary>
        public static readonly DependencyProperty IconSymbolProperty;
        public static readonly DependencyProperty ItemsSourceProperty;

        private PopupEmbedded? _popup;
        /// <summary>
        /// The template's PART_PopupButton; Escape and Command_Executed close the popup by
        /// unchecking this part, not this control's own IsChecked, unlike ComboButton.
        /// </summary>
        private ToggleButton? _popupButton;
        /// <summary>
        /// Keeps the delegate added on Loaded so that Unloaded removes the same handler.
        /// </summary>
        private RoutedEventHandler? _executedHandler;


        static ComboSplitButton()
        {
            // Overrides the default style key so the theme style declared for ComboSplitButton,
            // and with it the named template parts, is applied.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ComboSplitButton), new FrameworkPropertyMetadata(typeof(ComboSplitButton)));

            IconSymbolProperty = DependencyProperty.Register(nameof(IconSymbol), typeof(string), typeof(ComboSplitButton), new FrameworkPropertyMetadata(null));
            ItemsSourceProperty = DependencyProperty.Register(nameof(ItemsSource), typeof(ObservableCollection<MenuItem>), typeof(ComboSplitButton), new FrameworkPropertyMetadata(null));
        }


        public ComboSplitButton()
        {
            Loaded += ComboSplitButton_Loaded;
            Unloaded += ComboSplitButton_Unloaded;
        }



        public string IconSymbol
        {
            get => (string)GetValue(IconSymbolProperty);
            set => SetValue(IconSymbolProperty, value);
        }

        /// <summary>
        /// Aus einer MenuItem-Colletion werden alle Einträge in ComboSplitButton repräsentiert.
        /// MenuItem steuern in erster Linie den CmdOrgExec (RTCmd) und das Icon. Es wäre also auch ein anderer Typ denkbar.
        /// </summary>
        public ObservableCollection<MenuItem> ItemsSource
        {
            get => (ObservableCollection<MenuItem>)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }


        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Template parts are looked up by name; a missing part or a part of another type
            // leaves the field null.
            _popupButton = GetTemplateChild("PART_PopupButton") as ToggleButton;
            _popup = GetTemplateChild("PART_Popup") as PopupEmbedded;
            if (_popup != null)
            {
                // Placement offsets are measured from the whole control; WPF uses the custom
                // callback only when the popup's Placement is Custom.
                _popup.PlacementTarget = this;
                _popup.CustomPopupPlacementCallback = DeterminePopupLocation;
            }
        }



        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);

            // Handling Escape in the preview phase closes the popup before child elements see the
            // key, and marking it handled stops further processing.
            if (e.Key == Key.Escape)
            {
                _popupButton.IsChecked = false;
                e.Handled = true;
            }
        }


        /// <summary>
        /// Bei einem ausgewähltem Menüeintrag wird das ComboSplitPopup immer geschlossen.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void Command_Executed(object sender, RoutedEventArgs e)
        {
            // Closes the popup for every executed command, whether or not its source is a menu
            // item.
            _popupButton.IsChecked = false;

            // OriginalSource is the WPF MenuItem container and its DataContext is the model; any
            // other source yields null through the safe casts.
            MenuItem? menuItemModel = (e.OriginalSource as System.Windows.Controls.MenuItem)?.DataContext as MenuItem;
            QuickPanelComboSplitButtonModel? vm = DataContext as QuickPanelComboSplitButtonModel;

            if (menuItemModel != null)
            {
                // Hands the chosen item's Command to the view model; if the DataContext is not a
                // QuickPanelComboSplitButtonModel, nothing is stored.
                vm?.SetCurrentCommand(menuItemModel.Command);
            }
        }


        private void ComboSplitButton_Loaded(object sender, RoutedEventArgs e)
        {
            _executedHandler = Command_Executed;
            AddHandler(Property.CommandExecutedEvent, _executedHandler);
        }


        private void ComboSplitButton_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_executedHandler != null)
            {
                RemoveHandler(Property.CommandExecutedEvent, _executedHandler);
            }
        }


        /// <summary>
        /// WPF tries the candidates in order and uses the next one when a placement does not fit on
        /// screen. With targetSize.Height 30 and popupSize.Height 200, the first candidate puts the
        /// popup's top at y=30, just under the control. The second uses y=-200, so the popup's
        /// bottom edge meets the control's top edge.
        /// </summary>
        private CustomPopupPlacement[] DeterminePopupLocation(Size popupSize, Size targetSize, Point offset)
        {
            CustomPopupPlacement placement1 = new(new Point(0, targetSize.Height), PopupPrimaryAxis.Vertical);
            CustomPopupPlacement placement2 = new(new Point(0, -popupSize.Height), PopupPrimaryAxis.Vertical);

            return new CustomPopupPlacement[] {placement1, placement2};
        }
    }
}
