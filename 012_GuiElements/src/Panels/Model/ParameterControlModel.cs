/*
 * Base model for a parameter control in a groups panel, plus a cache of control heights shared by
 * all instances and kept in an XML file. Each instance maps a ProcessControlState onto its
 * visibility, enabled and read-only flags, and keeps a collection of extra buttons addressed by
 * their command's LParam. Init copies the expression and predefined-input delegates from the
 * owning panel. Changes to visibility, enablement or read-only state are reported back to the
 * predefined-input navigator. The static constructor loads the height cache once,
 * StoreControlsHeight fills it from live groups, SerializeHeight writes it out with a
 * backup-and-verify step, and RestoreControlHeight applies a cached height to one instance.
 */
using System.Xml;
using System.IO;
using System;
using System.Linq;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Windows;
using System.Windows.Input;
using GuiElements;
using GuiElements.ApplicationModels;
using GuiElements.Commands;
using GuiElements.Common;
using GuiElements.Common.Models;
using GuiElements.GuiSettings;
using GuiElements.Localization.Provider;
using GuiElements.UIControls;
using GuiElements.Utils;
using GuiResources;
using GuiThemes;
using GuiUtils;
using GuiUtils.Debug;
using GuiUtils.Test;

namespace GuiElements.Panels.Model
{
    /// <summary>
    /// Derived models exchange values with the server by overriding ClearValue, SetValue and
    /// GetValue, which do nothing here.
    /// </summary>
    public abstract class ParameterControlModel : GroupsPanelItemModel, ISuspendableEvent
    {
        // Диапазон ID библиотечных контролов
        public const uint IDM_LIBRARY_CONTROL_FIRST = 9600;
        /// <summary>
        /// The range is inclusive, so ids 9600 through 9999 count as library controls and
        /// StoreControlsHeight never caches their heights; 9599 and 10000 are cached, 9600 is not.
        /// </summary>
        public const uint IDM_LIBRARY_CONTROL_LAST = 9999;

        // Кэш высот контролов: id-контрола / высота
        [MemoryDrifting(AllowedCount = 3)]
        private static readonly Dictionary<uint, double> _controlsHeight;
        // имена элементов XML-файла кэша высот контролов
        private static readonly string XML_ROOT;
        /// <summary>
        /// These element and attribute names describe the cache file, a Params root holding Param
        /// elements with id and height attributes. The static constructor sets them before the
        /// first load.
        /// </summary>
        private static readonly string XML_PARAM;
        private static readonly string XML_ATTR_ID;
        private static readonly string XML_ATTR_HEIGHT;

        // Поля
        private ProcessControlState _state;
        private bool _ignoreCurrentState;
        private string _fieldName;
        private bool _toleranceIndicator;
        private double _height;
        // additional buttons
        private readonly ObservableCollection<BaseButtonModel> _additionalButtons;
        // nested parameter to Aggregate
        private bool _isNestedInAggregate;
        // Command Parameter
        private IntPtr _prParameter;
        private VerticalAlignment _headerVerticalAlignment;
        // predefined input
        private bool _isSelectedPredefinedInputItem;
        /// <summary>
        /// The value uint.MaxValue, set by the constructor, means the control is not in the
        /// predefined-input sequence; any smaller value lets it join.
        /// </summary>
        private double _predefinedInputOrder;
        private char _startPredefinedInput;
        private ProcessCommandParams _toleranceClickCommand;

        // Свойства
        public override uint Id
        {
            get => base.Id;
            set
            {
                // Both command parameter objects embed the Id, so they are rebuilt on every
                // change; unless it is set directly, ToleranceClickCommand stays null until Id is
                // first assigned.
                base.Id = value;
                HyperLinkCommand = new ProcessCommandParams(ProcessMessages.FIXED, Id, 0L);
                ToleranceClickCommand = new ProcessCommandParams(ProcessMessages.PROCESS_SELF_EVENT, Id, (int)MainWindowCommands.TOLERANCE_BUTTON);
            }
        }

        public VerticalAlignment HeaderVerticalAlignment
        {
            get => _headerVerticalAlignment;
            set
            {
                if (value != _headerVerticalAlignment)
                {
                    _headerVerticalAlignment = value;
                    NotifyPropertyChanged("HeaderVerticalAlignment");
                }
            }
        }

