using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Shapes;
using GuiElements.ApplicationModels;
using GuiElements.Common;
using GuiElements.Common.Models;
using GuiElements.GuiSettings;
using GuiElements.LayoutManager;
using GuiElements.Localization.Provider;
using GuiElements.ToolBarTray.Model;
using GuiElements.UICustomization;
using GuiResources;

namespace GuiElements.ToolBarTray
{
	/// <summary>
	/// Панель, поддерживающая изменение тулбаров и их порядка с помощью перетаскивания.
	/// </summary>
	public class CustomizingRibbon : ShrinkableTray
	{
		#region Поля

		/// <summary>
		/// Id тулбаров, добавляемых пользователем в режиме тестирования.
		/// </summary>
		private static int _testModeToolbarId;

		/// <summary>
		/// Filled by HitTestResultCallback during a single drag-move hit test. It is cleared before
		/// each test, so it holds only the hits under the latest cursor point, in the order the hit
		/// test reports them.
		/// </summary>
		private List<FrameworkElement> _hitTestResults = new List<FrameworkElement>();

		/// <summary>
		/// Последняя точка в системе координат экрана, в которую были перетащен объект для обработки перемещения курсора.
		/// </summary>
		private Point _lastScreenPoint;

		/// <summary>
		/// Кнопка добавления нового тулбара.
		/// </summary>
		private ButtonBase _addToolBarButton;

		/// <summary>
		/// Грид, которые включает в себя кнопку добавления нового тулбара, разделяющий элемент и элемент занятия пространства.
		/// </summary>
		private Grid _addToolBarGrid;

		/// <summary>
		/// Разделяющий элемент кнопки добавления нового тулбара.
		/// </summary>
		private Rectangle _addToolBarRect;

		#endregion

		#region Конструктор

		/// <summary>
		/// Статический конструктор для настройки рибона.
		/// </summary>
		static CustomizingRibbon() => DefaultStyleKeyProperty.OverrideMetadata(typeof(CustomizingRibbon), new FrameworkPropertyMetadata(typeof(CustomizingRibbon)));

		/// <summary>
		/// Its set selector and segments are shown as the customizing ones (in place of the
		/// selector the base tray sets).
		/// </summary>
		public CustomizingRibbon() => ItemTemplateSelector = new CustomizingRibbonItemTemplateSelector();

		#endregion

		#region Свойства

		/// <summary>
		/// Высота тулбара, который расположен в начале контейнера.
		/// </summary>
		public double FirstToolBarHeight
		{
			// Returns the height of the first item that is not the set selector, skipping null
			// items. Falls back to SegmentHeight when the container is empty or holds only the
			// selector.
			get
			{
				var tbs = AcquireSlidingItemsFromContainer();
				foreach(var t in tbs)
					if (t != null && !(t.DataContext is SetSelectorModel))
						return t.ActualHeight;

				return SegmentHeight;
			}
		}

		/// <summary>
		/// Высота самого высокого тулбара в контейнере.
		/// </summary>
		public double MaxToolBarHeight
		{
			get
			{
				// Starts from SegmentHeight, so the result is never below it, even when every
				// toolbar is shorter or there are none.
				var maxHeight = SegmentHeight;
				var tbs = AcquireSlidingItemsFromContainer();
				foreach(var t in tbs)
					if (!(t.DataContext is SetSelectorModel) && t.ActualHeight > maxHeight)
						maxHeight = t.ActualHeight;

				return maxHeight;
			}
		}

		#endregion

		#region Методы

		/// <summary>
		/// Дополняет общие действия по определению шаблона компонентов версией, определенной в классе наследника.
		/// </summary>
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			_addToolBarButton = GetTemplateChild("PART_AddToolBarButton") as ButtonBase;
			// ReSharper disable once PossibleNullReferenceException
			_addToolBarButton.Click += AddToolBarButton_Click;
			_addToolBarGrid = GetTemplateChild("PART_AddToolBarGrid") as Grid;
			_addToolBarRect = GetTemplateChild("PART_AddToolBarRect") as Rectangle;
		}

