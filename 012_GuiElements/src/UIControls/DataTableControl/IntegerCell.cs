/*
 * Provides an integer table cell built on a spin control that switches between a read-only
 * TextBlock and an editable content host through the IsEditMode dependency property. Double click,
 * F2 and typed digits set IsEditMode through EditRequest, and OnPropertyChanged turns each change
 * into BeginEdit or EndEdit, which swap the visibility of template parts fetched in
 * OnApplyTemplate. Outside edit mode the arrow keys move focus between cells, bounded by the
 * model's row and column indexes. On load the cell takes its IntegerCellModel from DataContext,
 * builds a range validator from the model's limits and registers it with the owning table,
 * removing it again on unload.
 */
using GuiUtils;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace GuiElements.UIControls.DataTableControl
{
  internal class IntegerCell : SpinControl, IDataTableCell
	{
	#region Dependency Properties

	/// <summary>
	/// Defaults to false; every change of this value is turned into BeginEdit or EndEdit by
	/// OnPropertyChanged.
	/// </summary>
	public static readonly DependencyProperty IsEditModeProperty = DependencyProperty.Register(nameof(IsEditMode),
																							   typeof(bool),
																							   typeof(IntegerCell),
																							   new PropertyMetadata(false));

	public bool IsEditMode
	{
		get => (bool)GetValue(IsEditModeProperty);
		set => SetValue(IsEditModeProperty, value);
	}

	#endregion // Dependency Properties


	#region Constructors

	static IntegerCell()
	{
	  // Makes the control use the default style keyed to IntegerCell, whose template supplies the
	  // PART_ elements read in OnApplyTemplate.
	  DefaultStyleKeyProperty.OverrideMetadata(typeof(IntegerCell),
											   new FrameworkPropertyMetadata(typeof(IntegerCell)));
	}


	public IntegerCell()
	{
	  // DataContext and the splitter are read in the Loaded handler, not in the constructor.
	  Loaded += IntegerCellItem_Loaded;
	  Unloaded += IntegerCell_Unloaded;
	}

	#endregion // Constructors


	#region Methods

	protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
	{
	  base.OnPropertyChanged(e);

	  // Only real transitions reach here, because setting IsEditMode to its current value raises
	  // no change, so BeginEdit cannot run twice in a row.
	  if (e.Property == IsEditModeProperty)
	  {
		var isEditMode = (bool)e.NewValue;
		if (isEditMode)
		{
		  BeginEdit();
		}
		else
		{
		  EndEdit();
		}
	  }
	}


	protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
	{
	  // Always handled, so the double click never reaches parent elements, even when editing
	  // cannot start.
	  e.Handled = true;

	  if (EditRequest() && IsReadOnly)
	  {
		SelectAll();
	  }
	}


	protected override void OnPreviewKeyDown(KeyEventArgs e)
	{
	  // In edit mode the navigation keys go to the base control for caret movement. In display
	  // mode they move between cells, and the key is marked handled even at the table edge, so
	  // focus never leaves the table.
	  switch (e.Key)
	  {
		case Key.Up:
		if (IsEditMode)
		{
		  base.OnPreviewKeyDown(e);
		}
		else if (_model != null)
		{
		  if (_model.RowIndex > 0)
		  {
			MoveFocus(new TraversalRequest(FocusNavigationDirection.Up));
		  }
		  e.Handled = true;
		}
		break;

		case Key.Down:
		if (IsEditMode)
		{
		  base.OnPreviewKeyDown(e);
		}
		else if (_model != null)
		{
		  // With 5 rows, Down moves focus from rows 0 to 3, while on row 4 (Count - 1) the key is
		  // swallowed without moving.
		  if (_model.RowIndex < _model.RowOwner.Owner.RowCollection.Count - 1)
		  {
			MoveFocus(new TraversalRequest(FocusNavigationDirection.Down));
		  }
		  e.Handled = true;
		}
		break;

		case Key.Left:
		if (IsEditMode)
		{
		  base.OnPreviewKeyDown(e);
		}
		else if (_model != null)
		{
		  if (_model.ColumnIndex > 0)
		  {
			MoveFocus(new TraversalRequest(FocusNavigationDirection.Left));
		  }
		  e.Handled = true;
		}
		break;

		case Key.Right:
		if (IsEditMode)
		{
		  base.OnPreviewKeyDown(e);
		}
		else if (_model != null)
		{
		  if (_model.ColumnIndex < _model.ColumnOwner.Owner.ColumnCollection.Count - 1)
		  {
			MoveFocus(new TraversalRequest(FocusNavigationDirection.Right));
		  }
		  e.Handled = true;
		}
		break;

		case Key.F2:
		if (IsEditMode)
		{
		  base.OnPreviewKeyDown(e);
		}
		else
		{
		  e.Handled = true;

		  // The result is ignored, so on a disabled model F2 is consumed and the cell stays in
		  // display mode.
		  EditRequest();
		}
		break;

		case Key.Escape:
		if (IsEditMode)
		{
		  e.Handled = true;

		  IsEditMode = false;

		  // Restores the value captured in BeginEdit, after EndEdit has already hidden the editor.
		  Value = _undoValue;
		}
		else
		{
		  base.OnPreviewKeyDown(e);
		}
		break;

		case Key.Return:
		if (IsEditMode)
		{
		  IsEditMode = false;
		  // Return leaves edit mode and moves focus to the cell below.
		  MoveFocus(new TraversalRequest(FocusNavigationDirection.Down));
		  e.Handled = true;
		}
		else
		{
		  base.OnPreviewKeyDown(e);
		}
		break;

		default:
		// EditRequest is evaluated last, so it only runs for an accepted key with no modifiers. In
		// edit mode it returns false and the key goes to the base control as normal input.
		if (IsValidKey(e.Key) && e.KeyboardDevice.Modifiers == ModifierKeys.None && EditRequest())
		{
		  // Replaces the whole text with the typed character, and the caret goes after it so
		  // further typing appends.
		  Text = WinAPI.GetCharFromKey(e.Key).ToString();
		  CaretIndex = Text.Length;
		  e.Handled = true;
		}
		else
		{
		  base.OnPreviewKeyDown(e);
		}
		break;
	  }
	}


	private bool IsValidKey(Key key)
	{
	  // Accepts top-row and numpad digits plus both minus keys.
	  if ((key >= Key.D0 && key <= Key.D9) ||
		  (key >= Key.NumPad0 && key <= Key.NumPad9) ||
		  key == Key.OemMinus || key == Key.Subtract)
	  {
		return true;
	  }
	  return false;
	}


	protected override void OnGotFocus(RoutedEventArgs e)
	{
	  base.OnGotFocus(e);

	  // Focusing the cell selects its model in the table unless it is already selected.
	  if (_model != null && !_model.IsSelected)
	  {
		_model.RowOwner.Owner.SelectCell(_model);
	  }
	}


	protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
	{
	  base.OnLostKeyboardFocus(e);

	  // Editing ends when focus leaves, except when focus moved into this cell's context menu, so
	  // menu commands still act on the open editor.
	  if (IsEditMode && !ContextMenu.IsKeyboardFocusWithin)
	  {
		IsEditMode = false;
	  }
	}


	public override void OnApplyTemplate()
	{
	  base.OnApplyTemplate();

	  // A missing part yields null, which BeginEdit and EndEdit check before touching visibility.
	  _text = GetTemplateChild("PART_Text") as TextBlock;
	  _contentHost = GetTemplateChild("PART_ContentHost") as ScrollViewer;
	  _splitter = GetTemplateChild("PART_Splitter") as GridSplitter;
	}


	private void IntegerCellItem_Loaded(object sender, RoutedEventArgs e)
	{
	  _splitter.DragDelta += Splitter_DragDelta;

	  // Stays null when DataContext is not an IntegerCellModel, and the arrow-key handlers then
	  // skip navigation.
	  _model = DataContext as IntegerCellModel;
	  if (_model != null)
	  {
		_tableOwner = _model.ColumnOwner.Owner;
		// The same validator instance is removed in the Unloaded handler, so repeated load and
		// unload cycles do not pile up entries in the table's list.
		Validator = new GuiElements.Utils.NumericRangeValidator(_model.MinValue, _model.MaxValue);
		if (_tableOwner != null)
		{
		  _tableOwner.Validators.Add(Validator);
		}
	  }
	}


	private void IntegerCell_Unloaded(object sender, RoutedEventArgs e)
	{
	  _splitter.DragDelta -= Splitter_DragDelta;
	  if(_tableOwner != null && _tableOwner.Validators.Contains(Validator))
		{
		_tableOwner.Validators.Remove(Validator);
	  }
	}


	private void Splitter_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
	{
	  var item = DataContext as CellModel;
	  // HorizontalChange is signed, so dragging left narrows the column.
	  item.ColumnOwner.ColumnWidth += e.HorizontalChange;
	}


	private bool EditRequest()
	{
	  // Returns true only when this call switched the cell into edit mode, and false when the
	  // model is disabled or editing is already on.
	  if (_model.IsEnabled && !IsEditMode)
	  {
		IsEditMode = true;

		return true;
	  }
	  return false;
	}


	private void BeginEdit()
	{
	  if (_contentHost != null && _text != null)
	  {
		// Captured before the editor is shown so Escape can return to it.
		_undoValue = Value;
		_text.Visibility = Visibility.Collapsed;
		_contentHost.Visibility = Visibility.Visible;
		_contentHost.Focus();

		SelectAll();
	  }
	}

	private void EndEdit()
	{
	  if (_contentHost != null && _text != null)
	  {
		SelectionLength = 0;
		// Hidden keeps the host's layout slot, unlike the Collapsed state used for the text block
		// while editing.
		_contentHost.Visibility = Visibility.Hidden;
		_text.Visibility = Visibility.Visible;
	  }
	}

	#endregion // Methods


	#region IDataTableCell

	public virtual TableCellType GetCellType()
	{
	  var model = DataContext as CellModel;

	  return model.CellType;
	}

	#endregion // IDataTableCell


	#region Fields

	private TextBlock _text = null;
	private ScrollViewer _contentHost = null;
	private GridSplitter _splitter = null;
	private double _undoValue;
	private DataTableModel _tableOwner;
	private IntegerCellModel _model;
	#endregion Fields
  }
}
