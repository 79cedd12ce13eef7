/*
 * Holds the menu model for a node's visibility-mode selector, with one item per VisibilityModeEnum
 * state whose command's first parameter carries the state value. A PropertyChanged handler keeps
 * StateText in step with EnumValue, and IsModified reformats the text through a localized modified
 * pattern. Callers fill the popup subset with MenuStateClear and MenuStateAdd, and GetExtendedMenu
 * returns that subset. Unlike the calculation model, the state text yields to the active item's
 * tooltip when one is set.
 */
using GuiElements.Commands;
using GuiElements.Common.Models;
using GuiElements.Localization.Provider;
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.ComponentModel;
using GuiElements.Properties;

namespace GuiElements.DocumentTree
{
    using Utils = GuiElements.Localization.Provider.Utils;
    public class VisibilityModeModel : ModeSelectorModel
    {
        public VisibilityModeModel() : base()
        {
            // Set before the handler is attached, so StateText starts as null. GetStateText would
            // give null for Undefined in any case.
            this.EnumValue = (uint)VisibilityModeEnum.Undefined;
            Add(new MenuItem()
            { 
                Command = new WpfCommandParams(0, 0)
            });
            // This is the only state entry with an icon but no header.
            Add(new MenuItem()
            {
                CheckStyle = MenuItemStyleEnum.IconDecorated,
                IconSymbol = Char.ConvertFromUtf32(0xF6CA),
                Command = new WpfCommandParams((uint)VisibilityModeEnum.Indeterminate, 0)
            });
            // Headers are computed with IsModified still false. If an active item with a non-empty
            // tooltip already exists at this point, GetStateText returns that tooltip, and it
            // becomes the header.
            Add(new MenuItem()
            {
                CheckStyle = MenuItemStyleEnum.IconDecorated,
                IconSymbol = Char.ConvertFromUtf32(0xE57A),
                Command = new WpfCommandParams((uint)VisibilityModeEnum.Visible, 0),
                Header = GetStateText(VisibilityModeEnum.Visible)
            });
            Add(new MenuItem()
            {
                CheckStyle = MenuItemStyleEnum.IconDecorated,
                IconSymbol = Char.ConvertFromUtf32(0xE579),
                Command = new WpfCommandParams((uint)VisibilityModeEnum.Invisible, 0),
                Header = GetStateText(VisibilityModeEnum.Invisible)
            });
            Add(new MenuItem()
            {
                CheckStyle = MenuItemStyleEnum.IconDecorated,
                IconSymbol = Char.ConvertFromUtf32(0xEDD9),
                Command = new WpfCommandParams((uint)VisibilityModeEnum.InheritedVisible, 0),
                Header = GetStateText(VisibilityModeEnum.InheritedVisible)
            });
            Add(new MenuItem()
            {
                CheckStyle = MenuItemStyleEnum.IconDecorated,
                IconSymbol = Char.ConvertFromUtf32(0xEDD8),
                Command = new WpfCommandParams((uint)VisibilityModeEnum.InheritedInvisible, 0),
                Header = GetStateText(VisibilityModeEnum.InheritedInvisible)
            });
            Add(new MenuItem()
            {
                CheckStyle = MenuItemStyleEnum.IconDecorated,
                IconSymbol = Char.ConvertFromUtf32(0xEDD9),
                Command = new WpfCommandParams((uint)VisibilityModeEnum.Inherited, 0),
                Header = GetStateText(VisibilityModeEnum.Inherited)
            });
            Add(new MenuItem()
            {
                CheckStyle = MenuItemStyleEnum.IconDecorated,
                IconSymbol = Char.ConvertFromUtf32(0xE578),
                Command = new WpfCommandParams((uint)VisibilityModeEnum.VisibleByLayer, 0),
                Header = GetStateText(VisibilityModeEnum.VisibleByLayer)
            });
            Add(new MenuItem()
            {
                CheckStyle = MenuItemStyleEnum.IconDecorated,
                IconSymbol = Char.ConvertFromUtf32(0xEF47),
                Command = new WpfCommandParams((uint)VisibilityModeEnum.InvisibleByLayer, 0),
                Header = GetStateText(VisibilityModeEnum.InvisibleByLayer)
            });

            _statesMenu = new ObservableCollection<MenuItem>();
            IsPopupMenuEnabled = true;
            _isModified = false;

            // The model subscribes to its own notifications, so EnumValue changes made through the
            // base class also refresh StateText.
            PropertyChanged += VisibilityModeModel_PropertyChanged;
        }

        #region Properties

        private ObservableCollection<MenuItem> _statesMenu; 
        public ObservableCollection<MenuItem> StatesMenu => _statesMenu;

        public bool IsPopupMenuEnabled { get; set; }

        private bool _isModified;
        /// <summary>
        /// A real change reformats StateText for the current state; assigning the same value is a
        /// no-op.
        /// </summary>
        public bool IsModified
        {
            get => _isModified;
            set
            {
                if (_isModified != value)
                {
                    _isModified = value;
                    NotifyPropertyChanged(nameof(IsModified));
                    StateText = GetStateText((VisibilityModeEnum)EnumValue);
                }
            }
        }