		/// <summary>
		/// Вызывается при изменении размера элемента ItemsPresenter.
		/// </summary>
		/// <param name="sender">Источник.</param>
		/// <param name="e">Аргумент.</param>
		protected override void ItemsPresenter_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			base.ItemsPresenter_SizeChanged(sender, e);
			UpdateAddToolBarButton();
		}

		/// <summary>
		/// Вызывается при изменении размера панели инструментов.
		/// </summary>
		/// <param name="sender">Источник.</param>
		/// <param name="e">Аргумент.</param>
		protected override void Tray_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			base.Tray_SizeChanged(sender, e);
			UpdateAddToolBarButton();
		}

		/// <summary>
		/// Обновляет кнопку добавления тулбара в зависимости от доступного пространства.
		/// </summary>
		private void UpdateAddToolBarButton()
		{
			// Does nothing until all three template parts have been found in OnApplyTemplate.
			if (_addToolBarButton != null && _addToolBarGrid != null && _addToolBarRect != null)
			{
				var spaceOffset = _addToolBarRect.Margin.Left + _addToolBarRect.Margin.Right;
				// With enough room, the button takes the full column width and the separator takes
				// that width minus its horizontal margins. For example, a column of 100 with
				// margins 4 and 4 gives a separator of 92.
				if (SpaceAvailability > ToolBarSegmentModel.MaxColumnWidth)
				{
					_addToolBarRect.Width = ToolBarSegmentModel.MaxColumnWidth - spaceOffset;
					_addToolBarButton.Width = ToolBarSegmentModel.MaxColumnWidth;
				}
				else
				{
					_addToolBarRect.Width = _addToolBarButton.MinWidth - spaceOffset;
					_addToolBarButton.Width = _addToolBarButton.MinWidth;
				}

				// Hidden rather than Collapsed, so the grid keeps its layout slot while invisible.
				if (SpaceAvailability <= _addToolBarButton.MinWidth)
					_addToolBarGrid.Visibility = Visibility.Hidden;
				else
					_addToolBarGrid.Visibility = Visibility.Visible;
			}
		}
		
		/// <summary>
		/// Обрабатывает нажатие на кнопку добавления тулбара.
		/// </summary>
		/// <param name="sender">Обработчик события.</param>
		/// <param name="e">Аргументы события.</param>
		private void AddToolBarButton_Click(object sender, RoutedEventArgs e)
		{
			// Assumes the host window implements IWindow and the DataContext is a ToolBarSetModel.
			var layoutManager = ((Window.GetWindow(this) as IWindow).WindowLayoutManager);
			var tbs = (ToolBarSetModel)DataContext;

			string id;
			// Test mode takes sequential ids from a static counter shared by all ribbons, so ids
			// repeat predictably between runs. Otherwise each toolbar gets a new GUID.
			if (!ProductInfo.IsTestMode)
				id = Guid.NewGuid().ToString();
			else
				id = (_testModeToolbarId++).ToString();

			var header = Localization.Provider.Utils.LocText(Properties.Resources.ToolBar_MyPanel, "Braverio");
			var desc = new ToolBarDescription(id, header) { ColumnsCount = 1, UserToolBar = true };
			var tb = ResourcesManager.CreateToolBarModel(desc, -1);
			if (tb != null)
			{
				layoutManager.SetIsDirty();

				// The undo snapshot is taken before any change and the redo snapshot after all of
				// them. The operation goes onto UndoStack only once both are recorded.
				var operation = new AddToolBarOperation(tbs.SetID, desc, layoutManager);
				operation.AddUndo();

				// The new toolbar is inserted at an index equal to the number of visible segments.
				var numVisibleSegments = tbs.Items.Count(n => n.Visibility == Visibility.Visible);

				tbs.QuickSegmentInsert(numVisibleSegments, tb);

				layoutManager.SetIsDirty();

				ResourcesManager.Customizing_AddToolBar(tbs.SetID, desc, layoutManager);
				operation.AddRedo();

				UndoStack.Add(operation);

				ResourcesManager.UpdateUI();
			}
		}

		/// <summary>
		/// Меняет местами элементы при перетаскивании.
		/// </summary>
		protected override void Swap()
		{
			// A negative DropIndex means there is no target, so nothing is swapped and no undo
			// entry is recorded.
			if (DropIndex >= 0)
			{
				// Layout snapshots taken before and after base.Swap bracket the reorder, so undo
				// restores the previous order.
				var op = new ToolBarSetLayoutOperation(((Window.GetWindow(this) as IWindow).WindowLayoutManager));
				op.AddUndo();

				base.Swap();

				op.AddRedo();

				UndoStack.Add(op);
			}
		}

		/// <summary>
		/// Обработка передвижения курсора во время перетаскивания.
		/// </summary>
		/// <param name="screenPoint">Позиция в экранных координатах курсора мыши.</param>
		protected override void FeedbackDragMove(Point screenPoint)
		{
			base.FeedbackDragMove(screenPoint);

			// Пропускаем, если все без изменений.
			if (screenPoint.Equals(_lastScreenPoint))
				return;

			_lastScreenPoint = screenPoint;

			if (FeedbackDrag.RoamingWindow != null)
			{
				var content = FeedbackDrag.RoamingWindow.Content as FrameworkElement;
				var dragDrop = FeedbackDrag.DragDropData as ToolButtonDragData;
				var model = content.DataContext as ToolBarSplitCommandModel;

				// ReSharper disable once PossibleNullReferenceException
				if (dragDrop != null && model != null)
				{
					var p = PointFromScreen(screenPoint);
					_hitTestResults.Clear();
					// Выполняем трассировку, задействуя фильтр текущего класса, чтобы не обработать модули, скрытые из-за переполнения тулбаров.
					VisualTreeHelper.HitTest(this, HitTestFilterCallback, HitTestResultCallback, new PointHitTestParameters(p));
					// The hit test reports the topmost element first, so this is the element
					// directly under the cursor. Invisible elements were filtered out.
					var t = _hitTestResults.FirstOrDefault();

					var da = GuiUtils.VisualTreeHelper.GetParent<ShrinkableSegment>(t);
					if (da != null)
					{
						var sm = (ToolBarSegmentModel)da.DataContext;
						var lpSegment = dragDrop.LastSegmentModel;

						// Segments that contain a control do not accept buttons, so the preview
						// stays where it was.
						if (!sm.IsContainsControl)
						{
							da.ExpandBasement();
							model.IsDragDropHighlight = true;

							// Removes the preview from the previous segment. Within the tray this
							// happens only when the segment changed, and that segment's basement
							// is closed. From another dock it always happens. In the same segment
							// the button is reordered in place below.
							if (lpSegment != null)
							{
								if (dragDrop.LastSegmentDock == LayoutDockEnum.ToolBarTray)
								{
									if (!sm.Equals(lpSegment))
									{
										lpSegment.Remove(model);
										lpSegment.RearrangeLayoutCallback();
										lpSegment.IsBasementExpanded = false;
									}
								}
								else
									lpSegment.Remove(model);
							}

							// Remembered so the next move and DragFinish work against this
							// segment.
							dragDrop.SetLastSegment(da, LayoutDockEnum.ToolBarTray);

							if (t.DataContext is ToolBarSplitCommandModel)
							{
								var model0 = (ToolBarSplitCommandModel)t.DataContext;
								if (!model.Equals(model0))
								{
									// The target's index is read before the dragged button is
									// removed.
									var index = sm.ActiveItems.IndexOf(model0);
									sm.Remove(model);
									sm.Insert(index, model);
									sm.RearrangeLayoutCallback();
								}
							}
							else if (t.DataContext is ToolBarSegmentModel && !(t is Border))
							{
								sm.Remove(model);
								sm.Add(model);
								sm.RearrangeLayoutCallback();
							}
						}
					}
					else if (dragDrop.LastSegmentModel != null && dragDrop.LastSegmentDock == LayoutDockEnum.ToolBarTray)
					{
						dragDrop.LastSegmentModel.Remove(model);
						dragDrop.LastSegmentModel.RearrangeLayoutCallback();
						dragDrop.LastSegmentModel.IsBasementExpanded = false;
					}
				}
			}
		}

		protected override void FeedbackDragDrop(Point obj)
		{
			base.FeedbackDragDrop(obj);
			// Drop and interruption end the same way. On both paths DragFinish calls
			// dragDrop.Apply with the last recorded segment.
			DragFinish();
		}

		protected override void FeedbackDragInterrupted()
		{
			base.FeedbackDragInterrupted();
			DragFinish();
		}

		private void DragFinish()
		{
			if (FeedbackDrag.RoamingWindow != null)
			{
				var content = FeedbackDrag.RoamingWindow.Content as FrameworkElement;
				// ReSharper disable once PossibleNullReferenceException
				if (content != null)
				{
					var model = content.DataContext as ToolBarSplitCommandModel;

					// ReSharper disable once PossibleNullReferenceException
					if (model != null)
					{
						var dragDrop = FeedbackDrag.DragDropData as ToolButtonDragData;
						if (dragDrop != null)
						{
							var window = (IWindow)Window.GetWindow(this);
							dragDrop.Apply(window.WindowLayoutManager);

							if (dragDrop.LastSegmentModel != null)
							{
								dragDrop.LastSegmentModel.IsBasementExpanded = false;
							}
						}

						model.IsDragDropHighlight = false;

						// The roaming window is closed here only when its content carries a
						// split-command model.
						FeedbackDrag.CloseRoamingWindow();
					}
				}
			}
		}

		/// <summary>
		/// Определяет метод обратного вызова, который вызывается во время выполнения теста на попадание, и фильтрует FrameworkElement.
		/// </summary>
		/// <param name="dependencyObject">Объект для тестирования на попадание.</param>
		/// <returns>Возвращает ContinueSkipSelfAndChildren, если объект dependencyObject является невидимым FrameworkElement, иначе возвращает значение Continue.</returns>
		private static HitTestFilterBehavior HitTestFilterCallback(DependencyObject dependencyObject)
		{
			// Переопределяет HitTestFilterCallback для "отсечения" Drawings (графических объектов), которые не будут видны вследствие неактивного состояния UI-объектов.

			var result = HitTestFilterBehavior.Continue;
			var fEl = dependencyObject as FrameworkElement;
			// Invisible elements are skipped together with their children, so buttons hidden by
			// toolbar overflow are never hit.
			if (fEl != null && !fEl.IsVisible)
			{
				result = HitTestFilterBehavior.ContinueSkipSelfAndChildren;
			}

			return result;
		}

		/// <summary>
		/// Переопределяет HitTestResultCallback для получения найденных элементов.
		/// </summary>
		/// <remarks>
		/// Все найденные объекты кладутся в коллекцию _hitTestResults.
		/// </remarks>
		/// <param name="result">Результат попадания. Хранит VisualHit.</param>
		/// <returns>Продолжает выполнение теста.</returns>
		public HitTestResultBehavior HitTestResultCallback(HitTestResult result)
		{
			var fEl = result.VisualHit as FrameworkElement;
			if (fEl != null)
			{
				// Hits that are not FrameworkElements are ignored. Continue keeps collecting every
				// element under the point.
				_hitTestResults.Add(fEl);
			}

			return HitTestResultBehavior.Continue;
		}
		#endregion
	}

	/// <summary>
	/// Picks the template by item type. Set selectors and segments get templates from
	/// CustomizingRibbon.xaml; anything else falls back to the base selector.
	/// </summary>
	internal class CustomizingRibbonItemTemplateSelector : DataTemplateSelector
	{
		#region Поля

		private DataTemplate _setSelectorTemplate;

		private DataTemplate _segmentTemplate;

		#endregion

		#region Конструктор
		public CustomizingRibbonItemTemplateSelector()
		{
			// The dictionary is loaded once per selector instance. A missing key leaves the
			// template null.
			var resource = new ResourceDictionary { Source = new Uri("/GuiElements;component/ToolBarTray/CustomizingRibbon.xaml", UriKind.RelativeOrAbsolute) };
			_setSelectorTemplate = resource["CustomizingSetSelectorTemplate"] as DataTemplate;
			_segmentTemplate = resource["CustomizingSegmentTemplate"] as DataTemplate;
		}

		#endregion

		#region Методы

		public override DataTemplate SelectTemplate(object item, DependencyObject container)
		{
			if (item is SetSelectorModel)
				return _setSelectorTemplate;
			if(item is ToolBarSegmentModel)
				return _segmentTemplate;

			return base.SelectTemplate(item, container);
		}

		#endregion
	}
}
