using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using GuiElements.ApplicationCommands;
using GuiElements.ApplicationModels;
using GuiElements.Commands;
using GuiElements.Common;
using GuiElements.Common.Models;
using GuiResources;
using GuiElements.UIControls;
using GuiElements.UICustomization;
using Separator = System.Windows.Controls.Separator;

namespace GuiElements.ContextPanel
{
	/// <summary>
	/// View of a ContextPanelModel: its top and bottom rows of items. It carries out the panel's
	/// own commands (customize, reset, remove item, begin group); while customizing, each change
	/// is recorded on the undo stack, and the CustomizingDlg is shown beside the panel until
	/// ApplyCustomizing or ExitCustomizing.
	/// </summary>
	public class ContextPanel : UserControl
	{
		private static Window _customizingWindow;

		private readonly Separator _rowsSeparator = new Separator();
		private readonly ItemsControl _topRow = CreateRow("TopItems");
		private readonly ItemsControl _bottomRow = CreateRow("BottomItems");
		private RoutedEventHandler _commandExecuted;

		public ContextPanel()
		{
			var panel = new StackPanel();
			panel.Children.Add(_topRow);
			panel.Children.Add(_rowsSeparator);
			panel.Children.Add(_bottomRow);
			Content = panel;
			Loaded += OnLoaded;
			Unloaded += OnUnloaded;
			DataContextChanged += (s, e) => UpdateRowsSeparator();
		}

		/// <summary>
		/// The panel being customized, or null.
		/// </summary>
		public static ContextPanel CustomizingPanel { get; private set; }

		public static bool IsCustomizingMode => ContextPanelModel.IsCustomizingMode;

		/// <summary>
		/// Set by a control of the panel while it shows a modal dialog (the style dialog), and
		/// cleared when the dialog closes.
		/// </summary>
		public bool Lock { get; set; }

		private ContextPanelModel Model => DataContext as ContextPanelModel;

		/// <summary>
		/// Writes the customized panel into the resources, saves them and leaves customizing.
		/// </summary>
		public static void ApplyCustomizing()
		{
			var model = CustomizingPanel?.Model;
			if (model != null)
			{
				model.ApplyCustomization();
				ResourcesManager.ResourcesData.SaveCustomized();
			}
			ExitCustomizing();
		}

		/// <summary>
		/// Leaves customizing; changes not applied are dropped by refilling the panel from its
		/// description.
		/// </summary>
		public static void ExitCustomizing()
		{
			var panel = CustomizingPanel;
			CustomizingPanel = null;
			ContextPanelModel.IsCustomizingMode = false;
			UndoStack.Clear();
			if (_customizingWindow != null)
			{
				var window = _customizingWindow;
				_customizingWindow = null;
				window.Close();
			}
			var model = panel?.Model;
			if (model != null)
			{
				model.Fill(model.ResourceId);
				panel.UpdateRowsSeparator();
			}
		}

		private void BeginCustomizing()
		{
			var model = Model;
			if (model == null || CustomizingPanel != null)
			{
				return;
			}
			CustomizingPanel = this;
			ContextPanelModel.IsCustomizingMode = true;
			UndoStack.Clear();
			_customizingWindow = new Window
			{
				Content = new CustomizingDlg(model),
				Owner = Window.GetWindow(this),
				SizeToContent = SizeToContent.WidthAndHeight,
				ShowInTaskbar = false,
				WindowStyle = WindowStyle.ToolWindow,
				Title = Localization.Provider.Utils.LocText(Properties.Resources.Segment_ContextMenuUICustomize),
			};
			// Closing the window by its frame leaves customizing like the exit button.
			_customizingWindow.Closed += (s, e) =>
			{
				if (_customizingWindow != null)
				{
					_customizingWindow = null;
					ExitCustomizing();
				}
			};
			_customizingWindow.Show();
			UpdateRowsSeparator();
		}

		/// <summary>
		/// Carries out one customizing change and records it, so undo and redo restore the panel
		/// before and after it.
		/// </summary>
		private void RecordChange(System.Action change)
		{
			var model = Model;
			var operation = new ContextPanelUndoOperation();
			operation.UndoPanel = model.CreateDescription();
			change();
			operation.RedoPanel = model.CreateDescription();
			UndoStack.Add(operation);
			UpdateRowsSeparator();
		}

		private void CommandExecuted(object sender, RoutedEventArgs e)
		{
			var command = e.OriginalSource as CommandParams
				?? ((e.OriginalSource as FrameworkElement)?.DataContext as StateAwareModel)?.Command;
			var model = Model;
			if (command == null || model == null || command.MessageTargetType != MessageTargetEnum.wpf)
			{
				return;
			}
			var item = command.OParam as ContextPanelItemModel;
			if (command.SParam == UILayerCommands.CMUN_CUSTOMIZE_CONTEXT_PANEL)
			{
				BeginCustomizing();
			}
			else if (command.SParam == UILayerCommands.CMUN_CONTEXT_PANEL_RESET)
			{
				model.ResetCustomization();
				model.Fill(model.ResourceId);
				ResourcesManager.ResourcesData.SaveCustomized();
				UpdateRowsSeparator();
			}
			else if (command.SParam == UILayerCommands.CMUN_CONTEXT_PANEL_REMOVE_ITEM && item != null && CustomizingPanel == this)
			{
				RecordChange(() => model.CustomizingRemoveItem(item));
			}
			else if (command.SParam == UILayerCommands.CMUN_CONTEXT_PANEL_BEGIN_GROUP && item != null && CustomizingPanel == this)
			{
				RecordChange(() => model.ToggleSeparator(item));
			}
			else
			{
				return;
			}
			e.Handled = true;
		}