        /// <summary>
        /// Set directly, or by RestoreControlHeight from the cached unscaled value;
        /// StoreControlsHeight reads it back into the cache.
        /// </summary>
        public double Height
        {
            get => _height;
            set
            {
                if (_height != value)
                {
                    _height = value;
                    NotifyPropertyChanged("Height");
                }
            }
        }

        public string FieldName
        {
            get => _fieldName;
            set
            {
                if (value != _fieldName)
                {
                    _fieldName = value;
                    NotifyPropertyChanged("FieldName");
                }
            }
        }

        /// <summary>
        /// Assignment always goes through the overridable SetState, so the state-to-flags mapping
        /// runs and State is announced even when the value is unchanged.
        /// </summary>
        public ProcessControlState State
        {
            get => _state;
            set => SetState(value);
        }

        public bool IgnoreCurrentState
        {
            get => _ignoreCurrentState;
            set
            {
                if (value != _ignoreCurrentState)
                {
                    _ignoreCurrentState = value;
                    NotifyPropertyChanged("IgnoreCurrentState");
                }
            }
        }

        public bool ToleranceIndicator
        {
            get => _toleranceIndicator;
            set
            {
                if (value != _toleranceIndicator)
                {
                    _toleranceIndicator = value;
                    NotifyPropertyChanged("ToleranceIndicator");
                }
            }
        }

        /// <summary>
        /// Carries PROCESS_SELF_EVENT with this control's Id and the tolerance-button command, and
        /// is replaced whenever Id changes.
        /// </summary>
        public ProcessCommandParams ToleranceClickCommand
        {
            get => _toleranceClickCommand;
            set => _toleranceClickCommand = value;
        }

        /// <summary>
        /// Ручка команды на установку нового значения
        /// </summary>
        public virtual IntPtr PrParameter
        {
            get => _prParameter;
            set => _prParameter = value;
        }

        /// <summary>
        /// Разрешено ли менять общее состояние
        /// </summary>
        public bool AllowedChangeCurrent { get; set; }

        /// <summary>
        /// Список дополнительных кнопок
        /// </summary>
        public ObservableCollection<BaseButtonModel> AdditionalButtons => _additionalButtons;
        
        /// <summary>
        /// параметр является вложенным в параметр типа Aggregate
        /// </summary>
        public bool IsNestedInAggregate
        {
            get => _isNestedInAggregate;
            set
            {
                if (value != _isNestedInAggregate)
                {
                    _isNestedInAggregate = value;
                    NotifyPropertyChanged("IsNestedInAggregate");
                }
            }
        }

        public virtual double PredefinedInputOrder
        {
            get => _predefinedInputOrder;
            set => _predefinedInputOrder = value;
        }

        public bool IsSelectedPredefinedInputItem
        {
            get => _isSelectedPredefinedInputItem;
            set
            {
                if (value != _isSelectedPredefinedInputItem)
                {
                    _isSelectedPredefinedInputItem = value;
                    NotifyPropertyChanged("IsSelectedPredefinedInputItem");
                }
            }
        }

        /// <summary>
        /// True only for a control that is visible, enabled, editable and has an order below the
        /// uint.MaxValue sentinel; the navigator is asked to re-check whenever one of the first
        /// three flags changes (see ModelPropertyChanged).
        /// </summary>
        public bool IsParticipatesPredefinedInput =>
            IsVisible
            && IsEnabled
            && !IsReadOnly
            && _predefinedInputOrder < uint.MaxValue;

        public char StartPredefinedInput
        {
            get => _startPredefinedInput;
            set
            {
                if (value != _startPredefinedInput)
                {
                    _startPredefinedInput = value;
                    NotifyPropertyChanged("StartPredefinedInput");
                }
            }
        }

        // Делегаты

        /// <summary>
        /// Делегат запроса блока выражения из параметра сервера
        /// </summary>
        public GetParamExpressionDelegate GetParamExpression { get; set; }

        /// <summary>
        /// Делегат задания значения блока выражения в параметр сервера
        /// </summary>
        public SetParamExpressionDelegate SetParamExpression { get; set; }

        /// <summary>
        /// Делегат добавления в последовательность предопределённого ввода
        /// </summary>
        public PredefinedInputNavigator.AddToSequenceDelegate AddToPredefinedInputSequence { get; set; }

        /// <summary>
        /// Делегат приведения к общему виду состояния контрола в последовательности предопределённого ввода
        /// </summary>
        public PredefinedInputNavigator.DetermineCurrentItemDelegate DeterminePredefinedInputCurrentItem { get; set; }

        // Методы

