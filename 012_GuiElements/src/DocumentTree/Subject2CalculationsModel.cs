/*
 * Holds the menu model for a node's calculation-state selector. It has one item per
 * Subject2CalculationsEnum state, each command's first parameter carrying the state value, plus a
 * separate go-to-variable item. A PropertyChanged handler keeps StateText in step with EnumValue,
 * and IsModified reformats the same text through a localized modified pattern. Callers build the
 * popup subset with MenuStateClear and MenuStateAdd. GetExtendedMenu returns that subset, or only
 * the go-to-variable item when the state is one of the two by-variable states.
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
    public class Subject2CalculationsModel : ModeSelectorModel
    {
        public Subject2CalculationsModel() : base()
        {
            // The handler is attached only at the end of the constructor, so this assignment does
            // not update StateText. StateText therefore starts as null and stays null until
            // EnumValue or IsModified changes.
            this.EnumValue = (uint)Subject2CalculationsEnum.Undefined;
            // Headerless entry for Undefined; GetStateText returns null for that state in any
            // case.
            Add(new MenuItem()
            {
                Command = new WpfCommandParams((uint)Subject2CalculationsEnum.Undefined, 0, "")
            });
            // Headers are computed here while IsModified is still false, so they hold the plain
            // state text. Only StateText is later reformatted for IsModified.
            Add(new MenuItem()
            {
                CheckStyle = MenuItemStyleEnum.IconDecorated,
                IconSymbol = Char.ConvertFromUtf32(0xF6CA),
                Command = new WpfCommandParams((uint)Subject2CalculationsEnum.Indeterminate, 0, ""),
                Header = GetStateText(Subject2CalculationsEnum.Indeterminate)
            });
            Add(new MenuItem()
            {
                CheckStyle = MenuItemStyleEnum.IconDecorated,
                IconSymbol = Char.ConvertFromUtf32(0xE581),
                Command = new WpfCommandParams((uint)Subject2CalculationsEnum.Calculated, 0, ""),
                Header = GetStateText(Subject2CalculationsEnum.Calculated)
            });
            Add(new MenuItem()
            {
                CheckStyle = MenuItemStyleEnum.IconDecorated,
                IconSymbol = Char.ConvertFromUtf32(0xE580),
                Command = new WpfCommandParams((uint)Subject2CalculationsEnum.NotCalculated, 0, ""),
                Header = GetStateText(Subject2CalculationsEnum.NotCalculated)
            });
            Add(new MenuItem()
            {
                CheckStyle = MenuItemStyleEnum.IconDecorated,
                IconSymbol = Char.ConvertFromUtf32(0xECD6),
                Command = new WpfCommandParams((uint)Subject2CalculationsEnum.CalculatedByVar, 0, ""),
                Header = GetStateText(Subject2CalculationsEnum.CalculatedByVar)
            });
            Add(new MenuItem()
            {
                CheckStyle = MenuItemStyleEnum.IconDecorated,
                IconSymbol = Char.ConvertFromUtf32(0xECF4),
                Command = new WpfCommandParams((uint)Subject2CalculationsEnum.NotCalculatedByVar, 0, ""),
                Header = GetStateText(Subject2CalculationsEnum.NotCalculatedByVar)
            });
            Add(new MenuItem()
            {
                CheckStyle = MenuItemStyleEnum.IconDecorated,
                IconSymbol = Char.ConvertFromUtf32(0xED67),
                Command = new WpfCommandParams((uint)Subject2CalculationsEnum.InheritedCalculated, 0, ""),
                Header = GetStateText(Subject2CalculationsEnum.InheritedCalculated)
            });
            Add(new MenuItem()
            {
                CheckStyle = MenuItemStyleEnum.IconDecorated,
                IconSymbol = Char.ConvertFromUtf32(0xED68),
                Command = new WpfCommandParams((uint)Subject2CalculationsEnum.InheritedNotCalculated, 0, ""),
                Header = GetStateText(Subject2CalculationsEnum.InheritedNotCalculated)
            });
            Add(new MenuItem()
            {
                CheckStyle = MenuItemStyleEnum.IconDecorated,
                IconSymbol = Char.ConvertFromUtf32(0xED67),
                Command = new WpfCommandParams((uint)Subject2CalculationsEnum.Inherited, 0, ""),
                Header = GetStateText(Subject2CalculationsEnum.Inherited)
            });

            // Starts empty; callers fill it with MenuStateAdd and empty it with MenuStateClear.
            _statesMenu = new ObservableCollection<MenuItem>();
            // Not added to Items, so MenuStateAdd cannot pick it. Its command is identified by a
            // name string and ItemUid rather than a state value, and GetExtendedMenu hands it out
            // for by-variable states.
            _gotoVarItem = new MenuItem()
            {
                Command = new WpfCommandParams((uint)0, 0, "GoToVariableCmd"),
                ItemUid = "GoToVariableCmd",
                Header = Resources.Tree_GoToVarCmd
            };
            IsPopupMenuEnabled = true;
            _isModified = false;

            // The model subscribes to its own notifications, so every EnumValue change raised
            // after this point refreshes StateText, including changes made through the base class.
            PropertyChanged += Subject2CalculationsModel_PropertyChanged;
        }

        #region Properties

        private ObservableCollection<MenuItem> _statesMenu;
        public ObservableCollection<MenuItem> StatesMenu => _statesMenu;

        private MenuItem _gotoVarItem;

        public bool IsPopupMenuEnabled { get; set; }

        private bool _isModified;
        /// <summary>
        /// Changing the flag reformats StateText for the current state. Assigning the value it
        /// already has does nothing and raises no notification.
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
                    StateText = GetStateText((Subject2CalculationsEnum)EnumValue);
                }
            }
        }

        private string _stateText;
        /// <summary>
        /// The setter is private; in this class only EnumValue changes and IsModified changes
        /// recompute the text. A notification is raised only when the text actually differs.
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

        private void Subject2CalculationsModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(EnumValue))
                StateText = GetStateText((Subject2CalculationsEnum)EnumValue);
        }
        /// <summary>
        /// Scans Items for the first item whose command's first parameter equals the state and
        /// appends it. A state with no matching item adds nothing. StatesMenu is not checked for
        /// duplicates, so adding the same state twice lists the item twice.
        /// </summary>
        public void MenuStateAdd(Subject2CalculationsEnum state)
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
        /// Each listed state maps to its localized text. When IsModified is true, that text becomes
        /// argument {0} of the localized modified pattern through string.Format. Undefined and any
        /// unlisted value return null, which clears StateText.
        /// </summary>
        internal string GetStateText(Subject2CalculationsEnum state)
        {
            switch (state)
            {
                case Subject2CalculationsEnum.Indeterminate:
                    string ftIndeterminate = Utils.LocText(Resources.FeatureTree_AttrIndeterminate, TextSource.Braverio);
                    return !IsModified ? ftIndeterminate : string.Format(Utils.LocText(Resources.FeatureTree_AttrLoadTypeModified, TextSource.Braverio), ftIndeterminate);
                case Subject2CalculationsEnum.Calculated:
                    string ftCalculated = Utils.LocText(Resources.FeatureTree_AttrCalc, TextSource.Braverio);
                    return !IsModified ? ftCalculated : string.Format(Utils.LocText(Resources.FeatureTree_AttrLoadTypeModified, TextSource.Braverio), ftCalculated);
                case Subject2CalculationsEnum.NotCalculated:
                    string ftNotCalculated = Utils.LocText(Resources.FeatureTree_AttrCalcNot, TextSource.Braverio);
                    return !IsModified ? ftNotCalculated : string.Format(Utils.LocText(Resources.FeatureTree_AttrLoadTypeModified, TextSource.Braverio), ftNotCalculated);
                case Subject2CalculationsEnum.CalculatedByVar:
                    string ftCalculatedByVar = Utils.LocText(Resources.FeatureTree_AttrCalcByVar, TextSource.Braverio);
                    return !IsModified ? ftCalculatedByVar : string.Format(Utils.LocText(Resources.FeatureTree_AttrLoadTypeModified, TextSource.Braverio), ftCalculatedByVar);
                case Subject2CalculationsEnum.NotCalculatedByVar:
                    string ftNotCalculatedByVar = Utils.LocText(Resources.FeatureTree_AttrCalcNotByVar, TextSource.Braverio);
                    return !IsModified ? ftNotCalculatedByVar : string.Format(Utils.LocText(Resources.FeatureTree_AttrLoadTypeModified, TextSource.Braverio), ftNotCalculatedByVar);
                case Subject2CalculationsEnum.InheritedCalculated:
                    string ftInheritedCalculated = Utils.LocText(Resources.FeatureTree_AttrInheritedCalc, TextSource.Braverio);
                    return !IsModified ? ftInheritedCalculated : string.Format(Utils.LocText(Resources.FeatureTree_AttrLoadTypeModified, TextSource.Braverio), ftInheritedCalculated);
                case Subject2CalculationsEnum.InheritedNotCalculated:
                    string ftInheritedNotCalculated = Utils.LocText(Resources.FeatureTree_AttrInheritedCalcNot, TextSource.Braverio);
                    return !IsModified ? ftInheritedNotCalculated : string.Format(Utils.LocText(Resources.FeatureTree_AttrLoadTypeModified, TextSource.Braverio), ftInheritedNotCalculated);
                case Subject2CalculationsEnum.Inherited:
                    string ftInherited = Utils.LocText(Resources.FeatureTree_AttrInherited, TextSource.Braverio);
                    return !IsModified ? ftInherited : String.Format(Utils.LocText(Resources.FeatureTree_AttrLoadTypeModified, TextSource.Braverio), ftInherited);
                case Subject2CalculationsEnum.Undefined:
                default:
                    return null;
            }
        }

        /// <summary>
        /// For CalculatedByVar and NotCalculatedByVar the popup offers only the go-to-variable
        /// command. Every other state returns the live StatesMenu collection, so later MenuStateAdd
        /// calls appear in it.
        /// </summary>
        internal IEnumerable GetExtendedMenu()
        {
            if (this.EnumValue == (uint)Subject2CalculationsEnum.CalculatedByVar || this.EnumValue == (uint)Subject2CalculationsEnum.NotCalculatedByVar)
                return new MenuItem[] { _gotoVarItem };
            else
                return StatesMenu;
        }
    }
}
