using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Xml.Serialization;
using GuiElements.AuxiliaryToolBar;
using GuiElements.Common;
using GuiElements.Common.Models;
using GuiElements.Commands;
using GuiElements.ContextPanel;
using GuiElements.Localization.Provider;
using GuiResources;
using MenuItem = GuiElements.Common.Models.MenuItem;

namespace GuiElements.ApplicationModels
{
    public class AuxiliaryToolBarModel : BaseModel, ILayoutObject
    {
        /// <summary>
        ///     Коллекция элементов тулбара, размещаемых в верхней гребенке. Может содержать
        ///     AuxCmdItemModel, AuxSplitCmdModel, AuxSeparatorModel, ContextPanelImageComboModel
        /// </summary>
        private readonly ObservableCollection<BaseModel> _topItems;

        /// <summary>
        ///     Коллекция элементов тулбара, размещаемых в нижней гребенке. Может содержать
        ///     AuxCmdItemModel, AuxLinkModel, AuxSplitCmdModel, AuxSeparatorModel, ContextPanelImageComboModel
        /// </summary>
        private readonly ObservableCollection<BaseModel> _bottomItems;

        /// <summary>
        /// Команда вызова меню создания объектов
        /// </summary>
        private readonly CommandParams _createButtonCommand;

        /// <summary>
        /// Команда вызова меню прерывания команды
        /// </summary>
        private readonly CommandParams _stopButtonCommand;

        /// <summary>
        ///     Идентификатор объекта размещения
        /// </summary>
        private string _layoutObjectID;

        /// <summary>
        ///     Параметры размещения, заданные пользователем
        /// </summary>
        private LayoutParameters _customLayoutParameters;

        /// <summary>
        ///     Параметры размещения по умолчанию (заданные наследниками)
        /// </summary>
        private LayoutParameters _defaultLayoutParameters;

        /// <summary>
        ///     конструктор
        /// </summary>
        public AuxiliaryToolBarModel()
        {
            _topItems = new ObservableCollection<BaseModel>();
            _bottomItems = new ObservableCollection<BaseModel>();
            _createButtonCommand = new WmCommandParams(MainWindowCommands.CREATE_BUTTON);
            _stopButtonCommand = new WmCommandParams(MainWindowCommands.STOP_BUTTON);
            // Default layout object identifier; it can be replaced later through LayoutObjectID.
            _layoutObjectID = "LOBJ_AUX_TOOL_BAR";

            // Default placement is roaming at hub 0, strand 0, with no tab index defined.
            _defaultLayoutParameters = new LayoutParameters
            {
                LayoutDockModern = LayoutDockEnum.Roaming,
                HubIndexModern = 0,
                StrandIndexModern = 0,
                TabIndexModern = LayoutParameters.UndefinedTabIndex
            };
            _customLayoutParameters = new LayoutParameters();

            // Overwrites the empty instance created just above, so after construction both layout
            // fields refer to the same LayoutParameters object; a change made through
            // CustomLayoutParameters also shows in DefaultLayoutParameters until one of them is
            // reassigned.
            _customLayoutParameters = _defaultLayoutParameters;
            // The toolbar counts as available from construction; IsAvailable is not serialized and
            // nothing here raises AvailableChanged when it changes.
            IsAvailable = true;
        }

        /// <summary>
        ///     Коллекция элементов тулбара, размещаемых в верхней гребенке. Может содержать
        ///     AuxCmdItemModel, AuxLinkModel, AuxSplitCmdModel, AuxSeparatorModel, ContextPanelImageComboModel
        /// </summary>
        public ObservableCollection<BaseModel> TopItems => _topItems;

        /// <summary>
        ///     Коллекция элементов тулбара, размещаемых в нижней гребенке. Может содержать
        ///     AuxCmdItemModel, AuxLinkModel, AuxSplitCmdModel, AuxSeparatorModel, ContextPanelImageComboModel
        /// </summary>
        public ObservableCollection<BaseModel> BottomItems => _bottomItems;

