using GuiElements.Common;
using GuiElements.Common.Models;
using GuiElements.Panels.ParameterControls;
using GuiResources;
using System;

namespace GuiElements.Panels.Model
{
    /// <summary>
    /// Структура колонки значения для обозначения
    /// </summary>
    public sealed class ParamPropCellDesignation : ParamPropCellBase
    {

        #region Constructors

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="designationText">Текст обозначения для отображения в поле ввода</param>
        /// <param name="baseText">Базовое обозначение</param>
        /// <param name="numberText">Порядковый номер</param>
        /// <param name="additionalNumber">Доп.номер (могут быть: : 0,N,Nk т.п.)</param>
        /// <param name="key">Ключевая часть обозначения</param>
        /// <param name="baseCaption">Подпись для базового обозначения</param>
        /// <param name="numberCaption">Подпись для порядкового номера</param>
        /// <param name="additionalNumberCaption">Подпись для доп.номера</param>
        /// <param name="keyCaption">Подпись для ключевой части обозначения</param>
        /// <param name="separatorF">Разделитель перед полем порядкового номера</param>
        /// <param name="separatorM">Разделитель перед полем доп.номера</param>
        /// <param name="separatorL">Разделитель перед полем ключевой части обозначения</param>
        /// <param name="commandId">ID команды кнопки</param>
        /// <param name="buttonResId">ID локалезационного ресурса кнопки</param>
        /// <param name="paramID">ID парама Обозначения</param>
        /// <param name="baseVisibility">Активность поля базового обозначения</param>
        /// <param name="numberVisibility">Активность порядкового номера</param>
        /// <param name="additionalNumberVisibility">поля Активность доп.номера</param>
        /// <param name="keyVisibility">поля Активность ключевой части обозначения</param>
        /// <param name="separatorFVisibility">поля Активность разделитель перед полем порядкового номера</param>
        /// <param name="separatorMVisibility">поля Активность разделитель перед полем доп.номера</param>
        /// <param name="separatorLVisibility">поля Активность разделитель перед полем ключевой части обозначения</param>
        public ParamPropCellDesignation(string designationText, string baseText, string numberText,
            string additionalNumber,string key,
            string baseCaption, string numberCaption, string additionalNumberCaption, string keyCaption,
            string separatorF, string separatorM, string separatorL,
            uint commandId, string buttonResId, uint paramID,
            bool baseVisibility, bool numberVisibility, bool additionalNumberVisibility, bool keyVisibility,
            bool separatorFVisibility, bool separatorMVisibility, bool separatorLVisibility)
        {
            _designationText = designationText;

            _base = baseText;
            _number = numberText;
            _additionalNumber = additionalNumber;
            _key = key;

            _baseCaption = baseCaption;
            _numberCaption = numberCaption;
            _additionalNumberCaption = additionalNumberCaption;
            _keyCaption = keyCaption;

            _separatorF = separatorF;
            _separatorM = separatorM;
            _separatorL = separatorL;

            _baseVisibility = baseVisibility;
            _numberVisibility = numberVisibility;
            _additionalNumberVisibility = additionalNumberVisibility;
            _keyVisibility = keyVisibility;

            _separatorFVisibility = separatorFVisibility;
            _separatorMVisibility = separatorMVisibility;
            _separatorLVisibility = separatorLVisibility;

            // Must run after the fields are set. The button is built only if the resource id
            // resolves to a command description; otherwise ButtonModel stays null.
            SetButton(commandId, buttonResId, paramID);
        }
        #endregion

        /// <summary>
        /// Глубокая копия и возвращение объекта
        /// </summary>
        /// <returns></returns>
        public override object Clone()
        {
            // Rebuilds from the button command: WParam carries paramID and LParam carries
            // commandId, as set in SetButton. The popup position is not copied.
            return new ParamPropCellDesignation(_designationText, _base, _number, _additionalNumber, _key,
                _baseCaption, _numberCaption, _additionalNumberCaption, _keyCaption,
                _separatorF, _separatorM, _separatorL,
                (uint)(_buttonModel?.Command.LParam ?? 0), _buttonResId, _buttonModel?.Command.WParam ?? 0,
                _baseVisibility, _numberVisibility, _additionalNumberVisibility, _keyVisibility,
                _separatorFVisibility, _separatorMVisibility, _separatorLVisibility);
        }

        #region Field

