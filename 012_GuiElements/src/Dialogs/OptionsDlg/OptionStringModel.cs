/*
 * Text option holding a string Value, compared by content with !=; null is allowed and notifies
 * only on change.
 */
namespace GuiElements.Dialogs.OptionsDlg
{
	public class OptionStringModel : OptionModel
	{
		public OptionStringModel(string id, string label)
		{
			Id = id;
			Label = label;
		}

		public string Value
		{
			get{ return _value; }
			set
			{
				if (value != _value)
				{
					_value = value;
					NotifyPropertyChanged("Value");
				}
			}
		}

		string _value;
	}
}
