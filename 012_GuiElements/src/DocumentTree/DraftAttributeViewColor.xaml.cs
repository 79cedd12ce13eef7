/*
 * Code-behind of the color swatch for a color attribute in the document and layer trees. On load
 * it caches its ColorBaseAttrModel data context, hooks left and right mouse-up and subscribes to
 * theme changes, and on unload it undoes all three. A left click selects the enclosing
 * DraftTreeItem, or failing that the LayersTreeItem, and raises ColorPicked. A right click raises
 * ColorContextMenu for the same item without selecting it. Both events bubble and carry the item's
 * data, the attribute kind and its value.
 */
using GuiElements.Common;
using GuiElements.Common.Models;
using GuiThemes;
using GuiUtils;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace GuiElements.DocumentTree
{
	/// <summary>
	/// Interaction logic for DraftAttributeViewColor.xaml
	/// </summary>
	internal partial class DraftAttributeViewColor : System.Windows.Controls.UserControl
	{
		public static readonly RoutedEvent ColorPickedEvent = EventManager.RegisterRoutedEvent("ColorPicked", RoutingStrategy.Bubble,
			typeof(RoutedEventHandler), typeof(DraftAttributeViewColor));

		public static readonly RoutedEvent ColorContextMenuEvent = EventManager.RegisterRoutedEvent("ColorContextMenu", RoutingStrategy.Bubble,
			typeof(RoutedEventHandler), typeof(DraftAttributeViewColor));


		/// <summary>
		/// Cached on Loaded for the tooltip check and the theme refresh. It stays null if the data
		/// context is not a ColorBaseAttrModel.
		/// </summary>
		ColorBaseAttrModel _model;

		public DraftAttributeViewColor()
		{
			InitializeComponent();
			Loaded += ColorAttr_Loaded;
			Unloaded += ColorAttr_Unloaded;
		}


		/// <summary>
		///Событие выбора цвета
		/// </summary>
		public event RoutedEventHandler ColorPicked
		{
			add { AddHandler(ColorPickedEvent, value); }
			remove { RemoveHandler(ColorPickedEvent, value); }
		}

		/// <summary>
		/// Событие вызова контекстного меню цвета
		/// </summary>
		public event RoutedEventHandler ColorContextMenu
		{
			add { AddHandler(ColorContextMenuEvent, value); }
			remove { RemoveHandler(ColorContextMenuEvent, value); }
		}

		protected override void OnToolTipOpening(ToolTipEventArgs e)
		{
			// A negative Number suppresses the tooltip, because marking the event handled stops
			// WPF from opening it.
			if (_model.Number < 0)
			{
				e.Handled = true;
				return;
			}

			base.OnToolTipOpening(e);
		}

		private void ColorAttr_Unloaded(object sender, RoutedEventArgs e)
		{
			MouseLeftButtonUp -= DraftAttributeViewColor_MouseLeftButtonUp;
			MouseRightButtonUp -= DraftAttributeViewColor_MouseRightButtonUp;
			ThemesHelper.UnsubscribeOnThemeChanged(TargetBrushChanged);
		}

		private void ColorAttr_Loaded(object sender, RoutedEventArgs e)
		{
			_model = DataContext as ColorBaseAttrModel;

			MouseLeftButtonUp += DraftAttributeViewColor_MouseLeftButtonUp;
			MouseRightButtonUp += DraftAttributeViewColor_MouseRightButtonUp;

			// Unsubscribing first keeps a repeated Loaded, which WPF raises each time the control
			// re-enters a tree, from adding the same theme handler twice. The mouse handlers stay
			// balanced because Unloaded removes them.
			ThemesHelper.UnsubscribeOnThemeChanged(TargetBrushChanged);
			ThemesHelper.SubscribeOnThemeChanged(TargetBrushChanged);
		}

		private void DraftAttributeViewColor_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
		{
			var attrModel = DataContext as ColorBaseAttrModel;
			if (attrModel != null)
			{
				// The document tree item is tried before the layer tree item, and the return stops
				// a second event when both enclose the control.
				var treeItem = this.GetParent<DraftTreeItem>();
				if (treeItem != null)
				{
					RaiseEvent(new DraftAttributeEventArgs(ColorContextMenuEvent, treeItem.DataContext as BaseTreeItem, attrModel.Attribute, attrModel.Value));
					return;
				}

				var layerTreeItem = this.GetParent<LayersTreeItem>();
				if (layerTreeItem != null)
				{
					RaiseEvent(new DraftAttributeEventArgs(ColorContextMenuEvent, layerTreeItem.DataContext as BaseTreeItem, attrModel.Attribute, attrModel.Value));
				}
			}
		}

		/// <summary>
		/// The return after the first branch keeps a control nested in both item kinds from raising
		/// ColorPicked twice and selecting both items.
		/// </summary>
		private void DraftAttributeViewColor_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			var attrModel = DataContext as ColorBaseAttrModel;
			if (attrModel != null)
			{
				var treeItem = this.GetParent<DraftTreeItem>();
				if (treeItem != null)
				{
					treeItem.IsSelected = true;
					RaiseEvent(new DraftAttributeEventArgs(ColorPickedEvent, treeItem.DataContext as BaseTreeItem, attrModel.Attribute, attrModel.Value));
					return;
				}

				var layerTreeItem = this.GetParent<LayersTreeItem>();
				if (layerTreeItem != null)
				{
					layerTreeItem.IsSelected = true;
					RaiseEvent(new DraftAttributeEventArgs(ColorPickedEvent, layerTreeItem.DataContext as BaseTreeItem, attrModel.Attribute, attrModel.Value));
				}
			}
		}

		private void TargetBrushChanged(object sender, EventArgs e)
		{
			// The null check covers a theme change that arrives while no color model is cached.
			_model?.UpdateColor();
		}
	}
}
