/*
 * Link-buttons parameter control that takes its model from DataContext on Loaded. While loaded, it
 * marks bring-into-view requests handled so they stop bubbling to enclosing scroll containers.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using GuiElements.Panels.Model;
using GuiElements.UIControls;

namespace GuiElements.Panels.ParameterControls
{
	partial class ParamLinkButtons
	{
		private  ParamLinkButtonsModel _model;

		public ParamLinkButtons()
		{
			InitializeComponent();
		}

		protected override void OnInitialized(EventArgs e)
		{
			base.OnInitialized(e);
			// Handlers are attached once here, after base initialization, so each Loaded
			// subscribes and each Unloaded unsubscribes the same bring-into-view handler.
			Loaded += _LinkButtons_Loaded;
			Unloaded += _LinkButtons_Unloaded;
		}

		private void _LinkButtons_Unloaded(object sender, RoutedEventArgs e)
		{
			RequestBringIntoView -= ParamLinkButtons_RequestBringIntoView;
		}

		private void _LinkButtons_Loaded(object sender, RoutedEventArgs e)
		{
			_model = DataContext as ParamLinkButtonsModel;
			RequestBringIntoView += ParamLinkButtons_RequestBringIntoView;
		}

		private void ParamLinkButtons_RequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
		{
			// Забираем прокрутку себе
			e.Handled = true;
		}
	}
}