        protected ParameterControlModel()
        {
            HeaderVerticalAlignment = VerticalAlignment.Center;
            _additionalButtons = new ObservableCollection<BaseButtonModel>();
            // Sentinel for not being in the predefined-input sequence; the double holds
            // uint.MaxValue exactly, so the below-MaxValue tests treat the control as excluded.
            _predefinedInputOrder = uint.MaxValue;
        }

        /// <summary>
        /// Runs once, before the type is first used. The XML names must be assigned before
        /// DeserializeHeight reads them. The load result is ignored, so a missing or broken file
        /// just leaves the cache empty or partly filled.
        /// </summary>
        static ParameterControlModel()
        {
            _controlsHeight = new Dictionary<uint, double>();
            XML_ROOT = "Params";
            XML_PARAM = "Param";
            XML_ATTR_ID = "id";
            XML_ATTR_HEIGHT = "height";
            DeserializeHeight();
        }

        public virtual void ClearValue() { }

        public virtual void SetValue(IntPtr intPtr) { }

        /// <summary>
        /// GetValue reports success by default; a derived model overrides it to fill the handle.
        /// </summary>
        public virtual bool GetValue(IntPtr intPtr) { return true; }

        /// <summary>
        /// Задать состояние, соответствующее внутреннему состоянию компонента для
        /// запроса и обмена значениями с сервером
        /// </summary>
        /// <param name="newState"></param>
        public virtual void SetState(ProcessControlState newState)
        {
            // Visibility is restored only when leaving ps_inv, so a control collapsed elsewhere
            // stays collapsed across ordinary changes. For example, ps_fix to ps_var leaves
            // Visibility alone, while ps_inv to ps_var makes it Visible. This compares against the
            // old _state, so _state must be updated only after this step.
            if (newState == ProcessControlState.ps_inv)
            {
                Visibility = Visibility.Collapsed;
            }
            else if (newState != ProcessControlState.ps_inv && _state == ProcessControlState.ps_inv)
            {
                Visibility = Visibility.Visible;
            }

            // ps_inv has no case, so entering it keeps the previous IsEnabled and IsReadOnly
            // values; ps_und, ps_fix, ps_cur and ps_var all give an enabled, editable control.
            switch (newState)
            {
                case ProcessControlState.ps_und:
                    IsEnabled = true;
                    IsReadOnly = false;
                    break;
                case ProcessControlState.ps_fix:
                    IsEnabled = true;
                    IsReadOnly = false;
                    break;
                case ProcessControlState.ps_cur:
                    IsEnabled = true;
                    IsReadOnly = false;
                    break;
                case ProcessControlState.ps_var:
                    IsEnabled = true;
                    IsReadOnly = false;
                    break;
                // Disabled and grayed states both disable the control and make it read-only.
                case ProcessControlState.ps_dis:
                case ProcessControlState.ps_grd:
                    IsEnabled = false;
                    IsReadOnly = true;
                    break;
                // Read-only keeps IsEnabled true, unlike ps_dis and ps_grd.
                case ProcessControlState.ps_ron:
                    IsEnabled = true;
                    IsReadOnly = true;
                    break;
            }
            // Stored only after the visibility check above has used the old value.
            _state = newState;
            NotifyPropertyChanged("State");
        }

        /// <summary>
        /// Добавляет кнопку в контрол
        /// </summary>
        /// <param name="model">Модель кнопки</param>
        public void AddAdditionalItem(BaseButtonModel model)
        {
            // A null model is ignored, which also covers the overload below when no button could
            // be built.
            if (model != null)
            {
                // Buttons are keyed by Command.LParam. A new button with an existing key replaces
                // the old one at the same index instead of being added twice.
                BaseButtonModel oldModel = _additionalButtons.FirstOrDefault(n => n.Command.LParam == model.Command.LParam);
                if (oldModel == null)
                {
                    _additionalButtons.Add(model);
                }
                else
                {
                    _additionalButtons[_additionalButtons.IndexOf(oldModel)] = model;
                }
            }
        }

