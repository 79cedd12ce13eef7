/*
 * Edits a pair of numbers in two text boxes, bound two-way to the model's Value1 and Value2 and
 * sent as "left:right" strings. A change to either dependency property reformats its text box.
 * Focus loss and Return parse the text back into the properties and, if the model allows it, send
 * NEW_VALUE. Sending also adds the pair to the cached values list and selects it. Choosing a list
 * entry splits it at ':' and applies both halves. The model and bindings are set on Loaded, so the
 * other handlers rely on Loaded having run.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using GuiElements.Common;
using GuiElements.Commands;
using GuiElements.Panels.Model;
using GuiElements.UIControls;
using GuiElements.Utils.Events;
using GuiElements.Panels;

namespace GuiElements.Panels.ParameterControls
{
	partial class ParamScale
	{
		/// <summary>
		/// NaN until the binding created on Loaded supplies the model's value.
		/// </summary>
		public static readonly DependencyProperty Value1Property = DependencyProperty.Register("Value1", typeof(double), typeof(ParamScale), new UIPropertyMetadata(Double.NaN));
		public static readonly DependencyProperty Value2Property = DependencyProperty.Register("Value2", typeof(double), typeof(ParamScale), new UIPropertyMetadata(Double.NaN));

		private ParamScaleModel _model;

		private double Value1
		{
			get { return (double)GetValue(Value1Property); }
			set { SetValue(Value1Property, value); }
		}

		private double Value2
		{
			get { return (double)GetValue(Value2Property); }
			set { SetValue(Value2Property, value); }
		}

		public ParamScale()
		{
			InitializeComponent();
		}

		protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
		{
			base.OnPropertyChanged(e);

			// Only changes to these two properties rewrite the text, so a model update through the
			// binding reaches the text boxes here.
			if (e.Property == Value1Property)
			{
				TextBox_1.Text = GuiUtils.FormatValue.FormatDouble(Value1, false);
			}
			else if (e.Property == Value2Property)
			{
				TextBox_2.Text = GuiUtils.FormatValue.FormatDouble(Value2, false);
			}
		}

		private void SendNewValue()
		{
			// Example: texts "1" and "2" give "1:2", which is added to the cached list and becomes
			// the model's selected index.
			if (ViewModelListsCache.IsExistList(_model.Id))
			{
				String newValueStr = TextBox_1.Text + ":" + TextBox_2.Text;
				ViewModelListsCache.AddValue(_model.Id, newValueStr, true);
				_model.ValuesListSelectedIndex = ViewModelListsCache.GetIndexByValue(_model.Id, newValueStr);
			}

			RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent,
						new ProcessCommandParams(ProcessMessages.NEW_VALUE, _model.Id)));
		}

		protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
		{
			base.OnLostKeyboardFocus(e);
			Value1 = GuiUtils.FormatValue.ConvertToDouble(TextBox_1.Text);
			Value2 = GuiUtils.FormatValue.ConvertToDouble(TextBox_2.Text);

			// Focus that leaves the whole control sends the value if allowed, or otherwise
			// restores the model's value when it is invalid. Focus moving between the two boxes
			// only restores an invalid value.
			if (!IsKeyboardFocusWithin)
			{
				if (_model.IsAllowedSendNewValue)
				{
					SendNewValue();
				}
				else
				{
					if (!_model.IsValidValue)
					{
						_model.SetCurrentParamValue();
					}
				}
			}
			else
			{
				if (!_model.IsValidValue)
				{
					_model.SetCurrentParamValue();
				}
			}
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			// The base handler runs first. Return is marked handled even when sending is not
			// allowed; after a send, focus goes to the MDI host.
			base.OnKeyDown(e);

			if (e.Key == Key.Return)
			{
				Value1 = GuiUtils.FormatValue.ConvertToDouble(TextBox_1.Text);
				Value2 = GuiUtils.FormatValue.ConvertToDouble(TextBox_2.Text);

				if (_model.IsAllowedSendNewValue)
				{
					SendNewValue();
					 RaiseEvent(new RoutedEventArgs(RoutedEvents.FocusMDIHostEvent));
				}

				e.Handled = true;
			}
		}

		private void ValuesListSelectionChanged(Int32 selectedIndex)
		{
			// Entries are expected as "left:right"; for example, "1.5:3" sets Value1 to 1.5 and
			// Value2 to 3.
			Object value = ViewModelListsCache.GetValueByIndex(_model.Id, (UInt32)selectedIndex);

			if (value != null)
			{
				Int32 posSep = ((String)value).IndexOf(':');
				string leftValueStr = ((String)value).Substring(0, posSep);
				string rightValueStr = ((String)value).Substring(posSep + 1);

				Value1 = GuiUtils.FormatValue.ConvertToDouble(leftValueStr);
				Value2 = GuiUtils.FormatValue.ConvertToDouble(rightValueStr);

				_model.ValuesListSelectedIndex = ViewModelListsCache.GetIndexByValue(_model.Id, value);

				RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent,
					new ProcessCommandParams(ProcessMessages.NEW_VALUE, _model.Id)));
			}
		}

		private void OnUnloaded(object sender, RoutedEventArgs e)
		{
			RequestBringIntoView -= ParamScale_RequestBringIntoView;
		}

		private void OnLoaded(object sender, RoutedEventArgs e)
		{
			// The bindings use the DataContext present at this moment as their Source and are
			// rebuilt on every Loaded.
			_model = DataContext as ParamScaleModel;
			Binding value1Binding =
				new Binding("Value1") { Source = DataContext, Mode = BindingMode.TwoWay };
			SetBinding(Value1Property, value1Binding);

			Binding value2Binding =
				new Binding("Value2") { Source = DataContext, Mode = BindingMode.TwoWay };
			SetBinding(Value2Property, value2Binding);
			RequestBringIntoView += ParamScale_RequestBringIntoView;
		}

		private void ParamScale_RequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
		{
			// Забираем прокрутку себе
			e.Handled = true;
		}
	}
}