        /// <summary>
        /// Обозначение преобразованное в текст
        /// </summary>
        private string _designationText;

        /// <summary>
        /// Базовое обозначения
        /// </summary>
        private string _base;

        /// <summary>
        /// Поле порядкового номера
        /// </summary>
        private string _number;

        /// <summary>
        /// Поле доп.номера (могут быть: : 0,N,Nk т.п.)
        /// </summary>
        private string _additionalNumber;

        /// <summary>
        /// Ключевая часть обозначения
        /// </summary>
        private string _key;

        /// <summary>
        /// Подпись для поля базового обозначения
        /// </summary>
        private string _baseCaption;

        /// <summary>
        /// Подпись для поля порядкового номера
        /// </summary>
        private string _numberCaption;

        /// <summary>
        /// Подпись для поля доп.номера
        /// </summary>
        private string _additionalNumberCaption;

        /// <summary>
        /// Подпись для поля ключевой части обозначения
        /// </summary>
        private string _keyCaption;

        /// <summary>
        /// Разделитель перед полем порядкового номера
        /// </summary>
        private string _separatorF;

        /// <summary>
        /// Разделитель перед полем доп.номера
        /// </summary>
        private string _separatorM;

        /// <summary>
        /// Разделитель перед полем ключевой части обозначения
        /// </summary>
        private string _separatorL;

        /// <summary>
        /// Активность поля базового обозначения
        /// </summary>
        private bool _baseVisibility;

        /// <summary>
        /// Активность поля порядкового номера
        /// </summary>
        private bool _numberVisibility;

        /// <summary>
        /// Активность поля доп.номера
        /// </summary>
        private bool _additionalNumberVisibility;

        /// <summary>
        /// Активность поля ключевой части обозначения
        /// </summary>
        private bool _keyVisibility;

        /// <summary>
        /// Активность разделителя перед полем порядкового номера
        /// </summary>
        private bool _separatorFVisibility;

        /// <summary>
        /// Активность разделителя перед полем доп.номера
        /// </summary>
        private bool _separatorMVisibility;

        /// <summary>
        /// Активность разделителя перед полем ключевой части обозначения
        /// </summary>
        private bool _separatorLVisibility;

        /// <summary>
        /// ID локалезационного ресурса кнопки
        /// </summary>
        private string _buttonResId;

        /// <summary>
        /// Кнопка для выбора обозначения
        /// </summary>
        private FontButtonModel _buttonModel;

        /// <summary>
        ///  Координаты (тип, номер),  по которым надо открыть Popup с представлениями 
        /// </summary>
        private Tuple<DesignationField, int > _popupOpenedAt;
        #endregion

        #region Public Properties

        /// <summary>
        /// Какой тип параметра
        /// </summary>
        public override ParamPropCellTypeEnum ParamPropCellType
        {
            get { return ParamPropCellTypeEnum.Designation; }
        }

        /// <summary>
        /// Обозначение преобразованное в текст
        /// </summary>
        public string DesignationText
        {
            get { return _designationText; }
            // None of these setters raise a change notification. Views bound to them do not
            // refresh on assignment.
            set { _designationText = value; }
        }

        /// <summary>
        /// Базовое обозначения
        /// </summary>
        public string BaseText
        {
            get { return _base; }
            set { _base = value; }
        }

        /// <summary>
        /// Поле порядкового номера
        /// </summary>
        public string Number
        {
            get { return _number; }
            set { _number = value; }
        }

        /// <summary>
        /// Поле доп.номера (могут быть: : 0,N,Nk т.п.)
        /// </summary>
        public string AdditionalNumber
        {
            get { return _additionalNumber; }
            set { _additionalNumber = value; }
        }

        /// <summary>
        /// Ключевая часть обозначения
        /// </summary>
        public string DocumentKey
        {
            get { return _key; }
            set { _key = value; }
        }

        /// <summary>
        /// Подпись для поля базового обозначения
        /// </summary>
        public string BaseTextCaption
        {
            get { return _baseCaption; }
            set { _baseCaption = value; }
        }

        /// <summary>
        /// Подпись для поля порядкового номера
        /// </summary>
        public string NumberCaption
        {
            get { return _numberCaption; }
            set { _numberCaption = value; }
        }

        /// <summary>
        /// Подпись для поля доп.номера
        /// </summary>
        public string AdditionalNumberCaption
        {
            get { return _additionalNumberCaption; }
            set { _additionalNumberCaption = value; }
        }

