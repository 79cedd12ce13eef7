/*
 * Makes a tree grid cell a text box with two modes. Outside edit mode, keys and clicks move
 * between cells, expand or collapse rows and update the tree's selection. In edit mode, keys edit
 * the text. The mode is held in the IsInEditMode dependency property. EnterEditMode turns it on
 * after typing, F2 or a click, and QuitEditMode turns it off after Enter, Escape, Tab or focus
 * loss, raising EditCommitted or EditRejected. Selection and column state live in the
 * VarTreeModel, reached through the ancestor VarTreeItem's VarTreeInstance; they are stored when
 * the cell gets keyboard focus and read later, for example on double-click.
 */
using GuiElements.ApplicationModels;
using GuiElements.UIControls;
using GuiUtils;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace GuiElements.VarTree {
    /// <summary>
    /// The handlers assume the DataContext is a VarTreeItemModel and that VarTreeItem and VarTree
    /// ancestors exist.
    /// </summary>
    internal class CellTextBox : TextBoxElementary {
        /// <summary>
        /// Registered in the static constructor without metadata, so it starts as false; the key,
        /// mouse, context-menu and edit methods all branch on it.
        /// </summary>
        private static readonly DependencyProperty IsInEditModeProperty;

        /// <summary>
        /// Raised by QuitEditMode(true) when edit mode ends with a commit; the args carry this box.
        /// </summary>
        internal event Action<CellTextBoxEventArgs> EditCommitted;
        /// <summary>
        /// Raised by QuitEditMode(false), which only Escape calls, when edit mode ends without a
        /// commit.
        /// </summary>
        internal event Action<CellTextBoxEventArgs> EditRejected;

        static CellTextBox() {
            // Points the default style lookup at this type, so a style keyed by CellTextBox
            // applies instead of the base class style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CellTextBox), new FrameworkPropertyMetadata(typeof(CellTextBox)));
            IsInEditModeProperty = DependencyProperty.Register("IsInEditMode", typeof(bool), typeof(CellTextBox));
        }

        public bool IsInEditMode {
            get { return Convert.ToBoolean(GetValue(IsInEditModeProperty)); }
            set { SetValue(IsInEditModeProperty, value); }
        }

        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e) {
            base.OnGotKeyboardFocus(e);
            // Walks up to the row holding this cell; the rest runs only when that row belongs to a
            // tree and its container is not detached from its data (DisconnectedSource).
            VarTreeItem parent = VisualTreeHelper.GetParent<VarTreeItem>(this);
            if (parent != null && parent.VarTreeInstance != null && parent.DataContext != BindingOperations.DisconnectedSource) {
                VarTreeItemModel model = parent.DataContext as VarTreeItemModel;
                model.IsSelected = true;
                VarTreeModel varTreeModel = parent.VarTreeInstance.DataContext as VarTreeModel;
                if (varTreeModel != null) {
                    // The column comes from the Tag of the element that received focus; the Tag
                    // must hold the name of a VarHeaderEnum member, or Enum.Parse throws.
                    varTreeModel.CurrentSelectedColumn = (VarHeaderEnum)Enum.Parse(typeof(VarHeaderEnum), ((FrameworkElement)e.OriginalSource).Tag.ToString());
                    if (!model.IsCaption) {
                        // LockBringIntoView is cleared only around this BringIntoView call and
                        // then restored to its earlier value; caption rows skip the call entirely.
                        bool tmp = varTreeModel.LockBringIntoView;
                        varTreeModel.LockBringIntoView = false;
                        BringIntoView();
                        varTreeModel.LockBringIntoView = tmp;
                    }
                    // Raised after the column is stored, so SelectionChangedEvent handlers receive
                    // the row model together with the column just parsed.
                    RaiseEvent(new VarTreeColumnEventArgs(VarTreeItem.SelectionChangedEvent, model, varTreeModel.CurrentSelectedColumn));
                }
            }
        }
        /// <summary>
        /// Moving focus into a context menu keeps edit mode open while the menu has focus; moving
        /// focus anywhere else commits the edit.
        /// </summary>
        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e) {
            base.OnLostKeyboardFocus(e);
            if (!(Keyboard.FocusedElement is ContextMenu)) {
                QuitEditMode(true);
            }
        }
        /// <summary>
        /// Losing logical focus also commits, unless this box's own context menu is open.
        /// QuitEditMode ignores repeat calls, so when both focus handlers run the commit is raised
        /// only once.
        /// </summary>
        protected override void OnLostFocus(RoutedEventArgs e) {
            base.OnLostFocus(e);
            if (ContextMenu == null || !ContextMenu.IsOpen) {
                QuitEditMode(true);
            }
        }
        protected override void OnGotFocus(RoutedEventArgs e) {
            base.OnGotFocus(e);
            // Focusing a caption row scrolls the tree back to its left edge.
            VarTreeItemModel cellModel = DataContext as VarTreeItemModel;
            if (cellModel != null && cellModel.IsCaption) {
                GuiUtils.VisualTreeHelper.GetParent<VarTree>(this).Scroll.ScrollToLeftEnd();
            }
        }
        #region Обработка клавиш
        /// <summary>
        /// Обработчик перехвата нажатия клавиш
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPreviewKeyDown(KeyEventArgs e) {
            // In edit mode only Tab is taken over. The edit is committed first, then focus moves
            // to the left cell (Shift+Tab) or the right cell. Every other key goes to the base
            // text box for normal editing.
            if (IsInEditMode) {
                if (e.Key == Key.Tab) {
                    e.Handled = true;
                    QuitEditMode(true);
                    if ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift) {
                        MoveFocus(new TraversalRequest(FocusNavigationDirection.Left));
                    } else {
                        MoveFocus(new TraversalRequest(FocusNavigationDirection.Right));
                    }
                } else {
                    base.OnPreviewKeyDown(e);
                }
            } else {
                // Outside edit mode the keys navigate. The tree's model supplies
                // LockBringIntoView, which is cleared around each sideways MoveFocus and
                // afterwards set to true, not back to its previous value.
                VarTree varTree = VisualTreeHelper.GetParent<VarTree>(this);
                BaseTreeModel model = (BaseTreeModel)varTree.DataContext;
                FrameworkElement childElement = null;
                Point childOffset = default(Point);
                switch (e.Key) {
                    case Key.Left:
                        #region Уходим в левую ячейку
                        e.Handled = true;
                        VarTreeItemModel cellModel = DataContext as VarTreeItemModel;
                        // On an expanded row that holds children, Left collapses the row instead
                        // of moving; otherwise focus moves one cell left.
                        if (cellModel.IsItemsHolder && cellModel.IsExpanded) {
                            VisualTreeHelper.GetParent<VarTreeItem>(this).ExpandCollapse();
                        } else {
                            model.LockBringIntoView = false;
                            MoveFocus(new TraversalRequest(FocusNavigationDirection.Left));
                            model.LockBringIntoView = true;
                        }
                        #endregion
                        break;
                    case Key.Up:
                        #region Уходим в верхнюю ячейку
                        e.Handled = true;
                        // Получаем вышележащую строку
                        MoveFocus(new TraversalRequest(FocusNavigationDirection.Up));
                        // Пытаемся определить первый ли эрлемент сейчас в фокусе
                        childElement = Keyboard.FocusedElement as FrameworkElement;
                        // Если вышележащей строки не существует, то не пытаемся даже определить
                        if (childElement != null) {
                            // Пока трансформация в координаты скроллвьювера возможна, скроллим до тех пор, пока не станет видно
                            while (childElement.TransformToAncestor(varTree.Scroll).TryTransform(new Point(0, 0), out childOffset) && childOffset.Y < 0) {
                                // UpdateLayout after each LineUp lets the next transform see the
                                // new scroll position. The loop ends once the top edge of the
                                // focused element is at Y 0 or below, or when the transform fails.
                                varTree.Scroll.LineUp();
                                varTree.Scroll.UpdateLayout();
                            }
                        }
                        #endregion
                        break;
                    case Key.Tab:
                        #region Уходим в левую/правую ячейку
                        // Tab outside edit mode moves sideways like Left and Right, but never
                        // expands or collapses a row.
                        e.Handled = true;
                        if ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift) {
                            model.LockBringIntoView = false;
                            MoveFocus(new TraversalRequest(FocusNavigationDirection.Left));
                            model.LockBringIntoView = true;
                        } else {
                            model.LockBringIntoView = false;
                            MoveFocus(new TraversalRequest(FocusNavigationDirection.Right));
                            model.LockBringIntoView = true;
                        }
                        #endregion
                        break;
                    case Key.Right:
                        #region Уходим в правую ячейку
                        e.Handled = true;
                        cellModel = DataContext as VarTreeItemModel;
                        // Right mirrors Left: it expands a collapsed row that holds children, and
                        // otherwise moves focus one cell right.
                        if (cellModel.IsItemsHolder && !cellModel.IsExpanded) {
                            VisualTreeHelper.GetParent<VarTreeItem>(this).ExpandCollapse();
                        } else {
                            model.LockBringIntoView = false;
                            MoveFocus(new TraversalRequest(FocusNavigationDirection.Right));
                            model.LockBringIntoView = true;
                        }
                        #endregion
                        break;
                    case Key.Down:
                        #region Уходим в нижнюю ячейку
                        e.Handled = true;
                        // Получаем нижележащую строку
                        MoveFocus(new TraversalRequest(FocusNavigationDirection.Down));
                        // Пытаемся определить первый ли эрлемент сейчас в фокусе
                        childElement = Keyboard.FocusedElement as FrameworkElement;
                        // Если нижележащей строки не существует, то не пытаемся даже определить
                        if (childElement != null) {
                            // Пока трансформация в координаты скроллвьювера возможна, скроллим до тех пор, пока не станет видно
                            while (childElement.TransformToAncestor(varTree.Scroll).TryTransform(new Point(0, childElement.ActualHeight), out childOffset) && childOffset.Y > varTree.Scroll.ActualHeight) {
                                // Here the bottom edge is tested. For example, an element whose
                                // bottom maps to Y 530 in a 500-high viewport triggers LineDown
                                // and UpdateLayout until its bottom is at 500 or less.
                                varTree.Scroll.LineDown();
                                varTree.Scroll.UpdateLayout();
                            }
                        }
                        #endregion
                        break;
                    case Key.Delete:
                        // Обработаем кнопку удаление на уровне TextBoxElementary
                        base.OnPreviewKeyDown(e);
                        break;
                    default:
                        // Any key other than Ctrl, Alt, Shift or Escape switches to edit mode
                        // before the base handler sees it. The text the key produces then goes
                        // into a box already in edit mode, with its text selected by
                        // EnterEditMode.
                        if (e.Key != Key.LeftCtrl && e.Key != Key.RightCtrl &&
                            e.Key != Key.LeftAlt && e.Key != Key.RightAlt &&
                            e.Key != Key.LeftShift && e.Key != Key.RightShift &&
                            e.Key != Key.Escape) {
                            EnterEditMode();
                        }
                        base.OnPreviewKeyDown(e);
                        break;
                }
            }
        }
        /// <summary>
        /// Обработчик события нажатия клавиш
        /// </summary>
        /// <param name="e"></param>
        protected override void OnKeyDown(KeyEventArgs e) {
            // This runs after OnPreviewKeyDown, so a key arriving here outside edit mode may
            // already have switched edit mode on there.
            switch (e.Key) {
                case Key.F2:
                    e.Handled = true;
                    EnterEditMode();
                    break;
                case Key.Return:
                    e.Handled = true;
                    QuitEditMode(true);
                    break;
                case Key.Escape:
                    // Escape is marked handled only when an edit was in progress; outside edit
                    // mode it stays unhandled for ancestor handlers.
                    e.Handled = IsInEditMode;
                    QuitEditMode(false);
                    break;
                case Key.Add:
                    e.Handled = true;
                    // Numpad plus and minus are marked handled and turned into a TextInput event
                    // raised on this box, carrying "+" or "-".
                    RaiseEvent(new TextCompositionEventArgs(
                        InputManager.Current.PrimaryKeyboardDevice,
                        new TextComposition(InputManager.Current, this, "+")) {
                        RoutedEvent = TextCompositionManager.TextInputEvent
                    });
                    break;
                case Key.Subtract:
                    e.Handled = true;
                    RaiseEvent(new TextCompositionEventArgs(
                        InputManager.Current.PrimaryKeyboardDevice,
                        new TextComposition(InputManager.Current, this, "-")) {
                        RoutedEvent = TextCompositionManager.TextInputEvent
                    });
                    break;
                default:
                    base.OnKeyDown(e);
                    break;
            }
        }
        #endregion
        #region Обработка мышиного ввода
        /// <summary>
        /// Обработчик предварительной обработки нажатия левой кнопки мыши
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e) {
            base.OnPreviewMouseLeftButtonDown(e);
            // Clicks on a detached container are ignored. On a caption row a press toggles the
            // row; on any other cell the press focuses the box and enters edit mode only if
            // keyboard focus actually landed inside it.
            if (DataContext != BindingOperations.DisconnectedSource) {
                if ((DataContext as VarTreeItemModel).IsCaption) {
                    VisualTreeHelper.GetParent<VarTreeItem>(this).ExpandCollapse();
                } else {
                    if (!IsInEditMode) {
                        Keyboard.Focus(this);
                        if (IsKeyboardFocusWithin) {
                            EnterEditMode();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Обработчик двойного нажатия левой кнопкой мыши
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseDoubleClick(MouseButtonEventArgs e) {
            base.OnMouseDoubleClick(e);
            // CurrentSelectedColumn holds the column stored when the cell got keyboard focus; only
            // the Deviation column raises ToleranceInvocationEvent.
            VarTreeItem varTreeItem = VisualTreeHelper.GetParent<VarTreeItem>(this);
            if (varTreeItem != null && varTreeItem.DataContext != BindingOperations.DisconnectedSource) {
                VarTreeModel varTreeModel = varTreeItem.VarTreeInstance.DataContext as VarTreeModel;
                if (varTreeModel.CurrentSelectedColumn == VarHeaderEnum.Deviation) {
                    RaiseEvent(new VarTreeColumnEventArgs(VarTreeItem.ToleranceInvocationEvent, varTreeItem.DataContext as VarTreeItemModel, varTreeModel.CurrentSelectedColumn));
                }
            }
        }
        #endregion
        #region Контекстное меню
        /// <summary>
        /// The context menu opens only while editing; outside edit mode the opening is marked
        /// handled, so the menu does not appear.
        /// </summary>
        protected override void OnContextMenuOpening(ContextMenuEventArgs e) {
            if (IsInEditMode) {
                base.OnContextMenuOpening(e);
            } else {
                e.Handled = true;
            }
        }
        #endregion
        #region Методы отвечающие за управление режимом редактирования
        /// <summary>
        /// Returns true only when it switched edit mode on; a read-only box, or one already
        /// editing, returns false and changes nothing.
        /// </summary>
        internal bool EnterEditMode() {
            if (!IsReadOnly && !IsInEditMode) {
                IsInEditMode = true;
                VarTreeItemModel model = DataContext as VarTreeItemModel;
                // A custom selection requested by the model is used once and its flag cleared, so
                // the next entry into edit mode falls back to SelectAll.
                if (model.IsNeedCustomSelectionOnEnterEdit) {
                    Select(model.SelectionStartOnEnterEdit, model.SelectionLengthOnEnterEdit);
                    model.IsNeedCustomSelectionOnEnterEdit = false;
                } else {
                    SelectAll();
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Does nothing outside edit mode. The flag is cleared before the event is raised, so
        /// handlers see IsInEditMode as false and any nested call from a handler does nothing.
        /// </summary>
        private void QuitEditMode(bool commit) {
            if (IsInEditMode) {
                IsInEditMode = false;
                if (commit) {
                    if (EditCommitted != null) {
                        EditCommitted(new CellTextBoxEventArgs(this));
                    }
                } else {
                    if (EditRejected != null) {
                        EditRejected(new CellTextBoxEventArgs(this));
                    }
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// Carries the box whose edit ended to EditCommitted and EditRejected handlers.
    /// </summary>
    internal class CellTextBoxEventArgs: EventArgs {
        private CellTextBox _tb;
        public CellTextBoxEventArgs(CellTextBox tb) {
            _tb = tb;
        }

        public CellTextBox CellTextBoxInstance {
            get { return _tb; }
        }
    }
}
