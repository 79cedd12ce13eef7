/*
 * Model for a dialog list entry that shows a connection state with a toggle link and, for
 * application connections, a popup menu of alternative actions. One constructor handles component
 * states and the other handles application states. Each constructor picks a glyph, a localized
 * state text, a link caption and a link colour; the application one also sets the command's LParam
 * and fills the menu. The display properties are plain auto-properties set during construction, so
 * later assignments to them raise no change notifications.
 */
using System.Collections.ObjectModel;
using System.Windows;
using GuiElements.Commands;
using GuiElements.Common.Models;
using GuiElements.Localization.Provider;
using GuiElements.Properties;
using GuiElements.UIControls;

namespace GuiElements.Dialogs.CustomDialogs
{
    using Utils = GuiElements.Localization.Provider.Utils;
    public class OnOffButtonLCItemModel : StateAwareModel, ILCItem
    {
        /// <summary>
        /// Because the field is readonly, MenuItems always hands out this one instance. It stays
        /// empty unless the application-state constructor adds entries.
        /// </summary>
        readonly ObservableCollection<MenuItem> _menuItems = new ObservableCollection<MenuItem>();
        /// <summary>
        /// Component states only set display values: the command's LParam is left as supplied and
        /// no menu items are added. Any other state value leaves the glyph and the texts null.
        /// </summary>
        public OnOffButtonLCItemModel(ComponentConnectState state, CommandParams command)
        {
            Command = command;

            switch (state)
            {
                case ComponentConnectState.Connect:
                    // Component Connect uses the same glyph and red colour as application Connect,
                    // but its link offers Disconnect instead of Suspend.
                    CurrentStateGlyph = char.ConvertFromUtf32(0XF6C1);
                    CurrentStateText = Utils.LocText(Resources.Dialog_Connected, "Braverio");
                    LinkText = Utils.LocText(Resources.Dialog_Disconnect, "Braverio");
                    LinkColor = LinkThemeEnum.Red;
                    break;
                case ComponentConnectState.Disconnect:
                    CurrentStateGlyph = char.ConvertFromUtf32(0XF6C0);
                    CurrentStateText = Utils.LocText(Resources.Dialog_Disconnected, "Braverio");
                    LinkText = Utils.LocText(Resources.Dialog_Connect, "Braverio");
                    LinkColor = LinkThemeEnum.Green;
                    break;
            }
        }

        public OnOffButtonLCItemModel(AppConnectState state, CommandParams command)
        {
            // Command is assigned before the switch because the cases write Command.LParam and
            // copy Command.WParam and MessageTargetType into the menu commands.
            Command = command;

            switch (state)
            {
                // When the application is connected, the link suspends and LParam is set to
                // Suspend. The menu offers Suspend and Disconnect, each with a new CommandParams
                // that copies WParam and MessageTargetType from the main command and differs only
                // in LParam.
                case AppConnectState.Connect:
                    CurrentStateGlyph = char.ConvertFromUtf32(0XF6C1);
                    CurrentStateText = Utils.LocText(Resources.Dialog_Connected, "Braverio");
                    LinkText = Utils.LocText(Resources.Dialog_Suspend, "Braverio");
                    LinkColor = LinkThemeEnum.Red;
                    // With this value, a link click sends the same action as the first menu entry.
                    Command.LParam = (long)CommandParams.ConnectType.Suspend;
                    _menuItems.Add(new Common.Models.MenuItem
                    {
                        Header = Utils.LocText(Resources.Dialog_Suspend, "Braverio"),
                        Command = new CommandParams
                        {
                            WParam = Command.WParam,
                            LParam = (long)CommandParams.ConnectType.Suspend,
                            MessageTargetType = Command.MessageTargetType
                        }
                    });

                    _menuItems.Add(new Common.Models.MenuItem
                    {
                        Header = Utils.LocText(Resources.Dialog_Disconnect, "Braverio"),
                        Command = new CommandParams
                        {
                            WParam = Command.WParam,
                            LParam = (long)CommandParams.ConnectType.Disconnect,
                            MessageTargetType = Command.MessageTargetType
                        }
                    });
                    break;
                // A disconnected application gets only the link, set to connect, and no menu
                // entries.
                case AppConnectState.Disconnect:
                    CurrentStateGlyph = char.ConvertFromUtf32(0XF6C0);
                    CurrentStateText = Utils.LocText(Resources.Dialog_Disconnected, "Braverio");
                    LinkText = Utils.LocText(Resources.Dialog_Connect, "Braverio");
                    LinkColor = LinkThemeEnum.Green;
                    Command.LParam = (long)CommandParams.ConnectType.Connect;
                    break;
                // Suspended reuses the disconnected glyph and the green colour, but the link
                // resumes by sending Connect. The menu offers Resume, which also sends Connect, or
                // Disconnect.
                case AppConnectState.Suspend:
                    CurrentStateGlyph = char.ConvertFromUtf32(0XF6C0);
                    LinkText = Utils.LocText(Resources.Dialog_Resume, "Braverio");
                    CurrentStateText = Utils.LocText(Resources.Dialog_Suspended, "Braverio");
                    LinkColor = LinkThemeEnum.Green;
                    Command.LParam = (long)CommandParams.ConnectType.Connect;
                    _menuItems.Add(new Common.Models.MenuItem
                    {
                        Header = Utils.LocText(Resources.Dialog_Resume, "Braverio"),
                        Command = new CommandParams
                        {
                            WParam = Command.WParam,
                            LParam = (long)CommandParams.ConnectType.Connect,
                            MessageTargetType = Command.MessageTargetType
                        }
                    });
                    _menuItems.Add(new Common.Models.MenuItem
                    {
                        Header = Utils.LocText(Resources.Dialog_Disconnect, "Braverio"),
                        Command = new CommandParams
                        {
                            WParam = Command.WParam,
                            LParam = (long)CommandParams.ConnectType.Disconnect,
                            MessageTargetType = Command.MessageTargetType
                        }
                    });
                    break;
            }
        }

        /// <summary>
        /// Символ состояния
        /// </summary>
        public string CurrentStateGlyph { get; set; }
        /// <summary>
        /// Состояние
        /// </summary>
        public string CurrentStateText { get; set; }
        /// <summary>
        /// Ссылка
        /// </summary>
        public string LinkText { get; set; }
        /// <summary>
        /// Цвет ссылки
        /// </summary>
        public LinkThemeEnum LinkColor { get; set; }
        /// <summary>
        /// Пункты всплывающего меню
        /// </summary>
        public ObservableCollection<MenuItem> MenuItems
        {
            get
            {
                return _menuItems;
            }
        }

        public int TestIndex { get; set; }

        public virtual LCItemType GetItemType() { return LCItemType.TurnOnOff; }
    }
}
