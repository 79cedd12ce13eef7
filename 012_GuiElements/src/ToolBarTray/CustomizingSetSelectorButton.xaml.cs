/*
 * Implements a toolbar-set selector button that can be renamed in place, opens a context menu of
 * set commands, starts drag-and-drop reordering and opens an icon list after a press-and-hold on
 * its icon. _model is re-read from DataContext on every change. OnApplyTemplate fetches the
 * template parts, and most of the other methods then use them without null checks, so the template
 * must supply them. Routed command handlers are attached to the context menu and icon popup in
 * OnLoaded and detached in OnUnloaded. Each edit goes through an undo operation: it is added to
 * UndoStack, AddUndo is called, the ResourcesManager change is applied, and then AddRedo is
 * called.
 */
using GuiElements.Common;
using GuiElements.Commands;
using GuiElements.Common.Models;
using GuiElements.GuiSettings;
using GuiElements.ToolBarTray.Model;
using GuiElements.UIControls;
using GuiElements.UICustomization;
using GuiElements.Utils;
using GuiResources;
using GuiUtils;
using GuiUtils.Test;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using MenuItem = GuiElements.Common.Models.MenuItem;

namespace GuiElements.ToolBarTray
{
    /// <summary> Кнопка переключения наборам панели инструментов на панели адаптивного контейнера </summary>
    internal partial class CustomizingSetSelectorButton : ToolButton, ITestDragDropProvider
    {
        /// <summary> Модель </summary>
        private CustomizingSetSelectorButtonModel _model;
        /// <summary> Заголовок </summary>
        private TwoLineTextBlock _header;
        /// <summary> Заголовок, редактируемый </summary>
        private TextBoxElementary _headerEditor;
        /// <summary> Список иконок </summary>
        private PopupEmbedded _iconPopup;
        /// <summary> Таймер, отвечающий за отображение всплывающего списка иконок </summary>
        private DispatcherTimer _iconPopupTimer;
        /// <summary> Обработчик команды контекстного меню </summary>
        private RoutedEventHandler _menuExecutedHandler;
        /// <summary> Обработчик наличия команды контекстного меню </summary>
        private RoutedEventHandler _menuCanExecutedHandler;


        /// <summary> Признак того, что данный набор панели инструментов скрыт </summary>
        public static readonly DependencyProperty IsHiddenSetProperty =
            DependencyProperty.Register("IsHiddenSet", typeof(bool), typeof(CustomizingSetSelectorButton), new FrameworkPropertyMetadata(false));
        /// <summary> Является ли кнопка реальной целью при drag and drop инструмента из палитры </summary>
        public static readonly DependencyProperty IsDragDropHighlightProperty =
            DependencyProperty.Register("IsDragDropHighlight", typeof(bool), typeof(CustomizingSetSelectorButton), new FrameworkPropertyMetadata(false));
        /// <summary> Является ли кнопка целью, на которую запрещен перенос </summary>
        public static readonly DependencyProperty IsDropForbiddenHighlightProperty =
            DependencyProperty.Register("IsDropForbiddenHighlight", typeof(bool), typeof(CustomizingSetSelectorButton), new FrameworkPropertyMetadata(false));


        /// <summary> Признак того, что данный набор панели инструментов скрыт </summary>
        public bool IsHiddenSet
        {
            get { return (bool)GetValue(IsHiddenSetProperty); }
            set { SetValue(IsHiddenSetProperty, value); }
        }
        /// <summary> Является ли кнопка реальной целью при drag and drop инструмента из палитры </summary>
        public bool IsDragDropHighlight
        {
            // Setting this property reaches DragDropHighlight through OnPropertyChanged, so
            // assigning it adds or removes the adorner once the button is loaded.
            get { return (bool)GetValue(IsDragDropHighlightProperty); }
            set { SetValue(IsDragDropHighlightProperty, value); }
        }
        /// <summary> Является ли кнопка целью, на которую запрещен перерост </summary>
        public bool IsDropForbiddenHighlight
        {
            get { return (bool)GetValue(IsDropForbiddenHighlightProperty); }
            set { SetValue(IsDropForbiddenHighlightProperty, value); }
        }


