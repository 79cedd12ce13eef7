/*
 * Code-behind for a style combo box property that raises the property command event with the
 * model's Id when the user changes the selection.
 */
using System.Windows;
using GuiElements.Commands;
using GuiElements.Panels.Model;
using GuiElements.UIControls;

namespace GuiElements.Panels.PropertyControls
{
	internal partial class PropertyStyleComboBox
	{
		private PropertyStyleComboBoxModel _model;

		public PropertyStyleComboBox()
		{
			InitializeComponent();
		}

		private void OnLoaded(object sender, RoutedEventArgs e)
		{
			_model = (PropertyStyleComboBoxModel)DataContext;
		}

		private void OnUserSelectionChanged(SpinMessageType type)
		{
			// The SpinMessageType argument is not read; nothing is raised until Loaded has set the
			// model.
			if (_model != null && IsLoaded)
			{
				RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent, new PropertyCommandParams(_model.Id)));
			}
		}

	}
}
