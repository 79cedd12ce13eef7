/*
 * Numeric option holding a double Value; a notification fires only when the new value differs
 * under !=.
 */
namespace GuiElements.Dialogs.OptionsDlg
{
	public class OptionNumericModel : OptionModel
	{
		public OptionNumericModel(string id, string label)
		{
			Id = id;
			Label = label;
		}

		public double Value
		{
			get
			{
				return _value;
			}
			set
			{
				if (value != _value)
				{
					_value = value;
					NotifyPropertyChanged("Value");
				}
			}
		}

		double _value;
	}
}
