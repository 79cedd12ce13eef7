/*
 * Hosts tab content outside the normal TabControl content presenter. Each tab model gets its own
 * ContentControl in the template's items holder panel, and switching tabs only changes Visibility,
 * so the views of unselected tabs stay in the visual tree. The DataContext supplies the model
 * whose Models list is turned into these adapters when the items change. Selection changes go
 * through SelectActiveTab to SelectTab, which shows the chosen adapter, collapses the rest and
 * updates the toolbar; for user-driven changes it also raises TabChanged and moves focus.
 * IsConceal suspends this switching until it is cleared.
 */
using System.Collections;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GuiElements.ApplicationModels;
using GuiElements.Common;
using GuiElements.Common.Models;
using GuiElements.GuiSettings;
using GuiElements.TreeBasements.Model;


namespace GuiElements.TreeBasements
{
	/// <summary>
	/// Carries the basement model and its selected index when a focus-bearing tab switch is raised.
	/// </summary>
	public class ComplexBasementTabChangedEventArgs : RoutedEventArgs
	{
		int _selectedIndex;
		ComplexBasementModel _model;
		public ComplexBasementTabChangedEventArgs(RoutedEvent routedEvent, ComplexBasementModel model, int selectedIndex)
			: base(routedEvent)
		{
			_model = model;
			_selectedIndex = selectedIndex;
		}
		public int SelectedIndex { get { return _selectedIndex; } }
		public ComplexBasementModel Model { get { return _model; } }
	}

	public class ComplexBasement : TabControl
	{
		public static readonly RoutedEvent TabChangedEvent;
		public event RoutedEventHandler TabChanged { add { AddHandler(TabChangedEvent, value); } remove { RemoveHandler(TabChangedEvent, value); } }

		static ComplexBasement()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(ComplexBasement), new FrameworkPropertyMetadata(typeof(ComplexBasement)));
			// The event is registered as bubbling, so handlers on ancestor elements also receive
			// the tab change.
			TabChangedEvent = EventManager.RegisterRoutedEvent("TabIndexChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ComplexBasement));
		}

		ComplexBasementModel _model;
		/// <summary>
		/// While this is true, SelectActiveTab does nothing; clearing it through IsConceal
		/// reapplies the current selection at once, without focus.
		/// </summary>
		internal bool _isConceal;
		Panel _itemsHolderPanel;
		StackPanel _tabItemsPanel;
		FrameworkElement _tabItemToolbar;

		public ComplexBasement()
		{
			Loaded += ComplexBasement_Loaded;
		}

