/*
 * Shows the buttons for toolbar sets while drag customizing is on, lets the user create a new set
 * with the add button, and reorders or adds sets by dragging. While loaded, the selector listens
 * to FeedbackDrag events. Drag moves rearrange the SetSelectorModel items live and record the
 * target position in the drag data's NewIndex. A drop then writes the result to ResourcesManager,
 * wrapped in an undo operation, using OldIndex to tell a new set (-1) from a reorder. An
 * interrupted drag only clears highlighting and closes the roaming window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using GuiElements.ApplicationModels;
using GuiElements.Common;
using GuiElements.Common.Models;
using GuiElements.GuiSettings;
using GuiElements.LayoutManager;
using GuiElements.Localization.Provider;
using GuiElements.ToolBarTray.Model;
using GuiElements.UIControls;
using GuiElements.UICustomization;
using GuiResources;

namespace GuiElements.ToolBarTray
{
	/// <summary>
	/// Селектор выбора набора тулбаров при включённой опции редактирования положения кнопок перетаскиванием.
	/// </summary>
	internal class CustomizingSetSelector : BaseSegment
	{
		#region Поля

		/// <summary>
		/// Кнопка добавления набора тулбаров.
		/// </summary>
		private ButtonBase _addSetButton;

		/// <summary>
		/// Id набора тулбаров, добавляемых в режиме тестирования.
		/// </summary>
		private static int _testModeSetId;

		#endregion

		#region Конструктор

		/// <summary>
		/// Статический конструктор для настройки CustomizingSetSelector.
		/// </summary>
		static CustomizingSetSelector() =>
			DefaultStyleKeyProperty.OverrideMetadata(typeof(CustomizingSetSelector), new FrameworkPropertyMetadata(typeof(CustomizingSetSelector)));

		/// <summary>
		/// Конструктор CustomizingSetSelector.
		/// </summary>
		public CustomizingSetSelector()
		{
			// Subscribing on Loaded and unsubscribing on Unloaded means a selector that has left
			// the visual tree no longer reacts to drag events.
			Loaded += OnLoaded;
			Unloaded += OnUnloaded;
		}

		#endregion

		#region Методы

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			// The template must contain PART_AddSetButton, or the next line throws.
			_addSetButton = GetTemplateChild("PART_AddSetButton") as ButtonBase;
			// ReSharper disable once PossibleNullReferenceException
			_addSetButton.Click += AddSetButton_Click;
		}

		/// <summary>
		///  Вызывается при клике на кнопку Command.
		/// </summary>
		/// <param name="sender">Источник события.</param>
		/// <param name="e">Аргумент события.</param>
		protected override void Command_Executed(object sender, RoutedEventArgs e)
		{
			// Each entry in Items is cast to StateAwareModel in the loop below, so Items must hold
			// only such models. A button whose SetId is empty switches nothing but still unchecks
			// the others.
			var source = e.OriginalSource as ToggleButtonBase;
			var model = source?.DataContext as CustomizingSetSelectorButtonModel;

			if (model != null)
			{
				// Если кликнули по кнопке переключения набора, переключаемся.
				if (!string.IsNullOrEmpty(model.SetId))
					(Window.GetWindow(this) as IWindow)?.WindowLayoutManager.SwitchToolBarSet(model.SetId, false, true);

				// Устанавливаем IsChecked=false для остальных кнопок.
				foreach (StateAwareModel m in Items)
					if (m != model)
						m.IsChecked = false;
			}
		}

		private void OnLoaded(object sender, RoutedEventArgs e)
		{
			FeedbackDragSubscribe();
		}

		private void OnUnloaded(object sender, RoutedEventArgs e)
		{
			FeedbackDragUnsubscribe();
		}
		
		private void AddSetButton_Click(object sender, RoutedEventArgs e)
		{
			var selectorModel = (SetSelectorModel) DataContext;

			string id;
			// In test mode, ids come from a static counter shared by all selectors, giving "0",
			// "1" and so on; otherwise each id is a new GUID.
			if (ProductInfo.IsTestMode)
				id = (_testModeSetId++).ToString();
			else
				id = Guid.NewGuid().ToString();

			ToolBarSetDescription desc = new ToolBarSetDescription
			{
				Id = id,
				IconSymbol = char.ConvertFromUtf32(0xED9E),
				Header = Localization.Provider.Utils.LocText(Properties.Resources.String_MyToolBarSet, "Braverio"), 
				IsСustom = true
			};
			
			desc.AddOwner("Braverio");

			var window = Window.GetWindow(this) as IWindow;
			var tbTray = window.WindowLayoutManager.CurrentDataContext.ToolBarTrayModel;
			tbTray.ActiveSetId = id;

			var op = new AddToolBarSetOperation(tbTray.Id, desc, window.WindowLayoutManager);
			// AddUndo is taken before any change and AddRedo after all of them, so the operation
			// captures the states on both sides of the add.
			op.AddUndo();

			// With sorting on, the current order of the buttons is collected, sorting is turned
			// off, and that order is written back explicitly.
			if (tbTray.SortingEnabled)
			{
				var setIDs = new List<string>();
				foreach (var item in selectorModel.Items.OfType<CustomizingSetSelectorButtonModel>())
					setIDs.Add(item.SetId);

				ResourcesManager.Customizing_ToolBarSetSorting(tbTray.Id, false, false);
				ResourcesManager.Customizing_MoveToolBarSet(tbTray.Id, setIDs, false);
			}

			var tray = ResourcesManager.ResourcesData.GetToolBarTray(tbTray.Id);
			// The new set goes right after the visible sets. For example, 5 items with 2 hidden
			// gives position 3.
			var numVisibleTbars = tray.Items.Count - tray.HiddenItems.Count;

			ResourcesManager.Customizing_AddToolBarSet(tbTray.Id, desc, numVisibleTbars, true);

			op.AddRedo();
			UndoStack.Add(op);
		}

		private void FeedbackDragSubscribe()
		{
			// Removing each handler before adding it keeps exactly one subscription, even if
			// Loaded fires more than once.
			FeedbackDrag.DragMove -= OnFeedbackDragMove;
			FeedbackDrag.DragMove += OnFeedbackDragMove;

			FeedbackDrag.Drop -= OnFeedbackDragDrop;
			FeedbackDrag.Drop += OnFeedbackDragDrop;

			FeedbackDrag.DragInterrupted -= OnFeedbackDragInterrupted;
			FeedbackDrag.DragInterrupted += OnFeedbackDragInterrupted;
		}

		private void FeedbackDragUnsubscribe()
		{
			FeedbackDrag.DragMove -= OnFeedbackDragMove;
			FeedbackDrag.Drop -= OnFeedbackDragDrop;
			FeedbackDrag.DragInterrupted -= OnFeedbackDragInterrupted;
		}

		/// <summary>
		/// Обработка передвижения курсора во время перетаскивания.
		/// </summary>
		/// <param name="screenPoint">Положение курсора мыши в системе экранных координат.</param>
		private void OnFeedbackDragMove(Point screenPoint)
		{
			// Only set-button drags are handled here; any other drag data is ignored.
			var fDrag = FeedbackDrag.DragDropData as SetSelectorButtonDragData;
			if (fDrag != null)
			{
				var model = fDrag.Model;

				// ReSharper disable once PossibleNullReferenceException
				if (model != null)
				{
					var selectorModel = (SetSelectorModel) DataContext;

					var p = PointFromScreen(screenPoint);
					// Определяем родителя.
					var ht = VisualTreeHelper.HitTest(this, p);
					var t = ht?.VisualHit as FrameworkElement;
					// If the element under the cursor has no CustomizingSetSelector ancestor, the
					// cursor is outside this selector and the else branch takes the button out.
					var par = GuiUtils.VisualTreeHelper.GetParent<CustomizingSetSelector>(t);
					if (par != null)
					{
						var tbTray = ResourcesManager.ResourcesData.GetToolBarTray(selectorModel.RibbonId);
						// OldIndex of -1 means the set is being dragged in from outside. If the
						// tray already holds it, the forbidden highlight is shown instead of the
						// normal one.
						if (tbTray != null && tbTray.Contains(model.SetId) && fDrag.OldIndex == -1)
							model.IsDropForbiddenHighlight = true;
						else
							model.IsDragDropHighlight = true;

						var child = t.DataContext as CustomizingSetSelectorButtonModel;
						// Hidden set buttons are never drop targets.
						if (child != null && !child.IsHiddenSet)
						{
							// Хотим исключить случай перетаскивания на себя, который не несёт смысловую нагрузку и приводит к визуальным ошибкам.
							// Кроме того, перетаскивание на себя существенно просаживает быстродействие в случае быстрых мелких телодвижений курсором.
							if (!ReferenceEquals(model, child))
							{
								var dstIndex = selectorModel.Items.IndexOf(child);
								if (dstIndex >= 0)
								{
									var srcIndex = selectorModel.Items.IndexOf(model);
									// A negative srcIndex means the button is not in the list yet,
									// as for a set dragged in from outside, so it is inserted
									// rather than moved.
									if (srcIndex >= 0)
										selectorModel.Move(srcIndex, dstIndex);
									else
										selectorModel.Insert(dstIndex, model);

									fDrag.NewIndex = dstIndex;
								}
							}
						}
						else if (t.DataContext is SetSelectorModel)
						{
							// Hovering over empty selector space puts the button after the last
							// visible one. For example, with [A,B,M,C], removing M gives [A,B,C];
							// C is at 2, so NewIndex becomes 3.
							var last = selectorModel.Items.OfType<CustomizingSetSelectorButtonModel>().LastOrDefault(n => !n.IsHiddenSet);
							if (!ReferenceEquals(model, last))
							{
								selectorModel.Remove(model);
								var idx = selectorModel.Items.IndexOf(last);
								fDrag.NewIndex = idx + 1;
								selectorModel.Insert(fDrag.NewIndex, model);
							}
						}
					}
					else
					{
						selectorModel.Remove(model);
						// NewIndex of -1 tells the drop handler that the drag ended outside the
						// selector.
						fDrag.NewIndex = -1;
					}
				}
			}
		}

		/// <summary>
		/// Обработка события, возникающего при отпускании кнопки мыши.
		/// </summary>
		/// <param name="cursorScreenCoordinates">Положение курсора в момент отпускания кнопки.</param>
		private void OnFeedbackDragDrop(Point cursorScreenCoordinates)
		{
			var fDrag = FeedbackDrag.DragDropData as SetSelectorButtonDragData;
			if (fDrag != null)
			{
				// Highlight and roaming window are cleared before anything is committed, whichever
				// branch follows.
				DragFinish();

				var window = Window.GetWindow(this) as IWindow;
				var selector = (SetSelectorModel) DataContext;
				var model = fDrag.Model;

				if (fDrag.NewIndex >= 0)
				{
					if (fDrag.OldIndex == -1)
					{
						// Случай, когда идёт добавление нового набора тулбаров.
						var tbTray = ResourcesManager.ResourcesData.GetToolBarTray(selector.RibbonId);
						// A set the tray already contains is not added again: its preview button
						// is removed and a message is pushed to the window's message feed.
						if (tbTray != null && !tbTray.Contains(model.SetId))
						{
							var desc = ResourcesManager.ResourcesData.GetToolBarSet(model.SetId);
							if (desc != null)
							{
								var op = new AddToolBarSetOperation(tbTray.Id, desc, window.WindowLayoutManager);
								op.AddUndo();

								if (tbTray.SortingEnabled)
								{
									var setIDs = new List<string>();
									foreach (var item in selector.Items.OfType<CustomizingSetSelectorButtonModel>())
										setIDs.Add(item.SetId);

									ResourcesManager.Customizing_ToolBarSetSorting(tbTray.Id, false, false);
									ResourcesManager.Customizing_MoveToolBarSet(tbTray.Id, setIDs, false);
								}

								// A new set is added at the drop position recorded during the
								// drag, not after the visible sets as the add button does.
								ResourcesManager.Customizing_AddToolBarSet(tbTray.Id, desc, fDrag.NewIndex, true);

								op.AddRedo();
								UndoStack.Add(op);
							}
						}
						else
						{
							selector.Remove(model);

							MessageFeedModel.Model(window.WindowLayoutManager.Id).Push(Localization.Provider.Utils.LocText(Properties.Resources.Message_ToolBarSetAlreadyExist, "Braverio"));
						}
					}
					else
					{
						// Nothing is recorded when the button ends where it started. Otherwise the
						// full button order is written with sorting turned off.
						if (fDrag.NewIndex != fDrag.OldIndex)
						{
							var op = new MoveToolBarSetOperation(model.RibbonId, window.WindowLayoutManager);
							op.AddUndo();

							var setIDs = new List<string>();
							foreach (var item in selector.Items.OfType<CustomizingSetSelectorButtonModel>())
								setIDs.Add(item.SetId);

							ResourcesManager.Customizing_ToolBarSetSorting(model.RibbonId, false, false);
							ResourcesManager.Customizing_MoveToolBarSet(model.RibbonId, setIDs, true);

							op.AddRedo();
							UndoStack.Add(op);
						}
					}
				}
				else if (fDrag.OldIndex >= 0)
				{
					// Возвращаем кнопку набора в исходную позицию.
					selector.Insert(fDrag.OldIndex, model);
				}
			}
		}

		/// <summary>
		/// An interruption writes nothing to resources and adds no undo entry.
		/// </summary>
		private void OnFeedbackDragInterrupted()
		{
			DragFinish();
		}

		private void DragFinish()
		{
			var fDrag = FeedbackDrag.DragDropData as SetSelectorButtonDragData;
			if (fDrag != null)
			{
				var model = fDrag.Model;
				if (model != null)
				{
					// Снимаем подсветку.
					model.IsDragDropHighlight = false;
					model.IsDropForbiddenHighlight = false;
				}

				// The roaming window is closed even when the drag data carries no model.
				FeedbackDrag.CloseRoamingWindow();
			}
		}
		#endregion
	}
}
