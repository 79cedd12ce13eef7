/*
 * Hosts a numeric table inside roaming window chrome and wires its menu, drag handle and resize
 * hook. On Loaded it binds the menu to the table's menu items, attaches the drag handler and
 * listens for the routed command-executed event; Unloaded detaches these. Executed menu commands
 * either toggle a checkable item or mark it clicked and close the popup. Pressing the drag widget
 * records this window in the shared static FeedbackDrag state and sets its lock. Resize applies
 * new bounds only while the player is playing.
 */
using GuiElements.Common;
using GuiElements.Common.Models;
using GuiElements.Commands;
using GuiElements.UIControls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GuiElements.GuiSettings;
using GuiUtils.Test;

namespace GuiElements.NumericTable
{
    /// <summary>
    /// Interaction logic for RoamingNumericTable.xaml
    /// </summary>
    internal partial class RoamingNumericTable : RoamingWindowChrome, ITestResizeProvider
    {
        /// <summary>
        /// The same delegate instance is kept so Unloaded can pass it to RemoveHandler.
        /// </summary>
        private RoutedEventHandler _commandExecutedHandler;

        public RoamingNumericTable()
        {
            InitializeComponent();

            Loaded += RoamingNumericTable_Loaded;
            Unloaded += RoamingNumericTable_Unloaded;
        }

        private void RoamingNumericTable_Unloaded(object sender, RoutedEventArgs e)
        {
            // Null if Unloaded runs without an earlier Loaded, so there is nothing to remove.
            if (_commandExecutedHandler != null)
            {
                RemoveHandler(GuiElements.Property.CommandExecutedEvent, _commandExecutedHandler);
            }
            dragWidget.MouseLeftButtonDown -= DragWidget_MouseLeftButtonDown;
        }

        private void RoamingNumericTable_Loaded(object sender, RoutedEventArgs e)
        {
            IMenuProvider dataContext = _numericTable.DataContext as IMenuProvider;
            if (dataContext != null)
            {
                // The menu gets only the item collection, not the whole data context.
                _menu.DataContext = dataContext.MenuItems;
            }
            dragWidget.MouseLeftButtonDown += DragWidget_MouseLeftButtonDown;

            _commandExecutedHandler = CommandExecuted;
            // Registered on this control, so it catches the routed event raised by menu items
            // inside it.
            AddHandler(GuiElements.Property.CommandExecutedEvent, _commandExecutedHandler);
        }

        private void CommandExecuted(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.MenuItem item = e.OriginalSource as System.Windows.Controls.MenuItem;
            if (item != null)
            {
                CommandParams commandParams = item.GetValue(Property.CommandProperty) as CommandParams;
                // Only wpf-targeted commands are marked handled, which stops further routing;
                // other targets keep propagating.
                if (commandParams.MessageTargetType == MessageTargetEnum.wpf)
                {
                    e.Handled = true;
                }
                GuiElements.Common.Models.MenuItem data = item.DataContext as GuiElements.Common.Models.MenuItem;
                // Checkable items flip their checked state; any other item is flagged as clicked
                // and the popup button is unchecked.
                if (data.CheckStyle == MenuItemStyleEnum.Checkable)
                {
                    data.IsChecked = !data.IsChecked;
                }
                else
                {
                    data.IsClicked = true;
                    _popupButton.IsChecked = false;
                }
            }
        }

        private void DragWidget_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // FeedbackDrag.Lock is static, so while it is set no other window can start a drag.
            if (!GuiElements.Common.FeedbackDrag.Lock)
            {
                var roaming = Window.GetWindow(this) as RoamingWindow;
                // IsCaptured also prevents capturing the same window twice.
                if (!roaming.IsCaptured)
                {
                    GuiElements.Common.FeedbackDrag.RoamingWindow = roaming;
                    roaming.IsCaptured = true;
                    GuiElements.Common.FeedbackDrag.Lock = true;

                    //for automated test
                    if (ProductInfo.IsTestMode)
                    {
                        // In test mode, automation can reach the widget that started the drag.
                        Common.FeedbackDrag.DragElement = dragWidget;
                    }
                }
            }
        }

        public void Resize(ResizeInfo resizeInfo)
        {
            // While the player is not playing, the resize request is ignored.
            if (!Player.Instance.Playing)
            {
                return;
            }
            // The owning window is moved, while the size is set on this control.
            Window.GetWindow(this).Top = resizeInfo.NewTopLeft.Y;
            Window.GetWindow(this).Left = resizeInfo.NewTopLeft.X;
            Width = resizeInfo.NewWidth;
            Height = resizeInfo.NewHeight;
        }
    }
}