        /// <summary>
        /// Добавляет выпадающую кнопку в контрол
        /// </summary>
        /// <param name="commandId">id команды</param>
        /// <param name="resId">resId команды, для загрузки параметров</param>
        /// <param name="type">тип кнопки</param>
        public void AddAdditionalItem(uint commandId, string resId, ButtonTypeEnum type)
        {
            // новая кнопка
            BaseButtonModel newModel = null;

            // тип новой кнопки
            switch (type)
            {
                // A button is built only when the resource lookup finds the command, with
                // EXTRA_BUTTON_CLICK, this control's Id and commandId in its command. Any other
                // button type, such as Radio, leaves newModel null and nothing is added.
                case ButtonTypeEnum.Push:
                    CommandDescription desc = ResourcesManager.ResourcesData.GetCommand(resId);
                    if (desc != null)
                    {
                        newModel = new FontButtonModel
                        {
                            Header = desc.Header.LocText("Braverio"),
                            IconSymbol = desc.IconSymbol,
                            Command = new ProcessCommandParams(ProcessMessages.EXTRA_BUTTON_CLICK, Id, (int)commandId),
                            ButtonType = ButtonTypeEnum.Push,
                            NeedMouseEnterLeaveMessage = NeedMouseEnterLeaveMessage
                        };
                    }
                    break;

                // Same as Push, but also copies the checked and unchecked icons for the toggle
                // state.
                case ButtonTypeEnum.Check:
                    CommandDescription descCheck = ResourcesManager.ResourcesData.GetCommand(resId);
                    if (descCheck != null)
                    {
                        newModel = new FontButtonModel
                        {
                            Header = descCheck.Header.LocText("Braverio"),
                            IconSymbol = descCheck.IconSymbol,
                            CheckIcon = descCheck.CheckIcon,
                            UncheckIcon = descCheck.UncheckIcon,
                            Command = new ProcessCommandParams(ProcessMessages.EXTRA_BUTTON_CLICK, Id, (int)commandId),
                            ButtonType = ButtonTypeEnum.Check,
                            NeedMouseEnterLeaveMessage = NeedMouseEnterLeaveMessage
                        };
                    }
                    break;
            }
            // Goes through the model overload, so a button with the same commandId replaces the
            // existing one.
            AddAdditionalItem(newModel);
        }

        public void DeleteAdditionalItem(uint id)
        {
            // Removes the first button whose LParam equals id; an unknown id is ignored.
            BaseButtonModel model = _additionalButtons.FirstOrDefault(n => n.Command.LParam == id);
            if (model != null)
            {
                _additionalButtons.Remove(model);
            }
        }

        public void ClearAdditionalItems()
        {
            _additionalButtons.Clear();
        }

        public void SetCheckAdditionalItem(uint id, bool check)
        {
            BaseButtonModel model = _additionalButtons.FirstOrDefault(n => n.Command.LParam == id);
            if (model != null)
            {
                // Checking a radio button first unchecks every button in the collection, not only
                // radio ones, so at most one stays checked. For other types only the target
                // changes.
                if (model.ButtonType == ButtonTypeEnum.Radio)
                {
                    foreach (BaseButtonModel m in _additionalButtons)
                    {
                        m.IsChecked = false;
                    }
                }
                model.IsChecked = check;
            }
        }

        public bool IsCheckAdditionalItem(uint id)
        {
            bool flag = false;
            // Only StateAwareModel buttons are searched; an unknown id or a button of another type
            // reads as unchecked.
            StateAwareModel model = _additionalButtons.OfType<StateAwareModel>().FirstOrDefault(n => n.Command.LParam == id);
            if (model != null)
            {
                flag = model.IsChecked;
            }
            return flag;
        }

