/*
 * Provides a text table cell on a text box control that switches between a read-only TextBlock and
 * an editable content host through the IsEditMode dependency property, which OnPropertyChanged
 * turns into BeginEdit or EndEdit. Double click, F2 and typing letters, digits or common
 * punctuation enter edit mode through EditRequest. Escape restores the text saved when editing
 * began, and Return leaves edit mode and moves down. Outside edit mode the arrow keys move focus
 * to neighbouring cells within the row and column counts of the owning table. Unlike the integer
 * cell, it registers no validator and only reads its TextCellModel from DataContext on load.
 */
using GuiUtils;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace GuiElements.UIControls.DataTableControl
{
  internal class TextCell : TextBoxControl, IDataTableCell
  {
	#region Dependency Properties

	/// <summary>
	/// Defaults to false; every change runs BeginEdit or EndEdit through OnPropertyChanged.
	/// </summary>
	public static readonly DependencyProperty IsEditModeProperty = DependencyProperty.Register(nameof(IsEditMode),
																							   typeof(bool),
																							   typeof(TextCell),
																							   new PropertyMetadata(false));

	public bool IsEditMode
	{
		get => (bool)GetValue(IsEditModeProperty);
		set => SetValue(IsEditModeProperty, value);
	}

	#endregion // Dependency Properties


	#region Constructors

	static TextCell()
	{
	  // Ties the control to the default style keyed to TextCell, which supplies the PART_ elements
	  // read in OnApplyTemplate.
	  DefaultStyleKeyProperty.OverrideMetadata(typeof(TextCell),
											   new FrameworkPropertyMetadata(typeof(TextCell)));
	}


	public TextCell()
	{
	  Loaded += TextCell_Loaded;
	  Unloaded += TextCell_Unloaded;
	}

	#endregion // Constructors


	#region Methods

	protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
	{
	  base.OnPropertyChanged(e);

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
	  // Always handled, so the double click never bubbles to the row or table.
	  e.Handled = true;

	  if (EditRequest() && IsReadOnly)
	  {
		SelectAll();
	  }
	}


	protected override void OnPreviewKeyDown(KeyEventArgs e)
	{
	  // In edit mode the arrow keys belong to the text box. Otherwise they are handled even at the
	  // table edge, so focus never leaves the table.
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
		  // With 3 rows, Down moves focus only from rows 0 and 1, and on row 2 the key is just
		  // swallowed.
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

		  // Ignores the result, so on a disabled model F2 is consumed without entering edit mode.
		  EditRequest();
		}
		break;

		case Key.Escape:
		if (IsEditMode)
		{
		  e.Handled = true;

		  IsEditMode = false;

		  // Restores the text captured in BeginEdit after EndEdit has switched back to the
		  // display.
		  Text = _undoText;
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
		  MoveFocus(new TraversalRequest(FocusNavigationDirection.Down));
		  e.Handled = true;
		}
		else
		{
		  base.OnPreviewKeyDown(e);
		}
		break;

		default:
		// EditRequest runs only for an accepted key with no modifiers, so Shift or Ctrl
		// combinations fall through to the base control.
		if (IsValidKey(e.Key) && e.KeyboardDevice.Modifiers == ModifierKeys.None && EditRequest())
		{
		  // The typed character replaces the old text, and the caret goes after it so typing
		  // continues naturally.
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
	  // Accepts digits, numpad digits, A to Z, comma, period and the Oem2 and Oem4 to Oem7 keys.
	  if ((key >= Key.D0 && key <= Key.D9) ||
		  (key >= Key.NumPad0 && key <= Key.NumPad9) ||
		  (key >= Key.A && key <= Key.Z) ||
		  key == Key.OemComma ||
		  key == Key.OemPeriod ||
		  key == Key.Oem2 ||
		  key == Key.Oem4 ||
		  key == Key.Oem5 ||
		  key == Key.Oem6 ||
		  key == Key.Oem7)
	  {
		return true;
	  }
	  return false;
	}


	protected override void OnGotFocus(RoutedEventArgs e)
	{
	  base.OnGotFocus(e);

	  // Focusing the cell makes its model the table's selected cell unless it already is.
	  if (_model != null && !_model.IsSelected)
	  {
		_model.RowOwner.Owner.SelectCell(_model);
	  }
	}


	protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
	{
	  base.OnLostKeyboardFocus(e);

	  // Editing ends on focus loss unless focus went into the cell's own context menu.
	  if (IsEditMode && !ContextMenu.IsKeyboardFocusWithin)
	  {
		IsEditMode = false;
	  }
	}


	public override void OnApplyTemplate()
	{
	  base.OnApplyTemplate();

	  _text = GetTemplateChild("PART_Text") as TextBlock;
	  _contentHost = GetTemplateChild("PART_ContentHost") as ScrollViewer;
	  _splitter = GetTemplateChild("PART_Splitter") as GridSplitter;
	}


	private void TextCell_Loaded(object sender, RoutedEventArgs e)
	{
	  _splitter.DragDelta += Splitter_DragDelta;

	  // Stays null for a DataContext other than TextCellModel, which disables arrow navigation.
	  _model = DataContext as TextCellModel;
	}


	private void TextCell_Unloaded(object sender, RoutedEventArgs e)
	{
	  _splitter.DragDelta -= Splitter_DragDelta;
	}


	private void Splitter_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
	{
	  var item = DataContext as CellModel;
	  // The signed horizontal drag distance is added to the column width, so dragging left narrows
	  // the column.
	  item.ColumnOwner.ColumnWidth += e.HorizontalChange;
	}


	private bool EditRequest()
	{
	  // Returns true only if this call started editing.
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
		// Saved before editing starts as the value Escape returns to.
		_undoText = Text;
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
		// Hidden keeps the host's layout slot while the text block is shown again.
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

	private string _undoText;

	private TextCellModel _model;
	#endregion Fields
  }
}
