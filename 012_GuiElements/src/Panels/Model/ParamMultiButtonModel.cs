/*
 * Keeps a row of button models for a multi-button parameter. It builds them from command
 * descriptions in ResourcesManager, looked up by resource id, by command id and application id, or
 * by a whole command group. Every build path ends in AddButton(BaseButtonModel), which stamps the
 * shared ButtonsType onto the button. For radio buttons it also refreshes SubHeader from the first
 * checked button and watches the button so later checks keep SubHeader current. Buttons are found
 * again by their command's LParam, and SetChecked, SetValue, SetEnable and the other lookups all
 * match on it. For radio types, SetChecked and SetValue run ClearValue before checking a button
 * unless IsLoaded is set; ClearValue unchecks every button and resets SubHeader.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using GuiElements.Commands;
using GuiElements.Common.Models;
using GuiElements.UIControls;
using GuiElements.Utils;
using GuiResources;

namespace GuiElements.Panels.Model
{
    /// <summary>
    /// Класс ParamMultiButtonModel - модель и одновременно хранилище контролов ParamMultiButtonControl
    /// </summary>
    public class ParamMultiButtonModel : ParameterControlModel
    {
        /// <summary>
        /// Button models in display order. The field is readonly, so bindings to Items always see
        /// the same collection, and FillButtons clears it in place.
        /// </summary>
        private readonly ObservableCollection<BaseButtonModel> _items;
        private bool _isLoaded;

        public ParamMultiButtonModel()
        {
            _items = new ObservableCollection<BaseButtonModel>();
            HeaderVerticalAlignment = System.Windows.VerticalAlignment.Center;
        }

        public ObservableCollection<BaseButtonModel> Items
        {
            get { return _items; }
        }

        /// <summary>
        /// This type is copied onto each button as it is added. Changing it later does not update
        /// buttons already in Items, and only buttons added while it is Radio get watched for
        /// IsChecked changes.
        /// </summary>
        public ButtonTypeEnum ButtonsType { get; set; }

        /// <summary>
        /// Добавляет кнопки из специального класса BaseButtonModel с последующей настройкой
        /// </summary>
        /// <param name="item">Экземпляр кнопки</param>
        public void AddButton(BaseButtonModel item)
        {
            // A null item is ignored without any error.
            if (item != null)
            {
                item.ButtonType = ButtonsType;
                _items.Add(item);
                if (ButtonsType == ButtonTypeEnum.Radio)
                {
                    // SubHeader is refreshed right after the add, so a button that arrives already
                    // checked sets the subheader at once.
                    SetSubHeader();
                    // Only radio buttons are watched, so only they keep SubHeader in step with the
                    // checked button.
                    item.PropertyChanged += Item_PropertyChanged;
                }
            }
        }

        /// <summary>
        /// Добавляет кнопки из описаний команд из централизованной библиотеки
        /// </summary>
        /// <param name="resId">Идентифкатор кнопки</param>
        /// <param name="command">Команда</param>
        public void AddButton(string resId, CommandParams command)
        {
           // An unknown resId gives a null description, and nothing is added. The header text is
           // localized under the fixed application key passed to LocText.
           CommandDescription commandDescription = ResourcesManager.ResourcesData.GetCommand(resId);
           if (commandDescription != null)
            {
                FontButtonModel button = new FontButtonModel
                {
                    Header = GuiElements.Localization.Provider.Utils.LocText(commandDescription.Header, "Braverio"),
                    IconSymbol = commandDescription.IconSymbol,
                    Command = command
                };

                AddButton(button);
            }
        }

        /// <summary>
        /// Добавление кнопки из централизованной библиотеки с указанием предполагаемой команды
        /// </summary>
        /// <param name="resId">Идентифкатор кнопки</param>
        /// <param name="messageType">На этом этапе только Process</param>
        public void AddButton(string resId, MultiButtonMessageEnum messageType)
        {
            CommandDescription commandDescription = ResourcesManager.ResourcesData.GetCommand(resId);
            if (commandDescription != null)
            {
                FontButtonModel button = new FontButtonModel
                {
                    Header = GuiElements.Localization.Provider.Utils.LocText(commandDescription.Header, "Braverio"),
                    IconSymbol = commandDescription.IconSymbol
                };

                // Only Process assigns a command here; any other message type leaves Command
                // unset.
                if (messageType == MultiButtonMessageEnum.Process)
                {
                    // The command carries the NEW_VALUE message, this model's Id, and the real
                    // command id cast to int.
                    button.Command = new ProcessCommandParams(ProcessMessages.NEW_VALUE, this.Id, (int)commandDescription.RealCommandId);
                }

                AddButton(button);
            }
        }

        /// <summary>
        /// Returns true only when a description was found and a button was added; false means Items
        /// is unchanged. A null or empty appId falls back to the same fixed key that is used for
        /// localization.
        /// </summary>
        public bool AddButton(UInt32 cmdId, String appId, MultiButtonMessageEnum messageType)
        {
            bool res = false;
            if (String.IsNullOrEmpty(appId))
            {
                appId = "Braverio";
            }
            CommandDescription commandDescription = ResourcesManager.ResourcesData.GetCommandDescription(cmdId, appId);
            if (commandDescription != null)
            {
                FontButtonModel button = new FontButtonModel
                {
                    Header = GuiElements.Localization.Provider.Utils.LocText(commandDescription.Header, "Braverio"),
                    IconSymbol = commandDescription.IconSymbol,
                    IconFont = AppFontsFamilyUtil.CreateMonochrome(commandDescription),
                };

                // This overload does not handle Process, so only Application and WmCommand assign
                // a Command.
                if (messageType == MultiButtonMessageEnum.Application)
                {
                    button.Command = new AppCommandParams(commandDescription.RealCommandId, appId);
                }
                else if (messageType == MultiButtonMessageEnum.WmCommand)
                {
                    button.Command = new WmCommandParams(commandDescription.RealCommandId);
                }

                AddButton(button);
                res = true;
            }

            return res;
        }

        /// <summary>
        /// Заполняет кпопки по указанному идентификатору группы кнопок с проверкой через фильтр, содержащий Id кнопок для добавления
        /// </summary>
        /// <param name="resId">Идентифкатор группы кнопок</param>
        /// <param name="filter">Фильтр, содержащий Id кнопок для добавления</param>
        /// <param name="messageType">Тип сообщения кнопок</param>
        public void FillButtons(string resId, List<int> filter, MultiButtonMessageEnum messageType)
        {
            // The collection is emptied first, even when the group id turns out to be unknown, so
            // repeated calls replace the buttons rather than append to them.
            _items.Clear();
            CommandsGroup commandsGroup = ResourcesManager.ResourcesData.GetCommandsGroup(resId);
            if(commandsGroup != null)
            {
                foreach (var item in commandsGroup.Items)
                {
                    CommandDescription commandDescription = ResourcesManager.ResourcesData.GetCommand(item);
                    if (commandDescription != null)
                    {
                        // A null filter admits every command. Otherwise the real command id must
                        // be in the list; for example, filter {5} keeps only the command whose
                        // RealCommandId is 5.
                        if (filter == null || filter.Contains((int)commandDescription.RealCommandId))
                        {
                            FontButtonModel button = new FontButtonModel
                            {
                                Header = GuiElements.Localization.Provider.Utils.LocText(commandDescription.Header, "Braverio"),
                                IconSymbol = commandDescription.IconSymbol
                            };

                            if (messageType == MultiButtonMessageEnum.Process)
                            {
                                button.Command = new ProcessCommandParams(ProcessMessages.NEW_VALUE, this.Id, (int)commandDescription.RealCommandId);
                            }
                            else if(messageType == MultiButtonMessageEnum.WmCommand)
                            {
                                button.Command = new WmCommandParams(commandDescription.RealCommandId);
                            }

                            AddButton(button);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copies Id and Header from the source model, then adds its AdditionalButtons by position.
        /// Here the filter holds indexes, not command ids: {0, 2} adds the first and third buttons,
        /// and an empty filter adds them all. The filter must not be null, because Count is read
        /// from it directly.
        /// </summary>
        public void AssignParamAdditionalButtons(ParameterControlModel additionalButtonsControl, List<Int32> filter)
        {
            Id = additionalButtonsControl.Id;
            Header = additionalButtonsControl.Header;
            for (int i = 0; i < additionalButtonsControl.AdditionalButtons.Count; i++)
            {
                if (filter.Count <= 0 || filter.Contains(i))
                {
                    AddButton(additionalButtonsControl.AdditionalButtons[i]);
                }
            }
        }

        public void SetChecked(UInt32 buttonId, Boolean state)
        {
            // Matches the first button whose command LParam equals buttonId; an unknown id is
            // ignored.
            var button = _items.FirstOrDefault(n => n.Command.LParam == buttonId);
            if (button != null)
            {
                // When a radio button is checked while the model is not loaded, all buttons are
                // unchecked first so that only this one ends up checked. Unchecking (state false)
                // never touches the others.
                if ((ButtonsType == ButtonTypeEnum.Radio) & state & (!IsLoaded))
                {
                    ClearValue();
                }
                button.IsChecked = state;
            }
        }

        public void UncheckAll()
        {
            // Unlike ClearValue, this leaves SubHeader as it was.
            foreach (var btn in _items)
            {
                btn.IsChecked = false;
            }
        }

        /// <summary>
        /// Returns false both for an unchecked button and for an id that matches no button.
        /// </summary>
        public Boolean IsChecked(UInt32 buttonId)
        {
            Boolean result = false;
            var button = _items.FirstOrDefault(n => n.Command.LParam == buttonId);
            if (button != null)
            {
                result = button.IsChecked;
            }
            return result;
        }

        public void SetEnable(UInt32 buttonId, Boolean state)
        {
            var button = _items.FirstOrDefault(n => n.Command.LParam == buttonId);
            if (button != null)
            {
                button.IsEnabled = state;
            }
        }

        public void SetVisibile(UInt32 buttonId, Boolean isVisible)
        {
            var button = _items.FirstOrDefault(n => n.Command.LParam == buttonId);
            if (button != null)
            {
                // A hidden button is collapsed, so it gives up its space instead of leaving a gap.
                button.Visibility = isVisible ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Returns false for an unknown id as well as for a disabled button.
        /// </summary>
        public Boolean IsEnable(UInt32 buttonId)
        {
            Boolean result = false;
            var button = _items.FirstOrDefault(n => n.Command.LParam == buttonId);
            if (button != null)
            {
                result = button.IsEnabled;
            }
            return result;
        }

        public void SetValue(uint id)
        {
            var button = _items.FirstOrDefault(n => n.Command.LParam == id);
            if (button != null)
            {
                // For radio types, the matching button becomes checked, and the others are cleared
                // first unless IsLoaded is set. Any other type toggles the button, so two calls
                // with the same id restore its original state.
                if (ButtonsType == ButtonTypeEnum.Radio)
                {
                    if (!IsLoaded)
                    {
                        ClearValue();
                    }
                    button.IsChecked = true;
                }
                else
                {
                    button.IsChecked = !button.IsChecked;
                }
            }
        }

        public override void ClearValue()
        {
            // SubHeader is reset before the buttons are unchecked. The IsChecked changes then call
            // SetSubHeader for radio buttons, which finds none checked and leaves SubHeader null.
            SubHeader = null;
            foreach (var btn in _items)
            {
                btn.IsChecked = false;
            }
        }

        /// <summary>
        /// When true, radio checks made through SetChecked and SetValue do not clear the other
        /// buttons first.
        /// </summary>
        internal bool IsLoaded
        {
            get { return _isLoaded; }
            set { _isLoaded = value; }
        }

        private void Item_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only IsChecked changes matter here; any other property change on a button is
            // ignored.
            if (string.CompareOrdinal(e.PropertyName, "IsChecked") == 0)
            {
                SetSubHeader();
            }
        }

        private void SetSubHeader()
        {
            // Takes the first checked button in collection order. If none is checked, the current
            // SubHeader is kept rather than cleared.
            var selectedBtn = _items.FirstOrDefault(n => n.IsChecked);
            if (selectedBtn != null)
            {
                SubHeader = selectedBtn.Header;
            }
        }
    }
}