        /// <summary>
        /// Подпись для поля ключевой части обозначения
        /// </summary>
        public string DocumentKeyCaption
        {
            get { return _keyCaption; }
            set { _keyCaption = value; }
        }

        /// <summary>
        /// Разделитель перед полем порядкового номера
        /// </summary>
        public string FirstSeparator
        {
            get { return _separatorF; }
            set { _separatorF = value; }
        }

        /// <summary>
        /// Разделитель перед полем доп.номера
        /// </summary>
        public string MidSeparator
        {
            get { return _separatorM; }
            set { _separatorM = value; }
        }

        /// <summary>
        /// Разделитель перед полем ключевой части обозначения
        /// </summary>
        public string LastSeparator
        {
            get { return _separatorL; }
            set { _separatorL = value; }
        }

        /// <summary>
        /// Активность поля базового обозначения
        /// </summary>
        public bool BaseVisibility
        {
            get { return _baseVisibility; }
            set { _baseVisibility = value; }
        }

        /// <summary>
        /// Активность поля порядкового номера
        /// </summary>
        public bool NumberVisibility
        {
            get { return _numberVisibility; }
            set { _numberVisibility = value; }
        }

        /// <summary>
        /// Активность поля доп.номера
        /// </summary>
        public bool AdditionalNumberVisibility
        {
            get { return _additionalNumberVisibility; }
            set { _additionalNumberVisibility = value; }
        }

        /// <summary>
        /// Активность поля ключевой части обозначения
        /// </summary>
        public bool KeyVisibility
        {
            get { return _keyVisibility; }
            set { _keyVisibility = value; }
        }

        /// <summary>
        /// Активность разделителя перед полем порядкового номера
        /// </summary>
        public bool SeparatorFVisibility
        {
            get
            {
                return _separatorFVisibility;
            }
            set
            {
                _separatorFVisibility = value;
            }
        }

        /// <summary>
        /// Активность разделителя перед полем доп.номера
        /// </summary>
        public bool SeparatorMVisibility
        {
            get { return _separatorMVisibility; }
            set { _separatorMVisibility = value; }
        }

        /// <summary>
        /// Активность разделителя перед полем ключевой части обозначения
        /// </summary>
        public bool SeparatorLVisibility
        {
            get { return _separatorLVisibility; }
            set { _separatorLVisibility = value; }
        }

        /// <summary>
        /// Кнопка для выбора обозначения
        /// </summary>
        public FontButtonModel ButtonModel
        {
            get { return _buttonModel; }
            set { _buttonModel = value; }
        }

        /// <summary>
        ///  Координаты (тип, номер),  по которым надо открыть Popup с представлениями 
        /// </summary>
        public Tuple<DesignationField, int > PopupOpenedAt
        {
            get { return _popupOpenedAt; }
            set
            {
                // Notifies on every assignment, so opening at the same place again still raises
                // the event.
                _popupOpenedAt = value;
                NotifyPropertyChanged(nameof(PopupOpenedAt));
            }
        }

        /// <summary>
        /// Открыть поп-ап для соответствующего поля
        /// </summary>
        internal void OpenPopup(DesignationField designationField, int caretPos)
        {
            // Stores which designation field and caret position the popup should open at. A new
            // Tuple is created each time, so listeners always see a change.
            PopupOpenedAt = new Tuple<DesignationField, int>(designationField, caretPos);
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Установить данные кнопки
        /// </summary>
        private void SetButton(uint commandId, string resId, uint paramID)
        {
            _buttonResId = resId;
            CommandDescription description = ResourcesManager.ResourcesData.GetCommand(_buttonResId);
            if (description != null)
            {
                // The header is localized before it is used as both the button text and the
                // tooltip.
                var text = GuiElements.Localization.Provider.Utils.LocText(description.Header, "Braverio");
                ButtonModel = new FontButtonModel
                {
                    Header = text,
                    IconSymbol = description.IconSymbol,
                    Command = new Commands.ProcessCommandParams(ProcessMessages.EXTRA_BUTTON_CLICK, paramID, (int)commandId),
                    ToolTipDefinition = new ToolTipDefinition(text, null, null),
                    ButtonType = UIControls.ButtonTypeEnum.Push
                };
            }
        }
        #endregion Private methods
    }
}