		internal bool IsConceal
		{
			get { return _isConceal; }
			set
			{
				_isConceal = value;
				if (!_isConceal)
					SelectActiveTab(false);
			}
		}

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			_itemsHolderPanel = GetTemplateChild("PART_ItemsHolder") as Panel;
			_tabItemsPanel = GetTemplateChild("PART_TabItemsPanel") as StackPanel;
			_tabItemToolbar = GetTemplateChild("PART_TabToolbarGrid") as FrameworkElement;
			// The selection is reapplied without focus once the template parts are resolved, so
			// the selected model's adapter is shown.
			SelectActiveTab(false);
		}

		protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
		{
			base.OnPropertyChanged(e);
			if (e.Property == DataContextProperty)
				_model = DataContext as ComplexBasementModel;
		}

		protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
		{
			base.OnItemsChanged(e);

			// Collection changes before Loaded are ignored; SelectTab later creates the adapter
			// for the selected item on demand.
			if (IsLoaded)
				MaintainChildren(e.Action, e.NewItems, e.OldItems);
		}

		protected override void OnSelectionChanged(SelectionChangedEventArgs e)
		{
			base.OnSelectionChanged(e);
			// Only selections after Loaded pass focus=true, so only they raise TabChanged and move
			// keyboard focus.
			if (IsLoaded)
				SelectActiveTab(true);
		}

		void MaintainChildren(NotifyCollectionChangedAction action, IList newItems = null, IList oldItems = null)
		{
			if (action == NotifyCollectionChangedAction.Remove)
			{
				if (oldItems != null && oldItems.Count > 0)
				{
					// Only the first removed item's adapter is looked up, matched by DataContext
					// reference.
					BaseModel item = oldItems[0] as BaseModel;
					ContentControl adapter = _itemsHolderPanel.Children.OfType<ContentControl>().FirstOrDefault(n => n.DataContext == item);
					if (adapter != null)
					{
						_itemsHolderPanel.Children.Remove(adapter);
						// A visible adapter means the displayed tab was removed, so whatever is
						// now SelectedItem is shown.
						if (adapter.Visibility == Visibility.Visible)
							SelectActiveTab(false);
					}
				}
			}
			else
			{
				// Add, Replace, Move and Reset all clear the panel and rebuild every adapter from
				// _model.Models, which replaces the existing views.
				_itemsHolderPanel.Children.Clear();
				if (_model != null)
				{
					foreach (BaseModel model in _model.Models)
					{
						ContentControl contentControl = new ContentControl
						{
							DataContext = model,
							Content = model,
							ContentTemplateSelector = new ComplexBasementTemplateSelector()
						};
						_itemsHolderPanel.Children.Add(contentControl);
						GuiUtils.VisualTreeHelper.ForceVisualTreeInDepth(contentControl, 2);
					}
					SelectActiveTab(false);
				}
			}
		}

		void SelectActiveTab(bool focus)
		{
			if (IsConceal || SelectedItem == null)
				return;
			SelectTab(SelectedItem as BaseModel, focus);
		}

		void SelectTab(BaseModel adapterModel, bool focus)
		{
			if (adapterModel == null)
				return;

			if (SelectedItem != adapterModel)
				SelectedItem = adapterModel;

			if (focus)
				RaiseEvent(new ComplexBasementTabChangedEventArgs(TabChangedEvent, _model, _model.SelectedIndex));

			ContentControl activeAdapter = null;
			// Every adapter that does not match is collapsed and, if its model implements
			// ILayoutObjectLateral, flagged as a background tab.
			foreach (ContentControl contentControl in _itemsHolderPanel.Children)
			{
				if (contentControl.DataContext == adapterModel)
				{
					activeAdapter = contentControl;
				}
				else
				{
					contentControl.Visibility = Visibility.Collapsed;
					ILayoutObjectLateral adapter = contentControl.DataContext as ILayoutObjectLateral;
					if (adapter != null)
						adapter.IsBackgroundTab = true;
				}
			}

			// Adapters are also created on first display, for example when a selection is applied
			// before any rebuild has filled the panel.
			if (activeAdapter == null) // if adapter not exist, create it
			{
				activeAdapter = new ContentControl
				{
					DataContext = adapterModel,
					Content = adapterModel,
					ContentTemplateSelector = new ComplexBasementTemplateSelector()
				};
				_itemsHolderPanel.Children.Add(activeAdapter);

				GuiUtils.VisualTreeHelper.ForceVisualTreeInDepth(activeAdapter, 2);
			}

			activeAdapter.Visibility = Visibility.Visible;
			ILayoutObjectLateral adapterLateral = activeAdapter.DataContext as ILayoutObjectLateral;
			if (adapterLateral != null)
				adapterLateral.IsBackgroundTab = false;

			if (_tabItemToolbar != null && _model != null)
				_tabItemToolbar.DataContext = _model.GetToolbar(adapterModel);

			if (focus)
				Keyboard.Focus(ItemContainerGenerator.ContainerFromItem(adapterModel) as TabItem);
		}

		void ComplexBasement_Loaded(object sender, RoutedEventArgs e)
		{
			// The tab strip panel's Loaded handler is attached only after this control loads, and
			// only if the template provided that part.
			if (_tabItemsPanel != null)
				_tabItemsPanel.Loaded += TabItemsPanel_Loaded;
		}

		void TabItemsPanel_Loaded(object sender, RoutedEventArgs e)
		{
			// In test mode each tab header gets a Uid from its position; for example, the third
			// child becomes BasementTabItem_2.
			if (ProductInfo.IsTestMode)
				foreach (var child in _tabItemsPanel.Children)
				{
					UIElement element = child as UIElement;
					if (element != null)
						element.Uid = $"BasementTabItem_{_tabItemsPanel.Children.IndexOf(element)}";
				}

		}
	}

	/// <summary>
	/// Picks the view for each tab model by its runtime type, using templates from a XAML resource
	/// dictionary.
	/// </summary>
	class ComplexBasementTemplateSelector : DataTemplateSelector
	{
		DataTemplate _dependeciesTree;
		DataTemplate _varTree;
		DataTemplate _propertiesPanelTemplate;

		public ComplexBasementTemplateSelector()
		{
			// Each selector instance loads its own copy of the dictionary, and one selector is
			// created for each adapter.
			ResourceDictionary resourceDictionary = new ResourceDictionary();
			resourceDictionary.Source = new System.Uri(@"/GuiElements;component/TreeBasements/ComplexBasementTemplates.xaml", System.UriKind.RelativeOrAbsolute);

			_dependeciesTree = resourceDictionary["DependenciesTreeTemplate"] as DataTemplate;
			_varTree = resourceDictionary["VarTreeTemplate"] as DataTemplate;
			_propertiesPanelTemplate = resourceDictionary["PropertiesPanelTemplate"] as DataTemplate;
		}

		public override DataTemplate SelectTemplate(object item, DependencyObject container)
		{
			if (item is DependenciesTreeModel)
				return _dependeciesTree;

			if (item is VarTreeModel)
				return _varTree;

			if (item is GroupsPanelBasementModel)
				return _propertiesPanelTemplate;

			// Any other model type falls back to the base selector, which returns null, so no
			// template is applied.
			return base.SelectTemplate(item, container);
		}
	}
}
