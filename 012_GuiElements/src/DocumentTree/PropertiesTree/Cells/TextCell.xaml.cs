/*
 * A property-tree cell built on a text box that switches between a read-only text display and an
 * editable input field. Editing starts on a double click, F2 or a typing key. Escape restores the
 * text saved on entry, while Return, Tab or loss of focus commit. On entry the model's display
 * Text is saved and replaced by UnformattedText. On commit the binding is pushed, and either the
 * display text is restored or the trimmed text is stored and EditCommittedEvent raised. Handlers
 * for the extra button, the custom-menu toggle, the popup and routed commands are attached on
 * Loaded and removed on Unloaded.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using GuiElements.UIControls;
using GuiUtils;
using GuiElements.Commands;
using GuiElements.DocumentTree.PropertiesTree.Models;

namespace GuiElements.DocumentTree.PropertiesTree.Cells
{
    internal partial class TextCell : TextBoxElementary, IPropertyCell
    {
        #region Поля

        /// <summary>
        /// Template parts are filled in OnApplyTemplate. Each one is null if the template lacks
        /// that name or type.
        /// </summary>
        private TextBlock _text;

        private ScrollViewer _contentHost;

        private ToolButton _additionalButton;

        private ToolButton _customMenuButton;

        private PopupEmbedded _popup;

        private Border _inputFieldBack;

        /// <summary>
        /// Боксированный обработчик события KeyDown
        /// </summary>
        private readonly KeyEventHandler _keyDownHandler;

        /// <summary>
        /// Боксированный обработчик события CommandExecuted
        /// </summary>
        private readonly RoutedEventHandler _executedHandler;

        /// <summary>
        /// Боксированный обработчик события CommandCanExecuted
        /// </summary>
        private readonly RoutedEventHandler _canExecuteHandler;

        /// <summary>
        /// Only ever true while _model is enabled and not a read-only tree node, because the
        /// IsEditMode setter enforces this.
        /// </summary>
        private bool _isEditMode;

        /// <summary>
        /// The model's display Text, captured on entering edit mode. It is put back on Escape, or
        /// when the commit finds nothing changed.
        /// </summary>
        private string _undoText;

        /// <summary>
        /// Follows DataContext. It is null when the DataContext is not a PropertyCellTextModel.
        /// </summary>
        private PropertyCellTextModel _model;

        #endregion Поля
        
        #region Конструктор

        public TextCell()
        {
            _isEditMode = false;
            // The same delegate instances are passed to AddHandler in Loaded and to RemoveHandler
            // in Unloaded.
            _keyDownHandler = OnKeyDownEvent;
            _executedHandler = Command_Executed;
            _canExecuteHandler = Command_CanExecute;
            InitializeComponent();
        }

        #endregion Конструктор

        #region События

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // A DataContext of another type leaves _model null, and the IsEditMode setter then
            // refuses edit mode.
            if (e.Property == FrameworkElement.DataContextProperty)
                _model = DataContext as PropertyCellTextModel;
        }

        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnLostKeyboardFocus(e);
            // Focus moving to a context menu placed on this cell does not end editing, so the
            // cell's own menu can be used mid-edit.
            if (IsEditMode && (e.NewFocus as ContextMenu)?.PlacementTarget != this)
                CommitEdit();
        }

        protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            // A null model passes this check, but the setter still computes false, so a model-less
            // cell never becomes editable.
            if (!IsEditMode &&
                    ((_model?.IsEnabled == true && _model?.IsReadOnlyTreeNode == false) || _model == null))
            {
                IsEditMode = true;
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            switch (e.Key)
            {
                // The model text is restored before leaving edit mode, so the display shows the
                // value from before editing and no commit event is raised.
                case Key.Escape:
                    if (IsEditMode)
                    {
                        e.Handled = true;
                        _model.Text = _undoText;
                        IsEditMode = false;
                        break;
                    }

                    base.OnKeyDown(e);
                    break;

                // While editing, the binding is pushed and the edit committed. Outside edit mode,
                // Tab and Return are neither handled nor passed to the base text box.
                case Key.Tab:
                case Key.Return:
                    if (IsEditMode)
                    {
                        e.Handled = true;
                        if (GetBindingExpression(TextProperty) is BindingExpression b)
                            b.UpdateSource();
                        CommitEdit();
                        break;
                    }

                    break;

                // F2 starts editing; once editing, it goes to the base text box like any other
                // key.
                case Key.F2:
                    if (IsEditMode)
                    {
                        base.OnKeyDown(e);
                        break;
                    }

                    e.Handled = true;
                    IsEditMode = true;
                    break;

                // Outside edit mode every other key is swallowed, so the read-only box does not
                // act on it.
                default:
                    if (IsEditMode)
                        base.OnKeyDown(e);
                    else
                        e.Handled = true;
                    break;
            }
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // The ranges rely on WPF Key order: D0..Z covers digits and letters, NumPad0..Divide
            // covers numeric-pad digits and operators, and the two Oem ranges cover punctuation.
            // Arrows, function keys and modifiers do not start editing. Switching here, before the
            // base runs, lets the key reach a writable box with all text selected.
            if (!IsEditMode)
            {
                //Переводим ячейку в режим редактирования, если пользователь начал ввод с клавитуры
                if (e.Key == Key.Space || (e.Key >= Key.D0 && e.Key <= Key.Z) ||
                            (e.Key >= Key.NumPad0 && e.Key <= Key.Divide) ||
                            (e.Key >= Key.OemSemicolon && e.Key <= Key.OemTilde) ||
                            (e.Key >= Key.OemOpenBrackets && e.Key <= Key.OemQuotes))
                {
                    IsEditMode = true;
                }
            }
            base.OnPreviewKeyDown(e);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Lookups use as-casts. Loaded and Unloaded tolerate null buttons and popup, but the
            // IsEditMode setter needs _text, _inputFieldBack and _contentHost to be present.
            _text = GetTemplateChild("PART_Text") as TextBlock;
            _contentHost = GetTemplateChild("PART_ContentHost") as ScrollViewer;
            _additionalButton = GetTemplateChild("PART_AdditionalButton") as ToolButton;
            _customMenuButton = GetTemplateChild("PART_CustomMenuButton") as ToolButton;
            _popup = GetTemplateChild("PART_Popup") as PopupEmbedded;
            _inputFieldBack = GetTemplateChild("PART_InputFieldBack") as Border;
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            // Subscribed once. Each Unloaded removes what Loaded added, so repeated load cycles do
            // not stack handlers.
            Loaded += TextCell_Loaded;
            Unloaded += TextCell_Unloaded;
        }

        private void TextCell_Loaded(object sender, RoutedEventArgs e)
        {
            // NaN is WPF's automatic size, so any fixed height is cleared and the cell sizes to
            // its content.
            Height = double.NaN;

            //_additionalButton может быть null, если ячейка была создана для заголовка
            // Т.к. по DisconnectedSource она не видна, не будем навешивать обработчик и поднимать событие кликов по ней
            if (DataContext != BindingOperations.DisconnectedSource && _additionalButton != null)
            {
                _additionalButton.Uid = Uid + "_AdditionalButton";
                _additionalButton.Click += AdditionalButton_Click;
            }

            if (_customMenuButton != null)
            {
                _customMenuButton.Checked += CustomMenuButton_CheckedUnchecked;
                _customMenuButton.Unchecked += CustomMenuButton_CheckedUnchecked;
            }

            if (_popup != null)
            {
                _popup.CustomPopupPlacementCallback = DeterminePopupLocation;
                _popup.Closed += Popup_Closed;
            }

            // Registered with handledEventsToo, so OnKeyDownEvent still sees keys that an earlier
            // handler marked handled.
            AddHandler(KeyDownEvent, _keyDownHandler, true);
            AddHandler(Property.CommandExecutedEvent, _executedHandler);
            AddHandler(Property.CommandCanExecuteEvent, _canExecuteHandler);
        }

        private void TextCell_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_additionalButton != null)
            {
                _additionalButton.Click -= AdditionalButton_Click;
            }

            if (_customMenuButton != null)
            {
                _customMenuButton.Checked -= CustomMenuButton_CheckedUnchecked;
                _customMenuButton.Unchecked -= CustomMenuButton_CheckedUnchecked;
            }

            if (_popup != null)
            {
                _popup.Closed -= Popup_Closed;
            }

            RemoveHandler(KeyDownEvent, _keyDownHandler);
            RemoveHandler(Property.CommandExecutedEvent, _executedHandler);
            RemoveHandler(Property.CommandCanExecuteEvent, _canExecuteHandler);
        }

        #endregion События

        #region Реализация методов

        private void AdditionalButton_Click(object sender, RoutedEventArgs e)
        {
            Keyboard.Focus(this);
            // Focus goes to the cell first. The event, carrying the node data and cell id, is
            // raised only when HasKeyboardModifiers returns false.
            if (_model != null && !PropertyCell.HasKeyboardModifiers())
            {
                RaiseEvent(new PropertyNodeEventArgs(PropertiesTree.CellAdditionalButtonClickEvent,
                    _model.NodeModel.NodeData, _model.CellId));
            }
        }

        private void CustomMenuButton_CheckedUnchecked(object sender, RoutedEventArgs e)
        {
            // A check with modifiers held is reverted instead of opening the popup. Popup_Closed
            // unchecks the toggle, and the resulting Unchecked finds the popup already closed, so
            // toggle and popup stay in step.
            if (_customMenuButton.IsChecked == true)
            {
                if (!PropertyCell.HasKeyboardModifiers())
                    _popup.IsOpen = true;
                else
                    _customMenuButton.IsChecked = false;
            }
            else if (_popup.IsOpen)
            {
                _popup.IsOpen = false;
            }
        }

        private void Popup_Closed(object sender, EventArgs e)
        {
            if (_customMenuButton.IsChecked == true)
            {
                _customMenuButton.IsChecked = false;
            }
        }

        /// <summary>
        /// Отследить события PageUp и PageDown клавиатуры, ибо они не отсылаются дочерним элементам
        /// </summary>
        private void OnKeyDownEvent(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.PageUp:
                case Key.PageDown:
                    if (!IsEditMode)
                    {
                        // повторный прогон через OnKeyDown
                        e.Handled = false;
                        // Outside edit mode, OnKeyDown sends PageUp and PageDown to its default
                        // branch, which marks them handled again.
                        OnKeyDown(e);
                    }
                    break;
            }
        }

        private void Command_Executed(object sender, RoutedEventArgs e)
        {
            // Only sources whose Command property holds CommandParams are handled. Unchecking the
            // toggle closes the popup through CustomMenuButton_CheckedUnchecked, and the command
            // is re-raised as a tree-node event with the node data and cell id.
            if ((e.OriginalSource as DependencyObject)?.GetValue(Property.CommandProperty)
                is CommandParams commandParams &&
                commandParams != null)
            {
                e.Handled = true;
                _customMenuButton.IsChecked = false;

                RaiseEvent(new PropertyNodeCommandEventArgs(PropertiesTree.PropTreeNodeCommandEvent,
                    _model.NodeModel.NodeData, _model.CellId, commandParams));
            }
        }

        private void Command_CanExecute(object sender, RoutedEventArgs e)
        {
            // Every CanExecute query that reaches the cell is marked handled, so it goes no
            // further up the tree.
            e.Handled = true;
        }

        /// <summary>
        /// Инициировать событие окончания изменений в ячейке.
        /// Выполнится позже асинхронной привязки данных, которая происходит на обработке LostKeyboardFocus.
        /// В том числе будет актуально cодержимое ячейки (т.е. _elem.Text)
        /// </summary>
        private void TriggerEditCommittedEvent()
        {
            if (_model != null)
            {
                //Проверим ячейку, если данные не менялись в CellProperties_Modified, то обновим привязку
                if (String.Compare(_model.Text, _model.UnformattedText, false, CultureInfo.CurrentCulture) == 0)
                    _model.Text = _undoText;
                else
                {
                    _model.UnformattedText = _model.Text.Trim();
                    RaiseEvent(new PropertyNodeEventArgs(PropertiesTree.EditCommittedEvent,
                                                           _model.NodeModel.NodeData,
                                                           _model.CellId));
                }
            }
        }

        private CustomPopupPlacement[] DeterminePopupLocation(Size popupSize, Size targetSize, Point offset)
        {
            // The preferred placement is directly below the cell (y = target height); the
            // alternative is directly above it (y = minus the popup height).
            return new[]
            {
                new CustomPopupPlacement(new Point(0, targetSize.Height), PopupPrimaryAxis.Vertical),
                new CustomPopupPlacement(new Point(0, -popupSize.Height), PopupPrimaryAxis.Vertical)
            };
        }
        #endregion Реализация методов

        #region IPropertyCell

        public bool IsEditMode
        {
            get => _isEditMode;

            set
            {
                // The requested value takes effect only for an enabled, editable model; a null
                // model always yields false. On entry, the display text is swapped for the raw
                // text, and the box is made writable, focused and fully selected.
                _isEditMode = value && _model?.IsEnabled == true && _model?.IsReadOnlyTreeNode == false;
                if (_isEditMode)
                {
                    if (_model != null)
                    {
                        _undoText = _model.Text;
                        _model.Text = _model.UnformattedText;
                    }
                    IsReadOnly = false;
                    _text.Visibility = Visibility.Collapsed;
                    _inputFieldBack.Visibility = Visibility.Visible;
                    _contentHost.Focus();
                    SelectAll();
                }
                else
                {
                    // Leaving edit mode clears the selection and returns the box to read-only,
                    // with the display text shown instead of the input field.
                    SelectionLength = 0;
                    IsReadOnly = true;
                    _inputFieldBack.Visibility = Visibility.Collapsed;
                    _text.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Установить фокус на ячейку
        /// </summary>
        public void FocusCell()
        {
            Keyboard.Focus(this);
        }
        
        /// <summary>
        /// Called on focus loss and on Return or Tab while editing.
        /// </summary>
        public void CommitEdit()
        {
            // The typed text is pushed to the model, leaving edit mode then hides the input field;
            // the committed event then reads the model's final text.
            if (GetBindingExpression(TextProperty) is BindingExpression b)
                b.UpdateSource();
            IsEditMode = false;
            TriggerEditCommittedEvent();
        }

        #endregion IPropertyCell
    }
}
