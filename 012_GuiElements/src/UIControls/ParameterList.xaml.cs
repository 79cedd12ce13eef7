/*
 * Extends a ListBox that reads its state from a ParameterListModel DataContext and reports user
 * actions by raising Property.CommandExecutedEvent with ProcessCommandParams carrying a
 * ProcessMessages code and the model Id. It generates ParameterListItemControl containers, drives
 * keyboard navigation and focus, keeps a tri-state master checkbox in step with the checked items,
 * and builds a context menu with a Remove All entry. OnApplyTemplate must run before the master
 * checkbox is refreshed, because that code uses the template parts it stores. Loaded adds the
 * mouse-wheel and context-menu handlers and Unloaded removes them again.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using GuiElements.Commands;
using GuiElements.Common.Models;
using GuiElements.Localization.Provider;
using GuiElements.Panels.Model;
using GuiElements.Panels.ParameterControls;
using GuiElements.Properties;
using GuiUtils;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;
using ListBox = System.Windows.Controls.ListBox;
using MenuItem = GuiElements.Common.Models.MenuItem;
using VisualTreeHelper = GuiUtils.VisualTreeHelper;

namespace GuiElements.UIControls
{
	/// <summary>
	/// Interaction logic for ParameterList.xaml
	/// </summary>
	internal partial class ParameterList : ListBox
	{
		/// <summary>
		/// Backing property for IsVerticalScrollBarVisible; defaults to false.
		/// </summary>
		public static readonly DependencyProperty IsVerticalScrollBarVisibleProperty = DependencyProperty.Register(
			"IsVerticalScrollBarVisible", typeof (bool), typeof (ParameterList),
			new PropertyMetadata(false));

		/// <summary>
		/// Template parts found in OnApplyTemplate; each is null if the template lacks that named
		/// part.
		/// </summary>
		private Border _masterCheckArea;

		private CheckBoxControl _totalCheckMan;

		private ScrollViewer _scrollViewer;

		/// <summary>
		/// Kept so that Unloaded can remove the same delegate instance that Loaded added.
		/// </summary>
		private RoutedEventHandler _mouseWheelHandler;

		ContextMenuControl _contextMenu;

		/// <summary>
		/// Created once in the constructor, so the same instance is added in Loaded and removed in
		/// Unloaded.
		/// </summary>
		private RoutedEventHandler _menuExecutedHandler;

		public ParameterList()
		{
			InitializeComponent();
			_menuExecutedHandler = ContextMenuItem_Click;
			_contextMenu = new ContextMenuControl();
		}

		public bool IsVerticalScrollBarVisible
		{
			get { return (bool)GetValue(IsVerticalScrollBarVisibleProperty); }
			set { SetValue(IsVerticalScrollBarVisibleProperty, value); }
		}


		/// <summary>
		/// Anchor position saved on mouse up and written back by RestoreAnchorIndex; a missing or
		/// negative anchor is stored as 0.
		/// </summary>
		public uint MultiSelectAnchorIndex
		{
			get;set;
		}

		internal ScrollViewer ScrollViewer
		{
			get
			{
				return _scrollViewer;
			}
		}
	
		/// <summary>
		/// Writes MultiSelectAnchorIndex into the anchor item's non-public Index property through
		/// reflection; if there is no anchor or no such property, nothing changes.
		/// </summary>
		public void RestoreAnchorIndex()
		{
			if (AnchorItem != null)
			{
			    var prop = AnchorItem.GetType().GetProperty("Index", BindingFlags.Instance | BindingFlags.NonPublic);
			    prop?.SetValue(AnchorItem, (int)MultiSelectAnchorIndex);
			}
		}

		protected override DependencyObject GetContainerForItemOverride()
		{
			return new ParameterListItemControl();
		}

		protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
		{
			base.PrepareContainerForItemOverride(element, item);
		}

	  

		protected override void OnInitialized(EventArgs e)
		{
			base.OnInitialized(e);
            // Loaded and Unloaded pair up, so the handlers they manage are attached again each
            // time the list is reloaded.
            Loaded += ParameterList_Loaded;
            Unloaded += ParameterList_Unloaded;
		    ItemContainerGenerator.StatusChanged += ParameterList_ItemContainerGeneratorOnStatusChanged;
		}

        /// <summary>
        /// Runs at most once per instance: it unsubscribes itself when containers first exist, and
        /// nothing subscribes it again.
        /// </summary>
        private void ParameterList_ItemContainerGeneratorOnStatusChanged(object sender, EventArgs e)
        {
            if (ItemContainerGenerator.Status == GeneratorStatus.ContainersGenerated)
		    {
                ItemContainerGenerator.StatusChanged -= ParameterList_ItemContainerGeneratorOnStatusChanged;
		        ParameterListModel parameterListModel = DataContext as ParameterListModel;
		        if ((parameterListModel != null) && parameterListModel.KeyboardNavigationEnabled)
		        {
		            if (Items?.Count > 0)
		            {
		                // Selecting index 0 before focusing ensures SetKeyboardFocusOnSelectedItem
		                // finds a container for the first item.
		                SelectedIndex = 0;
		                SetKeyboardFocusOnSelectedItem();
		            }
		        }
		    }
		}

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			_masterCheckArea = GetTemplateChild("PART_TotalCheckBorder") as Border;
			_totalCheckMan = GetTemplateChild("PART_TotalCheckMan") as CheckBoxControl;
			_scrollViewer = GetTemplateChild("PART_ScrollViewer") as ScrollViewer;
		}

		/// <summary>
		/// Items[index] must be in range; scrolling first lets a virtualized container exist before
		/// ContainerFromIndex is called, and the template is then forced so the item's parts are
		/// built.
		/// </summary>
		public void BringIntoView(int index)
		{
			ScrollIntoView(Items[index]);
		    var element = ItemContainerGenerator.ContainerFromIndex(index) as ParameterListItemControl;
		    if ((element != null) && !element.IsApplyTemplate)
		    {
		        element.ApplyTemplate();
		    }
		}

		protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
		{
		    // Indices are recomputed before the base call so item handlers see current Index
		    // values. When DataContext is not a ParameterListModel, only the base call runs.
		    ParameterListModel model = DataContext as ParameterListModel;
		    model?.ComputeItemsIndices();
			base.OnItemsChanged(e);
			// The master checkbox is refreshed after the base call, so it reflects the updated
			// item set.
			if (model?.ListType == ParameterListTypeEnum.CheckBoxList)
				this.DetermineMasterCheckBox(model);
		}

		protected override void OnMouseUp(MouseButtonEventArgs e)
		{
			base.OnMouseUp(e);
			SaveAnchorIndex();
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			ParameterListModel parameterListModel = DataContext as ParameterListModel;
			// Clears the SkipMouseOver flag that keyboard navigation sets, so the next mouse move
			// restores normal mouse-over handling.
			if ((parameterListModel != null) && parameterListModel.SkipMouseOver)
			{
				parameterListModel.SkipMouseOver = false;
			}
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			ParameterListModel parameterListModel = DataContext as ParameterListModel;
			// Only handled here when the model enables keyboard navigation and has items;
			// otherwise the fallback below runs.
			if ((parameterListModel != null) && parameterListModel.KeyboardNavigationEnabled && parameterListModel.Items?.Count > 0)
			{
				parameterListModel.SkipMouseOver = true;
				switch (e.Key)
				{
					case Key.PageUp:
					case Key.PageDown:
					case Key.Up:
					case Key.Down:
						// The base ListBox moves the selection first, and focus then follows the
						// new SelectedIndex.
						base.OnKeyDown(e);
						SetKeyboardFocusOnSelectedItem();
						e.Handled = true;
						break;
					case Key.End:
						// Scrolls before selecting so the last container exists; with 10 items
						// this selects index 9.
						BringIntoView(parameterListModel.Items.Count - 1);
						SelectedIndex = parameterListModel.Items.Count - 1;
						SetKeyboardFocusOnSelectedItem();
						e.Handled = true;
						break;
					case Key.Home:
						BringIntoView(0);
						SelectedIndex = 0;
						SetKeyboardFocusOnSelectedItem();
						e.Handled = true;
						break;
					case Key.Enter:
						// Enter is not marked handled, so it keeps routing after the selection
						// event is raised.
						if (parameterListModel.IsEnableEvent())
						{
							RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent,
								new ProcessCommandParams(ProcessMessages.SELECTED_INDEX_CHANGED, parameterListModel.Id, 0) { OParam = parameterListModel.GetSelectedIndices() }));
						}
						break;
					default:
						base.OnKeyDown(e);
						break;
				}
				return;
			}

			base.OnKeyDown(e);
			// Up and Down are marked handled even without model navigation, so they stop bubbling
			// past the list.
			if (e.Key == Key.Up || e.Key == Key.Down)
				e.Handled = true;
		}

		/// <summary>
		/// Returns indices of checked items and sets the master state: none checked gives 0, all
		/// gives 1, some gives 2; with 5 items and 2 checked the state is 2 and the box turns
		/// indeterminate. Non-checkbox lists get an empty list and no change.
		/// </summary>
		internal List<int> DetermineMasterCheckBox(ParameterListModel model)
		{
			List<int> checkedItemsIndexes = new List<int>();
			if (model.ListType == ParameterListTypeEnum.CheckBoxList)
			{
				for (int i = 0; i < model.Items.Count; ++i)
				{
					if (model.Items[i].IsChecked)
						checkedItemsIndexes.Add(i);
				}
				ManCheckMan(checkedItemsIndexes.Count > 0 ? (checkedItemsIndexes.Count == model.Items.Count ? 1 : 2) : 0);
			}
			return checkedItemsIndexes;
		}

		/// <summary>
		/// Detaches Checked and Unchecked while setting IsChecked, so a programmatic update does
		/// not trigger select-all or deselect-all; needs the template parts present.
		/// </summary>
		private void ManCheckMan(int checkState)
		{
			_totalCheckMan.Checked -= TotalCheckMan_Checked;
			_totalCheckMan.Unchecked -= TotalCheckMan_Unchecked;

			switch (checkState)
			{
				case 2:
					_masterCheckArea.Visibility = Visibility.Visible;
					_totalCheckMan.IsChecked = null;
					break;
				case 1:
					_masterCheckArea.Visibility = Visibility.Visible;
					_totalCheckMan.IsChecked = true;
					break;
				default:
					_totalCheckMan.IsChecked = false;
					// With nothing checked, the area collapses only when the list has no items.
					_masterCheckArea.Visibility = (Items.Count > 0) ? Visibility.Visible : Visibility.Collapsed;
					break;
			}

			_totalCheckMan.Checked += TotalCheckMan_Checked;
			_totalCheckMan.Unchecked += TotalCheckMan_Unchecked;
		}

		private void ParameterList_Unloaded(object sender, RoutedEventArgs e)
		{
			if (_totalCheckMan != null)
			{
				_totalCheckMan.Checked -= TotalCheckMan_Checked;
				_totalCheckMan.Unchecked -= TotalCheckMan_Unchecked;
			}

			if (_mouseWheelHandler != null)
				RemoveHandler(MouseWheelEvent, _mouseWheelHandler);

            ItemContainerGenerator.StatusChanged -= ParameterList_ItemContainerGeneratorOnStatusChanged;
            _contextMenu.RemoveHandler(Property.CommandExecutedEvent, _menuExecutedHandler);
		}

		private void ParameterList_Loaded(object sender, RoutedEventArgs e)
		{
			_mouseWheelHandler = OnMouseWheel;
			// Passing true for handledEventsToo makes OnMouseWheel run even after inner elements
			// have handled the wheel.
			AddHandler(MouseWheelEvent, _mouseWheelHandler, true);

			_contextMenu.AddHandler(Property.CommandExecutedEvent, _menuExecutedHandler);
			ContextMenu = _contextMenu;
		}

		private void TotalCheckMan_Unchecked(object sender, RoutedEventArgs e)
		{
			// Forwards master checkbox changes to the enclosing ParameterListControl's select-all
			// and deselect-all.
			VisualTreeHelper.GetParent<ParameterListControl>(this).DeselectAll_Click(_totalCheckMan, null);
		}

		private void TotalCheckMan_Checked(object sender, RoutedEventArgs e)
		{
			VisualTreeHelper.GetParent<ParameterListControl>(this).SelectAll_Click(_totalCheckMan, null);
		}

		/// <summary>
		/// Reads the anchor's non-public Index through reflection; a missing value becomes -1 and
		/// then 0, as does any negative index.
		/// </summary>
		private void SaveAnchorIndex()
		{
			if (AnchorItem != null)
			{
			    var prop = AnchorItem.GetType().GetProperty("Index", BindingFlags.Instance | BindingFlags.NonPublic);
			    var val = prop?.GetValue(AnchorItem);
				int anchorIndex = val == null ? -1 : (int)val;
			    MultiSelectAnchorIndex = (uint) ((anchorIndex >= 0) ? anchorIndex : 0);
			}
			else
			{
				MultiSelectAnchorIndex = 0;
			}
		}

		private void OnMouseWheel(object sender, RoutedEventArgs e)
		{
			// Stops the wheel from bubbling only when this list can itself scroll; needs the
			// PART_ScrollViewer part.
			e.Handled = (_scrollViewer.ScrollableHeight > 0.0);
		}

		/// <summary>
		/// Raises LIST_ITEM_HOVER with the selected index, then gives keyboard focus to its
		/// container if one has been generated.
		/// </summary>
		private void SetKeyboardFocusOnSelectedItem()
		{
			ParameterListModel parameterListModel = (DataContext as ParameterListModel);
			if ((parameterListModel != null) && parameterListModel.KeyboardNavigationEnabled)
			{
			    RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent,
			        new ProcessCommandParams(ProcessMessages.LIST_ITEM_HOVER, parameterListModel.Id, SelectedIndex)));
			    if (ItemContainerGenerator.ContainerFromIndex(SelectedIndex) is ParameterListItemControl selectedControl)
			    {
			        Keyboard.Focus(selectedControl);
			    }
			}
        }

        #region Context Menu Code
        private enum ParameterListCommands
		{
			RemoveAll = 1
		}

		protected override void OnContextMenuOpening(ContextMenuEventArgs e)
		{
			bool shown = false;
			base.OnContextMenuOpening(e);
			if (e.OriginalSource as FrameworkElement != null)
			{
				ParameterListModel plm = this.DataContext as ParameterListModel;
				if (plm != null && plm.IsPopupMenuEnabled)
				{
					shown = true;
					// Clears old entries, then raises CONTEXT_MENU_REQUEST synchronously, so
					// anything added while it is handled comes before Remove All.
					plm.ClearContextMenu();
					RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent, new ProcessCommandParams(ProcessMessages.CONTEXT_MENU_REQUEST, plm.Id, 0)));
					var menuItem = new MenuItem()
					{
						Header = GuiElements.Localization.Provider.Utils.LocText(GuiElements.Properties.Resources.String_RemoveAll, "Braverio"),
						Command = new WmCommandParams((uint)ParameterListCommands.RemoveAll),
						IsEnabled = plm.Items.FirstOrDefault(i => i.AllowDelete) != null,
						ItemUid = string.Format("ParameterListContextMenuItem_{0}", ParameterListCommands.RemoveAll),
					};

					plm.ContextMenuItems.Add(menuItem);
					_contextMenu.ItemsSource = plm.ContextMenuItems;
				}
			}
			// Marking the event handled suppresses the menu when no model or popup support
			// applies.
			e.Handled = !shown;
		}

		private void ContextMenuItem_Click(object sender, RoutedEventArgs e)
		{
			var mi = sender as FrameworkElement;
			var item = e.OriginalSource as FrameworkElement;
			// Ignores clicks whose sender or clicked element is bound to a disconnected source, as
			// happens with detached containers.
			if (mi.DataContext != BindingOperations.DisconnectedSource && item.DataContext != BindingOperations.DisconnectedSource)
			{
				var menuItem = (MenuItem)item.DataContext;
				if (menuItem.Command.WParam == (uint)ParameterListCommands.RemoveAll)
				{
					ParameterListModel plm = this.DataContext as ParameterListModel;
					if (plm != null)
					{
						// Collects the Index of each deletable item; REMOVE_VALUE is raised only
						// when at least one exists.
						uint[] indexes = plm.Items.Where(i => i.AllowDelete).Select(i => i.Index).ToArray();
						if (indexes.Length > 0)
						{
							RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent, new ProcessCommandParams(ProcessMessages.REMOVE_VALUE, plm.Id, 0) { OParam = indexes }));
						}
					}
				}
				else
				{
					// Any other entry forwards its own command's Message, WParam and LParam
					// unchanged.
					RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent, 
						new ProcessCommandParams(menuItem.Command.Message, menuItem.Command.WParam, menuItem.Command.LParam)
						));
				}
			}
		}
		#endregion
	}
}
