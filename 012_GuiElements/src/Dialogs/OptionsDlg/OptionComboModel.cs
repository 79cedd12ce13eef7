/*
 * A drop-down option whose entries and value share one type, int, double or string, fixed at
 * construction. Assigning ValueType runs InitValue, which resets the value to that type's zero or
 * empty form and sets the input mask. AddValue and SetValue cast incoming objects to that type, so
 * an object of another type throws InvalidCastException. Setting Value looks the value up among
 * the entries and moves SelectedIndex there. SelectedIndex changes are announced with
 * SuspendControlEvents raised while listeners run.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using GuiElements.Common;

using GuiUtils;

namespace GuiElements.Dialogs.OptionsDlg
{
	public class OptionComboModel : OptionModel
	{
		public ValueType ValueType
		{
			get
			{
				return _valueType;
			}
			private set
			{
				_valueType = value;
				InitValue();
			}
		}

		public object Value
		{
			get
			{
				return _value;
			}
			set
			{
				_value = value;
				// Syncing happens only with two or more entries. With items 10, 20, 30 and Value
				// 20, GetIndexByValue returns 1 and SelectedIndex becomes 1. A value not in the
				// list leaves the index unchanged, and Value itself raises no notification.
				if (_items.Count > 1)
				{
					int index = GetIndexByValue(_value);
					if (index >= 0)
					{
						SelectedIndex = index;
					}
				}
			}
		}

		public int SelectedIndex
		{
			get
			{
				return _selectedIndex;
			}
			set
			{
				if (value != _selectedIndex)
				{
					// Listeners of SelectedIndex run while this flag is true, which marks the
					// change as coming from the model.
					SuspendControlEvents = true;
					_selectedIndex = value;
					NotifyPropertyChanged("SelectedIndex");
					SuspendControlEvents = false;
				}
			}
		}

		public string RegExMask
		{
			get
			{
				return _regExMask;
			}
			set
			{
				if (value != _regExMask)
				{
					_regExMask = value;
					NotifyPropertyChanged("RegExMask");
				}
			}
		}

		public bool IsReadOnly
		{
			get { return _isReadOnly; }
			set
			{
				if (value != _isReadOnly)
				{
					_isReadOnly = value;
					NotifyPropertyChanged("IsReadOnly");
				}
			}
		}

		public IReadOnlyCollection<object> Items
		{
			get
			{
				return _items;
			}
		}

		public OptionComboModel(string id, string label, ValueType valueType)
		{
			Id = id;
			Label = label;
			ValueType = valueType;
		}

		public void AddValue(object value)
		{
			// Any ValueType outside the three cases is silently ignored.
			switch (_valueType)
			{
				case ValueType.Int:
					{
						_items.Add((int)value);
						break;
					}
				case ValueType.Double:
					{
						_items.Add((double)value);
						break;
					}
				case ValueType.String:
					{
						_items.Add((string)value);
						break;
					}
			}
		}

		public void SetValue(object value)
		{
			// A null value is ignored and leaves Value unchanged.
			if (value != null)
			{
				switch (_valueType)
				{
					case ValueType.Int:
						{
							Value = (int)value;
							break;
						}
					case ValueType.Double:
						{
							Value = (double)value;
							break;
						}
					case ValueType.String:
						{
							Value = (string)value;
							break;
						}
				}
			}
		}

		public void InitValue()
		{
			switch (_valueType)
			{
				case ValueType.Int:
					{
						_value = 0;
						// The int mask allows an optional minus sign and then digits; the double
						// mask also allows one point or comma between two digit runs.
						RegExMask = "-?\\d*";
						break;
					}
				case ValueType.Double:
					{
						_value = 0.0;
						RegExMask = "-?\\d*(\\.|,)?\\d*";
						break;
					}
				case ValueType.String:
					{
						_value = string.Empty;
						RegExMask = string.Empty;
						break;
					}
			}
		}

		public void ClearItems()
		{
			_items.Clear();
		}

		/// <summary>
		/// Indexes outside 0 to Count-1 yield null rather than throwing.
		/// </summary>
		public object GetValueByIndex(int valueIndex)
		{
			object value = null;
			if (valueIndex >= 0 && valueIndex < _items.Count)
			{
				value = _items.ElementAt(valueIndex);
			}

			return value;
		}

		public int GetIndexByValue(object value)
		{
			int index = -1;
			foreach (var it in _items)
			{
				if (!IsDifferent(it, value))
				{
					index = _items.IndexOf(it);
					break;
				}
			}
			return index;
		}

		bool IsDifferent(object value1, object value2)
		{
			// Two nulls count as equal and a single null as different; otherwise both values are
			// cast to the current type, and any other ValueType compares as equal.
			if (value1 == null || value2 == null)
				return (value1 != value2);

			switch (_valueType)
			{
				case ValueType.Int:
					{
						return (((int)value1) != ((int)value2));
					}
				case ValueType.Double:
					{
						// Doubles are compared through FormatValue.IsDifferent rather than !=.
						return FormatValue.IsDifferent((double)value1, (double)value2);
					}
				case ValueType.String:
					{
						return (((string)value1) != ((string)value2));
					}
			}
			return false;
		}

		ValueType _valueType;
		object _value;
		string _strValue;
		private string _regExMask = string.Empty;
		private int _selectedIndex = -1;
		private bool _isReadOnly;
		ObservableItemsCollection<object> _items = new ObservableItemsCollection<object>();
	}
}