        /// <summary> Контекстное меню </summary>
        private ContextMenuControl _contextMenuControl = new ContextMenuControl();


        /// <summary> Конструктор </summary>
        public CustomizingSetSelectorButton()
        {
            InitializeComponent();
            // The handlers are kept in fields so that OnLoaded adds, and OnUnloaded removes, the
            // same delegate instances.
            _menuExecutedHandler = MenuCommandExecuted;
            _menuCanExecutedHandler = MenuCommandCanExecute;
            _iconPopupTimer = new DispatcherTimer();
            // The indexer returns null for a missing key, and unboxing null to TimeSpan throws, so
            // this resource must exist and must be a TimeSpan.
            _iconPopupTimer.Interval = (System.TimeSpan)System.Windows.Application.Current.Resources["ToolSplitButtonPopupInterval"];
            _iconPopupTimer.Tick += IconPopupTimer_Tick;
            // Loaded and Unloaded can fire more than once, for example when the button is
            // re-parented, so handler attachment follows each load/unload pair rather than the
            // constructor.
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
        }


        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The 'as' casts leave a field null when a part is missing or of another type; only
            // the editor and popup are checked here.
            _header = GetTemplateChild("PART_Header") as TwoLineTextBlock;
            _headerEditor = GetTemplateChild("PART_HeaderEditor") as TextBoxElementary;
            _iconPopup = GetTemplateChild("PART_Popup") as PopupEmbedded;
            if (_headerEditor != null)
            {
                // Losing keyboard focus commits the edit, subject to the checks in
                // HeaderEditor_PreviewLostKeyboardFocus.
                _headerEditor.LostKeyboardFocus += HeaderEditor_PreviewLostKeyboardFocus;
            }
            if (_iconPopup != null)
            {
                // WPF tries the returned placements in order and uses the first one that fits on
                // screen.
                _iconPopup.CustomPopupPlacementCallback = DeterminePopupLocation;
                _iconPopup.Opened += IconsPopup_Opened;
            }
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property == DataContextProperty)
            {
                // _model becomes null when the new DataContext is not a
                // CustomizingSetSelectorButtonModel.
                _model = DataContext as CustomizingSetSelectorButtonModel;
            }
            else if (e.Property == IsDragDropHighlightProperty)
            {
                // Both highlight properties lead to the same method, which reads both values and
                // decides which adorner, if any, to show.
                DragDropHighlight();
            }
            else if (e.Property == IsDropForbiddenHighlightProperty)
            {
                DragDropHighlight();
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            switch(e.Key)
            {
                case Key.Escape:
                    // Escape closes the editor without saving. Marking the key handled keeps it
                    // from reaching parent elements while editing.
                    if (_headerEditor.Visibility == Visibility.Visible)
                    {
                        EndEditHeader(false);
                        e.Handled = true;
                    }
                    break;
                case Key.Return:
                    if (_headerEditor.Visibility == Visibility.Visible)
                    {
                        // Return commits the trimmed text through EndEditHeader(true).
                        EndEditHeader(true);
                        e.Handled = true;
                    }
                    break;
                case Key.F2:
                    // F2 starts an edit only when the header is showing and the editor is
                    // collapsed. BeginEditHeader then also requires the set to be custom.
                    if ((_header.Visibility == Visibility.Visible) && (_headerEditor.Visibility == Visibility.Collapsed))
                    {
                        BeginEditHeader();
                        e.Handled = true;
                    }
                    break;
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            // A drag is considered only while the left button is down, this button holds mouse
            // capture and the set is not hidden. IconPopupTimer_Tick releases capture, which turns
            // this path off once the icon popup opens.
            if ((e.LeftButton == MouseButtonState.Pressed) && (Mouse.Captured == this) && (_model.IsHiddenSet == false))
            {
                if (FeedbackDrag.DetermineStartDrag(e, this))
                {
                    // Stopping the timer keeps the icon popup from opening in the middle of a
                    // drag.
                    _iconPopupTimer.Stop();
                    SetSelectorModel smodel = VisualTreeHelper.GetParent<CustomizingSetSelector>(this)?.DataContext as SetSelectorModel;
                    if (smodel != null)
                    {
                        // NewIndex and OldIndex both start at the button's current position in the
                        // parent selector. IndexOf gives -1 if the model is not in Items.
                        int index = smodel.Items.IndexOf(_model);
                        FeedbackDrag.DragDropData = new SetSelectorButtonDragData(_model) { NewIndex = index, OldIndex = index };
                        // The layout manager is null when the window does not implement IWindow;
                        // that null is passed on to Decouple as is.
                        var state = (System.Windows.Window.GetWindow(this) as IWindow)?.WindowLayoutManager;
                        DragDropDecoupler.Decouple(state, this.DataContext as BaseModel);
                    }
                }
            }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            // Releasing the button clears any pending drag and stops the timer, so a short click
            // never opens the icon popup.
            FeedbackDrag.Reset();
            _iconPopupTimer.Stop();
        }

        protected override void OnContextMenuOpening(ContextMenuEventArgs e)
        {
            base.OnContextMenuOpening(e);
            var window = System.Windows.Window.GetWindow(this);
            // The direct cast throws if the hosting window is not an IWindow. The document type
            // selects the ribbon selector position used to build the menu.
            string docType = ((IWindow)window).WindowLayoutManager.CurrentDataContext.BaseDocType;
            SetSelectorPositionEnum rpos = ResourcesManager.ResourcesData.GetRibbonSelectorPosition(docType);
            var list = new List<MenuItem>();
            // The model fills the list to suit the selector position; the button does not choose
            // the menu items itself.
            _model.InflateContextMenu(list, rpos);
            // An empty list clears ContextMenu, so no menu appears for this button.
            if (list.Count > 0)
            {
                window.Focus();
                _contextMenuControl.ItemsSource = list;
                this.ContextMenu = _contextMenuControl;
                // In test mode each item gets a UID built from "MenuItem_" and its Command, so
                // tests can locate menu entries.
                if (ProductInfo.IsTestMode)
                {
                    foreach (MenuItem item in list)
                    {
                        item.ItemUid = "MenuItem_" + item.Command;
                    }
                }
            }
            else
            {
                this.ContextMenu = null;
            }
        }


        /// <summary> Loaded event handler </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // The icon popup receives both command events; the CanExecute handler is what marks
            // the current icon as checked.
            _contextMenuControl.AddHandler(Property.CommandExecutedEvent, _menuExecutedHandler);
            _iconPopup.AddHandler(Property.CommandExecutedEvent, _menuExecutedHandler);
            _iconPopup.AddHandler(Property.CommandCanExecuteEvent, _menuCanExecutedHandler);
            // DragDropHighlight does nothing before the button is loaded, so highlight values set
            // earlier are applied here.
            DragDropHighlight();
            // A checked (selected) set takes keyboard focus, so F2, Return and Escape reach
            // OnKeyDown without a click.
            if ((_model != null) && _model.IsChecked)
            {
                Keyboard.Focus(this);
            }
        }

