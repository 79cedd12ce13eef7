/*
 * Link label that shows a popup menu button only while its MenuItems collection has entries.
 * Loaded looks up the PART_ComboPopupButton template part. Any change to the MenuItems property,
 * or to the contents of the assigned collection, reruns the visibility check. Whenever the
 * property is replaced, the CollectionChanged handler is moved from the old collection to the new
 * one.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Collections.Specialized;
using GuiElements.Common.Models;

namespace GuiElements.UIControls
{
    /// <summary>
    /// Interaction logic for LinkLabelWithMenu.xaml
    /// </summary>
    internal partial class LinkLabelWithMenu : LinkLabelControl
    {
        /// <summary>
        /// Defaults to null, which is treated the same as an empty collection and collapses the
        /// popup button.
        /// </summary>
        public static readonly DependencyProperty MenuItemsProperty =
            DependencyProperty.Register("MenuItems", typeof(ObservableCollection<MenuItem>), typeof(LinkLabelWithMenu),
                new FrameworkPropertyMetadata(null));

        public ObservableCollection<MenuItem> MenuItems
        {
            get { return (ObservableCollection<MenuItem>)GetValue(MenuItemsProperty); }
            set { SetValue(MenuItemsProperty, value); }
        }

        private ComboPopupButton _popupButton;

        public LinkLabelWithMenu()
        {
            InitializeComponent();
            this.Loaded += LinkLabelWithMenu_Loaded;
        }

        private void LinkLabelWithMenu_Loaded(object sender, RoutedEventArgs e)
        {
            // Before Loaded, _popupButton is null and visibility checks do nothing, so the check
            // is repeated here once the part exists.
            _popupButton = GetTemplateChild("PART_ComboPopupButton") as ComboPopupButton;
            if (_popupButton != null)
            {
                CheckPopupButtonVisibility();
            }
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property == MenuItemsProperty)
            {
                ObservableCollection<MenuItem> oldItems = e.OldValue as ObservableCollection<MenuItem>;
                if (oldItems != null)
                {
                    // Unhooking the old collection stops its later changes from toggling this
                    // button after it has been replaced.
                    oldItems.CollectionChanged -= MenuItems_CollectionChanged;
                }

                if (MenuItems != null)
                {
                    MenuItems.CollectionChanged += MenuItems_CollectionChanged;
                }

                CheckPopupButtonVisibility();
            }          
        }

        private void CheckPopupButtonVisibility()
        {
            if (_popupButton != null)
            {
                // A null collection or zero items collapse the button, so it takes no layout
                // space. For example, removing the last item raises CollectionChanged and
                // collapses the button, and adding one makes it Visible again.
                if (MenuItems == null || MenuItems.Count == 0)
                {
                    _popupButton.Visibility = Visibility.Collapsed;
                }
                else if (MenuItems.Count > 0)
                {
                    _popupButton.Visibility = Visibility.Visible;
                }
            }
        }
        
        private void MenuItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            CheckPopupButtonVisibility();
        }
    }
}
