/*
 * Shows a grid of style items from a StyleLibObserverModel with a group combo box, a text filter
 * and a preview of the selected item's canvas. Template parts fetched in OnApplyTemplate are wired
 * to handlers in Loaded and unwired in Unloaded. On load the items' default view is grouped by
 * GroupName, and the combo box is filled with a localized "all" entry followed by the sorted
 * distinct group names. Both filter controls call ApplyFilter, which sets Filter on the view of
 * the grid's items and rereads CurrentGroup and the filter text for each item. Grid selection
 * updates CurrentStyleCanvas and raises SelectionChanged.
 */
using GuiElements.Localization.Provider;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;


namespace GuiElements.UIControls.StyleLibObserver
{
  public partial class StyleLibObserver : UserControl
  {
	#region Dependency Properties

	/// <summary>
	/// Name of the group chosen in the combo box, or the localized "all" entry, which Filter
	/// compares against.
	/// </summary>
	public static readonly DependencyProperty CurrentGroupProperty = DependencyProperty.Register(nameof(CurrentGroup),
																									  typeof(string),
																									  typeof(StyleLibObserver),
																									  new UIPropertyMetadata(string.Empty));

	public string CurrentGroup
	{
	  get => (string)GetValue(CurrentGroupProperty);
	  set => SetValue(CurrentGroupProperty, value);
	}

	/// <summary>
	/// Canvas of the selected item, or null when nothing is selected.
	/// </summary>
	public static readonly DependencyProperty CurrentStyleCanvasProperty = DependencyProperty.Register(nameof(CurrentStyleCanvas),
																										typeof(UIElement),
																										typeof(StyleLibObserver),
																										new UIPropertyMetadata(null));

	public UIElement CurrentStyleCanvas
	{
	  get => (UIElement)GetValue(CurrentStyleCanvasProperty);
	  set => SetValue(CurrentStyleCanvasProperty, value);
	}

	#endregion // Dependency Properties


	#region Constructors

	static StyleLibObserver()
	{
	  DefaultStyleKeyProperty.OverrideMetadata(typeof(StyleLibObserver), new FrameworkPropertyMetadata(typeof(StyleLibObserver)));
	}


	public StyleLibObserver()
	{
	  InitializeComponent();

	  Loaded += StyleLibObserver_Loaded;
	  Unloaded += StyleLibObserver_Unloaded;
	}

	#endregion // Constructors


	#region Events

	/// <summary>
	/// Raised on every grid selection change with the selected item, or null when the selection is
	/// cleared.
	/// </summary>
	public event Action<StyleLibObserverItemModel> SelectionChanged;

	#endregion // Events


	#region Methods	
	public override void OnApplyTemplate()
	{
	  base.OnApplyTemplate();

	  _stylesGrid = GetTemplateChild("PART_StylesGrid") as DataGrid;
	  _filterComboBox = GetTemplateChild("PART_FilterComboBox") as ComboBox;
	  _filterTextBox = GetTemplateChild("PART_FilterTextBox") as TextBoxControl;
	  _canvasControl = GetTemplateChild("PART_CanvasControl") as ContentControl;
	}