        /// <summary> Вычисляет, где должен располагаться всплывающий список иконок - сверху или снизу от привязанного окна </summary>
        protected virtual CustomPopupPlacement[] DeterminePopupLocation(Size popupSize, Size targetSize, Point offset)
        {
            // The first candidate puts the popup's top edge at the target's bottom edge, so the
            // popup sits below the button.
            var topPlacement = new CustomPopupPlacement(new Point(0, targetSize.Height), PopupPrimaryAxis.Vertical);
            // The fallback puts the popup above the target, with 5 units of overlap. For example,
            // a 200-high popup gets a Y offset of -195.
            var bottomPlacement = new CustomPopupPlacement(new Point(0, -popupSize.Height + 5), PopupPrimaryAxis.Vertical);
            return new CustomPopupPlacement[] { topPlacement, bottomPlacement };
        }

        /// <summary> Unloaded event handler </summary>
        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            _contextMenuControl.RemoveHandler(Property.CommandExecutedEvent, _menuExecutedHandler);
            _iconPopup.RemoveHandler(Property.CommandExecutedEvent, _menuExecutedHandler);
            _iconPopup.RemoveHandler(Property.CommandCanExecuteEvent, _menuCanExecutedHandler);
        }

        /// <summary> Связанное поле ввода потеряло фокус ввода </summary>
        private void HeaderEditor_PreviewLostKeyboardFocus(object sender, RoutedEventArgs e)
        {
            // The edit is committed only when the editor's own context menu is closed and focus
            // has left the editor and all its children. Opening that menu, or moving focus inside
            // the editor, keeps editing active.
            if ((_headerEditor?.ContextMenu?.IsOpen == false) && (_headerEditor.IsKeyboardFocusWithin == false))
            {
                EndEditHeader(true);
            }
        }

        /// <summary> Начинает редактирование заголовка кнопки набора панели инструментов </summary>
        private void BeginEditHeader()
        {
            // Only custom toolbar sets, looked up by SetId, can be renamed; otherwise F2 and menu
            // command 3 do nothing.
            ToolBarSetDescription sdescr = ResourcesManager.ResourcesData.GetToolBarSet(_model.SetId);
            if ((sdescr != null) && sdescr.IsСustom)
            {
                //Случай, когда редактируется уже отредактированный не один раз заголовок пользовательского набора, приводит к 
                //дублированию операций изменения заголовка. Однако считаем, что это не надо исправлять, т.к. если заголовок изменить 
                //туда-сюда, то состояние будет таким, как и ожидалось - заголовок будет тот же.
                if (ProductInfo.IsTestMode)
                {
                    // In test mode a trailing "|" marks the button's Uid while editing, so "Btn"
                    // becomes "Btn|". EndEditHeader trims it back.
                    this.Uid += "|";
                }
                _header.Visibility = System.Windows.Visibility.Collapsed;
                _headerEditor.Visibility = System.Windows.Visibility.Visible;
                // The editor starts from the current Header. A non-string Header gives null text.
                _headerEditor.Text = Header as string;
                _headerEditor.Focus();
                // Selecting all means the first keystroke replaces the old title.
                _headerEditor.SelectAll();
            }
        }

        /// <summary> Заканчивает редактирование заголовка кнопки набора панели инструментов </summary>
        private void EndEditHeader(bool save)
        {
            // The visibility guard makes repeated calls harmless. After Return hides the editor,
            // the focus-loss call that follows finds it collapsed and does not save a second time.
            if (_headerEditor.Visibility == System.Windows.Visibility.Visible)
            {
                if (ProductInfo.IsTestMode)
                {
                    // TrimEnd removes every trailing "|", so nested BeginEditHeader calls still
                    // restore the plain Uid.
                    this.Uid = this.Uid.TrimEnd('|');
                }
                _headerEditor.Visibility = System.Windows.Visibility.Collapsed;
                _header.Visibility = System.Windows.Visibility.Visible;
                // A title that is empty or only whitespace is discarded. The editor still closes
                // and the old header stays.
                string title = _headerEditor.Text.Trim();
                if (save && (string.IsNullOrEmpty(title) == false))
                {
                    var state = System.Windows.Window.GetWindow(this) as IWindow;
                    // AddUndo is called before the header change and AddRedo after it, so the
                    // operation brackets the ResourcesManager call.
                    ToolBarSetHeaderChangedOperation op = new ToolBarSetHeaderChangedOperation(_model.SetId, state.WindowLayoutManager);
                    UndoStack.Add(op);
                    op.AddUndo();
                    ResourcesManager.Customizing_ToolBarSetChangeHeader(_model.SetId, title);
                    op.AddRedo();
                }
            }
        }

        /// <summary> Обработчик выполнения пункта контекстного меню </summary>
        private void MenuCommandExecuted(object sender, System.Windows.RoutedEventArgs e)
        {
            // Only events raised by menu items whose DataContext is a model MenuItem are handled;
            // all others pass through.
            var item = (e.OriginalSource as System.Windows.Controls.MenuItem)?.DataContext as MenuItem;
            if (item != null)
            {
                CommandParams icommand = item.Command;
                // SParam selects the command group and, within this group, WParam selects the
                // action.
                if (icommand.SParam == ApplicationCommands.UILayerCommands.CMUN_CUSTOMIZING_TOOLBAR_SET)
                {
                    var state = System.Windows.Window.GetWindow(this) as IWindow;
                    string rid = _model.RibbonId;
                    string setId = _model.SetId;
                    // Case 0 reads sdescr.Id, so removal relies on this lookup finding the set.
                    ToolBarSetDescription sdescr = ResourcesManager.ResourcesData.GetToolBarSet(setId);
                    switch (icommand.WParam)
                    {
                        case 0: //Remove
                            RemoveToolBarSetOperation roperation = new RemoveToolBarSetOperation(rid, sdescr.Id, state.WindowLayoutManager);
                            UndoStack.Add(roperation);
                            roperation.AddUndo();
                            ResourcesManager.Customizing_RemoveToolBarSet(rid, setId, true);
                            roperation.AddRedo();
                            break;
                        case 1: //Change icon
                            ToolBarSetIconChangedOperation ioperation = new ToolBarSetIconChangedOperation(setId, state.WindowLayoutManager);
                            UndoStack.Add(ioperation);
                            ioperation.AddUndo();
                            // OParam carries the chosen icon symbol. MenuCommandCanExecute
                            // compares the same value to mark the current icon.
                            ResourcesManager.Customizing_ToolBarSetChangeIcon(setId, (string)icommand.OParam);
                            ioperation.AddRedo();
                            break;
                        case 2: //Show/Hide set
                            ToolBarSetVisibilityChangedOperation voperation = new ToolBarSetVisibilityChangedOperation(rid, setId, state.WindowLayoutManager);
                            UndoStack.Add(voperation);
                            voperation.AddUndo();
                            // The visibility call is always made with true, whatever the set's
                            // current state.
                            ResourcesManager.Customizing_ToolBarSetVisibility(rid, setId, true);
                            voperation.AddRedo();
                            break;
                        case 3:
                            BeginEditHeader();
                            break;
                    }
                    // Every WParam in this group is marked handled, including values that match no
                    // case.
                    e.Handled = true;
                }
                else if (icommand.SParam == ApplicationCommands.UILayerCommands.CMUN_TRAY_ROWS)
                {
                    // Tray-row commands go to the nearest ShrinkableTray ancestor. Without one
                    // nothing runs, but the event is still marked handled.
                    VisualTreeHelper.GetParent<ShrinkableTray>(this)?.ContextMenu_CommandExecuted(icommand);
                    e.Handled = true;
                }
                else if (icommand.SParam == ApplicationCommands.UILayerCommands.CMUN_SET_SELECTOR_POSITION)
                {
                    var state = System.Windows.Window.GetWindow(this) as IWindow;
                    // Selector-position commands are passed on together with the window's layout
                    // manager.
                    UICustomization.UICustomization.CommandExecuted(icommand, state.WindowLayoutManager);
                    e.Handled = true;
                }
            }
        }

        /// <summary> Обработчик наличия команд контекстного меню </summary>
        private void MenuCommandCanExecute(object sender, System.Windows.RoutedEventArgs e)
        {
            var item = (e.OriginalSource as System.Windows.Controls.MenuItem)?.DataContext as MenuItem;
            if (item != null)
            {
                CommandParams icommand = item.Command;
                if (icommand.SParam == ApplicationCommands.UILayerCommands.CMUN_CUSTOMIZING_TOOLBAR_SET)
                {
                    // Only icon-change items (WParam 1) get a checked state.
                    if (icommand.WParam == 1)
                    {
                        // For example, an item whose OParam equals _model.IconSymbol is checked,
                        // and every other icon item is unchecked.
                        item.IsChecked = ((string)icommand.OParam == _model.IconSymbol);
                    }
                }
            }
        }

        /// <summary> Включает/отключает подсветку Drag&Drop  </summary>
        private void DragDropHighlight()
        {
            // Before loading, changes are ignored; OnLoaded calls this method again.
            if (this.IsLoaded == true)
            {
                // When both flags are true, the allowed-drop highlight wins over the forbidden
                // one.
                if (IsDragDropHighlight == true)
                {
                    var border = new AdornerColoredBorder(this);
                    // Brushes missing from the resources become null through the 'as' casts.
                    border.SubstrateBrush = System.Windows.Application.Current.Resources["AnyPanelBckgndBrush"] as System.Windows.Media.SolidColorBrush;
                    border.BackgroundBrush = System.Windows.Application.Current.Resources["TreeFocusedBkgndHvrBrush"] as System.Windows.Media.SolidColorBrush;
                    border.BorderBrush = System.Windows.Application.Current.Resources["InputBorderFocusedBrush"] as System.Windows.Media.SolidColorBrush;
                    border.BorderThickness = 1.0;
                    Property.AddAdorner(this, border);
                }
                else if (IsDropForbiddenHighlight == true)
                {
                    // The forbidden-drop border uses the error background and border brushes.
                    var border = new AdornerColoredBorder(this);
                    border.SubstrateBrush = System.Windows.Application.Current.Resources["AnyPanelBckgndBrush"] as System.Windows.Media.SolidColorBrush;
                    border.BackgroundBrush = System.Windows.Application.Current.Resources["PopupErrorBckgndBrush"] as System.Windows.Media.SolidColorBrush;
                    border.BorderBrush = System.Windows.Application.Current.Resources["TextBoxErrorBorderBrush"] as System.Windows.Media.SolidColorBrush;
                    border.BorderThickness = 1.0;
                    Property.AddAdorner(this, border);
                }
                else
                {
                    // With both flags false, any coloured-border adorner is removed.
                    Property.RemoveAdorner(this, AdornerKind.ColoredBorder);
                }
            }
        }

        /// <summary> Нажата кнопка мыши на иконке кнопки </summary>
        private void OnIconMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The press-and-hold timer starts only if there are icons to offer.
            if (_model.IconsList.Count > 0)
            {
                _iconPopupTimer.Start();
            }
        }

        /// <summary> Отпущена кнопка мыши на иконке кнопки </summary>
        private void OnIconMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Releasing before the interval elapses stops the timer, so the popup opens only after
            // a hold.
            _iconPopupTimer.Stop();
        }

        /// <summary> Таймер отображения всплывающего списка иконок </summary>
        private void IconPopupTimer_Tick(object sender, System.EventArgs e)
        {
            // Stopping first makes each press yield at most one tick.
            _iconPopupTimer.Stop();
            // The popup opens only if the pointer is still over the button. Releasing capture and
            // resetting the drag makes the OnMouseMove drag condition fail while the popup is
            // shown.
            if (this.IsMouseOverThis())
            {
                this.ReleaseMouseCapture();
                FeedbackDrag.Reset();
                _iconPopup.IsOpen = true;
            }
        }

        /// <summary> Всплывающий список открыт </summary>
        private void IconsPopup_Opened(object sender, System.EventArgs e)
        {
            // Each menu item in the popup's list takes its monochrome flag from the ShrinkableTray
            // attached value read on the popup.
            var listOfItems = VisualTreeHelper.GetChild<ListOfMenuItems>(_iconPopup.Content as FrameworkElement);
            if (listOfItems != null)
            {
                foreach (MenuItem mitem in listOfItems.ItemsSource)
                {
                    mitem.IsMonochrome = ShrinkableTray.GetIsMonochrome(_iconPopup);
                }
            }
        }


        /// <summary> Подготавливает для перетаскивания drag and drop - для целей тестирования </summary>
        public void PrepareTestDragDropData()
        {
            // Sets up the same drag data and decoupling as OnMouseMove, without the gesture,
            // capture and hidden-set checks.
            SetSelectorModel smodel = VisualTreeHelper.GetParent<CustomizingSetSelector>(this)?.DataContext as SetSelectorModel;
            if (smodel != null)
            {
                int index = smodel.Items.IndexOf(_model);
                FeedbackDrag.DragDropData = new SetSelectorButtonDragData(_model) { NewIndex = index, OldIndex = index };
                var state = (System.Windows.Window.GetWindow(this) as IWindow)?.WindowLayoutManager;
                DragDropDecoupler.Decouple(state, this.DataContext as BaseModel);
            }
        }

        /// <summary> Элемент переносится с помощью Drag&Drop - сообщение для целей тестирования </summary>
        public void DragMoving(System.Windows.Point movingPoint)
        {
        }

        /// <summary> Проверяет возможность помещения элемента в этом месте с помощью Drag&Drop - для целей тестирования </summary>
        public void PreDrop(System.Windows.Point dropPoint)
        {
        }
    }
}
