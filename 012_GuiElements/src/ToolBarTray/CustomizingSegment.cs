using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GuiElements.Common;
using GuiElements.ToolBarTray.Model;
using GuiElements.UICustomization;
using GuiElements.Utils;

namespace GuiElements.ToolBarTray
{
	/// <summary>
	/// Segment used in customizing mode. It shows a placeholder text when empty and opens its
	/// basement under mouse capture while hovered.
	/// </summary>
	internal class CustomizingSegment : ShrinkableSegment
	{
		#region Поля

		/// <summary>
		/// Текстовое поле, использующееся при пустом содержимом сегмента.
		/// </summary>
		private TextBlock _emptySegmentTextBlock;

		#endregion

		#region Конструктор
		
		/// <summary>
		/// Статический конструктор для настройки CustomizingSegment.
		/// </summary>
		static CustomizingSegment() => DefaultStyleKeyProperty.OverrideMetadata(typeof(CustomizingSegment), new FrameworkPropertyMetadata(typeof(CustomizingSegment)));

		#endregion

		#region Методы

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			_emptySegmentTextBlock = GetTemplateChild("PART_EmptySegmentText") as TextBlock;
		}

		/// <summary>
		/// Задает расположение всех компонентов сегмента панели инструментов. Вызывается после завершения обработки события ApplyTemplate.
		/// </summary>
		public override void ArrangeLayout()
		{
			base.ArrangeLayout();

			// Показываем TextBlock, если тулбар пустой, иначе прячем.
			if (_segmentModel != null && _emptySegmentTextBlock != null)
			{
				// Checked after base.ArrangeLayout, so the count reflects the items just arranged.
				if (_segmentModel.ActiveItems.Count == 0)
					_emptySegmentTextBlock.Visibility = Visibility.Visible;
				else
					_emptySegmentTextBlock.Visibility = Visibility.Collapsed;
			}
		}

		internal override bool AttemptCaptureMouse()
		{
			// Captures only when the ribbon-wide basement is closed, no drag lock is held and the
			// cursor is over the segment. SubTree capture still routes mouse input to child
			// elements. Returns whether the segment may hold the capture.
			if (!UICustomization.UICustomization.IsRibbonBasementExpanded && !FeedbackDrag.Lock && FrameworkElementEx.IsMouseOverThis(this))
			{
				if(Mouse.Captured != this)
					Mouse.Capture(this, CaptureMode.SubTree);
				return true;
			}

			return false;
		}

		protected override bool NeedArrangeItem(ToolBarItemModel item)
		{
			// With this segment's basement or the ribbon's basement expanded, every active item is
			// arranged. Otherwise only floor items are arranged.
			if (IsBasementExpanded || UICustomization.UICustomization.IsRibbonBasementExpanded)
				return item.IsActiveItem;
			return item.IsFloorItem;
		}

		protected override void ApplyBasementState()
		{
			if (_dragWidget != null && _segmentOverflowButton != null)
			{
				// Нам нужно управлять видимостью _dragWidget только в случае, если мы не находимся в режиме расширенного базиса рибона.
				if (!UICustomization.UICustomization.IsRibbonBasementExpanded)
				{
					// While expanded, the drag widget is hidden and the mouse captured, so
					// Segment_MouseMove can tell when the cursor leaves.
					if ( IsBasementExpanded)
					{
						_dragWidget.Visibility = Visibility.Collapsed;
						AttemptCaptureMouse();
					}
					else if (!IsBasementExpanded)
						_dragWidget.Visibility = Visibility.Visible;
				}

				_segmentOverflowButton.ApplyBasementState();
				ArrangeSegment();
			}
		}

		protected override void OnContextMenuClosing(ContextMenuEventArgs e)
		{
			base.OnContextMenuClosing(e);

			// After a context menu closes, the basement closes unless the cursor is back over the
			// segment and capture succeeds.
			if (!UICustomization.UICustomization.IsRibbonBasementExpanded && !AttemptCaptureMouse())
				CollapseBasement();
		}

		protected override void Segment_MouseMove(object sender, MouseEventArgs e)
		{
			if (!UICustomization.UICustomization.IsRibbonBasementExpanded && IsBasementExpanded && !FeedbackDrag.Lock)
			{
				// Отрабатываем случай, когда вышли за границу сегмента. Захват мыши прекращаем и закрываем базис.
				if (Mouse.Captured == this && !FrameworkElementEx.IsMouseOverThis(this))
				{
					// Capture is released before collapsing, so the segment stops receiving moves
					// from outside its bounds.
					Mouse.Capture(null);

					CollapseBasement();
				}
				else if (Mouse.Captured == null && FrameworkElementEx.IsMouseOverThis(this))
				{
					// The cursor returned without capture, so capture is retaken to keep tracking
					// the exit.
					AttemptCaptureMouse();
				}
			}
		}
		#endregion
	}
}
