/*
 * Shows a popup context menu at the mouse pointer, with items bound from the MenuItems property of
 * its DataContext. Opening it attaches the command handlers, moves keyboard focus into the menu
 * and hooks the hosting window procedure so HelpEvent can be raised on a help message. Any change
 * of IsOpen to false, whether from Escape, an executed command or an outside click, runs the
 * matching cleanup. That cleanup can hide the owner window's context panel and reselect the input
 * navigator's item. A short timer keeps StaysOpen true for one interval after each opening.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;
using GuiElements.ApplicationModels;
using GuiElements.Common;
using GuiElements.GuiSettings;
using GuiThemes;

namespace GuiElements.UIControls.Popups
{
    public class FreeContextMenu : Popup
    {
        public event Action<Int32> HelpEvent;

        private readonly DispatcherTimer _timer;
        private readonly ListOfMenuItems _menu;
        private Window _wnd;
        private RoutedEventHandler _closeFunc;
        private RoutedEventHandler _commandExecutedHandler;
        private RoutedEventHandler _canExecuteHandler;

        internal FreeContextMenu(RoutedEventHandler commandExecutedHandler, RoutedEventHandler canExecuteHandler)
        {
            _commandExecutedHandler = commandExecutedHandler;
            _canExecuteHandler = canExecuteHandler;
            // Kept in a field so the same delegate instance can be removed in Closing; a fresh
            // lambda would not match the registered one.
            _closeFunc = (o, a) => IsOpen = false;
            // Доп таймер чтобы Popup менюшка хотя бы один период проживал в режиме StaysOpen. Так цикл
            // disconnected <-> connected будет при SetCurrentValue(IsOpen,false); в обработчике Popup_Closed.
            _timer = new DispatcherTimer() {Interval = new TimeSpan(0, 0, 0, 0, 150)};
            // Fires 150 ms after opening. Stopping the timer here makes it one-shot, and StaysOpen
            // then returns to false so that outside clicks close the menu again.
            _timer.Tick += (sender, a) =>
            {
                _timer.Stop();
                StaysOpen = false;
            };
            // Сменим позиционирование
            this.Placement = PlacementMode.MousePoint;
            // Эта установка чтобы при закрытого попапа не было эффекта щелчка по месту.
            this.StaysOpen = false;
            // Свяжем меню с контекстом
            this._menu = new ListOfMenuItems(this) {Uid = "ContextMenu|", ItemsUidFormat = "|MenuItem{0}"};
            this.Child = this._menu;
            // The binding is rebuilt on every DataContext change, with the new context set as the
            // explicit Source.
            this.DataContextChanged += (s, args) =>
            {
                this._menu.SetBinding(ItemsControl.ItemsSourceProperty,
                    new Binding("MenuItems") {Source = DataContext});
            };
            PreviewKeyDown += (s, e) =>
            {
                // Key.System is caught as well as Escape, so Alt-based keys also close the menu
                // instead of reaching the window.
                if (e.Key == Key.Escape || e.Key == Key.System)
                {
                    e.Handled = true;
                    IsOpen = false;
                }
            };
            Opened += OnOpened;
            this.PreviewMouseMove += FreeContextMenu_PreviewMouseMove;
            // Reassigning the application resources on a theme change lets the popup, which sits
            // outside the window's visual tree, pick up the new theme.
            ThemesHelper.SubscribeOnThemeChanged((sen, e) => this.Resources = Application.Current.Resources);
            if (ProductInfo.IsTestMode)
            {
                global::GuiUtils.Test.Recorder.Instance.MouseListen(this);
            }
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // Cleanup runs on every transition of IsOpen to false, whatever caused it, which pairs
            // it with the registrations made in OnOpened.
            if (e.Property == IsOpenProperty)
            {
                if (IsOpen == false)
                {
                    if (this.EnableContextPanelClosing)
                    {
                        (Wnd as IWindow)?.WindowLayoutManager?.HideContextPanel();
                    }

                    Closing();
                }
            }
        }

        /// <summary>
        /// Handlers are added on each open and removed in Closing, so each open and close pair
        /// leaves no registrations behind.
        /// </summary>
        private void OnOpened(object sender, EventArgs e)
        {
            StaysOpen = true;
            _timer.Start();
            this.AddHandler(Property.CommandExecutedEvent, _closeFunc);
            if (_commandExecutedHandler != null)
            {
                this.AddHandler(Property.CommandExecutedEvent, _commandExecutedHandler);
            }

            if (_canExecuteHandler != null)
            {
                this.AddHandler(Property.CommandCanExecuteEvent, _canExecuteHandler);
            }

            Child.Focus();
            Keyboard.Focus(Child);
            PredefinedInputNavigator.GetPredefinedInputNavigator(Wnd)?.DeselectCurrentItem();
            // The hook goes on the HwndSource that hosts the popup's content, so WndProc sees
            // messages sent to the popup's own window rather than to the owner window.
            var hh = PresentationSource.FromVisual(Child) as HwndSource;
            var hSource = HwndSource.FromHwnd(hh.Handle);
            hSource.AddHook(WndProc);
            EnableContextPanelClosing = true;
        }

        private void Closing()
        {
            this.RemoveHandler(Property.CommandExecutedEvent, _closeFunc);
            if (_commandExecutedHandler != null)
            {
                this.RemoveHandler(Property.CommandExecutedEvent, _commandExecutedHandler);
            }

            if (_canExecuteHandler != null)
            {
                this.RemoveHandler(Property.CommandCanExecuteEvent, _canExecuteHandler);
            }

            // The navigator's item is reselected only when no other popup is reported open, so the
            // focus does not move away from that popup.
            if (!global::GuiUtils.Popups.IsPopupOpen)
            {
                PredefinedInputNavigator.GetPredefinedInputNavigator(Wnd)?.SelectCurrentItem();
            }
        }

        /// <summary>
        /// In test mode only, reports the UID of the nearest named element and the mouse position
        /// relative to the main window through the test callback.
        /// </summary>
        private void FreeContextMenu_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (ProductInfo.IsTestMode)
            {
                UIElement uiElement = global::GuiUtils.Test.TestUtil.FindNearNamedElementByMouse();
                string uid = String.Empty;
                if (uiElement != null)
                {
                    uid = global::GuiUtils.Test.UIElementExtentions.ConstructFullUid(uiElement);
                }

                Point mouseOnMainWndPositionPoint = e.GetPosition(Application.Current.MainWindow);
                global::GuiUtils.Test.TestUtil.ViewUidInfoCallback.Invoke(String.Format("{0} X:{1}  Y:{2}", uid,
                    mouseOnMainWndPositionPoint.X, mouseOnMainWndPositionPoint.Y));
            }
        }

        public Window Wnd
        {
            set => _wnd = value;
            get => _wnd;
        }

        public bool EnableContextPanelClosing { get; set; }

        /// <summary>
        /// Returns zero and leaves handled unchanged, so every message, the help one included, goes
        /// on to default processing.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, Int32 msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch (msg)
            {
                case 0x53: // WM_HELP
                    var ev = HelpEvent;
                    // Copying the event into ev keeps it from changing between the null check and
                    // the call. The event fires only when no modifier key is held.
                    if ((ev != null) && (Keyboard.Modifiers.Equals(ModifierKeys.None)))
                    {
                        ev(57670);
                    }

                    break;
            }

            return IntPtr.Zero;
        }
    }
}
