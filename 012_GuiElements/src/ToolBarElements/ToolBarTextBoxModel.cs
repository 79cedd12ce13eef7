/*
 * Holds the state of a toolbar text box with its own list of string choices. Value and
 * ValuesListSelectedIndex keep each other in step, and AppliedValue records the last value taken
 * as applied. SetValue, GetValue, SelectIndex and GetSelectedIndex each mark the current value
 * applied, so IsValueChanged and IsAllowedSendNewValue report edits made since the last such call.
 * List changes raise notifications for the generated menu items and the count.
 */
using GuiElements.Common;
using GuiElements.Common.Models;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

namespace GuiElements.ToolBarElements
{
    public class ToolBarTextBoxModel : ToolBarControlModel
    {
        private string _value;
        private string _appliedValue;
        private int _valuesListSelectedIndex;
        private readonly ObservableCollection<string> _valuesListMenuItems;

        public ToolBarTextBoxModel()
        {
            _value = string.Empty;
            _appliedValue = string.Empty;
            // -1 means no list item matches the value.
            _valuesListSelectedIndex = -1;
            _valuesListMenuItems = new ObservableCollection<string>();
            _valuesListMenuItems.CollectionChanged += ValuesList_CollectionChanged;
        }

        /// <summary>
        /// Value to show
        /// This value will be updated to the selected list value when ValuesListSelectedIndex changes.
        /// </summary>
        public string Value
        {
            get
            {
                return _value;
            }

            set
            {
                // Null is stored as an empty string, so Value never returns null.
                value = value ?? string.Empty;
                if (value != _value)
                {
                    _value = value;
                    NotifyPropertyChanged("Value");

                    // IndexOf gives the first match, so with duplicate strings the earlier one is
                    // selected, and it gives -1 when the value is not listed.
                    _valuesListSelectedIndex = _valuesListMenuItems.IndexOf(_value);
                    NotifyPropertyChanged("ValuesListSelectedIndex");
                }
            }
        }

        /// <summary>
        /// Last applied value
        /// </summary>
        public string AppliedValue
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
                    string newValue = string.Empty;
                    // An out-of-range index, including -1, yields an empty value.
                    if (value >= 0 && value < _valuesListMenuItems.Count)
                    {
                        newValue = _valuesListMenuItems.ElementAt<string>(value);
                    }

                    // Value recomputes the index when the string changes. With the list a, b, a
                    // and an empty value, selecting 2 ends at index 0. Selecting an out-of-range
                    // index while Value is already empty keeps that index as stored, since Value
                    // does not change.
                    Value = newValue;

                    NotifyPropertyChanged("ValuesListSelectedIndex");
                }
            }
        }

        public IEnumerable<object> ValuesListMenuItems
        {
            get
            {
                // Menu items are rebuilt on every read, with command ids starting at 1 for the
                // first string.
                return _valuesListMenuItems.Select<string, MenuItemSelectableModel>((n, i) => new MenuItemSelectableModel()
                {
                    Header = n.ToString(),
                    Command = new Commands.WmCommandParams((uint)(i + 1))
                }).ToArray();
            }
        }

        public int ValuesListSize
        {
            get { return _valuesListMenuItems.Count; }
        }

        /// <summary>
        /// Были ли изменения в строке.
        /// </summary>
        public bool IsValueChanged
        {
            get
            {
                // This is a plain ordinal string comparison, so any difference in case or spacing
                // counts as a change.
                return _value != _appliedValue;
            }
        }

        /// <summary>
        /// Значение непустое и изменилось?
        /// </summary>
        public bool IsAllowedSendNewValue
        {
            get
            {
                return string.IsNullOrEmpty(_value) == false && IsValueChanged;
            }
        }

        public bool IsNeedReestablishValue
        {
            get
            {
                return string.IsNullOrEmpty(_value);
            }
        }

        public void SetValue(string value)
        {
            // Both are set to the same string, so IsValueChanged reads false afterwards.
            Value = AppliedValue = value;
        }

        public string GetValue()
        {
            // Reading the value marks it applied, so IsValueChanged turns false after each call.
            AppliedValue = Value;
            return Value;
        }

        public void AddValue(string value)
        {
            _valuesListMenuItems.Add(value);
        }

        public void InsertValue(uint index, string value)
        {
            // The stored selected index is not adjusted, so an insert at or before it makes it
            // point at the shifted item.
            _valuesListMenuItems.Insert((int)index, value);
        }

        public void ClearValuesList()
        {
            // The index is reset without a notification and Value is kept. The clear itself raises
            // the list notifications through the collection event.
            _valuesListSelectedIndex = -1;
            _valuesListMenuItems.Clear();
        }

        public void SelectIndex(int index)
        {
            ValuesListSelectedIndex = index;
            // This records whatever Value the selection produced, which is empty for an
            // out-of-range index.
            AppliedValue = Value;
        }

        public int GetSelectedIndex()
        {
            AppliedValue = Value;
            return ValuesListSelectedIndex;
        }

        private void ValuesList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            NotifyPropertyChanged("ValuesListMenuItems");
            NotifyPropertyChanged("ValuesListSize");
        }
    }
}
