/*
 * Edit-field model for an Int, Double or String property that tracks the edited Value against
 * PropertyValue, the last value received from or sent to the server. Int and Double values are
 * both held as boxed doubles, with NaN meaning undefined, so every comparison goes through the
 * type-aware IsDifferent. An optional preset list backs a drop-down: setting Value selects the
 * matching index, and selecting an index writes its value back into Value. SetValue and GetValue
 * convert between the server's types and this representation. IsAllowedSendNewValue combines the
 * validation, change and NaN checks to decide whether a value may be sent.
 */
using System.Windows.Input;
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using GuiElements.Common;
using GuiElements.Common.Models;
using GuiElements.Commands;
using GuiElements.Utils;
using GuiUtils;

namespace GuiElements.Panels.Model
{
    /// <summary>
    /// Свойства группы "Редактируемое поле" (Int, Double, String)
    /// </summary>
    public class PropertyEditFieldModel : PropertyControlModel
    {
        // Поля
        private ControlValueType _propValueType;
        private object _value;
        private object _propertyValue;
        private Validator _validator;
        private string _regExMask;
        private readonly ObservableItemsCollection<object> _valuesList;
        /// <summary>
        /// The value -1 means no list entry matches Value.
        /// </summary>
        private int _valuesListSelectedIndex;

        // Свойства
        public object Value
        {
            get => _value;
            set
            {
                // For Int and Double the incoming object must be a boxed double, since IsDifferent
                // unboxes it as double.
                if (IsDifferent(value, _value))
                {
                    _value = value;
                    // Keeps the drop-down in step. With list 1.0, 2.5, 4.0 and Value set to 2.5
                    // the index becomes 1, and a value not in the list gives -1. The index setter
                    // writes Value back, but that value no longer differs, so the recursion stops.
                    ValuesListSelectedIndex = GetIndexByValue(_value);
                    NotifyPropertyChanged("Value");

                    // если новое значение не проходит проверку, шаблон перестаёт быть простым
                    if (IsSimpleTemplate && Validator != null)
                    {
                        // A failed check clears IsSimpleTemplate, and nothing in this model sets
                        // it back.
                        Validator.Validate(value.ToString(), false);
                        if (Validator.ErrorType != ValidationErrorTypeEnum.No)
                        {
                            IsSimpleTemplate = false;
                        }
                    }
                }
            }
        }

        public object PropertyValue
        {
            get => _propertyValue;
            set
            {
                // No change notification is raised; this value is only the baseline for
                // IsValueChanged.
                if (IsDifferent(value, _propertyValue))
                {
                    _propertyValue = value;
                }
            }
        }

        public ControlValueType PropValueType
        {
            get => _propValueType;
            set
            {
                if (value != _propValueType)
                {
                    _propValueType = value;
                    // Resets Value and PropertyValue to the new type's empty value, since a
                    // leftover value of another type would fail the casts in IsDifferent.
                    InitValue();
                }
            }
        }

        public string RegExMask
        {
            get => _regExMask;
            set
            {
                if (value != _regExMask)
                {
                    _regExMask = value;
                    NotifyPropertyChanged("RegExMask");
                }
            }
        }

        public Validator Validator
        {
            get => _validator;
            set
            {
                if (value != _validator)
                {
                    _validator = value;
                    NotifyPropertyChanged("Validator");
                }
            }
        }

        public int ValuesListSelectedIndex
        {
            get => _valuesListSelectedIndex;
            set
            {
                if (value != _valuesListSelectedIndex)
                {
                    _valuesListSelectedIndex = value;
                    // The value -1 clears the selection without touching Value.
                    if (_valuesListSelectedIndex != -1)
                    {
                        object newValue = GetValueByIndex((uint)_valuesListSelectedIndex);
                        if (newValue != null)
                        {
                            // Int and Double list entries are stored as doubles (see
                            // AddToValuesList), so this unboxing matches them.
                            if (_propValueType == ControlValueType.Int || _propValueType == ControlValueType.Double)
                            {
                                Value = (double?)newValue ?? double.NaN;
                            }
                            else if (_propValueType == ControlValueType.String)
                            {
                                Value = (string)newValue ?? string.Empty;
                            }
                        }
                    }
                    NotifyPropertyChanged("ValuesListSelectedIndex");
                }
            }
        }

