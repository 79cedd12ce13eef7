/*
 * Multi-button parameter control that mirrors its loaded state into the model taken from
 * DataContext. While loaded, it stops bring-into-view requests from scrolling enclosing
 * containers.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using GuiElements.Panels;
using GuiElements.Panels.Model;
using GuiElements.UIControls;

namespace GuiElements.Panels.ParameterControls
{
	partial class ParamMultiButton
	{
		private  ParamMultiButtonModel _model;

		public ParamMultiButton()
		{
			InitializeComponent();
		}

		protected override void OnInitialized(EventArgs e)
		{
			base.OnInitialized(e);
			Loaded += _MultiButton_Loaded;
			Unloaded += _MultiButton_Unloaded;
		}

		private void _MultiButton_Unloaded(object sender, RoutedEventArgs e)
		{
			RequestBringIntoView -= ParamMultiButton_RequestBringIntoView;

			if (_model != null)
			{
				// Clears the flag on the model captured at Loaded, even if DataContext has changed
				// since.
				_model.IsLoaded = false;
			}
		}

		private void _MultiButton_Loaded(object sender, RoutedEventArgs e)
		{
			_model = DataContext as ParamMultiButtonModel;

			if (_model != null)
			{
				// IsLoaded is already true inside the Loaded handler, so this sets the model's
				// flag to true.
				_model.IsLoaded = IsLoaded;
			}
			RequestBringIntoView += ParamMultiButton_RequestBringIntoView;
		}

		private void ParamMultiButton_RequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
		{
			// Забираем прокрутку себе
			e.Handled = true;
		}
	}
}
