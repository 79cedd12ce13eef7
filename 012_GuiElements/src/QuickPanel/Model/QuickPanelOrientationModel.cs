/*
 * Model for the 3D view orientation button. Its menu always ends with a separator and a
 * view-settings command, and orientation items are inserted before them as radio items. Outside
 * the viewer version, the separator is shown only when at least one item precedes it. Setting
 * ViewOrientation unchecks any checked item. SelectCustomView sets the orientation to Custom and
 * then checks the item whose LParam matches.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using GuiElements.Common;
using GuiElements.Common.Models;
using GuiElements.Common.Types;
using GuiElements.Commands;
using GuiElements.Localization.Provider;
using System.Windows;
using System.Linq;
using GuiElements.Properties;
using GuiElements.GuiSettings;

namespace GuiElements.QuickPanel.Model
{
    using Utils = GuiElements.Localization.Provider.Utils;
    public class QuickPanelOrientationModel : FontButtonModel
    {
        private ViewOrientationEnum _viewOrientation;

        private readonly ObservableCollection<MenuItem> _items;

        private bool _isUnfoldVisible;

        public QuickPanelOrientationModel() : base()
        {
            _items = new ObservableCollection<MenuItem>();
            // Starts collapsed because nothing precedes it yet.
            _items.Add(new Separator() { Visibility = Visibility.Collapsed });
            _items.Add(new MenuItem()
            {
                Header = Utils.LocText(Resources.MenuItem_Orientation_Settings, "Braverio"),
                CheckStyle = MenuItemStyleEnum.IconDecorated,
                IconSymbol = char.ConvertFromUtf32(63177),
                Command = new WmCommandParams(ViewProjMessages.CM_VIEW_SETTINGS)
            });

            // Subscribed after the two fixed items are in place, so their own insertion does not
            // run the handler.
            _items.CollectionChanged += Items_CollectionChanged;
        }

        /// <summary>
        /// Оринтация изображения в 3D-виде
        /// </summary>
        public ViewOrientationEnum ViewOrientation
        {
            get { return _viewOrientation; }
            set
            {
                // Clears the checked item on every assignment, even when the value is unchanged,
                // while the notification below fires only on a real change.
                var curr = _items.FirstOrDefault(n => n.IsChecked == true);
                if (curr != null)
                    curr.IsChecked = false;
                if (value != _viewOrientation)
                {
                    _viewOrientation = value;
                    NotifyPropertyChanged(nameof(ViewOrientation));
                }
            }
        }

        public void SelectCustomView(uint lParam)
        {
            // The order matters: setting Custom first clears any old check, and only then is the
            // first item whose LParam matches checked. If none matches, nothing stays checked.
            ViewOrientation = ViewOrientationEnum.Custom;
            var curr = _items.FirstOrDefault(n => n.Command.LParam == lParam);
            if (curr != null)
            {
                curr.IsChecked = true;
            }
        }

        public bool IsUnfoldVisible
        {
            get { return _isUnfoldVisible; }
            set
            {
                if (value != _isUnfoldVisible)
                {
                    _isUnfoldVisible = value;
                    NotifyPropertyChanged(nameof(IsUnfoldVisible));
                }
            }
        }

        /// <summary>
        /// Элементы меню для выбора ориентации.
        /// Первый разделитель и команда настроек раскрывающегося списка всегда добавлены по умолчанию за кодом.
        /// </summary>
        public ObservableCollection<MenuItem> MenuItems
        {
            get { return _items; }
        }

        public void Add(MenuItem itemModel)
        {
            itemModel.CheckStyle = MenuItemStyleEnum.RadioButton;
            // Count - 2 keeps the separator and settings command last. With only those two
            // present, an item goes to index 0.
            _items.Insert(_items.Count - 2, itemModel);
        }

        public void ClearMenuItems()
        {
            // Walks backward from Count - 3 to 0, removing all added items and keeping the two
            // fixed ones.
            for (int i = _items.Count - 3; i >= 0; --i)
            {
                _items.RemoveAt(i);
            }
        }

        /// <summary>
        /// Спрятать команду настроек и разделитель перед ней.
        /// </summary>
        public void RemoveSettings()
        {
            // Only hides the last two entries, so later Add calls still insert before them.
            if (_items.Count > 1)
            {
                _items.ElementAt(_items.Count - 1).Visibility = Visibility.Collapsed;
                _items.ElementAt(_items.Count - 2).Visibility = Visibility.Collapsed;
            }
        }

        private void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // In the viewer version, separator visibility is never recomputed here.
            if (ProductInfo.IsViewerVersion)
                return;

            int itemsCount = _items.Count;
            if (_items.Count >= 2)
            {
                // The separator sits at Count - 2. A count of exactly 2 means no orientation
                // items, so it collapses. After one Add the count is 3 and it becomes visible.
                _items[itemsCount - 2].Visibility = (itemsCount == 2)
                                                        ? Visibility.Collapsed
                                                        : Visibility.Visible;
            }
        }
    }
}
