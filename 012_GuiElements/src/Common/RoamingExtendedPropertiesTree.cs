/*
 * Roaming control for the extended-properties model, whose menu holds a snap-to-bottom item
 * followed by the model's own menu items. A DataContext change stores the model and rebuilds the
 * menu. When the control is loaded it subscribes to CommandExecuted routed events, and it
 * unsubscribes when unloaded. Choosing the snap item closes the roaming window and moves the model
 * into the bottom hub of the window's layout manager.
 */
using GuiElements.ApplicationModels;
using GuiElements.Commands;
using GuiElements.Common;
using GuiElements.Common.Models;
using GuiElements.Localization.Provider;
using GuiElements.Properties;
using GuiElements.QuickPanel.Model;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace GuiElements.Common
{
    using Utils = GuiElements.Localization.Provider.Utils;
    /// <summary>
    /// Переносной контрол в окне для панели "Дерево свойств".
    /// </summary>
    internal class RoamingExtendedPropertiesTree : RoamingContentControl
    {
        /// <summary>
        /// Taken from DataContext; it is null when the DataContext is of another type, and
        /// CloseHandler then does nothing.
        /// </summary>
        private ExtendedPropertiesMasterDetailSubModel _model;
        /// <summary>
        /// One delegate instance is kept so that OnUnloaded removes exactly the handler that
        /// OnLoaded added.
        /// </summary>
        private RoutedEventHandler _commandExecutedHandler;
        private MenuItem _snapToBottom;
        /// <summary>
        /// WParam of the snap item's command; CommandExecuted compares against it to detect the
        /// snap request.
        /// </summary>
        private const uint ID_SNAP_TO_BOTTOM = 100;

        /// <summary>
        /// Конструктор.
        /// </summary>
        public RoamingExtendedPropertiesTree()
        {
            _commandExecutedHandler = new RoutedEventHandler(CommandExecuted);
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
            // Both resource keys must exist in the application resources; a NaN Width leaves the
            // width to layout.
            var minSize = (Size)Application.Current.Resources["ExtendedPropertiesTreeMinSize"];
            MinHeight = minSize.Height;
            MinWidth = minSize.Width;
            Height = (double)Application.Current.Resources["ExtendedPropertiesTreeDefaultHeight"];
            Width = double.NaN;
        }
                
        /// <summary>
        /// Обработчик изменения свойства.
        /// </summary>
        /// <param name="e">объект, содержащий данные о событии.</param>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            if (e.Property == DataContextProperty)
            {
                _model = e.NewValue as ExtendedPropertiesMasterDetailSubModel;
                // The menu is rebuilt on every DataContext change, so it always reflects the
                // current model's items.
                FillMenu();
            }
        }

        /// <summary>
        /// Классические "гвоздик" и меню системы.
        /// </summary>
        protected override void FillMenu()
        {
            _snapToBottom = new MenuItem()
            {
                Command = new WpfCommandParams(ID_SNAP_TO_BOTTOM, 0, ""),
                Text = Utils.LocText(GuiElements.Properties.Resources.String_BottomStratched, "Braverio"),
                CheckStyle = MenuItemStyleEnum.RadioButton,
                IsChecked = false,
            };
            QuickPanelMenuButtonModel result = new QuickPanelMenuButtonModel();
            result.Add(_snapToBottom);
            IMenuProvider menuProvider = DataContext as IMenuProvider;
            if (menuProvider != null && menuProvider.MenuItems.Count > 0)
            {
                // The separator starts collapsed and becomes visible once any visible model item
                // is added; if all model items are hidden, it stays hidden and the snap item
                // stands alone.
                Separator separator = new Separator { Visibility = Visibility.Collapsed };
                result.Add(separator);
                foreach (MenuItem item in menuProvider.MenuItems)
                {
                    result.Add(item);
                    if (separator.Visibility != Visibility.Visible && item.Visibility == Visibility.Visible)
                    {
                        separator.Visibility = Visibility.Visible;
                    }
                }
            }
            _listOfMenuItems.DataContext = result.MenuItems;
            _menuButton.Visibility = Visibility.Visible;
        }

        #region ProcessSizeChanged

        /// <summary>
        /// Клиентский обработчик сигнала изменения размеров окна.
        /// </summary>
        /// <param name="e">объект, содержащий данные о событии.</param>
        /// <param name="grip">Часть окна за которое двигают.</param>
        protected override void OnSizeChangedByDrag(DragDeltaEventArgs e, WndGripEnum grip)
        {
            // Any horizontal resize clears the docked position, but a vertical resize clears it
            // only from a bottom grip; dragging the top grip up or down keeps Position.
            if (e.HorizontalChange != 0d || (e.VerticalChange != 0d && (grip == WndGripEnum.Bottom || grip == WndGripEnum.BottomLeft || grip == WndGripEnum.BottomRight)))
            {
                Position = RoamingPositionEnum.Undefined;
            }
        }

        #endregion ProcessSizeChanged

        #region Processed events

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            var window = (IWindow)Window.GetWindow(this);
            // A roaming window without transparency gets a standard single border.
            if (!((window as RoamingWindow).AllowsTransparency))
            {
                (window as RoamingWindow).WindowStyle = WindowStyle.SingleBorderWindow;
            }

            AddHandler(Property.CommandExecutedEvent, _commandExecutedHandler);
            // Assigned on load, so closing through the button notifies the model that its window
            // was closed.
            CloseButtonClick = CloseHandler;
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            RemoveHandler(Property.CommandExecutedEvent, _commandExecutedHandler);
        }

        private void CloseHandler()
        {
            _model?.NotifyWindowClosed();
        }

        private void CommandExecuted(object sender, RoutedEventArgs e)
        {
            // Get menu item
            System.Windows.Controls.MenuItem menuItem = e.OriginalSource as System.Windows.Controls.MenuItem;
            if (menuItem != null)
            {
                CommandParams commandParam = menuItem.GetValue(Property.CommandProperty) as CommandParams;
                // Commands aimed at wpf are marked handled here, whether or not they are the snap
                // item.
                if (commandParam.MessageTargetType == MessageTargetEnum.wpf)
                {
                    e.Handled = true;
                    if (commandParam.WParam == ID_SNAP_TO_BOTTOM)
                    {
                        var window = (IWindow)Window.GetWindow(this);
                        // The layout is marked dirty before the window closes, and the model is
                        // adopted into the bottom hub only after the close.
                        window.WindowLayoutManager.SetIsDirty();
                        (window as RoamingWindow)?.Close();
                        window.WindowLayoutManager.BottomHub.AdoptFromOverlay(_model, LayoutDockEnum.BottomHub);
                    }
                }
                // Call handler
                MenuItem item = menuItem.DataContext as MenuItem;
                // Every menu item that reaches this point is toggled if it is checkable, and is
                // otherwise marked as clicked.
                if (item.CheckStyle == MenuItemStyleEnum.Checkable)
                {
                    item.IsChecked = !item.IsChecked;
                }
                else
                {
                    item.IsClicked = true;
                }
            }
        }
        #endregion Processed events
    }
}
