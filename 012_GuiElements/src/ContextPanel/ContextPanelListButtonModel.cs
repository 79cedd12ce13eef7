/*
 * A context panel button that owns a list of font-icon entries and tracks the selected one by
 * index, with -1 for none.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media;
using GuiElements.Common;
using GuiElements.Common.Models;

namespace GuiElements.ContextPanel
{
    public class ContextPanelListButtonModel : ContextPanelItemModel
    {
        private readonly ObservableCollection<BaseButtonModel> _items = new ObservableCollection<BaseButtonModel>();
        private int _selectedIndex = -1;

        public ContextPanelListButtonModel(GuiResources.ContextPanelItemDescription  itemDescription)
        {
            ItemDescription = itemDescription;
            // The description must not be null, since its Header is read for the tooltip.
            ToolTipDefinition = new Common.ToolTipDefinition(Localization.Provider.Utils.LocText(itemDescription.Header, "Braverio"));
        }

        public void AddItem(string header, string icon, FontFamily iconFont)
        {
            // Each new entry is indented 5 units more than the one before and gets a Uid from its
            // position. For example, the third entry has a left margin of 10 and the Uid
            // ComboBoxItem2.
            var item = new FontButtonModel
            {
                Header = header,
                IconSymbol = icon,
                Indentation = new Thickness(_items.Count * 5, 0, 0, 0)
            };

            // A null font leaves the entry's default font in place.
            if (iconFont != null)
                item.IconFont = iconFont;

            item.Uid = string.Format("ComboBoxItem{0}", _items.Count);

            _items.Add(item);
        }

        public ObservableCollection<BaseButtonModel> Items
        {
            get { return _items; }
        }

        public int SelectedIndex
        {
            get { return _selectedIndex; }
            set
            {
                if (value != _selectedIndex)
                {
                    _selectedIndex = value;
                    NotifyPropertyChanged("SelectedIndex");
                }
            }
        }
    }
}