		private void UpdateRowsSeparator()
		{
			_rowsSeparator.Visibility = Model?.GetRowsSeparatorVisibility() ?? Visibility.Collapsed;
		}

		private void OnLoaded(object sender, RoutedEventArgs e)
		{
			if (_commandExecuted == null)
			{
				_commandExecuted = CommandExecuted;
				AddHandler(Property.CommandExecutedEvent, _commandExecuted);
				FeedbackDrag.Drop += FeedbackDrag_Drop;
			}
		}

		private void OnUnloaded(object sender, RoutedEventArgs e)
		{
			if (_commandExecuted != null)
			{
				RemoveHandler(Property.CommandExecutedEvent, _commandExecuted);
				FeedbackDrag.Drop -= FeedbackDrag_Drop;
				_commandExecuted = null;
			}
		}

		/// <summary>
		/// Ends a drag of an item from the CustomizingDlg: dropped on the customized panel, the
		/// item goes into the row under the cursor, before the item there, and the change is
		/// recorded for undo.
		/// </summary>
		private void FeedbackDrag_Drop(Point screenPoint)
		{
			var data = FeedbackDrag.DragDropData as ContextPanelItemDragData;
			var model = Model;
			if (CustomizingPanel != this || data?.ItemModel == null || model == null || data.PanelModel != model)
			{
				return;
			}
			FeedbackDrag.CloseRoamingWindow();
			var point = PointFromScreen(screenPoint);
			if (!IsVisible || point.X < 0 || point.Y < 0 || point.X > ActualWidth || point.Y > ActualHeight)
			{
				return;
			}
			bool toBottom = _bottomRow.IsVisible && _bottomRow.PointFromScreen(screenPoint).Y >= 0;
			var row = toBottom ? _bottomRow : _topRow;
			int index = row.Items.Count;
			for (int i = 0; i < row.Items.Count; i++)
			{
				var container = row.ItemContainerGenerator.ContainerFromIndex(i) as FrameworkElement;
				if (container != null && container.IsVisible)
				{
					var local = container.PointFromScreen(screenPoint);
					if (local.Y < container.ActualHeight && local.X < container.ActualWidth / 2)
					{
						index = i;
						break;
					}
				}
			}
			RecordChange(() => model.MoveItem(data.ItemModel, toBottom ? ContextPanelCollectionEnum.Bottom : ContextPanelCollectionEnum.Top, index));
		}

		private static ItemsControl CreateRow(string itemsPath)
		{
			var row = new ItemsControl { ItemTemplateSelector = new ItemSelector() };
			row.SetBinding(ItemsControl.ItemsSourceProperty, new Binding(itemsPath));
			var panel = new FrameworkElementFactory(typeof(WrapPanel));
			row.ItemsPanel = new ItemsPanelTemplate(panel);
			return row;
		}

		/// <summary>
		/// Picks the view of a panel item: a separator, a button list, an image or style combo, or
		/// a tool button that sends the item's command.
		/// </summary>
		private class ItemSelector : DataTemplateSelector
		{
			private static DataTemplate _separator;
			private static DataTemplate _list;
			private static DataTemplate _imageCombo;
			private static DataTemplate _styleCombo;
			private static DataTemplate _button;