        /// <summary>
        /// Список значений
        /// </summary>
        protected ObservableItemsCollection<object> ValuesList => _valuesList;

        /// <summary>
        /// Список значений выпадающего списка
        /// </summary>
        public virtual IEnumerable<object> ValuesListMenuItems
        {
            get
            {
                if (_propValueType == ControlValueType.Double)
                {
                    // Menu commands are numbered from 1, so index 0 gets command 1 and index 2
                    // gets command 3; a new array is built on each read.
                    return _valuesList
                        .Select((n, i) => new MenuItemSelectableModel()
                        {
                            Header = FormatValue.FormatDouble((double)n, false),
                            Command = new WmCommandParams((uint)(i + 1)),
                        }).ToArray();
                }
                if (_propValueType == ControlValueType.Int)
                {
                    // Int entries are doubles, so ToString shows a whole number such as 5 without
                    // a decimal part.
                    return _valuesList
                        .Select((n, i) => new MenuItemSelectableModel()
                        {
                            Header = n.ToString(),
                            Command = new WmCommandParams((uint)(i + 1)),
                        }).ToArray();
                }
                if (_propValueType == ControlValueType.String)
                {
                    return _valuesList
                        .Select((n, i) => new MenuItemSelectableModel
                        {
                            Header = n.ToString(),
                            Command = new WmCommandParams((uint)(i + 1)),
                        }).ToArray();
                }
                // An unset type gives no menu.
                return null;
            }
        }

        /// <summary>
        /// Размер списка значений выпадающего списка
        /// </summary>
        public int ValuesListSize => _valuesList.Count;

        /// <summary>
        /// Введённое значение соответствует критериям проверки
        /// </summary>
        public virtual bool IsValidValue => _validator == null || _validator.IsValid;

        /// <summary>
        /// Значение было изменено
        /// </summary>
        public bool IsValueChanged => IsDifferent(_value, _propertyValue);

        /// <summary>
        /// Разрешена передача значения на сервер
        /// </summary>
        public virtual bool IsAllowedSendNewValue => IsValidValue && IsValueChanged && !IsNanValue;

        /// <summary>
        /// Значение не определено (NaN)
        /// </summary>
        public bool IsNanValue
        {
            get
            {
                switch (_propValueType)
                {
                    case ControlValueType.Int:
                    case ControlValueType.Double:
                        // Value must be a boxed double here, which holds for Int as well.
                        return double.IsNaN((double)Value);
                    case ControlValueType.String:
                        return false;
                }
                // Any other type counts as undefined, which blocks sending and makes
                // IsNeedReestablishPropertyValue true.
                return true;
            }
        }

        /// <summary>
        /// Необходимо установить свойству контрола предыдущее значение
        /// </summary>
        public bool IsNeedReestablishPropertyValue => !IsValidValue || IsNanValue;

        // Методы

        public PropertyEditFieldModel()
        {
            _valuesList = new ObservableItemsCollection<object>();
            // Every change to the list re-announces the menu items and size.
            _valuesList.CollectionChanged += ValuesList_CollectionChanged;
            _valuesListSelectedIndex = -1;
        }

        public void InitValue()
        {
            // Writes the fields directly, so Value raises no notification and the list index is
            // left as it was; only RegExMask announces its change.
            switch (_propValueType)
            {
                case ControlValueType.Int:
                    _propertyValue = double.NaN;
                    _value = double.NaN;
                    RegExMask = "-?\\d*";
                    break;

                case ControlValueType.Double:
                    _propertyValue = double.NaN;
                    _value = double.NaN;
                    // The pattern allows an optional minus, digits, one optional dot or comma and
                    // further digits, as in -12,5.
                    RegExMask = @"-?\d*(\.|,)?\d*";
                    break;

                case ControlValueType.String:
                    _propertyValue = string.Empty;
                    _value = string.Empty;
                    RegExMask = string.Empty;
                    break;
            }
        }

        /// <summary>
        /// Unlike InitValue, goes through the properties, so Value raises its notification and
        /// resyncs the list index.
        /// </summary>
        public override void ClearValue()
        {
            switch (_propValueType)
            {
                case ControlValueType.Int:
                case ControlValueType.Double:
                    PropertyValue = double.NaN;
                    Value = double.NaN;
                    break;

                case ControlValueType.String:
                    PropertyValue = string.Empty;
                    Value = string.Empty;
                    break;
            }
        }