	private void StyleLibObserver_Loaded(object sender, RoutedEventArgs e)
	{
	  if (_stylesGrid != null)
	  {
		_stylesGrid.SelectionChanged += StylesGrid_SelectionChanged;
	  }

	  if (_filterComboBox != null)
	  {
		_filterComboBox.SelectionChanged += FilterComboBox_SelectionChanged;
	  }

	  if (_filterTextBox != null)
	  {
		_filterTextBox.TextChanged += FilterTextBox_TextChanged;
	  }

	  var model = DataContext as StyleLibObserverModel;

	  // Grouping and the combo box are only set up when both the model and the combo box exist.
	  if (model != null && _filterComboBox != null)
	  {
		var cv = (CollectionView)CollectionViewSource.GetDefaultView(model.Items);

		var groupDescription = new PropertyGroupDescription("GroupName");

		// GetDefaultView returns the same view for the same collection, so this check stops a
		// second load from adding the grouping twice.
		if (!cv.GroupDescriptions.OfType<PropertyGroupDescription>().Any(g => g.PropertyName == groupDescription.PropertyName))
		{
		  cv.GroupDescriptions.Add(groupDescription);
		}

		// The set removes duplicates; for items in groups B, A, B the list becomes A, B after
		// sorting, with the "all" entry then inserted at index 0.
		var table = new HashSet<string>();
		foreach (var item in model.Items)
		{
		  table.Add(item.GroupName);
		}

		var groupNames = new List<string>(table);


		groupNames.Sort((p1, p2) => p1.CompareTo(p2));

		var strAll = GuiElements.Localization.Provider.Utils.LocText(Properties.Resources.String_All, "Braverio");

		groupNames.Insert(0, strAll);

		_filterComboBox.ItemsSource = groupNames;
		// The selection handler is already attached, so this assignment also runs ApplyFilter.
		_filterComboBox.SelectedIndex = 0;

		CurrentGroup = _filterComboBox.SelectedItem.ToString();
	  }
	}

	private void StyleLibObserver_Unloaded(object sender, RoutedEventArgs e)
	{
	  if (_stylesGrid != null)
	  {
		_stylesGrid.SelectionChanged -= StylesGrid_SelectionChanged;
	  }

	  if (_filterComboBox != null)
	  {
		_filterComboBox.SelectionChanged -= FilterComboBox_SelectionChanged;
	  }

	  if (_filterTextBox != null)
	  {
		_filterTextBox.TextChanged -= FilterTextBox_TextChanged;
	  }
	}


	private void StylesGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
	{
	  // A cleared selection leaves currItem null, which clears the preview and raises the event
	  // with null.
	  var currItem = (sender as DataGrid).SelectedItem as StyleLibObserverItemModel;
	  if (currItem != null)
	  {
		CurrentStyleCanvas = currItem.CanvasImage;
	  }
	  else
	  {
		CurrentStyleCanvas = null;
	  }
	  SelectionChanged?.Invoke(currItem);
	}

	private void FilterComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
	{
	  var selected = (sender as ComboBox).SelectedItem;
	  // Ignores the change when nothing is selected.
	  if (selected == null)
	  {
		return;
	  }
	  CurrentGroup = selected.ToString();

	  ApplyFilter();
	}


	private void FilterTextBox_TextChanged(object sender, TextChangedEventArgs e)
	{
	  ApplyFilter();
	}


	private bool Filter(object obj)
	{
	  // Recomputed on every call, once per item whenever the view is filtered.
	  var strAll = GuiElements.Localization.Provider.Utils.LocText(Properties.Resources.String_All, "Braverio");

	  if (CurrentGroup == strAll || (obj as StyleLibObserverItemModel).GroupName == CurrentGroup)
	  {
		// string.Contains is ordinal and case-sensitive, so the text "btn" does not match a header
		// "Btn". Empty text matches every item in the chosen group.
		if ((obj as StyleLibObserverItemModel).Header.Contains(_filterTextBox.Text) ||
		   (obj as StyleLibObserverItemModel).StyleID.Contains(_filterTextBox.Text))
		{
		  return true;
		}
	  }
	  return false;
	}


	private void ApplyFilter()
	{
	  var collection = (CollectionView)CollectionViewSource.GetDefaultView(_stylesGrid.ItemsSource);
	  if (collection != null)
	  {
		// Assigning Filter makes the view reevaluate all items, so reassigning the same method
		// still refreshes the list after the text or group changes.
		collection.Filter = Filter;
	  }
	}

	#endregion // Methods


	#region Fields

	private ComboBox _filterComboBox = null;
	private TextBoxControl _filterTextBox = null;
	private DataGrid _stylesGrid = null;
	private ContentControl _canvasControl = null;

	#endregion Fields
  }
}
