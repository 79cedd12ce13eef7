/*
 * Turns edits in a font combo box into NEW_VALUE or SPIN_NEW_VALUE command events that carry the
 * model's Id. The _newValueSent flag records whether an incremental change is still waiting for
 * its final NEW_VALUE. Pressing Return or moving keyboard focus out of the control sends that
 * pending value. The model is read from DataContext on Loaded, so handlers that run earlier see no
 * model.
 */
using System.Windows;
using System.Windows.Input;
using GuiElements.Commands;
using GuiElements.Panels.Model;
using GuiElements.UIControls;

namespace GuiElements.Panels.ParameterControls
{
	partial class ParamFontComboBox
	{
		private  ParamFontComboBoxModel _model;
		/// <summary>
		/// Starts true, so nothing counts as pending until an incremental change clears it.
		/// </summary>
		private bool _newValueSent = true;
		public ParamFontComboBox()
		{
			InitializeComponent();
		}

		
		protected override void OnKeyDown(KeyEventArgs e)
		{
			if (e.Key == Key.Return)
			{
				// Sends only when an incremental change is still unconfirmed; setting the flag
				// first stops a later focus loss from sending the same value again.
				if(_model.IsEnableEvent() && !_newValueSent)
				{
					_newValueSent = true;
					e.Handled = true;
					RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent,
						new ProcessCommandParams(ProcessMessages.NEW_VALUE, _model.Id)));
				}
			}

			base.OnKeyDown(e);
		}

		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
			RequestBringIntoView += ParamFontComboBox_RequestBringIntoView;
			_model = DataContext as ParamFontComboBoxModel;
		}

		private void UserControl_Unloaded(object sender, RoutedEventArgs e)
		{
			RequestBringIntoView -= ParamFontComboBox_RequestBringIntoView;
		}

		private void ParamFontComboBox_RequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
		{
			// Забираем прокрутку себе
			e.Handled = true;
		}

		private void ComboBoxFontControl_SelectionChangedEx(object sender, RoutedEventArgs e)
		{
			SpinControlEventArgs args = e as SpinControlEventArgs;

			if (_model != null && _model.IsEnableEvent() && IsLoaded)
			{
				// A non-incremental change, or a model set to NewValue, sends the final value at
				// once. Otherwise the flag is cleared so that Return or focus loss sends it later,
				// and SpinNewValue mode also reports each step.
				if (_model.SpinMessageType == SpinMessageType.NewValue || !args.IsIncrementalChange)
				{
					_newValueSent = true;
					RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent,
					new ProcessCommandParams(ProcessMessages.NEW_VALUE, _model.Id)));
				}
				else
				{
					_newValueSent = false;
					if (_model.SpinMessageType == SpinMessageType.SpinNewValue)
					{
						RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent,
						new ProcessCommandParams(ProcessMessages.SPIN_NEW_VALUE, _model.Id)));
					}
				}
			}
		}

		private void ComboBoxFontControl_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
		{
			// IsKeyboardFocusWithin skips focus moves between parts inside the control, so only
			// leaving the whole control sends the pending value.
			if (_model != null && !IsKeyboardFocusWithin && !_newValueSent)
			{
				if (_model.IsEnableEvent())
				{
					RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent,
					new ProcessCommandParams(ProcessMessages.NEW_VALUE, _model.Id)));
				}
			}
		}

		private void ComboBoxFontControl_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
		{
			// Regaining focus drops any pending state, so leaving again without a new change sends
			// nothing.
			_newValueSent = true;
		}
	}
}
