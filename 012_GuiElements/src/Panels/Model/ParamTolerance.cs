/*
 * Model for a tolerance parameter. It holds a ToleranceParams value, the dialog type, a database
 * path, angle units, a library button id, and an enabled flag for the tolerance controls. Two
 * events let a view take part: ShowValidatorMessage raises ShowValidatorMessageEvent. Every read
 * of IsValidValue first raises IsValidValueEvent, so a listener can update the flag through the
 * setter before it is returned.
 */
using System;
using System.ComponentModel;
using GuiElements.Dialogs.CustomDialogs;

namespace GuiElements.Panels.Model
{
    public class ParamTolerance : ParameterControlModel
    {
        private ToleranceDialogTypeEnum _toleranceType;
        private string _pathToDataBase;
        private ToleranceParams _value;
        private AngleUnitsEnum _angleUnits;
        private UInt32 _libraryButtonId;

        public event Action ShowValidatorMessageEvent;
        public event Action IsValidValueEvent;

        private bool _isValidValue = true;
        private bool _toleranceControlsEnabled = true;

        public ParamTolerance() : base()
        {
            // Starts with a new ToleranceParams, so Value is not null before anything is assigned.
            _value = new ToleranceParams();
        }
        /// <summary>
        /// Тип доступных вкладок
        /// </summary>
        public ToleranceDialogTypeEnum ToleranceType
        {
            get { return _toleranceType; }
            set
            {
                // Notifies on every set, even with the same value; PathToDataBase and
                // ToleranceControlsEnabled behave the same way.
                _toleranceType = value;
                NotifyPropertyChanged("ToleranceType");
            }
        }
        /// <summary>
        /// Путь к бд
        /// </summary>
        public string PathToDataBase
        {
            get { return _pathToDataBase; }
            set
            {
                _pathToDataBase = value;
                NotifyPropertyChanged("PathToDataBase");
            }
        }
        /// <summary>
        /// Текущее значение
        /// </summary>
        public ToleranceParams Value
        {
            get { return _value; }
            set
            {
                // Stores the result of value.Clone() cast with as, not the instance passed in,
                // while the getter returns the stored object itself. A null argument throws at the
                // Clone call.
                _value = value.Clone() as ToleranceParams;
                NotifyPropertyChanged("Value");
            }
        }
        /// <summary>
        /// Метод для показа ошибки валидатора
        /// </summary>
        public void ShowValidatorMessage()
        {
            // Does nothing when no handler is attached.
            if (ShowValidatorMessageEvent != null)
            {
                ShowValidatorMessageEvent();
            }
        }
        /// <summary>
        /// Метод для проброса события из валидатора в модель контрола
        /// </summary>
        /// <param name="sender">Валидатор</param>
        /// <param name="e"></param>
        protected virtual void ValidatorPropertyChanged(Object sender, PropertyChangedEventArgs e)
        {

        }
        /// <summary>
        /// Свойство показывает, корректно ли введено значение.
        /// </summary>
        public virtual bool IsValidValue
        {
            get
            {
                // The event is raised before the field is read, so a handler that sets
                // IsValidValue changes the result of this same read.
                if (IsValidValueEvent != null)
                {
                    IsValidValueEvent();
                }
                return _isValidValue;
            }
            set
            {
                // No notification is raised, so bindings are not told when validity changes.
                _isValidValue = value;
            }
        }
        /// <summary>
        /// Тип единиц измерения углов
        /// </summary>
        public AngleUnitsEnum AngleUnits
        {
            get
            {
                return _angleUnits;
            }
            set
            {
                if (value != _angleUnits)
                {
                    _angleUnits = value;
                    NotifyPropertyChanged("AngleUnits");
                }
            }
        }
        /// <summary>
        /// Доступность контролов допуска
        /// </summary>
        public bool ToleranceControlsEnabled
        {
            get
            {
                return _toleranceControlsEnabled;
            }
            set
            {
                _toleranceControlsEnabled = value;
                NotifyPropertyChanged("ToleranceControlsEnabled");
            }
        }

        public uint LibraryButtonId
        {
            get { return _libraryButtonId; }
            set
            {
                if (value != _libraryButtonId)
                {
                    _libraryButtonId = value;
                    NotifyPropertyChanged("LibraryButtonId");
                }
            }
        }
    }
}
