/*
 * Hosts an editor for a report table's columns and style settings inside a dialog. OnApplyTemplate
 * collects the named template parts, and Loaded fills the toolbar and attaches the handlers.
 * Toolbar presses bubble up as command-executed routed events. They are decoded from the command's
 * WParam into edits on the shared ReportConfigTableModel and then announced through plain .NET
 * events. A matching can-execute pass switches each button's accessibility from the current column
 * selection. The dialog host's positive button accepts only after the row-height spin box and the
 * table both validate.
 */
using GuiElements.Commands;
using GuiElements.Common;
using GuiElements.Dialogs.BaseDialogControls;
using GuiElements.Localization.Provider;
using GuiElements.Properties;
using GuiElements.ToolBarElements;
using GuiElements.UIControls;
using GuiElements.UIControls.ReportConfigTable;
using GuiElements.Utils;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace GuiElements.Dialogs.CustomDialogs
{
	/// <summary>
	/// Диалог настройки стиля отчетной таблицы
	/// </summary>
	public partial class ReportStyleDlg : UserControl, IBaseDialogControl
	{
		#region View
		/// <summary>
		/// Chooses which optional toolbar items Loaded adds: ReportStyle adds the Design button,
		/// while ExeTableParam and ArrayReportTableParam add a trailing separator instead.
		/// </summary>
		public enum ReportStyleDialogType : uint
		{
			ReportStyle = 0,
			ExeTableParam,
			ArrayReportTableParam,
		}
		/// <summary>
		/// Each value travels as the WParam of a toolbar button's command and is cast back in both
		/// command handlers, so the numbering starting at 0 must stay in step with those casts.
		/// </summary>
		public enum ReportStyleDlgCommands : uint
		{
			AddColumnLeft		= 0,
			AddColumnRight,
			DeleteColumn,
			MoveColumnLeft,
			MoveColumnRight,
			ColumnHeader,		//	кнопка заголовка таблицы
			Design,				//	конструктор текста ячеек
		}
		/// <summary>
		/// Runs once per type. Note that DialogTypeProperty is registered under the name
		/// "ReportStyleDialogType", while its CLR wrapper is DialogType; the wrapper reaches the
		/// value through the static field, not the name.
		/// </summary>
		static ReportStyleDlg()
		{
			// Points the default style key at this type, so the control picks up a theme style
			// whose template supplies the PART_ children looked up in OnApplyTemplate.
			DefaultStyleKeyProperty.OverrideMetadata(typeof(ReportStyleDlg), new FrameworkPropertyMetadata(typeof(ReportStyleDlg)));
			TableHeaderButtonClickEvent =
				EventManager.RegisterRoutedEvent("TableHeaderButtonClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ReportStyleDlg));
			DesignButtonClickEvent =
				EventManager.RegisterRoutedEvent("DesignButtonClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ReportStyleDlg));
			AdditionalButtonClickedEvent =
				EventManager.RegisterRoutedEvent("AdditionalButtonClicked", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ReportStyleDlg));

			DialogTypeProperty = DependencyProperty.Register("ReportStyleDialogType", typeof(ReportStyleDialogType),
				typeof(ReportStyleDlg), new PropertyMetadata(ReportStyleDialogType.ReportStyle));
			StyleNameProperty = DependencyProperty.Register("StyleName", typeof(string), typeof(ReportStyleDlg),
				new PropertyMetadata(string.Empty));
			StyleIDProperty = DependencyProperty.Register("StyleID", typeof(string), typeof(ReportStyleDlg),
				new PropertyMetadata(string.Empty));
			CurrentTableTypeProperty = DependencyProperty.Register("CurrentTableType", typeof(string), typeof(ReportStyleDlg),
				new PropertyMetadata(string.Empty));
			WithHeaderProperty = DependencyProperty.Register("WithHeader", typeof(bool), typeof(ReportStyleDlg),
				new PropertyMetadata(true));
			RowsHeightProperty = DependencyProperty.Register("RowsHeight", typeof(int), typeof(ReportStyleDlg),
				new PropertyMetadata(0));
			DialogEnabledProperty = DependencyProperty.Register("DialogEnabled", typeof(bool), typeof(ReportStyleDlg),
				new PropertyMetadata(true));
		}
		
		public ReportStyleDlg()
		{
			InitializeComponent();
			Loaded += ReportStyleDlg_Loaded;
			Unloaded += ReportStyleDlg_Unloaded;
			// The model and the table-type list exist from construction, so TableModel,
			// TableTypes, AddRow and AddColumn can be used before the control is loaded.
			_tableModel = new ReportConfigTableModel();
			_tableTypes = new ObservableCollection<string>();
		}

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			// Each part is fetched with "as", so a template without that part leaves the field
			// null; Loaded and Unloaded test for null before using a part.
			_table = this.GetTemplateChild("PART_RprtTable") as ReportConfigTable;
			_toolBar = this.GetTemplateChild("PART_ToolBar") as ToolBarControl;
			_tableTypesComboBox = this.GetTemplateChild("PART_TableTypesComboBox") as ComboBoxControl;
			_rowsHeightBox = this.GetTemplateChild("PART_RowsHeightBox") as SpinControl;
		}

		/// <summary>
		/// Detaches the handlers that were hooked onto other objects (the window, the combo box and
		/// the spin box), so those objects stop calling into this control.
		/// </summary>
		private void ReportStyleDlg_Unloaded(object sender, RoutedEventArgs e)
		{
			if (_dialogWindow != null)
			{
				_dialogWindow.Deactivated -= DialogWindow_Deactivated;
			}
			if (_tableTypesComboBox != null)
			{
				_tableTypesComboBox.SelectionChanged -= TableTypesComboBox_SelectionChanged;
			}
			if (_rowsHeightBox != null)
			{
				_rowsHeightBox.GotFocus -= Spin_GotFocus;
				_rowsHeightBox.PreviewLostKeyboardFocus -= Spin_PreviewLostKeyboardFocus;
			}
		}

		/// <summary>
		/// Builds the toolbar in this order: an optional header button, an optional Design button,
		/// a separator if the toolbar already holds anything, then add-left, add-right and delete,
		/// a separator, then move-left and move-right. When DialogEnabled is false, every button is
		/// disabled and carries the AddColumnLeft value as its command.
		/// </summary>
		private void ReportStyleDlg_Loaded(object sender, RoutedEventArgs e)
		{
			if (_toolBar != null)
			{
				// TableHeaderButtonVisible is a plain property read only here, so setting it after
				// load leaves the toolbar unchanged.
				if (TableHeaderButtonVisible)
				{
					_toolBar.Items.Add(new ToolBarButtonModel()
					{
						Header = Localization.Provider.Utils.LocText(Properties.Resources.Dialog_Header, "Braverio"),
						ToolTipDefinition = new ToolTipDefinition(Localization.Provider.Utils.LocText(Properties.Resources.Dialog_Header, "Braverio")),
						IsHeaderVisible = false,
						IconSymbol = ((char)0xEB47).ToString(),
						Command = new WmCommandParams((uint)(DialogEnabled ?
														ReportStyleDlgCommands.ColumnHeader : ReportStyleDlgCommands.AddColumnLeft)),
						ButtonType = ButtonTypeEnum.Push,
						IsEnabled = DialogEnabled,
					});
				}
				if (DialogType == ReportStyleDialogType.ReportStyle)
				{
					_toolBar.Items.Add(new ToolBarButtonModel()
					{
						Header = Localization.Provider.Utils.LocText(Properties.Resources.Dialog_ToolBar_Design, "Braverio"),
						ToolTipDefinition = new ToolTipDefinition(Localization.Provider.Utils.LocText(Properties.Resources.Dialog_ToolBar_Design, "Braverio")),
						IsHeaderVisible = false,
						IconSymbol = ((char)0xF6C9).ToString(),
						Command = new WmCommandParams((uint)(DialogEnabled ?
														ReportStyleDlgCommands.Design : ReportStyleDlgCommands.AddColumnLeft)),
						ButtonType = ButtonTypeEnum.Push,
						IsEnabled = DialogEnabled,
					});
				}
				// Adds the separator only when some item precedes it. For example, with the header
				// button hidden and DialogType ExeTableParam, no leading separator appears unless
				// the toolbar already held items.
				if (_toolBar.Items.Count > 0)
				{
					_toolBar.Items.Add(new Separator());
				}
				_toolBar.Items.Add(new ToolBarButtonModel()
				{
					Header = Localization.Provider.Utils.LocText(Properties.Resources.Dialog_ToolBar_AddColumnLeft, "Braverio"),
					ToolTipDefinition = new ToolTipDefinition(Localization.Provider.Utils.LocText(Properties.Resources.Dialog_ToolBar_AddColumnLeft, "Braverio")),
					IsHeaderVisible = false,
					IconSymbol = ((char)0xE62F).ToString(),
					Command = new WmCommandParams((uint)(DialogEnabled ?
														ReportStyleDlgCommands.AddColumnLeft : ReportStyleDlgCommands.AddColumnLeft)),
					ButtonType = ButtonTypeEnum.Push,
					IsEnabled = DialogEnabled,
				});
				_toolBar.Items.Add(new ToolBarButtonModel()
				{
					Header = Localization.Provider.Utils.LocText(Properties.Resources.Dialog_ToolBar_AddColumnRight, "Braverio"),
					ToolTipDefinition = new ToolTipDefinition(Localization.Provider.Utils.LocText(Properties.Resources.Dialog_ToolBar_AddColumnRight, "Braverio")),
					IsHeaderVisible = false,
					IconSymbol = ((char)0xE630).ToString(),
					Command = new WmCommandParams((uint)(DialogEnabled ?
														ReportStyleDlgCommands.AddColumnRight : ReportStyleDlgCommands.AddColumnLeft)),
					ButtonType = ButtonTypeEnum.Push,
					IsEnabled = DialogEnabled,
				});
				_toolBar.Items.Add(new ToolBarButtonModel()
				{
					Header = Localization.Provider.Utils.LocText(Properties.Resources.Dialog_ToolBar_DeleteColumn, "Braverio"),
					ToolTipDefinition = new ToolTipDefinition(Localization.Provider.Utils.LocText(Properties.Resources.Dialog_ToolBar_DeleteColumn, "Braverio")),
					IsHeaderVisible = false,
					IconSymbol = ((char)0xE634).ToString(),
					Command = new WmCommandParams((uint)(DialogEnabled ?
														ReportStyleDlgCommands.DeleteColumn : ReportStyleDlgCommands.AddColumnLeft)),
					ButtonType = ButtonTypeEnum.Push,
					IsEnabled = DialogEnabled,
				});
				_toolBar.Items.Add(new Separator());
				_toolBar.Items.Add(new ToolBarButtonModel()
				{
					Header = Localization.Provider.Utils.LocText(Properties.Resources.Dialog_ToolBar_MoveColumnLeft, "Braverio"),
					ToolTipDefinition = new ToolTipDefinition(Localization.Provider.Utils.LocText(Properties.Resources.Dialog_ToolBar_MoveColumnLeft, "Braverio")),
					IsHeaderVisible = false,
					IconSymbol = ((char)0xE6AB).ToString(),
					Command = new WmCommandParams((uint)(DialogEnabled ?
														ReportStyleDlgCommands.MoveColumnLeft : ReportStyleDlgCommands.AddColumnLeft)),
					ButtonType = ButtonTypeEnum.Push,
					IsEnabled = DialogEnabled,
				});
				_toolBar.Items.Add(new ToolBarButtonModel()
				{
					Header = Localization.Provider.Utils.LocText(Properties.Resources.Dialog_ToolBar_MoveColumnRight, "Braverio"),
					ToolTipDefinition = new ToolTipDefinition(Localization.Provider.Utils.LocText(Properties.Resources.Dialog_ToolBar_MoveColumnRight, "Braverio")),
					IsHeaderVisible = false,
					IconSymbol = ((char)0xE6AC).ToString(),
					Command = new WmCommandParams((uint)(DialogEnabled ?
														ReportStyleDlgCommands.MoveColumnRight : ReportStyleDlgCommands.AddColumnLeft)),
					ButtonType = ButtonTypeEnum.Push,
					IsEnabled = DialogEnabled,
				});
				// The two parameter dialog types end the toolbar with a separator, which lets the
				// toolbar items that follow it form their own group.
				if (DialogType == ReportStyleDialogType.ExeTableParam || DialogType == ReportStyleDialogType.ArrayReportTableParam)
				{
					_toolBar.Items.Add(new Separator());
				}
			}
			// The window is kept in a field so Unloaded can detach the Deactivated handler from
			// the same instance.
			_dialogWindow = Window.GetWindow(this);
			// Switching to another window may not take keyboard focus away from the spin box, so
			// this hook reverts an emptied row-height box that its focus-loss handler would miss.
			_dialogWindow.Deactivated += DialogWindow_Deactivated;

			if (_tableTypesComboBox != null)
			{
				_tableTypesComboBox.SelectionChanged += TableTypesComboBox_SelectionChanged;
			}
			if (_table != null)
			{
				_table.DataContext = _tableModel;
			}
			if (_rowsHeightBox != null)
			{
				// Limits the row height to the range 2 to 1000; PositiveButtonClick consults this
				// validator through IsValidValue.
				_rowsHeightBox.Validator = new NumericRangeValidator(2, 1000);
				_rowsHeightBox.GotFocus += Spin_GotFocus;
				_rowsHeightBox.PreviewLostKeyboardFocus += Spin_PreviewLostKeyboardFocus;
			}

			// The routed handlers are registered on this control, so CommandExecuted and
			// CommandCanExecute events bubbling up from toolbar buttons are caught here.
			_commandExecuted = new RoutedEventHandler(ReportStyleDlg_CommandExecuted);
			AddHandler(Property.CommandExecutedEvent, _commandExecuted);
			_commandCanExecute = new RoutedEventHandler(ReportStyleDlg_CommandCanExecute);
			AddHandler(Property.CommandCanExecuteEvent, _commandCanExecute);

			_rctButtonClickHandler = new RoutedEventHandler(RCTButton_Clicked);
			// Button clicks and value changes inside table cells also bubble up, and are
			// translated into TableButtonClicked and CellValueChanged.
			AddHandler(RCTButtonCell.RCTButtonClickEvent, _rctButtonClickHandler);
			_cellValueChangedHandler = new RoutedEventHandler(CellValue_Changed);
			AddHandler(RCTCell.CellValueChangedEvent, _cellValueChangedHandler);
		}

		/// <summary>
		/// Restores the backup only when the element holding keyboard focus is the row-height box
		/// itself.
		/// </summary>
		private void DialogWindow_Deactivated(object sender, EventArgs e)
		{
			var focusedTarget = Keyboard.FocusedElement as TextBox;
			if (focusedTarget != null)
			{
				if (focusedTarget == _rowsHeightBox)
				{
					CheckAndRestoreBackUpValue(focusedTarget);
				}
			}
		}
		private void Spin_GotFocus(object sender, RoutedEventArgs e)
		{
			// Captures the text on entry so that emptying the box can be undone; the same
			// _lastValue field is also written by CheckSpinControlValidation.
			_lastValue = (sender as TextBox).Text;
		}

		private void Spin_PreviewLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
		{
			var tb = sender as TextBox;
			var contextMenu = e.NewFocus as ContextMenu;
			// Opening the box's own context menu moves focus to the menu; that case is skipped, so
			// the text is not touched while the user works in the menu.
			if (contextMenu == null || contextMenu.PlacementTarget != tb)
			{
				CheckAndRestoreBackUpValue(tb);
			}
		}

		/// <summary>
		/// Reverts only empty text. For example, if the user enters with "24", clears it and tabs
		/// away, the box shows "24" again; a non-empty out-of-range value is left for
		/// PositiveButtonClick to reject.
		/// </summary>
		private void CheckAndRestoreBackUpValue(TextBox tb)
		{
			if (tb != null && string.IsNullOrEmpty(tb.Text))
			{
				tb.Text = _lastValue;
			}
		}

		/// <summary>
		/// A null selection, such as after the items are cleared, is ignored; otherwise the item's
		/// string goes to subscribers, and CurrentTableType is not changed here.
		/// </summary>
		private void TableTypesComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			var selectedItem = (sender as GuiElements.UIControls.ComboBoxControl).SelectedItem;
			if (selectedItem == null)
			{
				return;
			}
			string newTableType = selectedItem.ToString();
			TableTypeChanged?.Invoke(newTableType);
		}

		/// <summary>
		/// Marked handled so the command does not bubble further. A ToolButton made inaccessible by
		/// the can-execute pass is ignored, which keeps the move cases from reaching an index of -1
		/// or one past the end.
		/// </summary>
		internal void ReportStyleDlg_CommandExecuted(object sender, RoutedEventArgs e)
		{
			e.Handled = true;
			var tb = e.OriginalSource as ToolButton;
			if (tb != null)
			{
				if (!tb.IsAccessible)
				{
					return;
				}
			}
			var dep = e.OriginalSource as DependencyObject;
			CommandParams commandParams =
				dep == null ? e.OriginalSource as CommandParams : (CommandParams)dep.GetValue(Property.CommandProperty);
			if (commandParams != null)
			{
				var style = (ReportStyleDlgCommands)commandParams.WParam;
				switch (style)
				{
					case ReportStyleDlgCommands.ColumnHeader:
						RaiseEvent(new RoutedEventArgs(TableHeaderButtonClickEvent, this));
						break;
					case ReportStyleDlgCommands.Design:
						RaiseEvent(new RoutedEventArgs(DesignButtonClickEvent, this));
						break;
					case ReportStyleDlgCommands.AddColumnLeft:
						{
							int index = _tableModel.GetIndexOfSelectedColumn();
							// Inserts at the selected index, pushing the selected column one step
							// right; with no selection (index -1), it inserts at position 0. For
							// example, with column 2 selected, the new column becomes column 2.
							var newColumn = index < 0 ? _tableModel.AddColumn(0) : _tableModel.AddColumn(index);
							ColumnAdded?.Invoke(newColumn);
							break;
						}
					case ReportStyleDlgCommands.AddColumnRight:
						{
							int index = _tableModel.GetIndexOfSelectedColumn();
							// Inserts just after the selection, so with column 2 selected the new
							// column lands at 3; with no selection it uses the overload that takes
							// no index.
							var newColumn = index < 0 ? _tableModel.AddColumn() : _tableModel.AddColumn(index + 1);
							ColumnAdded?.Invoke(newColumn);
							break;
						}
					case ReportStyleDlgCommands.DeleteColumn:
						{
							int index = _tableModel.GetIndexOfSelectedColumn();
							// After removal, the selection stays at the same index, which now
							// holds the next column, or falls back to the last column. For
							// example, with 3 columns, deleting index 2 selects index 1.
							if (index >= 0 && index < _tableModel.ColumnCollection.Count)
							{
								_tableModel.RemoveColumn(index);
								if (index < _tableModel.ColumnCollection.Count)
								{
									_tableModel.SelectColumn(index);
								}
								else
								{
									_tableModel.SelectColumn(_tableModel.ColumnCollection.Count - 1);
								}
								// Subscribers receive the removed index, not the newly selected
								// one.
								ColumnDeleted?.Invoke(index);
							}
							break;
						}
					case ReportStyleDlgCommands.MoveColumnLeft:
						{
							int index = _tableModel.GetIndexOfSelectedColumn();
							// ObservableCollection.Move throws for out-of-range indexes, so this
							// depends on move-left being inaccessible unless the selected index is
							// above 0.
							_tableModel.ColumnCollection.Move(index, index - 1);
							_tableModel.SelectColumn(index - 1);
							ColumnMoved?.Invoke(index, index - 1);
							break;
						}
					case ReportStyleDlgCommands.MoveColumnRight:
						{
							int index = _tableModel.GetIndexOfSelectedColumn();
							// Likewise depends on move-right being accessible only when the
							// selected index is below the last position.
							_tableModel.ColumnCollection.Move(index, index + 1);
							_tableModel.SelectColumn(index + 1);
							ColumnMoved?.Invoke(index, index + 1);
							break;
						}
				}
			}
		}

		/// <summary>
		/// Sets IsAccessible for the header, delete and move buttons from the current model state;
		/// the add and Design buttons are not touched here.
		/// </summary>
		internal void ReportStyleDlg_CommandCanExecute(object sender, RoutedEventArgs e)
		{
			e.Handled = true;
			var dep = e.OriginalSource as DependencyObject;
			CommandParams commandParams =
				dep == null ? e.OriginalSource as CommandParams : (CommandParams)dep.GetValue(Property.CommandProperty);
			if (commandParams != null)
			{
				var style = (ReportStyleDlgCommands)commandParams.WParam;
				switch (style)
				{
					case ReportStyleDlgCommands.ColumnHeader:
						var tb1 = e.OriginalSource as ToolButton;
						if (tb1 != null)
						{
							// The header button needs WithHeader and at least one column.
							tb1.IsAccessible = WithHeader && _tableModel.ColumnCollection.Count > 0;
						}
						break;
					case ReportStyleDlgCommands.DeleteColumn:
						var tb2 = e.OriginalSource as ToolButton;
						if (tb2 != null)
						{
							// Requires a selection and at least two columns, so this button cannot
							// remove the only remaining column.
							tb2.IsAccessible = _tableModel.GetIndexOfSelectedColumn() >= 0 && _tableModel.ColumnCollection.Count > 1;
						}
						break;
					case ReportStyleDlgCommands.MoveColumnLeft:
						var tb3 = e.OriginalSource as ToolButton;
						if (tb3 != null)
						{
							tb3.IsAccessible = _tableModel.GetIndexOfSelectedColumn() > 0;
						}
						break;
					case ReportStyleDlgCommands.MoveColumnRight:
						int index = _tableModel.GetIndexOfSelectedColumn();
						var tb4 = e.OriginalSource as ToolButton;
						if (tb4 != null)
						{
							// For example, with 4 columns and index 3 selected, 3 < 3 is false, so
							// move-right is disabled at the last column.
							tb4.IsAccessible = index >= 0 && index < _tableModel.ColumnCollection.Count - 1;
						}
						break;
				}
			}
		}

		/// <summary>
		/// Marked handled even when there is no subscriber, or when the cell's DataContext is not
		/// an RCTCellModel; in those cases nothing is forwarded.
		/// </summary>
		private void CellValue_Changed(object sender, RoutedEventArgs e)
		{
			e.Handled = true;
			if (CellValueChanged != null)
			{
				var cell = e.OriginalSource as RCTCell;
				if (cell != null)
				{
					var cellModel = cell.DataContext as RCTCellModel;
					if (cellModel != null)
					{
						CellValueChanged(cellModel);
					}
				}
			}
		}

		/// <summary>
		/// Forwards a table button click as the cell's RCTButtonCellModel; the same handled and
		/// skip rules apply as for cell value changes.
		/// </summary>
		private void RCTButton_Clicked(object sender, RoutedEventArgs e)
		{
			e.Handled = true;
			if (TableButtonClicked != null)
			{
				var buttonCell = e.OriginalSource as RCTButtonCell;
				if (buttonCell != null)
				{
					var buttonCellModel = buttonCell.DataContext as RCTButtonCellModel;
					if (buttonCellModel != null)
					{
						TableButtonClicked(buttonCellModel);
					}
				}
			}
		}
		public void AddRow(string rowName, RCTableCellType cellsType)
		{
			// Forwards straight to the model; this works before load because the model is created
			// in the constructor.
			_tableModel.AddRow(rowName, cellsType);
		}

		public RCTColumnModel AddColumn()
		{
			return _tableModel.AddColumn();
		}

		/// <summary>
		/// Commits pending text of a focused spin box to its bound Value before checking it: empty
		/// text reverts to _lastValue, and non-empty text becomes the new backup. If the value is
		/// invalid, it shows the validator's message, refocuses the box, selects all and returns
		/// false; a null control also gives false.
		/// </summary>
		private bool CheckSpinControlValidation(SpinControl control)
		{
			if (control != null)
			{
				if (control.IsKeyboardFocusWithin)
				{
					if (String.IsNullOrEmpty(control.Text))
					{
						control.Text = _lastValue;
					}
					else
					{
						_lastValue = control.Text;
					}
					var bindingExpressionText = BindingOperations.GetBindingExpression(control, SpinControl.ValueProperty);
					if (bindingExpressionText != null)
						bindingExpressionText.UpdateSource();
				}
				if (!control.IsValidValue)
				{
					control.Validator.ShowMessage();
					control.Focus();
					control.SelectAll();
					return false;
				}
				return true;
			}
			return false;
		}
		#endregion

		#region Events and properties
		/// <summary>
		/// These plain events fire after the model has already changed, so handlers see the updated
		/// column collection.
		/// </summary>
		public event Action<RCTColumnModel> ColumnAdded;
		public event Action<int> ColumnDeleted;
		public event Action<int, int> ColumnMoved;
		public event Action<RCTCellModel> CellValueChanged;
		/// <summary>
		/// A routed wrapper that bubbles, raised with this control as the source when the header
		/// command runs.
		/// </summary>
		public event RoutedEventHandler TableHeaderButtonClick
		{
			add => AddHandler(TableHeaderButtonClickEvent, value);
			remove => RemoveHandler(TableHeaderButtonClickEvent, value);
		}
		public event RoutedEventHandler DesignButtonClick
		{
			add => AddHandler(DesignButtonClickEvent, value);
			remove => RemoveHandler(DesignButtonClickEvent, value);
		}
		public event RoutedEventHandler AdditionalButtonClicked
		{
			add => AddHandler(AdditionalButtonClickedEvent, value);
			remove => RemoveHandler(AdditionalButtonClickedEvent, value);
		}
		public event Action<RCTButtonCellModel> TableButtonClicked;
		public event Action<string> TableTypeChanged;


		/// <summary>
		/// Created once and never replaced; this control does not add items to it.
		/// </summary>
		public ObservableCollection<string> TableTypes
		{
			get { return _tableTypes; }
		}
		public ReportConfigTableModel TableModel
		{
			get { return _tableModel; }
		}

		/// <summary>
		/// Изменение состояния кнопки заголовка таблицы
		/// </summary>
		public bool TableHeaderButtonVisible
		{
			get;
			set;
		} = true;

		/// <summary>
		/// Тип диалога
		/// </summary>
		public ReportStyleDialogType DialogType
		{
			get { return (ReportStyleDialogType)GetValue(DialogTypeProperty); }
			set { SetValue(DialogTypeProperty, value); }
		}

		/// <summary>
		/// Имя стиля
		/// </summary>
		public string StyleName
		{
			get { return (string)GetValue(StyleNameProperty); }
			set { SetValue(StyleNameProperty, value); }
		}

		/// <summary>
		/// Id стиля
		/// </summary>
		public string StyleID
		{
			get { return (string)GetValue(StyleIDProperty); }
			set { SetValue(StyleIDProperty, value); }
		}
		/// <summary>
		/// Текущий тип таблицы
		/// </summary>
		public string CurrentTableType
		{
			get { return (string)GetValue(CurrentTableTypeProperty); }
			set { SetValue(CurrentTableTypeProperty, value); }
		}

		/// <summary>
		/// Есть ли у таблицы заголовок
		/// </summary>
		public bool WithHeader
		{
			get { return (bool)GetValue(WithHeaderProperty); }
			set { SetValue(WithHeaderProperty, value); }
		}

		/// <summary>
		/// Высота строк таблицы
		/// </summary>
		public int RowsHeight
		{
			get { return (int)GetValue(RowsHeightProperty); }
			set { SetValue(RowsHeightProperty, value); }
		}

		/// <summary>
		/// Доступность диалогового окна
		/// </summary>
		public bool DialogEnabled
		{
			// Read only while Loaded builds the toolbar, so changing it after load does not
			// re-enable or disable the existing buttons.
			get { return (bool)GetValue(DialogEnabledProperty); }
			set { SetValue(DialogEnabledProperty, value); }
		}

		/// <summary>
		/// All routed events and dependency properties below are assigned in the static
		/// constructor.
		/// </summary>
		public static readonly RoutedEvent TableHeaderButtonClickEvent;
		public static readonly RoutedEvent DesignButtonClickEvent;
		public static readonly RoutedEvent AdditionalButtonClickedEvent;
		public static DependencyProperty DialogTypeProperty;
		public static DependencyProperty StyleNameProperty;
		public static DependencyProperty StyleIDProperty;
		public static DependencyProperty CurrentTableTypeProperty;
		public static DependencyProperty WithHeaderProperty;
		public static DependencyProperty RowsHeightProperty;
		public static DependencyProperty DialogEnabledProperty;
		#endregion
		#region Implementation of IBaseDialogControl interface
		/// <summary>
		/// The spin box is checked only while visible. The result is false if that check fails;
		/// otherwise it is whatever the table's own Validate returns.
		/// </summary>
		public virtual bool PositiveButtonClick()
		{
			if (_rowsHeightBox.IsVisible)
			{
				if (!CheckSpinControlValidation(_rowsHeightBox))
				{
					return false;
				}
			}
			return _table.Validate();
		}

		public virtual bool NegativeButtonClick()
		{
			return true;
		}

		public virtual bool CancelButtonClick()
		{
			return true;
		}

		public virtual bool AdditionalButtonClick()
		{
			// Raises AdditionalButtonClicked for the owner and returns false, unlike the negative
			// and cancel handlers, which return true.
			RaiseEvent(new RoutedEventArgs(AdditionalButtonClickedEvent, this));
			return false;
		}

		public virtual void HelpButtonClick()
		{

		}
		public virtual object GetData()
		{
			// Returns nothing; results are read through the properties and TableModel instead.
			return null;
		}

		public virtual UIElement GetElementToFocus()
		{
			return null;
		}

		public void OnParentNotify(IntPtr wParam, IntPtr lParam)
		{
			
		}
		#endregion

		#region Fields

		/// <summary>
		/// Template parts stay null until OnApplyTemplate assigns them.
		/// </summary>
		private ReportConfigTable _table;
		private ToolBarControl _toolBar;
		private ComboBoxControl _tableTypesComboBox;
		private SpinControl _rowsHeightBox;
		private ObservableCollection<string> _tableTypes;
		private ReportConfigTableModel _tableModel;
		private RoutedEventHandler _commandExecuted;
		private RoutedEventHandler _commandCanExecute;
		private RoutedEventHandler _rctButtonClickHandler;
		private RoutedEventHandler _cellValueChangedHandler;
		private Window _dialogWindow;
		/// <summary>
		/// Holds the spin box text captured on focus or at the last commit in
		/// CheckSpinControlValidation, and is used to restore an emptied box.
		/// </summary>
		private string _lastValue;
		#endregion
	}
}
