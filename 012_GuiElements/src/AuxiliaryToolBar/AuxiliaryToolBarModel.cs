/*
 * Holds the models behind the auxiliary toolbar's entries. AuxCmdItemModel carries an icon glyph,
 * an icon font and a button type, and it is the base for link and separator entries.
 * AuxSplitCmdModel is separate: it pairs a header and icon with a menu item list. TEST_AuxModel
 * fills a data context's bottom toolbar items with a fixed set of command buttons.
 */
using System;
using System.Windows;
using System.Windows.Media;
using GuiElements.ApplicationModels;
using GuiElements.Commands;
using GuiElements.Common.Models;
using GuiElements.UIControls;

namespace GuiElements.AuxiliaryToolBar {
    public class AuxCmdItemModel : StateAwareModel {
        private ButtonTypeEnum _buttonType;
        private string _icon;
        private FontFamily _iconFont;

        /// <summary>
        /// New items start as Check buttons with an empty CommandParams, so Command holds an object
        /// until a caller replaces it.
        /// </summary>
        public AuxCmdItemModel() {
            ButtonType = ButtonTypeEnum.Check;
            Command = new CommandParams();
        }


        public string IconSymbol {
            get { return _icon; }
            set {
                if (value != _icon) {
                    _icon = value;
                    NotifyPropertyChanged("IconSymbol");
                }
            }
        }
        public FontFamily IconFont {
            get { return _iconFont; }
            set {
                // A null font, or one with an empty Source, is silently ignored: the previous font
                // stays and no change is announced.
                if (value != null && _iconFont != value && !string.IsNullOrEmpty(value.Source)) {
                    _iconFont = value;
                    NotifyPropertyChanged("IconFont");
                }
            }
        }
        public ButtonTypeEnum ButtonType {
            get { return _buttonType; }
            set {
                if (_buttonType != value) {
                    _buttonType = value;
                    NotifyPropertyChanged("ButtonType");

                }
            }
        }

    }
    public class AuxLinkModel : AuxCmdItemModel {
        /// <summary>
        /// Text is a plain auto-property with no change notification, so bindings only see the
        /// value present when they first read it.
        /// </summary>
        public string Text { get; set; }
    }
    public class AuxSeparatorModel : AuxCmdItemModel {

    }
    public class AuxSplitCmdModel : BaseModel {
        /// <summary>
        /// The collection is created once and never replaced, so MenuItems returns the same
        /// instance for the model's lifetime. Clear and Add reach bindings through the collection's
        /// own change events rather than a property notification.
        /// </summary>
        private readonly System.Collections.ObjectModel.ObservableCollection<MenuItem> _items;
        private string _header;
        private string _icon;

        public AuxSplitCmdModel() {
            _items = new System.Collections.ObjectModel.ObservableCollection<MenuItem>();
        }

        public string Header {
            get { return _header; }
            set {
                if (_header != value) {
                    _header = value;
                    NotifyPropertyChanged("Header");
                }
            }
        }
        public string IconSymbol {
            get { return _icon; }
            set {
                if (value != _icon) {
                    _icon = value;
                    NotifyPropertyChanged("IconSymbol");
                }
            }
        }
        public System.Collections.ObjectModel.ObservableCollection<MenuItem> MenuItems {
            get { return _items; }
        }
        public void Clear() {
            _items.Clear();
        }
        public void Add(MenuItem item) {
            _items.Add(item);
        }
    }

    static class TEST_AuxModel {
        public static void CreateAuxToolbar(DataContext newDc) {
            // Adds five entries in order: wrench, settings, info, help and exit. Each glyph is
            // built by treating an IconsEnum value as a code point and converting it to a string.
            newDc.AuxiliaryToolBarModel.BottomItems.Add(new AuxCmdItemModel() { IconSymbol = Char.ConvertFromUtf32((int)IconsEnum.Wrench), Command = new WmCommandParams(APP_COMMANDS.SHOW_USERCONTROLS) });
            // Only the settings entry starts checked.
            newDc.AuxiliaryToolBarModel.BottomItems.Add(new AuxCmdItemModel() { IconSymbol = Char.ConvertFromUtf32((int)IconsEnum.Settings), Command = new WmCommandParams(APP_COMMANDS.SHOW_APPSETTINGS), IsChecked = true });
            newDc.AuxiliaryToolBarModel.BottomItems.Add(new AuxCmdItemModel() { IconSymbol = Char.ConvertFromUtf32((int)IconsEnum.Info), Command = new WmCommandParams(APP_COMMANDS.SHOW_APPINFO) });
            newDc.AuxiliaryToolBarModel.BottomItems.Add(new AuxCmdItemModel() { IconSymbol = Char.ConvertFromUtf32((int)IconsEnum.QuestionCircle), Command = new WmCommandParams(APP_COMMANDS.SHOW_HELP) });
            newDc.AuxiliaryToolBarModel.BottomItems.Add(new AuxCmdItemModel() { IconSymbol = Char.ConvertFromUtf32((int)IconsEnum.Exit), Command = new WmCommandParams(APP_COMMANDS.CLOSE_APP) });
        }
    }
}
