using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GuiElements.ApplicationCommands;
using GuiElements.Commands;
using GuiElements.Common;
using GuiElements.Common.Models;
using GuiElements.ToolBarTray.Model;
using GuiResources;
using MenuItem = GuiElements.Common.Models.MenuItem;

namespace GuiElements.ToolBarTray
{
	/// <summary>
	/// The ribbon: shows the segments of a ToolBarSetModel (its DataContext) in a row, keeps the
	/// space left beside them (SpaceAvailability), lets a segment be dragged out (RemoveSegment)
	/// and dropped back at DropIndex (Swap), and carries out the ribbon's row-count commands.
	/// IsMonochrome (inherited) tells the icons to show in one colour.
	/// </summary>
	public class ShrinkableTray : ItemsControl
	{
		public static readonly DependencyProperty IsMonochromeProperty =
			DependencyProperty.RegisterAttached("IsMonochrome", typeof(bool), typeof(ShrinkableTray),
				new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Inherits));

		public static readonly DependencyProperty SegmentHeightProperty =
			DependencyProperty.Register("SegmentHeight", typeof(double), typeof(ShrinkableTray), new FrameworkPropertyMetadata(0.0));

		public static readonly DependencyProperty IsAvailableProperty =
			DependencyProperty.Register("IsAvailable", typeof(bool), typeof(ShrinkableTray), new FrameworkPropertyMetadata(true));

		private ItemsPresenter _itemsPresenter;

		public ShrinkableTray()
		{
			ItemTemplateSelector = new ShrinkableTrayTemplateSelector();
			ItemsPanel = new ItemsPanelTemplate(CreateRowPanel());
			SetBinding(ItemsSourceProperty, new System.Windows.Data.Binding("Items"));
			SizeChanged += Tray_SizeChanged;
			Loaded += (s, e) => SubscribeDrag(true);
			Unloaded += (s, e) => SubscribeDrag(false);
		}

		public static bool GetIsMonochrome(DependencyObject target)
		{
			return (bool)target.GetValue(IsMonochromeProperty);
		}

		public static void SetIsMonochrome(DependencyObject target, bool value)
		{
			target.SetValue(IsMonochromeProperty, value);
		}

		/// <summary>
		/// Height of one segment, given by the style.
		/// </summary>
		public double SegmentHeight
		{
			get { return (double)GetValue(SegmentHeightProperty); }
			set { SetValue(SegmentHeightProperty, value); }
		}

		public bool IsAvailable
		{
			get { return (bool)GetValue(IsAvailableProperty); }
			set { SetValue(IsAvailableProperty, value); }
		}

		/// <summary>
		/// Width left free beside the segments.
		/// </summary>
		public double SpaceAvailability { get; private set; }

		/// <summary>
		/// Index of the segment a dragged segment would take; -1 when there is none.
		/// </summary>
		public int DropIndex { get; protected set; } = -1;

		private ToolBarSetModel SetModel => DataContext as ToolBarSetModel;

		public override void OnApplyTemplate()
		{
			if (_itemsPresenter != null)
			{
				_itemsPresenter.SizeChanged -= ItemsPresenter_SizeChanged;
			}
			base.OnApplyTemplate();
			_itemsPresenter = GuiUtils.VisualTreeHelper.GetChild<ItemsPresenter>(this);
			if (_itemsPresenter != null)
			{
				_itemsPresenter.SizeChanged += ItemsPresenter_SizeChanged;
			}
		}

		/// <summary>
		/// The views of the segments, in order.
		/// </summary>
		public List<FrameworkElement> AcquireSlidingItemsFromContainer()
		{
			var result = new List<FrameworkElement>();
			for (int i = 0; i < Items.Count; i++)
			{
				var container = ItemContainerGenerator.ContainerFromIndex(i) as DependencyObject;
				if (container != null && System.Windows.Media.VisualTreeHelper.GetChildrenCount(container) > 0)
				{
					result.Add(System.Windows.Media.VisualTreeHelper.GetChild(container, 0) as FrameworkElement);
				}
				else
				{
					result.Add(container as FrameworkElement);
				}
			}
			return result;
		}

		/// <summary>
		/// Takes a segment out of the ribbon and shows it in a roaming window under the cursor.
		/// </summary>
		public RoamingWindow RemoveSegment(ToolBarSegmentModel segment)
		{
			var layoutManager = ((IWindow)Window.GetWindow(this)).WindowLayoutManager;
			SetModel?.Remove(segment);
			FrameworkElement content = segment.ProvideRoamingControl();
			content.DataContext = segment;
			var roaming = RoamingWindow.CreateExactlyAtCursor(layoutManager, content, true);
			roaming.Show();
			return roaming;
		}