        /// <summary>
        /// Команда вызова меню создания объектов
        /// </summary>
        public CommandParams CreateButtonCommand
        {
            // The setter below ignores the value, so the command stays the one built in the
            // constructor for the lifetime of the model; an assignment, such as one made during
            // XML deserialization, is silently dropped.
            get => _createButtonCommand;
            // ReSharper disable once ValueParameterNotUsed
            set { }
        }

        /// <summary>
        /// Команда вызова меню прерывания команды
        /// </summary>
        public CommandParams StopButtonCommand
        {
            // As with the create command, assignments are ignored and the stop command is always
            // the one created in the constructor.
            get => _stopButtonCommand;
            // ReSharper disable once ValueParameterNotUsed
            set { }
        }

        /// <summary>
        /// Событие изменения признака доступности родительского модуля
        /// </summary>
        public event EventHandler AvailableChanged;

        #region ILayuot

        /// <summary>
        ///     Идентификатор окна/группы из LayoutObjectConst
        /// </summary>
        public string LayoutObjectID
        {
            // ReSharper disable once ConvertToAutoPropertyWhenPossible
            get => _layoutObjectID;
            set => _layoutObjectID = value;
        }

        /// <summary>
        ///     Параметры размещения, участвующие в сериализации. Кастомные.
        /// </summary>
        public LayoutParameters CustomLayoutParameters
        {
            get => _customLayoutParameters;
            set => _customLayoutParameters = value;
        }

        /// <summary>
        ///     Параметры размещения по умолчанию (заданные наследниками)
        /// </summary>
        public LayoutParameters DefaultLayoutParameters
        {
            get => _defaultLayoutParameters;
            set
            {
                _defaultLayoutParameters = value;
                // Assigning defaults also resets the custom parameters to that same instance, so
                // any custom placement set earlier is discarded; a derived class that wants a
                // custom layout must set it after the defaults.
                _customLayoutParameters = _defaultLayoutParameters;
            }
        }

        #endregion

        /// <summary>
        /// Each call builds a new control instance, so the caller owns it and repeated calls do not
        /// share a view.
        /// </summary>
        public FrameworkElement ProvideRoamingControl() => new AuxiliaryToolBar.AuxiliaryToolBar();

        public virtual void SerializeVisibility(string docType)
        {
        }

        public virtual void DeserializeVisibility(string docType)
        {
        }
    
        /// <summary>
        /// Always reads false and ignores assignments, so the toolbar is never treated as a
        /// background tab.
        /// </summary>
        public bool IsBackgroundTab
        {
            get => default;
            set { }
        }

        /// <summary>
        ///     Доступен ли данный компонент для использования в пользовательском интерфейсе
        /// </summary>
        [XmlIgnore]
        public bool IsAvailable { get; set; }

        /// <summary>
        ///     Есть ли у компонента признак кастомной доступности (недоступен по умолчанию)
        /// </summary>
        [XmlIgnore]
        public bool IsCustomAvailability
        {
            // Always false, so the toolbar never carries a custom availability flag; assignments
            // are ignored.
            get => false;
            // ReSharper disable once ValueParameterNotUsed
            set { }
        }

        /// <summary>
        ///     Признак синхронной инициализации (окно может по умолчанию быть распахнутым)
        /// </summary>
        [XmlIgnore]
        public virtual bool IsSynchronous => false;

        /// <summary>
        ///     Расширенные данные, которые должны сохраняться при сохранении пользовательского интерфейса
        /// </summary>
        public object[] ExtendedData
        {
            // A new empty array is returned on every read, so the toolbar stores no extended
            // layout data and assigned data is dropped.
            get => new object[0];
            // ReSharper disable once ValueParameterNotUsed
            set { }
        }