        // Запрос значения параметра с сервера
        public override void SetValue(object value)
        {
            // A null value is ignored. Int arrives as a boxed int and is widened to double. Value
            // is then set equal to PropertyValue, so IsValueChanged becomes false.
            if(value != null)
            { 
                switch (_propValueType)
                {
                    case ControlValueType.Int:
                        PropertyValue = (double)(int)value;
                        break;

                    case ControlValueType.Double:
                        PropertyValue = (double)value;
                        break;

                    case ControlValueType.String:
                        PropertyValue = (string)value;
                        break;
                }
                Value = PropertyValue;
            }
        }

        // Передача значения параметра на сервер
        public override object GetValue()
        {
            // Stays null for an unset type.
            object value = null;

            switch (_propValueType)
            {
                case ControlValueType.Int:
                    // The cast truncates toward zero, so 3.7 becomes 3 and -3.7 becomes -3.
                    value = (int)(double)Value;
                    break;

                case ControlValueType.Double:
                    value = (double)Value;
                    break;

                case ControlValueType.String:
                    value = (string)Value;
                    break;
            }

            // Marks the current value as sent, so IsValueChanged stays false until Value changes
            // again.
            PropertyValue = Value;
            return value;
        }

        public void AddToValuesList(object value)
        {
            switch (_propValueType)
            {
                case ControlValueType.Int:
                    // The argument must be a boxed int, stored as a double so it compares and
                    // unboxes the same way as Value.
                    _valuesList.Add((double)(int)value); // приведение упаковки
                    break;
                case ControlValueType.Double:
                case ControlValueType.String:
                    _valuesList.Add(value);
                    break;
            }
        }

        public void ClearValuesList()
        {
            _valuesList.Clear();
        }

        /// <summary>
        /// Suspend and Resume wrap bulk changes to the list, holding back its change notifications
        /// in between.
        /// </summary>
        public void SuspendValuesListNotifications()
        {
            _valuesList.SuspendNotifications();
        }

        public void ResumeValuesListNotifications()
        {
            _valuesList.ResumeNotifications();
        }

        /// <summary> Получение индекса по значению </summary>
        public int GetIndexByValue(object value)
        {
            int index = -1;
            foreach (object val in _valuesList)
            {
                // Uses the type-aware comparison; the first match wins, and an empty list gives
                // -1.
                if (!IsDifferent(val, value))
                {
                    index = _valuesList.IndexOf(val);
                    break;
                }
            }
            return index;
        }

        /// <summary> Получение значения по индексу </summary>
        public object GetValueByIndex(uint valueIndex)
        {
            object value = null;
            // An index past the end gives null, which the index setter treats as no value.
            if (valueIndex < _valuesList.Count)
            {
                value = _valuesList.ElementAt((int)valueIndex);
            }
            return value;
        }

        public override Cursor CurrentCursor
        {
            get
            {
                // An editable PropertyNumericModel returns no cursor. Otherwise a non-empty preset
                // list gives the arrow, and a plain field the text I-beam.
                if (!IsReadOnly)
                {
                    if (this is PropertyNumericModel)
                    {
                        return null;
                    }
                }
                if (ValuesList != null && ValuesList.Count > 0)
                {
                    return Cursors.Arrow;
                }
                return Cursors.IBeam;
            }
        }

        protected override void ModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.ModelPropertyChanged(sender, e);
            // EnableValidation follows each change of IsEnabled.
            if (e.PropertyName == "IsEnabled" && Validator != null)
            {
                Validator.EnableValidation = IsEnabled;
            }
        }

        private bool IsDifferent(object value1, object value2)
        {
            switch (_propValueType)
            {
                case ControlValueType.Int:
                case ControlValueType.Double:
                    // Both arguments must be boxed doubles, or the unboxing throws.
                    return FormatValue.IsDifferent((double)value1, (double)value2);

                case ControlValueType.String:
                    return (string)value1 != (string)value2;
            }
            // For an unset type nothing counts as different, so the Value and PropertyValue
            // setters ignore every assignment.
            return false;
        }

        private void ValuesList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            NotifyPropertyChanged("ValuesListMenuItems");
            NotifyPropertyChanged("ValuesListSize");
        }
    }
}
