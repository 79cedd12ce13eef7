/*
 * Models a combo button on the quick panel. Each added command description becomes a combo-style
 * menu item that sends WM_COMMAND with the description's real command id. The button shows one
 * current item at a time. That item is chosen on the first Add, again when the current item is no
 * longer in MenuItems, and whenever an item's IsChecked turns true. All of these paths go through
 * SetCurrentCommand, which copies the item's icon, command and a tooltip built from its localized
 * header onto the button. The empty subclass at the end reuses this behaviour unchanged.
 */
using System.ComponentModel;
using System.Linq;
using GuiElements.Commands;
using GuiElements.Common;
using GuiElements.Common.Models;
using GuiElements.Localization;
using GuiElements.UIControls;
using GuiResources;
using GuiElements.ApplicationModels;

namespace GuiElements.QuickPanel.Model
{
    // Контекст комбо-кнопки в панели быстрого доступа
    public class QuickPanelComboButtonModel : QuickPanelMenuButtonModel
    {
        #region Properties

        /// <summary>
        /// The item whose icon, command and tooltip the button shows; it stays null until the first
        /// Add.
        /// </summary>
        MenuItem _currentItem;

        private string _uid;
        public override string Uid
		{
			get { return _uid; }
			set
            {
                // Notifies only on a real change, so assigning the same uid raises no
                // PropertyChanged.
                if (value != _uid)
                {
                    _uid = value;
                    NotifyPropertyChanged("Uid");
                }
            }
        }

        #endregion
        #region Public Methods

        public override void Add(CommandDescription description)
        {
            var item = new MenuItem()
            {
                Header = Localization.Provider.Utils.LocText(description.Header, @"Braverio"),
                IconSymbol = description.IconSymbol,
                Command = new WmCommandParams(description.RealCommandId),
                CheckStyle = MenuItemStyleEnum.ComboItem,
                ResourceId = description.Id
            };
            MenuItems.Add(item);

            // This subscription lets checking an entry in the drop-down switch the button's
            // current command.
            item.PropertyChanged += ItemModel_PropertyChanged;

            // The first added item becomes current. Later additions leave the current item alone
            // unless it has been removed from MenuItems.
            if (_currentItem == null || !MenuItems.Contains(_currentItem))
                SetCurrentCommand(item.Command);
        }

        void ItemModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsChecked")
            {
                MenuItem model = sender as MenuItem;
                if (model != null && model.IsChecked)
                    SetCurrentCommand(model.Command);
            }
        }

        public void SetCurrentCommand(CommandParams commandParams)
        {
            // Matches the item whose Command is == to the given parameters. If nothing matches, or
            // the match is already current, the button is left unchanged.
            MenuItem item = MenuItems.FirstOrDefault(n => n.Command == commandParams);
            if (item != null && (ReferenceEquals(item, _currentItem) == false))
            {
                _currentItem = item;
                ToolTipDefinition = _currentItem.ToolTipDefinition;
                IconSymbol = _currentItem.IconSymbol;
                Command = _currentItem.Command;
                ToolTipDefinition = new ToolTipDefinition(Localization.Provider.Utils.LocText(_currentItem.Header, @"Braverio"), string.Empty, _currentItem.ResourceId);
            }
        }

        public override System.Collections.Generic.IEnumerable<IStateAware> GetChildStateAwareModels()
        {
            // Exposes the menu items as the child state-aware models.
            return MenuItems.Cast<IStateAware>();
        }

        #endregion
    }

    /// <summary>
    /// Специальная кнопка, обрабатывающая комбо-кнопки
    /// </summary>
    public class QuickPanelComboSplitButtonModel : QuickPanelComboButtonModel
    {
    }
}
