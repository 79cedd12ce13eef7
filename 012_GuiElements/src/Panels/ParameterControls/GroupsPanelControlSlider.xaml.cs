/*
 * Couples a slider with a numeric edit field; only changes of the slider send NEW_VALUE. Return,
 * the mouse wheel and focus loss copy the edit field into the slider, but only when its validator
 * passes and its text is not empty. The slider change then writes the value back to the edit field
 * and sends NEW_VALUE if the model allows events. Invalid text on focus loss reverts to the text
 * from before the edit.
 */
using System.Windows;
using System.Windows.Input;
using GuiElements.Panels.Model;
using GuiElements.Commands;
using GuiElements.UIControls;
using GuiElements.Panels;
using GuiUtils;
using GuiElements.Utils;
using GuiElements.Utils.Events;

namespace GuiElements.Panels.ParameterControls
{
	partial class ParamSlider
	{
		public ParamSlider()
		{
			InitializeComponent();
			Loaded += ParamSlider_Loaded;
			Unloaded += ParamSlider_Unloaded;
		}

		private void ParamSlider_Unloaded(object sender, RoutedEventArgs e)
		{
			RequestBringIntoView -= ParamSlider_RequestBringIntoView;
		}

		private void ParamSlider_Loaded(object sender, RoutedEventArgs e)
		{
			EditField.KeyDown += OnKeyDown;
			// Starts the edit field from the slider's current value.
			EditField.Value = Slider.Value;
			RequestBringIntoView += ParamSlider_RequestBringIntoView;
		}

		private void ParamSlider_RequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
		{
			// Забираем прокрутку себе
			e.Handled = true;
		}

		private void OnKeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Return)
			{
				ApplyEditFieldValue();
				RaiseEvent(new RoutedEventArgs(RoutedEvents.FocusMDIHostEvent));
				e.Handled = true;
			}
		}

		private void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			// Sends nothing before Loaded, or while the edit field has a validator that reports
			// invalid.
			if (IsLoaded && EditField.Validator != null && EditField.Validator.IsValid)
			{
				EditField.Value = Slider.Value;
				ParamSliderModel model = DataContext as ParamSliderModel;

				if (model != null && model.IsEnableEvent())
				{
					RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent,
						new ProcessCommandParams(ProcessMessages.NEW_VALUE, model.Id)));
				}
			}
		}

		private void EditField_OnMouseWheel(object sender, MouseWheelEventArgs e)
		{
			// Marking the wheel event handled stops it bubbling to an enclosing scroll container.
			ApplyEditFieldValue();
			e.Handled = true;
		}

		private void EditField_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
		{
			if (IsValidEditField())
			{
				ApplyEditFieldValue();
			}
			else
			{
				EditField.Text = EditField.TextBeforeEdit;
			}
		}

		private void ApplyEditFieldValue()
		{
			if (IsValidEditField())
			{
				Slider.Value = EditField.Value;
			}
		}

		private bool IsValidEditField()
		{
			Validator editFieldValidator = EditField.Validator;
			// A missing validator counts as valid, while empty text is never applied.
			return (editFieldValidator == null || editFieldValidator.IsValid) && !string.IsNullOrEmpty(EditField.Text);
		}
	}
}
