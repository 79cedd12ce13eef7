/*
 * Text-box parameter model that tracks two strings. Value is the text currently shown, and
 * ParamValue is the last value set or read by the caller; IsValueChanged reports whether they
 * differ. A list of suggested strings backs a menu. Setting Value selects the matching list index,
 * and selecting an index sets Value, so the two stay in step. A link flag is dropped when the text
 * is edited and restored when the text returns to ParamValue. Every change of Value also re-checks
 * whether the text needs multiline layout.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using GuiElements.Commands;
using GuiElements.Common;


namespace GuiElements.Panels.Model
{
    public class ParameterTextBoxModel : ParamEditFieldModel
    {
        private string _value;
        private string _paramValue;
        private bool _multilineMode;

        /// <summary>
        /// Suggestion strings. Their change events are passed on as property notifications for the
        /// menu items, the list size, and two related view properties.
        /// </summary>
        private readonly ObservableItemsCollection<string> _valuesListMenuItems;

        private bool _isLinkValue;
        /// <summary>
        /// Remembers that the value was linked before an edit, so returning to ParamValue can link
        /// it again.
        /// </summary>
        private bool _paramIsLinkValue;

        public ParameterTextBoxModel()
        {
            ValueType = ControlValueType.String;
            _value = string.Empty;
            _paramValue = string.Empty;
            _valuesListMenuItems = new ObservableItemsCollection<string>();
            _valuesListMenuItems.CollectionChanged += ValuesList_CollectionChanged; 
            _isLinkValue = false;
        }
       
        public string Value
        {
            get { return _value; }
            set
            {
                value = value ?? string.Empty;
                if (value != _value)
                {
                    _value = value;
                    // Example: the value is linked and ParamValue is "A", and the text is edited
                    // to "AB". IsLinkValue becomes false, which also clears the remembered flag,
                    // and the next line sets that flag back to true. Editing back to "A" finds the
                    // flag true and the text matching, so IsLinkValue returns to true.
                    if (IsLinkValue)
                    {
                        IsLinkValue = false;
                        _paramIsLinkValue = true;
                    }
                    else
                    {
                        if (_paramIsLinkValue && (value == _paramValue))
                        {
                            IsLinkValue = true;
                        }
                    }
                    int index;
                    if(_valuesListMenuItems.Contains(_value))
                    {
                        index = _valuesListMenuItems.IndexOf(_value);
                    }
                    else
                    {
                        index = -1;
                    }
                    // Sets the base property directly, bypassing this class's override, which
                    // would otherwise set Value again from the list.
                    base.ValuesListSelectedIndex = index;
                    CheckMultilineMode();
                    NotifyPropertyChanged("Value");
                }
            }
        }

        public string ParamValue
        {
            get { return _paramValue; }
        }

        public bool IsValueChanged
        {
            get
            {
                // An ordinal string comparison between the shown text and the last value set or
                // read.
                return _value != _paramValue;
            }
        }

        public bool IsNanValue
        {
            get { return string.IsNullOrEmpty(_value); }
        }

        /// <summary>
        /// Both values can only be written from outside; ReplaceSelectedValue reads them.
        /// </summary>
        public Int32 SelectionStart { private get; set; }

        public Int32 SelectionLength { private get; set; }

        public override Int32 ValuesListSelectedIndex
        {
            get
            {
                return base.ValuesListSelectedIndex;
            }
            set
            {
                if (value != base.ValuesListSelectedIndex)
                {
                    base.ValuesListSelectedIndex = value;
                    // A negative or out-of-range index clears the text. For example,
                    // ClearValuesList sets -1, which empties Value if the index was not already
                    // -1.
                    if (value >= 0 && _valuesListMenuItems.Count > 0 && value < _valuesListMenuItems.Count)
                    {
                        // When the text really changes, the Value setter writes back IndexOf of
                        // the same string, so there is no loop. With duplicate entries IndexOf
                        // finds the first, so selecting a later duplicate moves the base index
                        // back to the first one.
                        Value = _valuesListMenuItems.ElementAt(value);
                    }
                    else
                    {
                        Value = string.Empty;
                    }
                }
            }
        }
        public override IEnumerable<Object> ValuesListMenuItems
        {
            get
            {
                // New menu item models are built on every read.
                return _valuesListMenuItems.Select((n, i) => new Common.Models.MenuItemSelectableModel
                {
                    Header = n.ToString(),
                    Command = new WmCommandParams((UInt32)(i + 1)) // Плюс 1, так как нумерация команд ведется с единицы
                }).ToArray();
            }
        }

        public override int ValuesListSize
        {
            get { return _valuesListMenuItems.Count; }
        }

        public bool IsLinkValue
        {
            get { return _isLinkValue; }
            set
            {
                if (value != _isLinkValue)
                {
                    // Setting the link flag also sets the remembered flag to the same value.
                    _isLinkValue  = _paramIsLinkValue = value;
                    NotifyPropertyChanged("IsLinkValue");
                }
            }
        }

        public bool MultilineMode
        {
            get { return _multilineMode; }
            set
            {
                if (value != _multilineMode)
                {
                    _multilineMode = value;
                    NotifyPropertyChanged("MultilineMode");
                }
            }
        }

        public override void AddToValuesList(Object value, bool sort = true, bool addExisting = false)
        {
            // The value must be a string, or the cast throws. Without addExisting, a string
            // already in the list is skipped; new entries are appended in call order.
            if (addExisting || !_valuesListMenuItems.Contains((String)value))
            {
                _valuesListMenuItems.Add((String)value);
            }
        }

        public override void ClearValuesList()
        {
            _valuesListMenuItems.Clear();
            // Resetting the selection goes through the override, which empties Value if the index
            // was not already -1.
            ValuesListSelectedIndex = -1;
        }

        public override void RemoveValuesList()
        {
            
        }

        public override void SuspendModel()
        {
            base.SuspendModel();
            _valuesListMenuItems.SuspendNotifications();
        }

        public override void ResumeModel()
        {
            base.ResumeModel();
            _valuesListMenuItems.ResumeNotifications();
            // NotifyCollectionChanged is called after resuming to report the changes made while
            // notifications were off.
            _valuesListMenuItems.NotifyCollectionChanged();
        }

        public void SetValue(string value)
        {
            // ParamValue is set before Value, so the link check in the Value setter compares
            // against the new ParamValue, and IsValueChanged ends up false.
            var newValue = value ?? String.Empty;
            _paramValue = newValue;
            Value = newValue;
        }

        public void ReplaceSelectedValue(string value)
        {
            // Replaces the range given by SelectionStart and SelectionLength. For example,
            // "abcdef" with start 2, length 3 and "X" gives "abXf". The range must lie inside the
            // text, or Remove throws. The result then also becomes ParamValue.
            Value = Value.Remove(SelectionStart, SelectionLength).Insert(SelectionStart, value);
            _paramValue = _value;
        }

        public string GetValue()
        {
            // Reading commits the text: ParamValue takes the current value, so IsValueChanged is
            // false afterwards.
            _paramValue = _value;
            return _value;
        }

        public override void SuspendValuesList()
        {
           _valuesListMenuItems.SuspendNotifications(); 
        }

        public override void ResumeValuesList()
        {
            _valuesListMenuItems.ResumeNotifications();
            _valuesListMenuItems.NotifyCollectionChanged();
        }

        private void ValuesList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            NotifyPropertyChanged("ValuesListMenuItems");
            NotifyPropertyChanged("ValuesListSize");
            NotifyPropertyChanged("GrayIfReadOnly");
            NotifyPropertyChanged("IsAdornerAllowed");
        }

        private void CheckMultilineMode()
        {
            // A CRLF line break or text longer than 9000 characters switches to multiline mode
            // with the header aligned to the top; otherwise the model returns to single-line mode
            // with the header centered. A lone line feed does not count as a line break here.
            if (_value.IndexOf("\r\n") != -1 || _value.Length > 9000)
            {
                HeaderVerticalAlignment = System.Windows.VerticalAlignment.Top;
                MultilineMode = true;
            }
            else
            {
                HeaderVerticalAlignment = System.Windows.VerticalAlignment.Center;
                MultilineMode = false;
            }
        }
    }
}
