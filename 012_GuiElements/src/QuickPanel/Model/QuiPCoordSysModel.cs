/*
 * Keeps the coordinate-system menu, whose last three entries are always a separator, a
 * user-coordinate-system command and an options command, with added radio-style items placed
 * before them. The selection is tracked by matching an item's command LParam. When nothing
 * matches, a private stub item becomes current, so the current item is never null after
 * construction. Each change of selection unchecks the old item, checks the new one and raises a
 * notification for the displayed name.
 */
using GuiElements.Common;
using GuiElements.Common.Models;
using GuiElements.Commands;
using GuiElements.Localization.Provider;
using System.Collections.ObjectModel;
using System.Linq;

namespace GuiElements.QuickPanel.Model
{
    using Utils = GuiElements.Localization.Provider.Utils;
    public class QuiPCoordSysModel : StateAwareModel
    {
        private readonly ObservableCollection<MenuItem> _items;
        /// <summary>
        /// Sentinel selected when no item matches, so the getter can report -1.
        /// </summary>
        private readonly MenuItem _stub;

        private MenuItem _currrentCoordinateSystem;

        public QuiPCoordSysModel() : base()
        {
            _items = new ObservableCollection<MenuItem>();
            _items.Add(new Separator());
            _items.Add(new MenuItem() { Header = Utils.LocText(Properties.Resources.QuickPanel_CoordSysCreate, "Braverio"), CheckStyle = MenuItemStyleEnum.PlainStyle, Command = new WmCommandParams(CoordinateSystemMessages.CM_SELECTUSERCOORDSYSTEM), ItemUid = "CM_SELECTUSERCOORDSYSTEM" });
            _items.Add(new MenuItem() { Header = Utils.LocText(Properties.Resources.String_Config, "Braverio"), CheckStyle = MenuItemStyleEnum.PlainStyle, Command = new WmCommandParams(CoordinateSystemMessages.CM_CS_OPTIONS), ItemUid = "CM_CS_OPTIONS" });
            _stub = new MenuItem();
            // Runs through the setter, so the stub becomes current and checked unless some item's
            // LParam already equals -1.
            CurrrentCoordinateSystem = -1;
        }

        public int CurrrentCoordinateSystem
        {
            get
            {
                if (_currrentCoordinateSystem == _stub)
                    return -1;
                return (int)_currrentCoordinateSystem.Command.LParam;
            }
            set
            {
                // The first item whose LParam cast to int equals the value wins. If several share
                // an LParam, the later ones are never selected.
                var n = _items.FirstOrDefault(i => (int)i.Command.LParam == value);
                if (n == null)
                    n = _stub;

                if (_currrentCoordinateSystem != n)
                {
                    // Null only on the first assignment from the constructor.
                    if (_currrentCoordinateSystem != null)
                        _currrentCoordinateSystem.IsChecked = false;
                    _currrentCoordinateSystem = n;
                    _currrentCoordinateSystem.IsChecked = true;
                    // Only the name notification is raised, not one for CurrrentCoordinateSystem
                    // itself.
                    NotifyPropertyChanged(nameof(CurrentCoordinateSystemName));
                }
            }
        }

        public string CurrentCoordinateSystemName
        {
            get { return _currrentCoordinateSystem.Header; }
        }
        public ObservableCollection<MenuItem> MenuItems
        {
            get { return _items; }
        }

        public void Add(MenuItem itemModel)
        {
            itemModel.CheckStyle = MenuItemStyleEnum.RadioButton;
            // Inserting at Count - 3 keeps the three fixed items last. With only those three
            // present, the first added item goes to index 0 and the next to index 1.
            _items.Insert(_items.Count - 3, itemModel);            
        }

        public void ClearMenuItems()
        {
            // Walks backward from Count - 4 to 0 so earlier indices stay valid, removing every
            // added item and leaving the three fixed ones.
            for (int i = _items.Count - 4; i >= 0; --i)
            {
                _items.RemoveAt(i);
            }
        }
    }
}