        public void SetVisibilityAdditionalItem(uint id, bool visible)
        {
            StateAwareModel model = _additionalButtons.OfType<StateAwareModel>().FirstOrDefault(n => n.Command.LParam == id);
            if (model != null)
            {
                // Hidden buttons are Collapsed rather than Hidden; unknown ids are ignored.
                model.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public bool IsVisibilityAnyAdditionalItem()
        {
            // True only if the control itself is Visible and at least one button is Visible; an
            // empty collection gives false.
            bool flag = Visibility == Visibility.Visible;
            flag &= _additionalButtons.Any(n => n.Visibility == Visibility.Visible);
            return flag;
        }

        public void SetEnableAdditionalItem(uint id, bool state)
        {
            StateAwareModel model = _additionalButtons.OfType<StateAwareModel>().FirstOrDefault(n => n.Command.LParam == id);
            if (model != null)
            {
                model.IsEnabled = state;
            }
        }

        public bool IsEnableAdditionalItem(uint id)
        {
            bool flag = false;
            // An unknown id or a non-StateAwareModel button reads as disabled.
            StateAwareModel model = _additionalButtons.OfType<StateAwareModel>().FirstOrDefault(n => n.Command.LParam == id);
            if (model != null)
            {
                flag = model.IsEnabled;
            }
            return flag;
        }

        public override void ApplySysOptions(UISysOptions options)
        {
            // Of the system options only the angle units are passed on; SetAngleUnits does nothing
            // unless a derived model overrides it.
            SetAngleUnits(options.AngleUnits);
        }

        public virtual void SetAngleUnits(AngleUnitsEnum angleUnits) { }

        public virtual void AddToPredefinedInput()
        {
            // Only the order is checked here, not visibility or editability. The delegate is
            // skipped when Init has not set it.
            if (_predefinedInputOrder < uint.MaxValue)
            {
                AddToPredefinedInputSequence?.Invoke(this);
            }
        }

        /// <summary>
        /// Needs the owning panel before any predefined-input feature works, and panel and its
        /// PredefinedInputNavigator must not be null. The delegates are bound to that panel's
        /// objects, so this control calls back into that panel's navigator.
        /// </summary>
        public virtual void Init(GroupsPanelModel panel)
        {
            ContextId = panel.ContextId;
            GetParamExpression = panel.GetParamExpression;
            SetParamExpression = panel.SetParamExpression;
            AddToPredefinedInputSequence = panel.PredefinedInputNavigator.AddToSequence;
            DeterminePredefinedInputCurrentItem = panel.PredefinedInputNavigator.DetermineCurrentItem;
        }

        protected override void ModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.ModelPropertyChanged(sender, e);
            // These three flags make up IsParticipatesPredefinedInput, so a change to any of them
            // lets the navigator re-evaluate which item is current.
            if (e.PropertyName == "IsVisible" || e.PropertyName == "IsEnabled" || e.PropertyName == "IsReadOnly")
            {
                DeterminePredefinedInputCurrentItem?.Invoke(this);
            }
        }

        /// <summary> Сохранить в кэше высоты элементов групп </summary>
        public static void StoreControlsHeight(GroupModel[] groups)
        {
            // Walks every item of every group. Only the model types accepted by
            // IsSerializebleControlHeight, with ids outside the library range, are written, and
            // each overwrites any earlier entry for the same id.
            foreach (GroupModel group in groups)
            {
                foreach (GroupsPanelItemModel item in group.Items)
                {
                    if (item is ParameterControlModel)
                    {
                        ParameterControlModel pc = (ParameterControlModel)item;
                        if (IsSerializebleControlHeight(pc))
                        {
                            // библиотечные контролы не вносим в список
                            if (pc.Id < IDM_LIBRARY_CONTROL_FIRST || pc.Id > IDM_LIBRARY_CONTROL_LAST)
                            {
                                // Stored descaled and scaled again on restore, so the cache holds
                                // values independent of the current scale factor.
                                _controlsHeight[pc.Id] = ScaleHelper.DescaleValue(pc.Height);
                            }
                        }
                    }
                }
            }
        }

        public void RestoreControlHeight()
        {
            // Only models of the cached types are touched, and an id with no entry leaves Height
            // unchanged.
            if (IsSerializebleControlHeight(this))
            {
                if (_controlsHeight.ContainsKey(Id))
                {
                    Height = ScaleHelper.ScaleValue(_controlsHeight[Id]);
                }
            }
        }

        /// <summary>
        /// Сохранить в файл кэш высот контролов
        /// </summary>
        public static void SerializeHeight()
        {
            // The whole body is guarded, so callers get no exception. Any failure is logged, and a
            // dialog appears only in prerelease builds outside test mode.
            try
            {
                if (!Directory.Exists(FilePath.UiConfigDirectory))
                {
                    Directory.CreateDirectory(FilePath.UiConfigDirectory);
                }

                XmlDocument doc = new XmlDocument();
                XmlElement root = doc.CreateElement(XML_ROOT);
                doc.AppendChild(root);

                foreach (KeyValuePair<uint, double> pair in _controlsHeight)
                {
                    XmlElement element = doc.CreateElement(XML_PARAM);
                    element.SetAttribute(XML_ATTR_ID, pair.Key.ToString());
                    // Heights use the invariant culture, so a decimal comma in the user's locale
                    // does not reach the file.
                    element.SetAttribute(XML_ATTR_HEIGHT, pair.Value.ToString(CultureInfo.InvariantCulture));
                    root.AppendChild(element);
                }

                // делаем резервную копию предыдущего варианта конфигурационного файла
                FilePath.MakeBackup(FilePath.ControlsHeightFileName);

                // Overwrites the file with indented UTF-8 XML once the previous file has been
                // backed up.
                using (XmlTextWriter writer = new XmlTextWriter(FilePath.ControlsHeightFileName, System.Text.Encoding.UTF8))
                {
                    writer.Formatting = Formatting.Indented;
                    writer.Indentation = 4;
                    doc.Save(writer);
                }

                // проверяем сохранённый файл десериализацией
                // если десериализация приводит к ошибке, то восстанавливаем резервную копию
                if (!DeserializeHeight())
                {
                    // The written file is re-read to verify it. DeserializeHeight deletes a file
                    // it cannot parse, and the backup is then put back. A successful re-read
                    // reloads the same entries into the cache, and the backup is deleted.
                    FilePath.RestoreBackup(FilePath.ControlsHeightFileName);
                }
                else
                {
                    // если десериализация прошла успешно, то удаляем резервную копию
                    FilePath.DeleteBackup(FilePath.ControlsHeightFileName);
                }
            }
            catch (Exception e)
            {
                Logger.Instance.Log(TraceEventType.Error, "Serialization failed: " + e.Message + ", file: " + FilePath.ControlsHeightFileName);
                // ошибку сериализации показываем только на предрелизной ревизии и не в тестовом режиме
                if (ProductInfo.IsPrerelease && !ProductInfo.IsTestMode)
                {
                    FilePath.ShowConfigErrorMessage(FilePath.SaveErrorCaption, FilePath.ControlsHeightFileName, e.Message);
                }
            }
        }

        /// <summary>
        /// Прочитать из файла и восстановить высоты контролов
        /// </summary>
        /// <returns>true - в случае успеха, false - в случае неудачи</returns>
        private static bool DeserializeHeight()
        {
            // Returns true only when the file exists and loads; a missing file returns false
            // without logging. Entries are merged into the dictionary, which is not cleared first,
            // so a repeated id keeps the last value read.
            try
            {
                if (File.Exists(FilePath.ControlsHeightFileName))
                {
                    XmlDocument doc = new XmlDocument();
                    using (FileStream fs = File.OpenRead(FilePath.ControlsHeightFileName))
                    {
                        doc.Load(fs);
                    }

                    // восстановить контролы
                    if (doc.DocumentElement != null)
                    {
                        foreach (var element in doc.DocumentElement.ChildNodes.OfType<XmlElement>())
                        {
                            // Non-Param elements, and Param elements lacking either attribute, are
                            // skipped silently.
                            if (string.CompareOrdinal(element.LocalName, XML_PARAM) == 0
                             && element.HasAttribute(XML_ATTR_ID) && element.HasAttribute(XML_ATTR_HEIGHT))
                            {
                                uint id = Convert.ToUInt32(element.Attributes[XML_ATTR_ID].Value);
                                double height = Convert.ToDouble(element.Attributes[XML_ATTR_HEIGHT].Value, CultureInfo.InvariantCulture);
                                // Entries parsed before a bad value stay in the cache even though
                                // the method then fails. With three Param elements and a
                                // non-numeric second height, the first entry is kept and the file
                                // is deleted.
                                _controlsHeight[id] = height;
                            }
                        }
                    }
                    return true;
                }
            }
            catch (Exception e)
            {
                Logger.Instance.Log(TraceEventType.Error, "Deserialization failed: " + e.Message + ", file: " + FilePath.ControlsHeightFileName);
                // показываем сообщения об ошибках только на предрелизной ревизии и не в тестовом режиме
                if (ProductInfo.IsPrerelease && !ProductInfo.IsTestMode)
                {
                    FilePath.ShowConfigErrorMessage(FilePath.LoadErrorCaption, FilePath.ControlsHeightFileName, e.Message);
                }
                // удаляем поврежденный конфигурационный файл
                if (File.Exists(FilePath.ControlsHeightFileName))
                {
                    // A file that fails to load is deleted, so the next load starts from no file
                    // instead of failing again.
                    File.Delete(FilePath.ControlsHeightFileName);
                }
            }
            return false;
        }

        private static bool IsSerializebleControlHeight(ParameterControlModel model)
        {
            // Uses is-tests, so subclasses of these four model types also have their heights
            // cached and restored.
            return model is ParameterListModel || model is ParamGridModel || model is ParamPropertiesGridModel || model is ParameterTextBoxModel;
        }
    }
}
