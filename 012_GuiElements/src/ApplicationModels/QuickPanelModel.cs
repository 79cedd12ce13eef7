/*
 * Holds the ordered entries of the quick access panel, such as buttons, separators and mode
 * groups, in one observable collection, so bound views see each Add and Clear. Entries come either
 * as ready models or as command descriptions that are turned into font buttons. The typed lookups
 * scan the list and return the first match or null, and menu buttons are also searched inside mode
 * groups. A private pass sets separator visibility so that runs of hidden entries leave no doubled
 * or dangling separators.
 */
using GuiElements.Commands;
using GuiElements.Common;
using GuiElements.Common.Models;
using GuiElements.Panels.Model;
using GuiElements.QuickPanel.Model;
using GuiElements.ToolBarElements;
using GuiElements.UIControls;
using GuiUtils;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace GuiElements.ApplicationModels
{
    public class QuickPanelModel : BaseModel, IQuickPanelCollection
    {
        /// <summary>
        /// Readonly, so the instance exposed through Items stays the same for the model's lifetime;
        /// Clear empties it rather than replacing it.
        /// </summary>
        private readonly ObservableCollection<BaseModel> _items;
        private ProcessAdditionalButtonsModel _processAdditionalButtonsModel;
        public QuickPanelModel()
        {
            _items = new ObservableCollection<BaseModel>();
        }

        /// <summary>
        /// кнопки и разделители панели быстрого доступа
        /// </summary>
        public ObservableCollection<BaseModel> Items
        {
            get { return _items; }
        }

        /// <summary>
        /// Зарегистрировать кнопку
        /// </summary>
        /// <param name="obj"></param>
        public void Add(BaseModel obj)
        {
            _items.Add(obj);
        }

        /// <summary>
        /// Зарегистрировать кнопку по описанию команды
        /// </summary>
        /// <param name="description"></param>
        public void Add(global::GuiResources.CommandDescription description)
        {
            // The command is built from RealCommandId, while the tooltip gets the localized header
            // and description.Id.
            var definition = new FontButtonModel
            {
                Command = new WmCommandParams(description.RealCommandId),
                IconSymbol = description.IconSymbol,
                ButtonType = ButtonTypeEnum.Check,
                ToolTipDefinition = new ToolTipDefinition(Localization.Provider.Utils.LocText(description.Header, @"Braverio"), string.Empty, description.Id),
                HideDisabled = description.HideDisabledInQuickPanel
            };
            // Both Add overloads end here, so they append to the same collection in call order.
            Add(definition);
        }

        /// <summary>
        /// Очистить все
        /// </summary>
        public void Clear()
        {
            _items.Clear();
        }

        /// <summary>
        /// Returns null when no entry of this type exists, and the earliest one when several were
        /// added.
        /// </summary>
        public QuickPanelOrientationModel GetOrientationButton()
        {
            return Items.OfType<QuickPanelOrientationModel>().FirstOrDefault();
        }

        public QuickPanelCoordModel GetCoordinate()
        {
            return Items.OfType<QuickPanelCoordModel>().FirstOrDefault();
        }

        public ToolBarComboModel GetNumericComboBox(uint id)
        {
            // Entries sharing an id resolve to the earliest one in the list.
            return Items.OfType<ToolBarComboModel>().FirstOrDefault(n => n.Id == id);
        }

        public QuiPCoordSysModel GetCoordinateSystemButton()
        {
            return Items.OfType<QuiPCoordSysModel>().FirstOrDefault();
        }

        public QuickPanelMenuButtonModel GetMenuButton(uint id)
        {
            // Top-level buttons are matched on their command's WParam and win over a nested button
            // with the same id.
            var result = Items.OfType<QuickPanelMenuButtonModel>().FirstOrDefault(n => n.Command.WParam == id);
            if (result == null)
            {
                // Falls back to each mode group in list order, and the first group that finds the
                // id wins.
                foreach(var mode in Items.OfType<QuickPanelModeModel>())
                {
                    result = mode.GetMenuButton(id);
                    if (result != null)
                        break;
                }
            }

            return result;
        }

        public ProcessAdditionalButtonsModel ProcessAdditionalButtonsModel 
        {
            get { return _processAdditionalButtonsModel; }
            set
            {
                // Notifies only when a different value is set, so assigning the same value again
                // raises nothing.
                if (_processAdditionalButtonsModel != value)
                {
                    _processAdditionalButtonsModel = value;
                    NotifyPropertyChanged(@"ProcessAdditionalButtonsModel");
                }
            }
        }

        /// <summary>
        /// Walks the list once and shows a separator only when a visible entry has appeared since
        /// the previous separator.
        /// </summary>
        private void ManageSeparatorsVisibility()
        {
            Separator previous = null;
            var hasVisibleItems = false;
            for (var i = 0; i < _items.Count; i++)
            {
                var item = _items[i] as IStateAware;
                if (item is Separator)
                {
                    // A separator at either end of the list is always collapsed.
                    if (i == 0 || i == _items.Count-1)
                    {
                        item.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        // previous remembers the last separator shown, so the end of the pass can
                        // recheck whether anything visible follows it.
                        if (hasVisibleItems)
                        {
                            item.Visibility = Visibility.Visible;
                            previous = item as Separator;
                        }
                        else
                        {                            
                            item.Visibility = Visibility.Collapsed;
                            previous = null;
                        }
                            
                        // Starts a new run, so the next separator looks only at the entries after
                        // this one.
                        hasVisibleItems = false;
                    }
                }
                else
                if (item is QuickPanelModeModel)
                {
                    var modeItem = item as QuickPanelModeModel;
                    // A mode group first counts by its own visibility.
                    hasVisibleItems |= item.Visibility == Visibility.Visible; 
                    // When a group is checked, its nested items get the same separator rule as the
                    // top level.
                    if (modeItem.IsChecked)
                    {
                        Separator prevRevItem = null;
                        var hasVisibleRevItems = false;
                        foreach (IStateAware revItem in modeItem.Items)
                        {
                            if (revItem is Separator)
                            {
                                if (hasVisibleRevItems)
                                {
                                    revItem.Visibility = Visibility.Visible;
                                    prevRevItem = revItem as Separator;
                                }
                                else
                                {
                                    revItem.Visibility = Visibility.Collapsed;
                                    prevRevItem = null;
                                }
                                hasVisibleRevItems = false;
                            }
                            else
                            {
                                hasVisibleRevItems |= revItem.Visibility == Visibility.Visible;
                            }
                        }
                        // If a nested separator was shown, only the nested items after it decide
                        // the run. For example, nested [X visible, Sep, Y collapsed] sets
                        // hasVisibleItems to false.
                        if (prevRevItem != null)
                            hasVisibleItems = hasVisibleRevItems;
                    }
                }
                else
                {
                    hasVisibleItems |= item.Visibility == Visibility.Visible; 
                }
            }

            // Example: [A visible, Sep, B collapsed] shows Sep during the loop, and it is
            // collapsed here because nothing visible follows it.
            if (previous != null)
                previous.Visibility = hasVisibleItems ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