		/// <summary>
		/// Adds the ribbon's row counts other than the current one; true when any was added.
		/// </summary>
		public bool FillMenu_MultiLineCommands(List<MenuItem> menu)
		{
			var ribbon = SetModel?.RibbonModel;
			var description = ribbon != null ? ResourcesManager.ResourcesData.GetToolBarTray(ribbon.Id) : null;
			if (description == null || description.Type != RibbonTypeEnum.Multiline)
			{
				return false;
			}
			int count = menu.Count;
			string[] headers = { Properties.Resources.Segment_ContextMenuOneRowRibbon, Properties.Resources.Segment_ContextMenuTwoRowRibbon, Properties.Resources.Segment_ContextMenuThreeRowRibbon };
			for (uint rows = 1; rows <= 3; rows++)
			{
				if (description.RowsCount != rows)
				{
					menu.Add(new MenuItem
					{
						Command = new WpfCommandParams(rows, 0, UILayerCommands.CMUN_TRAY_ROWS),
						Header = Localization.Provider.Utils.LocText(headers[rows - 1], "Braverio"),
					});
				}
			}
			return menu.Count > count;
		}

		/// <summary>
		/// Carries out the ribbon commands of the segments' context menus (row count).
		/// </summary>
		public void ContextMenu_CommandExecuted(CommandParams cmd)
		{
			var ribbon = SetModel?.RibbonModel;
			if (cmd != null && ribbon != null && cmd.SParam == UILayerCommands.CMUN_TRAY_ROWS && cmd.WParam >= 1 && cmd.WParam <= 3)
			{
				UICustomization.UICustomization.ChangeRibbonRows(ribbon.Id, (int)cmd.WParam);
			}
		}

		protected virtual void ItemsPresenter_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			UpdateSpaceAvailability();
		}

		protected virtual void Tray_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			UpdateSpaceAvailability();
		}

		/// <summary>
		/// Puts the segment dragged out of the ribbon back at DropIndex.
		/// </summary>
		protected virtual void Swap()
		{
			var set = SetModel;
			var data = FeedbackDrag.DragDropData as ToolBarDragData;
			if (set == null || data == null || DropIndex < 0)
			{
				return;
			}
			// A dragged segment has left the set (RemoveSegment) and rides in the roaming window.
			var roaming = FeedbackDrag.RoamingWindow?.Content as FrameworkElement;
			var segment = roaming?.DataContext as ToolBarSegmentModel;
			if (segment != null && !set.Items.Contains(segment))
			{
				set.Insert(System.Math.Min(DropIndex, set.Items.Count), segment);
			}
		}

		protected virtual void FeedbackDragMove(Point screenPoint)
		{
			DropIndex = -1;
			if (!(FeedbackDrag.DragDropData is ToolBarDragData) || !IsVisible)
			{
				return;
			}
			var point = PointFromScreen(screenPoint);
			if (point.Y < 0 || point.Y > ActualHeight || point.X < 0 || point.X > ActualWidth)
			{
				return;
			}
			var segments = AcquireSlidingItemsFromContainer();
			DropIndex = segments.Count;
			for (int i = 0; i < segments.Count; i++)
			{
				var element = segments[i];
				if (element != null && element.IsVisible)
				{
					var left = element.TranslatePoint(new Point(0, 0), this).X;
					if (point.X < left + element.ActualWidth / 2)
					{
						DropIndex = i;
						break;
					}
				}
			}
		}

		protected virtual void FeedbackDragDrop(Point screenPoint)
		{
			FeedbackDragMove(screenPoint);
			if (DropIndex >= 0)
			{
				Swap();
				FeedbackDrag.CloseRoamingWindow(null);
			}
			DropIndex = -1;
		}

		protected virtual void FeedbackDragInterrupted()
		{
			DropIndex = -1;
		}

		private void UpdateSpaceAvailability()
		{
			SpaceAvailability = System.Math.Max(0, ActualWidth - (_itemsPresenter?.ActualWidth ?? 0));
		}

		private void SubscribeDrag(bool subscribe)
		{
			if (subscribe)
			{
				FeedbackDrag.DragMove += FeedbackDragMove;
				FeedbackDrag.Drop += FeedbackDragDrop;
				FeedbackDrag.DragInterrupted += FeedbackDragInterrupted;
			}
			else
			{
				FeedbackDrag.DragMove -= FeedbackDragMove;
				FeedbackDrag.Drop -= FeedbackDragDrop;
				FeedbackDrag.DragInterrupted -= FeedbackDragInterrupted;
			}
		}

		private static FrameworkElementFactory CreateRowPanel()
		{
			var panel = new FrameworkElementFactory(typeof(StackPanel));
			panel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
			return panel;
		}
	}
}