        private string _stateText;
        /// <summary>
        /// The setter is private and is driven only by EnumValue and IsModified changes. A
        /// notification is raised only when the text differs.
        /// </summary>
        public string StateText
        {
            get => _stateText;
            private set
            {
                if (_stateText != value)
                {
                    _stateText = value;
                    NotifyPropertyChanged(nameof(StateText));
                }
            }
        }

        #endregion

        private void VisibilityModeModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(EnumValue))
                StateText = GetStateText((VisibilityModeEnum)EnumValue);
        }
        /// <summary>
        /// Appends the first item in Items whose command's first parameter equals the state. A
        /// state with no match adds nothing, and repeated calls add repeated entries.
        /// </summary>
        public void MenuStateAdd(VisibilityModeEnum state)
        {
            foreach (MenuItem item in Items)
            {
                if (item.Command.WParam == (uint)state)
                {
                    StatesMenu.Add(item);
                    break;
                }
            }
        }
        
        public void MenuStateClear()
        {
            StatesMenu.Clear();
        }

        /// <summary>
        /// A non-empty tooltip on the active item is returned as is, whatever the state and without
        /// the modified pattern. Otherwise each listed state maps to localized text, wrapped as
        /// argument {0} of the modified pattern when IsModified is true. Undefined and unlisted
        /// values give null.
        /// </summary>
        internal string GetStateText(VisibilityModeEnum state)
        {
            if (!string.IsNullOrEmpty(ActiveItem?.ToolTipDefinition.ToolTip))
                return ActiveItem.ToolTipDefinition.ToolTip;

            switch (state)
            {
                case VisibilityModeEnum.Indeterminate:
                    string ftIndeterminate = Utils.LocText(Resources.FeatureTree_AttrIndeterminate, TextSource.Braverio);
                    return !IsModified ? ftIndeterminate : string.Format(Utils.LocText(Resources.FeatureTree_AttrLoadTypeModified, TextSource.Braverio), ftIndeterminate);
                case VisibilityModeEnum.Visible:
                    string ftVisible = Utils.LocText(Resources.FeatureTree_AttrVisible, TextSource.Braverio);
                    return !IsModified ? ftVisible : string.Format(Utils.LocText(Resources.FeatureTree_AttrLoadTypeModified, TextSource.Braverio), ftVisible);
                case VisibilityModeEnum.Invisible:
                    string ftInvisible = Utils.LocText(Resources.FeatureTree_AttrVisibleNot, TextSource.Braverio);
                    return !IsModified ? ftInvisible : string.Format(Utils.LocText(Resources.FeatureTree_AttrLoadTypeModified, TextSource.Braverio), ftInvisible);
                case VisibilityModeEnum.InheritedVisible:
                    string ftInheritedVisible = Utils.LocText(Resources.FeatureTree_AttrInheritedVisible, TextSource.Braverio);
                    return !IsModified ? ftInheritedVisible : string.Format(Utils.LocText(Resources.FeatureTree_AttrLoadTypeModified, TextSource.Braverio), ftInheritedVisible);
                case VisibilityModeEnum.InheritedInvisible:
                    string ftInheritedInvisible = Utils.LocText(Resources.FeatureTree_AttrInheritedVisibleNot, TextSource.Braverio);
                    return !IsModified ? ftInheritedInvisible : string.Format(Utils.LocText(Resources.FeatureTree_AttrLoadTypeModified, TextSource.Braverio), ftInheritedInvisible);
                case VisibilityModeEnum.Inherited:
                    string ftInherited = Utils.LocText(Resources.FeatureTree_AttrInherited, TextSource.Braverio);
                    return !IsModified ? ftInherited : String.Format(Utils.LocText(Resources.FeatureTree_AttrLoadTypeModified, TextSource.Braverio), ftInherited);
                case VisibilityModeEnum.VisibleByLayer:
                    string ftVisibleByLayer = Utils.LocText(Resources.FeatureTree_AttrVisibleByLayer, TextSource.Braverio);
                    return !IsModified ? ftVisibleByLayer : String.Format(Utils.LocText(Resources.FeatureTree_AttrLoadTypeModified, TextSource.Braverio), ftVisibleByLayer);
                case VisibilityModeEnum.InvisibleByLayer:
                    string ftInvisibleByLayer = Utils.LocText(Resources.FeatureTree_AttrInvisibleByLayer, TextSource.Braverio);
                    return !IsModified ? ftInvisibleByLayer : String.Format(Utils.LocText(Resources.FeatureTree_AttrLoadTypeModified, TextSource.Braverio), ftInvisibleByLayer);
                case VisibilityModeEnum.Undefined:
                default:
                    return null;
            }
        }

        /// <summary>
        /// Returns the live StatesMenu for every state; this model has no go-to-variable
        /// alternative.
        /// </summary>
        internal IEnumerable GetExtendedMenu()
        {
            return StatesMenu;
        }
    }
}