			public override DataTemplate SelectTemplate(object item, DependencyObject container)
			{
				if (item is ContextPanelSeparatorModel)
				{
					return _separator ?? (_separator = Create(new FrameworkElementFactory(typeof(Separator))));
				}
				if (item is ContextPanelListButtonModel)
				{
					return _list ?? (_list = Create(new FrameworkElementFactory(typeof(ContextPanelButtonList))));
				}
				if (item is ContextPanelImageComboModel)
				{
					if (_imageCombo == null)
					{
						var combo = new FrameworkElementFactory(typeof(ComboBoxImage));
						combo.SetValue(ItemsControl.DisplayMemberPathProperty, "Header");
						combo.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("Items"));
						combo.SetBinding(Selector.SelectedIndexProperty, new Binding("SelectedIndex") { Mode = BindingMode.OneWay });
						combo.AddHandler(Selector.SelectionChangedEvent, new SelectionChangedEventHandler(ImageCombo_SelectionChanged));
						_imageCombo = Create(combo);
					}
					return _imageCombo;
				}
				if (item is ContextPanelStyleComboModel)
				{
					if (_styleCombo == null)
					{
						// Items before Value: the combo looks the current style up in its items.
						var combo = new FrameworkElementFactory(typeof(CustomizingComboBoxStyle));
						combo.SetValue(ItemsControl.DisplayMemberPathProperty, "Header");
						combo.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("Items"));
						combo.SetBinding(CustomizingComboBoxStyle.ValueProperty, new Binding("CurrentStyleId") { Mode = BindingMode.OneWay });
						combo.SetBinding(CustomizingComboBoxStyle.CreateStyleItemProviderProperty, new Binding("CreateStyleItemProvider"));
						combo.AddHandler(Selector.SelectionChangedEvent, new SelectionChangedEventHandler(StyleCombo_SelectionChanged));
						_styleCombo = Create(combo);
					}
					return _styleCombo;
				}
				if (_button == null)
				{
					var button = new FrameworkElementFactory(typeof(ToolButton));
					button.SetBinding(ContentProperty, new Binding("IconSymbol"));
					button.SetBinding(ToolButton.HeaderProperty, new Binding("Header"));
					button.SetBinding(IsEnabledProperty, new Binding("IsEnabled"));
					button.SetBinding(ToolButton.IsCheckedProperty, new Binding("IsChecked") { Mode = BindingMode.OneWay });
					button.SetBinding(Property.CommandProperty, new Binding("Command"));
					_button = Create(button);
				}
				return _button;
			}

			/// <summary>
			/// The user's choice in an image combo sends the chosen command; a selection that the
			/// model already holds (set by the host) sends nothing.
			/// </summary>
			private static void ImageCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
			{
				var combo = (ComboBox)sender;
				if (combo.DataContext is ContextPanelImageComboModel model && model.SelectedIndex != combo.SelectedIndex)
				{
					model.SelectedIndex = combo.SelectedIndex;
					if (model.SelectedCommand != null)
					{
						combo.RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent, model.SelectedCommand));
					}
				}
			}

			/// <summary>
			/// The user's choice in a style combo becomes the model's current style and goes to the
			/// host; a style that the model already holds sends nothing.
			/// </summary>
			private static void StyleCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
			{
				var combo = (ComboBox)sender;
				if (combo.DataContext is ContextPanelStyleComboModel model
					&& combo.SelectedItem is Panels.Model.ParameterStyleComboItemModel style && style.StyleId != model.CurrentStyleId)
				{
					model.CurrentStyleId = style.StyleId;
					new ContextPanelStyleChangeCommand().Execute(model);
				}
			}

			private static DataTemplate Create(FrameworkElementFactory root)
			{
				root.SetBinding(VisibilityProperty, new Binding("Visibility"));
				var template = new DataTemplate { VisualTree = root };
				template.Seal();
				return template;
			}
		}
	}

	/// <summary>
	/// Arguments of the button-list events: the list's model and the index of the entry.
	/// </summary>
	public class ContextPanelButtonListEventArgs : RoutedEventArgs
	{
		public ContextPanelButtonListEventArgs(RoutedEvent routedEvent, ContextPanelListButtonModel model, int index)
			: base(routedEvent)
		{
			Model = model;
			Index = index;
		}

		public ContextPanelListButtonModel Model { get; }

		public int Index { get; }
	}

	/// <summary>
	/// Drop-down of a ContextPanelListButtonModel. Choosing an entry raises ButtonListSelChanged,
	/// moving the mouse over an entry raises ButtonListHighlightChanged; both bubble up to the
	/// window, which hands them to the host.
	/// </summary>
	public class ContextPanelButtonList : ComboBox
	{
		public static readonly RoutedEvent ButtonListHighlightChangedEvent =
			EventManager.RegisterRoutedEvent("ButtonListHighlightChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ContextPanelButtonList));

		public static readonly RoutedEvent ButtonListSelChangedEvent =
			EventManager.RegisterRoutedEvent("ButtonListSelChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ContextPanelButtonList));

		public ContextPanelButtonList()
		{
			DisplayMemberPath = "Header";
			SetBinding(ItemsSourceProperty, new Binding("Items"));
			SetBinding(SelectedIndexProperty, new Binding("SelectedIndex") { Mode = BindingMode.TwoWay });
		}

		protected override void OnSelectionChanged(SelectionChangedEventArgs e)
		{
			base.OnSelectionChanged(e);
			RaiseEvent(new ContextPanelButtonListEventArgs(ButtonListSelChangedEvent, DataContext as ContextPanelListButtonModel, SelectedIndex));
		}

		protected override DependencyObject GetContainerForItemOverride()
		{
			var container = (ComboBoxItem)base.GetContainerForItemOverride();
			container.MouseEnter += Item_MouseEnter;
			return container;
		}

		private void Item_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
		{
			var container = sender as ComboBoxItem;
			if (container != null)
			{
				int index = ItemContainerGenerator.IndexFromContainer(container);
				RaiseEvent(new ContextPanelButtonListEventArgs(ButtonListHighlightChangedEvent, DataContext as ContextPanelListButtonModel, index));
			}
		}
	}
}
