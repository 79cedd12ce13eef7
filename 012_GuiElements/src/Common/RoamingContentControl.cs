/*
 * Pins a roaming window to a corner, or to a stretched band along the bottom, of the clear
 * workarea, or lets it float freely when Position is Undefined. OnLoaded attaches drag, drop,
 * command and workarea-change handlers. It also reads the saved position from an
 * ILayoutObjectLateral DataContext, builds the position menu and places the window; OnUnloaded
 * detaches the same handlers. A menu choice goes through Menu_CommandExecuted to
 * Menu_PositionCommands, which sets Position, and the Position setter re-checks the menu, moves
 * the window and writes the value back to the layout parameters. Dragging a window through
 * FeedbackDrag and dropping it resets that window's Position to Undefined.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using GuiElements.ApplicationCommands;
using GuiElements.Common.Models;
using GuiElements.Commands;
using GuiElements.Localization.Provider;
using GuiElements.Properties;
using GuiElements.QuickPanel.Model;
using GuiElements.UIControls;
using MenuItem = GuiElements.Common.Models.MenuItem;


namespace GuiElements.Common {
    using Utils = GuiElements.Localization.Provider.Utils;
    internal partial class RoamingContentControl: RoamingWindowChrome, IComponentConnector {
#region DependencyProperty

        /// <summary>
        /// Bindable title text; defaults to an empty string.
        /// </summary>
        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register(
                "Header", 
                typeof(string), 
                typeof(RoamingContentControl), 
                new FrameworkPropertyMetadata(String.Empty));

        public string Header {
            get {
                return (string)GetValue(HeaderProperty);
            }

            set {
                SetValue(HeaderProperty, value);
            }
        }

        /// <summary>
        /// Defaults to Visible.
        /// </summary>
        public static readonly DependencyProperty CloseVisibilityProperty =
            DependencyProperty.Register(
                "CloseVisibility",
                typeof(Visibility),
                typeof(RoamingContentControl),
                new FrameworkPropertyMetadata(Visibility.Visible));

        public Visibility CloseVisibility {
            get {
                return (Visibility)GetValue(CloseVisibilityProperty);
            }

            set {
                SetValue(CloseVisibilityProperty, value);
            }
        }
#endregion

#region Public Properties

        /// <summary>
        /// Invoked by CloseButton_OnClick; when null, the click does nothing.
        /// </summary>
        private Action _closeButtonClick;
        public Action CloseButtonClick {
            get => _closeButtonClick;
            set => _closeButtonClick = value;
        }

        /// <summary>
        /// When false, FillPositionMenu builds no menu and Menu_PositionCommands does nothing.
        /// Workarea changes also stop moving the window, and a left press starts a drag at once.
        /// Set it before Loaded, because the menu is built only in OnLoaded.
        /// </summary>
        private bool _workareaPositioning = true;

        public bool WorkareaPositioning {
            get => _workareaPositioning;
            set => _workareaPositioning = value;
        }

        private RoamingPositionEnum _position;
        public RoamingPositionEnum Position {
            get => _position;

            // _position is assigned before Menu_PositionCommands runs, and that method sets
            // Position back to the same value; the inequality check stops this from recursing and
            // means that re-assigning the current value neither moves the window nor marks the
            // layout dirty.
            set {
                if (_position != value) {
                    _position = value;
                    Menu_PositionCommands(value);
                    CalcPosition();

                    // The parameters are read, changed and assigned back as a whole rather than
                    // edited in place.
                    if (DataContext is ILayoutObjectLateral iLayout) {
                        var param = iLayout.CustomLayoutParameters;
                        param.RoamingPosition = _position;
                        iLayout.CustomLayoutParameters = param;

                        // Changes on a temporary host window are not marked dirty in the layout
                        // manager.
                        if (_hostWindow != null && !_hostWindow.Temporary) {
                            _hostWindow.WindowLayoutManager.SetIsDirty();
                        }
                    }
                }
            }
        }
#endregion

        /// <summary>
        /// Set in OnLoaded; stays null if the control is not inside a RoamingWindow, which disables
        /// placement and dragging.
        /// </summary>
        private RoamingWindow _hostWindow;
        private MenuItem _menuItemLeftTop;
        private MenuItem _menuItemLeftBottom;
        private MenuItem _menuItemRightTop;
        private MenuItem _menuItemRightBottom;
        /// <summary>
        /// Kept so that OnUnloaded removes the same delegate that OnLoaded added.
        /// </summary>
        private RoutedEventHandler _commandExecuted;

        public RoamingContentControl() {
            this.InitializeComponent();
            this.Loaded += OnLoaded;
            this.Unloaded += OnUnloaded;
        }

        /// <summary>
        /// Runs once per Loaded event; the base version only builds the position menu.
        /// </summary>
        protected virtual void FillMenu() {
            FillPositionMenu();
        }
        private void OnLoaded(object sender, RoutedEventArgs e) {
            // Windows without transparency get a single-border style.
            var window = (IWindow)Window.GetWindow(this);
            if (!(window as RoamingWindow).AllowsTransparency) {
                (window as RoamingWindow).WindowStyle = WindowStyle.SingleBorderWindow;
            }

            FeedbackDrag.Drop += FeedbackDrag_Drop;
            _dragWidget.MouseLeftButtonDown += DragWidget_MouseLeftButtonDown;
            _dragWidget.MouseMove += DragWidget_MouseMove;

            _commandExecuted = Menu_CommandExecuted;
            this.AddHandler(Property.CommandExecutedEvent, _commandExecuted);

            // Fetched before Position is restored below, so that the setter can already place the
            // window and mark the layout dirty.
            _hostWindow = Window.GetWindow(this) as RoamingWindow;
            GuiCommands.BindOnClearWorkareaChanged(OnClearWorkareaChanged);

            if (_hostWindow != null)
                _hostWindow.WindowLayoutManager.WorkAreaGeometryChanged += OnWorkAreaGeometryChanged;

            // At this point the menu items do not exist yet, so the setter's Menu_PositionCommands
            // call does nothing. For that reason FillMenu, Menu_PositionCommands and CalcPosition
            // run again after the menu is built.
            if (DataContext is ILayoutObjectLateral subject) {
                Position = subject.CustomLayoutParameters.RoamingPosition;
                _layoutObjectId = subject.LayoutObjectID;
            }

            FillMenu();
            Menu_PositionCommands(Position);
            CalcPosition();
        }
        private string _layoutObjectId;

        /// <summary>
        /// Undoes every subscription made in OnLoaded; _hostWindow itself is left set.
        /// </summary>
        private void OnUnloaded(object sender, RoutedEventArgs e) {
            FeedbackDrag.Drop -= FeedbackDrag_Drop;
            _dragWidget.MouseLeftButtonDown -= DragWidget_MouseLeftButtonDown;
            _dragWidget.MouseMove -= DragWidget_MouseMove;

            GuiCommands.UnbindOnClearWorkareaChanged(OnClearWorkareaChanged);

            if (_hostWindow != null)
                _hostWindow.WindowLayoutManager.WorkAreaGeometryChanged -= OnWorkAreaGeometryChanged;

            if (_commandExecuted != null)
                this.RemoveHandler(Property.CommandExecutedEvent, _commandExecuted);
        }

        private void FillPositionMenu() {
            // Each item carries its position value in its command, and Menu_CommandExecuted later
            // reads the position back from the command's WParam.
            if (WorkareaPositioning) {
                _menuItemLeftTop = new MenuItem {
                    Command = new WpfCommandParams((uint)RoamingPositionEnum.LeftTop),
                    Text = Utils.LocText(GuiElements.Properties.Resources.String_LeftTop),
                    CheckStyle = MenuItemStyleEnum.RadioButton
                };

                _menuItemLeftBottom = new MenuItem {
                    Command = new WpfCommandParams((uint)RoamingPositionEnum.LeftBottom),
                    Text = Utils.LocText(GuiElements.Properties.Resources.String_LeftBottom),
                    CheckStyle = MenuItemStyleEnum.RadioButton
                };

                _menuItemRightTop = new MenuItem {
                    Command = new WpfCommandParams((uint)RoamingPositionEnum.RightTop),
                    Text = Utils.LocText(GuiElements.Properties.Resources.String_RightTop),
                    CheckStyle = MenuItemStyleEnum.RadioButton
                };

                _menuItemRightBottom = new MenuItem {
                    Command = new WpfCommandParams((uint)RoamingPositionEnum.RightBottom),
                    Text = Utils.LocText(GuiElements.Properties.Resources.String_RightBottom),
                    CheckStyle = MenuItemStyleEnum.RadioButton
                };

                QuickPanelMenuButtonModel quickMenuButtonModel = new QuickPanelMenuButtonModel();
                quickMenuButtonModel.Add(_menuItemLeftTop);
                quickMenuButtonModel.Add(_menuItemLeftBottom);
                quickMenuButtonModel.Add(_menuItemRightTop);
                quickMenuButtonModel.Add(_menuItemRightBottom);

                // The menu button is shown only in workarea-positioning mode.
                _listOfMenuItems.DataContext = quickMenuButtonModel.MenuItems;
                _menuButton.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// A floating window (positioning off or Undefined) starts dragging as soon as the button
        /// is pressed. A pinned window waits for DetermineStartDrag during movement, so a plain
        /// click does not unpin it.
        /// </summary>
        private void DragWidget_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            if (!WorkareaPositioning || Position == RoamingPositionEnum.Undefined)
                BeginWndDrag();
        }

        private void DragWidget_MouseMove(object sender, MouseEventArgs e) {
            if (WorkareaPositioning && Position != RoamingPositionEnum.Undefined && FeedbackDrag.DetermineStartDrag(e, _dragWidget))
                BeginWndDrag();
        }

        /// <summary>
        /// FeedbackDrag.Lock and IsCaptured keep a second drag from starting while one is in
        /// progress. The window is registered on FeedbackDrag before the lock is taken.
        /// </summary>
        private void BeginWndDrag() {
            if (!FeedbackDrag.Lock
                && _hostWindow != null
                && !_hostWindow.IsCaptured) {
                FeedbackDrag.RoamingWindow = _hostWindow;
                _hostWindow.IsCaptured = true;
                FeedbackDrag.Lock = true;
            }
        }

        /// <summary>
        /// Drop is shared by every loaded instance. Comparing the dragged window content's
        /// LayoutObjectID with this control's id makes sure that only the dragged control becomes
        /// Undefined, which means floating.
        /// </summary>
        private void FeedbackDrag_Drop(Point cursorScreenCoordinates) {
            if (FeedbackDrag.RoamingWindow != null) {
                var viewModel = ((FrameworkElement)((ContentControl)FeedbackDrag.RoamingWindow).Content).DataContext as ILayoutObjectLateral;
                if (viewModel != null && viewModel.LayoutObjectID == _layoutObjectId) {
                    Position = RoamingPositionEnum.Undefined;
                }
            }
        }

        private void CloseButton_OnClick(object sender, RoutedEventArgs e) {
            CloseButtonClick?.Invoke();
        }

        /// <summary>
        /// Only WPF-targeted menu commands whose WParam names a placement are handled.
        /// BottomStratched is accepted here even though no menu item produces it. Unchecking
        /// _menuButton follows every accepted choice.
        /// </summary>
        private void Menu_CommandExecuted(object sender, RoutedEventArgs e) {
            if (e.OriginalSource is System.Windows.Controls.MenuItem mi) {
                if (mi.DataContext is GuiElements.Common.Models.MenuItem gemi) {
                    if (gemi != default(GuiElements.Common.Models.MenuItem) && gemi.Command.MessageTargetType == MessageTargetEnum.wpf) {
                        var pos = (RoamingPositionEnum)(int)gemi.Command.WParam;
                        if (pos == RoamingPositionEnum.LeftTop || pos == RoamingPositionEnum.LeftBottom || pos == RoamingPositionEnum.RightTop || pos == RoamingPositionEnum.RightBottom || pos == RoamingPositionEnum.BottomStratched) {
                            e.Handled = true;
                            _menuButton.IsChecked = false;
                            Menu_PositionCommands(pos);
                        }
                    }
                }
            }            
        }

        /// <summary>
        /// Clears all four checks and then checks the one that matches. BottomStratched reuses the
        /// RightBottom check. Undefined and any other value leave every item unchecked and do not
        /// change Position. Nothing happens before load or before the menu exists.
        /// </summary>
        protected virtual void Menu_PositionCommands(RoamingPositionEnum command) {
            if (IsLoaded && WorkareaPositioning
                && _menuItemLeftTop != default(MenuItem)
                && _menuItemLeftBottom != default(MenuItem)
                && _menuItemRightTop != default(MenuItem)
                && _menuItemRightBottom != default(MenuItem)) {
                _menuItemLeftTop.IsChecked = false;
                _menuItemLeftBottom.IsChecked = false;
                _menuItemRightTop.IsChecked = false;
                _menuItemRightBottom.IsChecked = false;

                switch (command) {
                    case RoamingPositionEnum.LeftTop:
                        _menuItemLeftTop.IsChecked = true;
                        Position = command;
                        break;
                    case RoamingPositionEnum.LeftBottom:
                        _menuItemLeftBottom.IsChecked = true;
                        Position = command;
                        break;
                    case RoamingPositionEnum.RightTop:
                        _menuItemRightTop.IsChecked = true;
                        Position = command;
                        break;
                    case RoamingPositionEnum.RightBottom:
                        _menuItemRightBottom.IsChecked = true;
                        Position = command;
                        break;
                    case RoamingPositionEnum.BottomStratched:
                        _menuItemRightBottom.IsChecked = true;
                        Position = command;
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// ClearWorkareaRect is relative to the workarea and is shifted to screen coordinates.
        /// Example: workarea at (100,0) and clear rect (0,50,800,600) give screen edges 100..900
        /// and 50..650. For RightBottom with a 300x200 window, this yields Left = 900-300 = 600 and
        /// Top = 650-200 = 450.
        /// </summary>
        public void CalcPosition() {
            if (_hostWindow != null && Position != RoamingPositionEnum.Undefined) {
                var clearRect = _hostWindow.WindowLayoutManager.ClearWorkareaRect;
                var wpRect = _hostWindow.WindowLayoutManager.WorkAreaRect;

                clearRect.Offset(wpRect.TopLeft.X, wpRect.TopLeft.Y); /*Смещения относительно экрана*/

                var heightOffset = 0d;
                // An unset Height is NaN, which fails this check. When the control is shorter than
                // MinHeight, it grows, and top-anchored placements move up by the shortfall.
                // Example: Height 80 and MinHeight 100 give an offset of -20, so Top = clear top -
                // 20. Bottom-anchored placements use the window height instead.
                if (Height < MinHeight) {
                    heightOffset = Height - MinHeight;
                    Height = MinHeight;
                }

                switch (Position) {
                    case RoamingPositionEnum.LeftTop:
                        _hostWindow.Left = clearRect.Left;
                        _hostWindow.Top = clearRect.Top + heightOffset;
                        break;
                    case RoamingPositionEnum.LeftBottom:
                        _hostWindow.Left = clearRect.Left;
                        _hostWindow.Top = clearRect.Bottom - _hostWindow.Height;
                        break;
                    case RoamingPositionEnum.RightTop:
                        _hostWindow.Left = clearRect.Right - _hostWindow.Width;
                        _hostWindow.Top = clearRect.Top + heightOffset;
                        break;
                    case RoamingPositionEnum.RightBottom:
                        _hostWindow.Left = clearRect.Right - _hostWindow.Width;
                        _hostWindow.Top = clearRect.Bottom - _hostWindow.Height;
                        break;
                    case RoamingPositionEnum.BottomStratched:
                        // The control and the window both take the full width of the clear area
                        // and sit on its bottom edge.
                        Width = _hostWindow.Width = clearRect.Width;
                        _hostWindow.Left = clearRect.Left;
                        _hostWindow.Top = clearRect.Bottom - _hostWindow.Height;
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Keeps a pinned window attached when the clear area changes; the window argument is
        /// ignored.
        /// </summary>
        private void OnClearWorkareaChanged(Window w) {
            if (Position != RoamingPositionEnum.Undefined && WorkareaPositioning)
                CalcPosition();
        }

        /// <summary>
        /// The same as OnClearWorkareaChanged, for changes to the workarea geometry; both
        /// rectangles are ignored, because CalcPosition reads the current rectangles itself.
        /// </summary>
        private void OnWorkAreaGeometryChanged(Rect arg1, Rect arg2) {
            if (Position != RoamingPositionEnum.Undefined && WorkareaPositioning)
                CalcPosition();
        }
    }
}
