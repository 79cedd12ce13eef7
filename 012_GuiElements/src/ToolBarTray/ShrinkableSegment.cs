using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using GuiElements.Common;
using GuiElements.ToolBarTray.Model;
using GuiElements.UIControls;
using GuiElements.Utils;

namespace GuiElements.ToolBarTray
{
	/// <summary>
	/// One segment of the ribbon: shows the floor items of its ToolBarSegmentModel in
	/// ColumnsCount columns; the overflow button (PART_OverflowButton) expands the basement,
	/// which shows all active items in a SegmentPopup under the segment until the mouse leaves.
	/// Dragging the drag widget (PART_DragWidget) undocks the segment.
	/// </summary>
	public class ShrinkableSegment : BaseSegment
	{
		protected FrameworkElement _dragWidget;
		protected ShrinkableSegmentButton _segmentOverflowButton;

		private PopupEmbedded _basementPopup;
		private SegmentPopup _segmentPopup;

		static ShrinkableSegment()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(ShrinkableSegment), new FrameworkPropertyMetadata(typeof(ShrinkableSegment)));
		}

		public ShrinkableSegment()
		{
			SetBinding(ItemsSourceProperty, new System.Windows.Data.Binding("Items"));
			var panel = new FrameworkElementFactory(typeof(UniformGrid));
			ItemsPanel = new ItemsPanelTemplate(panel);
			MouseMove += Segment_MouseMove;
			Loaded += (s, e) => ArrangeLayout();
		}

		public bool IsBasementExpanded
		{
			get { return _segmentModel != null && _segmentModel.IsBasementExpanded; }
		}

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			if (_segmentOverflowButton != null)
			{
				_segmentOverflowButton.Click -= OverflowButton_Click;
			}
			if (_dragWidget != null)
			{
				_dragWidget.MouseLeftButtonDown -= DragWidget_MouseLeftButtonDown;
			}
			_dragWidget = GetTemplateChild("PART_DragWidget") as FrameworkElement;
			_segmentOverflowButton = GetTemplateChild("PART_OverflowButton") as ShrinkableSegmentButton;
			if (_segmentOverflowButton != null)
			{
				_segmentOverflowButton.Click += OverflowButton_Click;
			}
			if (_dragWidget != null)
			{
				_dragWidget.MouseLeftButtonDown += DragWidget_MouseLeftButtonDown;
			}
		}

		/// <summary>
		/// Recomputes the floor and basement of the model and arranges the items.
		/// </summary>
		public virtual void ArrangeLayout()
		{
			if (_segmentModel == null)
			{
				return;
			}
			_segmentModel.CacheElements(0, false);
			ApplyBasementState();
		}

		/// <summary>
		/// Shows the items NeedArrangeItem accepts, in the model's columns.
		/// </summary>
		public void ArrangeSegment()
		{
			if (_segmentModel == null)
			{
				return;
			}
			var grid = GuiUtils.VisualTreeHelper.GetChild<UniformGrid>(this);
			if (grid != null)
			{
				grid.Columns = _segmentModel.ColumnsCount;
			}
			for (int i = 0; i < Items.Count; i++)
			{
				var container = ItemContainerGenerator.ContainerFromIndex(i) as UIElement;
				var item = Items[i] as ToolBarItemModel;
				if (container != null && item != null)
				{
					container.Visibility = NeedArrangeItem(item) ? Visibility.Visible : Visibility.Collapsed;
				}
			}
		}

		public void ExpandBasement()
		{
			if (_segmentModel != null && _segmentModel.BasementItemsCount > 0 && !_segmentModel.IsBasementExpanded)
			{
				_segmentModel.IsBasementExpanded = true;
				ApplyBasementState();
			}
		}

		public void CollapseBasement()
		{
			if (_segmentModel != null && _segmentModel.IsBasementExpanded)
			{
				_segmentModel.IsBasementExpanded = false;
				ApplyBasementState();
			}
		}

		/// <summary>
		/// Takes the mouse while it is over the segment, so leaving it can close the basement.
		/// </summary>
		internal virtual bool AttemptCaptureMouse()
		{
			if (!FeedbackDrag.Lock && FrameworkElementEx.IsMouseOverThis(this))
			{
				if (Mouse.Captured != this)
				{
					Mouse.Capture(this, CaptureMode.SubTree);
				}
				return true;
			}
			return false;
		}

		protected virtual bool NeedArrangeItem(ToolBarItemModel item)
		{
			return item.IsFloorItem;
		}

		/// <summary>
		/// Opens or closes the basement popup as the model says.
		/// </summary>
		protected virtual void ApplyBasementState()
		{
			_segmentOverflowButton?.ApplyBasementState();
			if (IsBasementExpanded)
			{
				if (_basementPopup == null)
				{
					_segmentPopup = new SegmentPopup { Segment = this };
					_basementPopup = new PopupEmbedded { Child = _segmentPopup, PlacementTarget = this, Placement = PlacementMode.Bottom, StaysOpen = true };
				}
				_segmentPopup.DataContext = _segmentModel;
				_basementPopup.IsOpen = true;
				_segmentPopup.ArrangeLayout();
			}
			else if (_basementPopup != null)
			{
				_basementPopup.IsOpen = false;
			}
			ArrangeSegment();
		}

		/// <summary>
		/// Closes the expanded basement when the mouse has left both the segment and its popup.
		/// </summary>
		protected virtual void Segment_MouseMove(object sender, MouseEventArgs e)
		{
			if (IsBasementExpanded && !FeedbackDrag.Lock && Mouse.Captured == this
				&& !FrameworkElementEx.IsMouseOverThis(this) && (_segmentPopup == null || !FrameworkElementEx.IsMouseOverThis(_segmentPopup)))
			{
				Mouse.Capture(null);
				CollapseBasement();
			}
		}

		private void OverflowButton_Click(object sender, RoutedEventArgs e)
		{
			if (IsBasementExpanded)
			{
				CollapseBasement();
			}
			else
			{
				ExpandBasement();
				AttemptCaptureMouse();
			}
		}

		private void DragWidget_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			if (_segmentModel != null && _tray != null)
			{
				Undock();
				e.Handled = true;
			}
		}
	}
}
