using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using GuiElements.Common.Models;

namespace GuiElements.UIControls
{
    /// <summary>
    /// Ist ein Toggle-Button mit  dem sich ein Ui-Overlay-Popup (ComboPopup.xaml) anzeigen lässt.
    /// Dieses Popup  zeigt den Inhalt des ItemsSource-Property in Ui Controls "MenuItem - (in ListOfMenuItems umbenannt) an die per Cmd in ApplicationHandler ausgeführt werden. 
    /// </summary>
    public class ComboButton : ToggleButtonBase
    {
        public static readonly DependencyProperty IconSymbolProperty;
        public static readonly DependencyProperty ItemsSourceProperty;

        private PopupEmbedded? _popup;
        private RoutedEventHandler? _executedHandler;


        static ComboButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ComboButton), new FrameworkPropertyMetadata(typeof(ComboButton)));

            IconSymbolProperty = DependencyProperty.Register(nameof(IconSymbol), typeof(string), typeof(ComboButton), new FrameworkPropertyMetadata(null));
            ItemsSourceProperty = DependencyProperty.Register(nameof(ItemsSource), typeof(ObservableCollection<MenuItem>), typeof(ComboButton), new FrameworkPropertyMetadata(null));
        }



        public ComboButton()
        {
            // The command handler is added in Loaded and removed in Unloaded, so a reloaded button
            // is wired again.
            Loaded += ComboButton_Loaded;
            Unloaded += ComboButton_Unloaded;
        }


        private void ComboButton_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_executedHandler != null)
            {
                RemoveHandler(Property.CommandExecutedEvent, _executedHandler);
            }
        }


        private void ComboButton_Loaded(object sender, RoutedEventArgs e)
        {
            // The delegate is kept so that Unloaded removes the handler that Loaded added.
            _executedHandler = Command_Executed;
            AddHandler(Property.CommandExecutedEvent, _executedHandler);
        }


        public string IconSymbol
        {
            get => (string)GetValue(IconSymbolProperty);
            set => SetValue(IconSymbolProperty, value);
        }

        /// <summary>
        /// Aus einer MenuItem-Colletion werden alle Eintraege in ComboButton repräsentiert.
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

            _popup = GetTemplateChild("PART_Popup") as PopupEmbedded;
            if (_popup != null)
            {
                // Placement offsets are taken from the button's top-left corner.
                _popup.PlacementTarget = this;
                _popup.CustomPopupPlacementCallback = DeterminePopupLocation;
            }
        }



        /// <summary>
        /// Schließt das Popup bei Escape.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);

            if (e.Key == Key.Escape)
            {
                // The handled flag keeps Escape away from the focused popup content.
                IsChecked = false;
                e.Handled = true;
            }
        }

        /// <summary>
        /// Schließt bei einem ausgewähltem Menüeintrag, welcher nicht vom Typ Checkable ist das ComboPopup. 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void Command_Executed(object sender, RoutedEventArgs e)
        {
            // Only commands whose original source is a WPF MenuItem with a MenuItem model as
            // DataContext can close the popup. Anything else leaves it as it is.
            MenuItem? menuItemModel = (e.OriginalSource as System.Windows.Controls.MenuItem)?.DataContext as MenuItem;

            // Checkable entries keep the popup open, so several of them can be switched in a row.
            if (menuItemModel != null && menuItemModel.CheckStyle != MenuItemStyleEnum.Checkable && menuItemModel.CheckStyle != MenuItemStyleEnum.IconCheckBox)
            {
                IsChecked = false;
            }
        }



        private CustomPopupPlacement[] DeterminePopupLocation(Size popupSize, Size targetSize, Point offset)
        {
            // WPF tries these in order. With a 30-high button and a 200-high popup, it goes first
            // at (0, 30) below the button, otherwise at (0, -200) above it.
            CustomPopupPlacement placement1 = new(new Point(0, targetSize.Height), PopupPrimaryAxis.Vertical);
            CustomPopupPlacement placement2 = new(new Point(0, -popupSize.Height), PopupPrimaryAxis.Vertical);

            return new CustomPopupPlacement[] { placement1, placement2 };
        }
    }
}
