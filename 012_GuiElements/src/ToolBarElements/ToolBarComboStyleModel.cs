/*
 * Toolbar element that hosts a style combo box. It holds an id, a width (100 by default), a header
 * and a ParameterStyleComboBoxModel, and raises PropertyChanged for each of these except Id.
 */
using GuiElements.Panels.Model;

namespace GuiElements.ToolBarElements
{
	public sealed class ToolBarComboStyleModel : ToolBarElementModel
	{
		private uint _id;
		private double _width;
		private string _header;
		private ParameterStyleComboBoxModel _comboModel;

		public ToolBarComboStyleModel() : base()
		{
			_id = 0;
			_width = 100.0;
			_header = string.Empty;
			_comboModel = new ParameterStyleComboBoxModel();
		}

		public uint Id
		{
			get
			{
				return _id;
			}
			set
			{
				// Id changes raise no notification, unlike the other properties, so bindings to Id
				// are not refreshed.
				if (value != _id)
				{
					_id = value;
				}
			}
		}

		public double Width
		{
			get
			{
				return _width;
			}
			set
			{
				if (_width != value)
				{
					_width = value;
					NotifyPropertyChanged("Width");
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
				if (_header != value)
				{
					_header = value;
					NotifyPropertyChanged("Header");
				}
			}
		}

		public ParameterStyleComboBoxModel ComboBoxModel
		{
			get
			{
				return _comboModel;
			}
			set
			{
				if (_comboModel != value)
				{
					_comboModel = value;
					NotifyPropertyChanged("ComboBoxModel");
				}
			}
		}
	}
}
