/*
 * On/off parameter control: a lever click copies the lever's new checked state into the model. It
 * then sends NEW_VALUE if the model allows events and the control is loaded. While loaded, it
 * stops bring-into-view requests from scrolling enclosing containers.
 */
using System.Windows;
using GuiElements.Panels;
using GuiElements.Panels.Model;

namespace GuiElements.Panels.ParameterControls
{
	partial class ParamSwitcher
	{
		public ParamSwitcher()
		{
			InitializeComponent();
		}

		private void Checked()
		{
			ParamSwitcherModel model = DataContext as ParamSwitcherModel;
			if(model != null && model.IsEnableEvent() && IsLoaded)
			{ 
				RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent,
					new Commands.ProcessCommandParams(ProcessMessages.NEW_VALUE, model.Id)));
			}
		}

		private void Lever_Click(object sender, RoutedEventArgs e)
		{
			// The lever is bound one way, so its new state is written to the model before it is sent.
			ParamSwitcherModel model = DataContext as ParamSwitcherModel;
			// An indeterminate (null) state is ignored, and a state equal to the model's value
			// sends nothing, so a click that changes nothing sends no event.
			if (model != null && _lever.IsChecked != null && _lever.IsChecked != model.Value)
			{
				model.Value = _lever.IsChecked;
				Checked();
			}
		}

		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
			RequestBringIntoView += ParamSwitcher_RequestBringIntoView;
		}

		private void UserControl_Unloaded(object sender, RoutedEventArgs e)
		{
			RequestBringIntoView -= ParamSwitcher_RequestBringIntoView;
		}

		private void ParamSwitcher_RequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
		{
			// Забираем прокрутку себе
			e.Handled = true;
		}
	}
}
