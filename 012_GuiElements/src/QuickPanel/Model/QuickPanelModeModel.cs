/*
 * Models for quick-panel buttons. The mode button owns child models that are visible only while it
 * is checked. The menu button owns menu items and swaps a plain check style for an icon variant
 * when an item carries a real icon. Both can build a child from a CommandDescription with a
 * localized header and a command from its RealCommandId. The list subclass adds nothing of its
 * own.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using GuiElements.Common;
using GuiElements.Common.Models;
using GuiElements.Commands;
using GuiResources;
using GuiElements.Localization.Provider;

namespace GuiElements.QuickPanel.Model
{
    using Utils = GuiElements.Localization.Provider.Utils;
    public class QuickPanelModeModel : FontButtonModel, IQuickPanelCollection
    {
        private readonly ObservableCollection<StateAwareModel> _items;
        private Color _modeColor;

        public QuickPanelModeModel()
        {
            _items = new ObservableCollection<StateAwareModel>();
        }

        public Color ModeColor
        {
            get { return _modeColor; }
            set
            {
                _modeColor = value;
                NotifyPropertyChanged("ModeColor");
            }
        }

        /// <summary>
        /// Write-only setter that parses text with the WPF ColorConverter, for example "#FF0000"
        /// gives red. Only a non-null result is applied to ModeColor.
        /// </summary>
        public string ModeColorString
        {
            set
            {
                var color = ColorConverter.ConvertFromString(value);
                if (color != null)
                {
                    ModeColor = (Color)color;
                }
            }
        }

        public override bool IsChecked
        {
            get
            {
                return base.IsChecked;
            }
            set
            {
                // Acts only on a real change, then sets every child to Visible or Collapsed to
                // match, so checking the mode shows its group and unchecking hides it.
                if (base.IsChecked != value)
                {
                    base.IsChecked = value;
                    foreach (var model in _items)
                    {
                        model.Visibility = base.IsChecked ? Visibility.Visible : Visibility.Collapsed;
                    }
                }
            }
        }

        public ObservableCollection<StateAwareModel> Items
        {
            get { return _items; }
        }

        public void Clear()
        {
            _items.Clear();
        }

        public void Add(BaseModel item)
        {
            // Items that are not StateAwareModel are ignored.
            var model = item as StateAwareModel;
            if (model != null)
            {
                // A new child takes the current state at once, so it matches siblings without
                // waiting for the next toggle.
                model.Visibility = IsChecked ? Visibility.Visible : Visibility.Collapsed;
                _items.Add(model);
            }
        }

        public void Add(CommandDescription description)
        {
            // Builds a check-type font button whose tooltip carries the localized header and the
            // description's Id.
            var button = new FontButtonModel
            {
                Command = new WmCommandParams(description.RealCommandId),
                IconSymbol = description.IconSymbol,
                ButtonType = UIControls.ButtonTypeEnum.Check,
                ToolTipDefinition = new ToolTipDefinition( Utils.LocText(description.Header, "Braverio"), string.Empty, description.Id),
                Visibility = IsChecked ? Visibility.Visible : Visibility.Collapsed,
                HideDisabled = description.HideDisabledInQuickPanel
            };
            // The cast selects the BaseModel overload instead of calling this one again.
            Add((BaseModel)button);
        }

        public QuickPanelMenuButtonModel GetMenuButton(uint id)
        {
            // Searches only direct children for the first menu button whose command WParam equals
            // id, returning null if none matches.
            return _items.OfType<QuickPanelMenuButtonModel>().FirstOrDefault(n => n.Command.WParam == id);
        }
    }

    public class QuickPanelMenuButtonModel : FontButtonModel, IQuickPanelCollection
    {
        private readonly ObservableCollection<MenuItem> _items;

        private string _uid;

        public QuickPanelMenuButtonModel()
        {
            _items = new ObservableCollection<MenuItem>();
        }

        public ObservableCollection<MenuItem> MenuItems
        {
            get { return _items; }
        }

        public virtual string Uid
        {
            // With a WParam of 0 the stored value is returned. Otherwise the command's string form
            // is used, so a value set here stays hidden while WParam is non-zero.
            get { return Command.WParam == 0 ? _uid : Command.ToString(); }
            set
            {
                if (value != _uid)
                {
                    _uid = value;
                    NotifyPropertyChanged(nameof(Uid));
                }
            }
        }

        public void Clear()
        {
            _items.Clear();
        }

        public void Add(MenuItem item)
        {
            // An icon counts only when it is non-empty and differs from the application's
            // DefaultIcon resource. Then Checkable becomes IconCheckBox, PlainStyle becomes
            // IconDecorated and RadioButton becomes ComboItem, while other styles are kept.
            if (!string.IsNullOrEmpty(item.IconSymbol) && 
                !string.Equals(item.IconSymbol, (string)Application.Current.Resources["DefaultIcon"]))
            {
                switch (item.CheckStyle)
                {
                    case MenuItemStyleEnum.Checkable:
                        item.CheckStyle = MenuItemStyleEnum.IconCheckBox;
                        break;
                    case MenuItemStyleEnum.PlainStyle:
                        item.CheckStyle = MenuItemStyleEnum.IconDecorated;
                        break;
                    case MenuItemStyleEnum.RadioButton:
                        item.CheckStyle = MenuItemStyleEnum.ComboItem;
                        break;
                    default:
                        break;
                }
            }
            _items.Add(item);
        }

        public void Add(BaseModel item)
        {
            // Anything that is not a MenuItem is ignored.
            var model = item as MenuItem;
            if (model != null)
            {
                Add(model);
            }
        }

        /// <summary>
        /// The style comes from the description and may still be remapped by Add(MenuItem) if the
        /// description gives a real icon.
        /// </summary>
        public virtual void Add(CommandDescription description)
        {
            var model = new MenuItem
            {
                Header = Utils.LocText(description.Header, "Braverio"),
                IconSymbol = description.IconSymbol,
                Command = new WmCommandParams(description.RealCommandId),
                CheckStyle = description.MenuItemStyle,
            };
            Add(model);
        }
    }

    public class QuickPanelMenuButtonListModel : QuickPanelMenuButtonModel
    {
        public QuickPanelMenuButtonListModel() : base()
        {
        }
    }
}
