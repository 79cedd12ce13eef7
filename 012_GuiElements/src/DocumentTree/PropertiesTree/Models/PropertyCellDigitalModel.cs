/*
 * A numeric property cell holding a double, with editing hints chosen by whether the value is an
 * integer: the spin step, an input regex pattern and whether an empty value is allowed.
 */
using GuiElements.Utils;

namespace GuiElements.DocumentTree.PropertiesTree.Models
{
	public class PropertyCellDigitalModel : PropertyCellBaseModel
	{
		public PropertyCellDigitalModel(double value, bool isInteger,
			PropertiesTreeNodeModel node) : base(node)
		{
			_value = value;
			// Integers step by 1 and their pattern has no decimal separator. Other numbers step by
			// 0.1, their pattern allows one dot or comma, and only they allow an empty value.
			_spin = isInteger ? 1 : 0.1;
			_regExMask = isInteger ? @"^-?\d*" : @"^-?\d*(\.|,)?\d*";
			_allowEmptyValue = !isInteger;
		}

		/// <summary>
		/// Chains to the first constructor for the hints and then adds a range validator; cells
		/// made with the first constructor keep a null Validator.
		/// </summary>
		public PropertyCellDigitalModel(double value, double minValue, double maxValue,
			bool isInteger, PropertiesTreeNodeModel node) : this(value, isInteger, node)
		{
			Validator = new NumericRangeValidator(minValue, maxValue);
		}

		public double Value
		{
			get { return _value; }
			set
			{
				if (_value != value)
				{
					_value = value;
					NotifyPropertyChanged(nameof(Value));
				}
			}
		}

		public NumericRangeValidator Validator
		{
			get { return _validator; }
			set
			{
				if (_validator != value)
				{
					_validator = value;
					NotifyPropertyChanged(nameof(Validator));
				}
			}
		}

		public string RegExMask
		{
			get { return _regExMask; }
			set
			{
				if (string.CompareOrdinal(_regExMask, value) != 0)
				{
					_regExMask = value;
					NotifyPropertyChanged(nameof(RegExMask));
				}
			}
		}

		public double Spin
		{
			get { return _spin; }
			set
			{
				if (_spin != value)
				{
					_spin = value;
					NotifyPropertyChanged(nameof(Spin));
				}
			}
		}

		public bool AllowEmptyValue
		{
			get { return _allowEmptyValue; }
			set
			{
				if (_allowEmptyValue != value)
				{
					_allowEmptyValue = value;
					NotifyPropertyChanged(nameof(AllowEmptyValue));
				}
			}
		}

		private double _value;
		private NumericRangeValidator _validator;
		private string _regExMask;
		private double _spin;
		private bool _allowEmptyValue;
	}
}