        public void Clear()
        {
            // Only the two item rows are emptied; the create and stop commands and the layout
            // settings stay unchanged.
            _topItems.Clear();
            _bottomItems.Clear();
        }

        public void AddTopButtonFromResource(string resId)
        {
            AddButtonFromResource(resId, _topItems);
        }

        public void AddTopButtonsGroupFromResource(string resId)
        {
            AddButtonsGroupFromResource(resId, _topItems);
        }

        public void AddTopLinkFromResource(string resId)
        {
            AddLinkFromResource(resId, _topItems);
        }

        public void AddTopSeparator()
        {
            // Separators have no command, so they are added even when nothing comes before them
            // and can repeat.
            _topItems.Add(new AuxSeparatorModel());
        }

        /// <summary>
        /// Methods without the Top prefix fill the lower row.
        /// </summary>
        public void AddButtonFromResource(string resId)
        {
            AddButtonFromResource(resId, _bottomItems);
        }

        public void AddButtonsGroupFromResource(string resId)
        {
            AddButtonsGroupFromResource(resId, _bottomItems);
        }

        /// <summary>
        /// Добавление в верхний тулбар кнопки с меню, используя зарегистрированные команды
        /// </summary>
        /// <param name="resId">ID группы команд</param>
        /// <param name="header">Заголовок группы</param>
        /// <param name="iconSymbol">Код символа (0xE900)</param>
        public void AddTopMenuButtonFromResource(string resId, string header = null, int iconSymbol = -1)
        {
            // A negative icon code means "no icon" and passes null; a non-negative code is turned
            // into a string, which can be two UTF-16 characters for a code above 0xFFFF, and
            // char.ConvertFromUtf32 throws for values above 0x10FFFF or in the surrogate range.
            AddMenuButtonFromResource(resId, _topItems,
                header, iconSymbol >= 0 ? char.ConvertFromUtf32(iconSymbol) : null);
        }

        /// <summary>
        ///     Добавляет гиперссылку из зарегистрированной команды
        /// </summary>
        /// <param name="resId">Идентификатор команды в реестре ресурсов</param>
        public void AddLinkFromResource(string resId)
        {
            AddLinkFromResource(resId, _bottomItems);
        }

        /// <summary>
        ///     Добавляет разделитель в разделу с гиперссылками
        /// </summary>
        public void AddSeparator()
        {
            // This separator goes to the lower row, the same row as the unprefixed Add methods.
            _bottomItems.Add(new AuxSeparatorModel());
        }

        #region AddLinkFromResource

        /// <summary>
        /// Создать элемент ссылки и добавить его в указанную коллекцию
        /// </summary>
        /// <param name="resId">ID команды</param>
        /// <param name="targetCollection"></param>
        private void AddLinkFromResource(string resId, ObservableCollection<BaseModel> targetCollection)
        {
            var commandDescription = ResourcesManager.ResourcesData.GetCommand(resId);
            // An unknown resource id adds nothing and reports nothing, so the caller cannot tell
            // whether an item was added.
            if (commandDescription != null)
            {
                var model = new AuxLinkModel
                {
                    Text = commandDescription.Header.LocText(),
                    Command = new WmCommandParams(commandDescription.RealCommandId)
                };

                targetCollection.Add(model);
            }
        }

        #endregion

        #region AddButtonFromResource

        /// <summary>
        /// Создать элемент кнопки и добавить его в указанную коллекцию
        /// </summary>
        /// <param name="resId">ID команды</param>
        /// <param name="targetCollection"></param>
        private void AddButtonFromResource(string resId, ObservableCollection<BaseModel> targetCollection)
        {
            var commandDescription = ResourcesManager.ResourcesData.GetCommand(resId);
            // As with links, an unregistered command id leaves the collection unchanged.
            if (commandDescription != null)
            {
                var cmdItem = new AuxCmdItemModel
                {
                    IconSymbol = commandDescription.IconSymbol,
                    Command = new WmCommandParams(commandDescription.RealCommandId),
                    ToolTipDefinition = new ToolTipDefinition(commandDescription.Header.LocText(), null, null)
                };

                targetCollection.Add(cmdItem);
            }
        }

