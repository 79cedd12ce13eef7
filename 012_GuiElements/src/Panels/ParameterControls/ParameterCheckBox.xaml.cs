/*
 * Check box for a ParameterCheckBoxModel: the Checked handler copies the box's state into the
 * model and raises NEW_VALUE with the model Id and an LParam of 0. While the control is loaded it
 * also marks RequestBringIntoView as handled, so an enclosing scroll viewer does not scroll to it
 * when it is focused.
 */
using System.Windows;
using GuiElements.Commands;
using GuiElements.Panels.Model;

namespace GuiElements.Panels.ParameterControls
{
	/// <summary>
	/// Логика взаимодействия для ParameterCheckBox.xaml
	/// </summary>
	internal partial class ParameterCheckBox 
	{
		public ParameterCheckBox()
		{
			InitializeComponent();
		}

		private void Checked(object sender, RoutedEventArgs e)
		{
			var model = DataContext as ParameterCheckBoxModel;

			// Nothing happens before the control is loaded, without a ParameterCheckBoxModel, or
			// while the model's IsEnableEvent returns false.
			if (!IsLoaded || model == null || !model.IsEnableEvent())
				return;

			// An indeterminate (null) state is ignored, and so is a state equal to the model's
			// value, so no event is raised for it.
			if (_checkBox.IsChecked == null || _checkBox.IsChecked.Value == model.Value)
				return;

			model.Value = _checkBox.IsChecked.Value;
			RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent, new ProcessCommandParams(ProcessMessages.NEW_VALUE, model.Id, 0)));           
		}

		#region Event handlers

		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
			RequestBringIntoView += ParameterCheckBox_RequestBringIntoView;
		}

		private void UserControl_Unloaded(object sender, RoutedEventArgs e)
		{
			RequestBringIntoView -= ParameterCheckBox_RequestBringIntoView;
		}

		private void ParameterCheckBox_RequestBringIntoView(object sender, System.Windows.RequestBringIntoViewEventArgs e)
		{
			e.Handled = true;
		}

		#endregion
	}
}
