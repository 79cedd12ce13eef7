/*
 * Holds the state of a numeric toolbar combo whose list of choices lives in ViewModelListsCache
 * under this model's id. The constructor creates that list when it is missing and subscribes to
 * its changes, and each change re-raises notifications for the generated menu items and the item
 * count. Value and ValuesListSelectedIndex keep each other in step through cache lookups.
 * AppliedValue records the last value taken as applied, so IsValueChanged, IsAllowedSendNewValue
 * and IsNeedReestablishValue compare the shown value against it and against the validator.
 */
using GuiElements.Common;
using GuiElements.Common.Models;
using GuiElements.Panels;
using GuiElements.Utils;
using GuiUtils;
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;

namespace GuiElements.ToolBarElements
{
    public sealed class ToolBarComboModel : ToolBarElementModel
    {
        private uint _id;
        private string _header;
        private int _valuesListSelectedIndex;
        private double _value;
        private double _appliedValue;
        private Validator _validator;
        private string _iconSymbol;

        public ToolBarComboModel(uint id)
        {
            // Id is assigned before the cache lookups below because every one of them keys on _id.
            Id = id;
            if (ViewModelListsCache.IsExistList(_id) == false)
            {
                // New lists are typed as double, and ValuesListMenuItems later casts every item to
                // double.
                ViewModelListsCache.CreateValuesList(_id, ControlValueType.Double);
            }

            // Subscribing keeps the menu items and size notifications in step with the cached
            // list, and the event keeps a reference to this model until UnsubsribeValuesList is
            // called.
            SubsribeValuesList();
        }

        public uint Id
        {
            get
            {
                return _id;
            }

            set
            {
                // Changing Id raises no notification and does not resubscribe, so the collection
                // subscription stays on the list of the earlier id.
                if (value != _id)
                {
                    _id = value;
                }
            }
        }

        public string Header
        {
            get
            {
                return _header;
            }

            set
            {
                if (string.CompareOrdinal(value, _header) != 0)
                {
                    _header = value;
                    NotifyPropertyChanged("Header");
                }
            }
        }

        public string IconSymbol
        {
            get
            {
                return _iconSymbol;
            }

            set
            {
                if (value != _iconSymbol)
                {
                    _iconSymbol = value;
                    NotifyPropertyChanged("IconSymbol");
                }
            }
        }

        /// <summary>
        /// Value to show
        /// This value will be updated to the selected list value when ValuesListSelectedIndex changes.
        /// </summary>
        public double Value
        {
            get
            {
                return _value;
            }

            set
            {
                // Only a difference as judged by FormatValue.IsDifferent counts, so values it
                // treats as equal leave both the field and the selected index untouched.
                if (FormatValue.IsDifferent(value, _value))
                {
                    _value = value;
                    NotifyPropertyChanged("Value");

                    // The index is looked up from the new value, so entering a value that is in
                    // the list also selects it there.
                    _valuesListSelectedIndex = ViewModelListsCache.GetIndexByValue(_id, _value);
                    NotifyPropertyChanged("ValuesListSelectedIndex");
                }
            }
        }

        /// <summary>
        /// Last applied value
        /// </summary>
        public double AppliedValue
        {
            get
            {
                return _appliedValue;
            }

            set
            {
                _appliedValue = value;
            }
        }

        /// <summary>
        /// Index of value in ValuesList
        /// </summary>
        public int ValuesListSelectedIndex
        {
            get
            {
                return _valuesListSelectedIndex;
            }

            set
            {
                if (value != _valuesListSelectedIndex)
                {
                    _valuesListSelectedIndex = value;

                    // A null from the cache becomes NaN, which IsAllowedSendNewValue rejects and
                    // IsNeedReestablishValue reports. Assigning Value then recomputes the index
                    // from the value when the value changes, so the stored index can differ from
                    // the one just set.
                    var newValue = (double?)ViewModelListsCache.GetValueByIndex(_id, (uint)value);
                    Value = newValue ?? double.NaN;

                    NotifyPropertyChanged("ValuesListSelectedIndex");
                }
            }
        }

        public MenuItemSelectableModel[] ValuesListMenuItems
        {
            get
            {
                ObservableItemsCollection<object> list = ViewModelListsCache.GetList(_id);
                if (list == null)
                {
                    return null;
                }

                // A fresh array is built on every read, and each item's command id is its position
                // plus one, so the first value sends 1.
                return list.Select<object, MenuItemSelectableModel>((n, i) => new MenuItemSelectableModel()
                {
                    Header = FormatValue.FormatDouble((double)n, false),
                    CheckStyle = MenuItemStyleEnum.PlainStyle,
                    Command = new Commands.WmCommandParams((uint)(i + 1)),
                }).ToArray();
            }
        }

        public int ValuesListSize
        {
            get { return ViewModelListsCache.GetItemsCount(_id); }
        }

        public Validator Validator
        {
            get
            {
                return _validator;
            }

            set
            {
                if (value != _validator)
                {
                    _validator = value;
                    NotifyPropertyChanged("Validator");
                }
            }
        }

        /// <summary>
        /// Проверка правильности ввода данных.
        /// </summary>
        public bool IsValidValue
        {
            get
            {
                // A hidden or disabled control never counts as invalid, whatever its validator
                // holds.
                return _validator == null ||
                    Visibility == Visibility.Collapsed ||
                    IsEnabled == false ||
                    _validator.IsValid == true;
            }
        }

        /// <summary>
        /// Были ли изменения в строке.
        /// </summary>
        public bool IsValueChanged
        {
            get
            {
                return FormatValue.IsDifferent(_value, _appliedValue);
            }
        }

        public bool IsAllowedSendNewValue
        {
            get
            {
                // For example, with AppliedValue 5 and a valid Value 7 this is true, while Value 5
                // or NaN makes it false.
                return IsValidValue && double.IsNaN(Value) == false && IsValueChanged;
            }
        }

        public bool IsNeedReestablishValue
        {
            get
            {
                return IsValidValue == false || double.IsNaN(Value);
            }
        }

        public void SetValue(double value)
        {
            // AppliedValue is set first so that, once Value changes, IsValueChanged already reads
            // false.
            AppliedValue = value;
            Value = value;
        }

        public double GetValue()
        {
            // Unlike the text box model, reading the value here does not mark it applied.
            return Value;
        }

        public int AddValue(double value)
        {
            // The result stays -1 when no cached list exists for this id.
            int index = -1;
            if (ViewModelListsCache.IsExistList(_id))
            {
                index = ViewModelListsCache.AddValue(_id, value, true);
            }

            return index;
        }

        public void SubsribeValuesList()
        {
            ObservableItemsCollection<object> list = ViewModelListsCache.GetList(_id);
            if (list != null)
            {
                // Removing before adding means repeated calls leave exactly one subscription.
                list.CollectionChanged -= ValuesListCollectionChanged;
                list.CollectionChanged += ValuesListCollectionChanged;
            }
        }

        public void UnsubsribeValuesList()
        {
            ObservableItemsCollection<object> list = ViewModelListsCache.GetList(_id);
            if (list != null)
            {
                list.CollectionChanged -= ValuesListCollectionChanged;
            }
        }

        private void ValuesListCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // The menu items are rebuilt on each read, so bindings only see new list contents
            // after these notifications.
            NotifyPropertyChanged("ValuesListMenuItems");
            NotifyPropertyChanged("ValuesListSize");
        }
    }
}