        #endregion

        #region AddButtonsGroupFromResource

        /// <summary>
        /// Создать группу кнопок и добавить их в указанную коллекцию
        /// </summary>
        /// <param name="resId">ID группы команд</param>
        /// <param name="targetCollection"></param>
        private void AddButtonsGroupFromResource(string resId, ObservableCollection<BaseModel> targetCollection)
        {
            var groupDescription = ResourcesManager.ResourcesData.GetCommandsGroup(resId);
            if (groupDescription != null)
            {
                // Group members that have no registered command are skipped one by one, so a group
                // can add fewer buttons than it lists, or none, without any error.
                foreach (var cmdId in groupDescription.Items)
                {
                    var commandDescription = ResourcesManager.ResourcesData.GetCommand(cmdId);
                    if (commandDescription != null)
                    {
                        var cmdItem = new AuxCmdItemModel
                        {
                            IconSymbol = commandDescription.IconSymbol,
                            Command = new WmCommandParams(commandDescription.RealCommandId),
                            ToolTipDefinition = new ToolTipDefinition(commandDescription.Header.LocText(), null, null)
                        };

                        targetCollection.Add(cmdItem);
                    }
                }
            }
        }

        #endregion

        #region AddMenuButtonFromResource

        /// <summary>
        /// Создать кнопку с меню и добавить ее в указанную коллекцию
        /// </summary>
        /// <param name="resId">ID группы команд</param>
        /// <param name="targetCollection"></param>
        /// <param name="header">Заголовок кнопки</param>
        /// <param name="iconSymbol">Код юникодного символа в утф</param>
        private void AddMenuButtonFromResource(string resId, ObservableCollection<BaseModel> targetCollection, 
            string header = null, string iconSymbol = null)
        {
            var groupDescription = ResourcesManager.ResourcesData.GetCommandsGroup(resId);
            if (groupDescription != null)
            {
                var model = new AuxSplitCmdModel
                {
                    Header = header,
                    IconSymbol = iconSymbol
                };

                foreach (var cmdId in groupDescription.Items)
                {
                    var commandDescription = ResourcesManager.ResourcesData.GetCommand(cmdId);
                    if (commandDescription != null)
                    {
                        // Every entry uses the plain style, so none of them shows a check mark.
                        model.Add(new MenuItem
                        {
                            Header = commandDescription.Header.LocText(),
                            CheckStyle = MenuItemStyleEnum.PlainStyle,
                            Command = new WmCommandParams(commandDescription.RealCommandId)
                        });
                    }
                }

                // The menu button is added even when none of the group's commands resolve, leaving
                // a button with an empty menu; only a missing group adds nothing.
                targetCollection.Add(model);
            }
        }

        #endregion

        /// <summary>
        /// Создать комбо для свойств объекта
        /// </summary>
        /// <returns></returns>
        public ContextPanelImageComboModel AddTopImageComboFromResource()
        {
            return AddImageComboFromResource(_topItems);
        }

        /// <summary>
        /// Создать комбо для свойств объекта
        /// </summary>
        /// <returns></returns>
        public ContextPanelImageComboModel AddBottomImageComboFromResource()
        {
            return AddImageComboFromResource(_bottomItems);
        }

        /// <summary>
        /// Создать комбо для свойств объекта
        /// </summary>
        /// <returns></returns>
        private ContextPanelImageComboModel AddImageComboFromResource(ObservableCollection<BaseModel> targetCollection)
        {
            // The combo is created with a null argument and returned, so the caller is expected to
            // fill it; it is already in the collection, so changes made after the return are the
            // ones the bound view shows.
            var model = new ContextPanelImageComboModel(null);
            targetCollection.Add(model);

            return model;
        }
    }
}
