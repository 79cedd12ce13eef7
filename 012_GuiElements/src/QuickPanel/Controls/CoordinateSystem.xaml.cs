/*
 * A toggle button that, while loaded, listens for Property.CommandExecutedEvent from menu items
 * beneath it. On every executed command it unchecks itself. For items other than the
 * user-coordinate-system and options commands, it writes the item's LParam into the
 * CurrrentCoordinateSystem of its QuiPCoordSysModel data context.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using GuiElements.QuickPanel.Model;
using GuiElements.Common.Models;
using MenuItem = System.Windows.Controls.MenuItem;

namespace GuiElements.QuickPanel.Controls
{
    internal partial class CoordinateSystem : ToggleButton
    {
        /// <summary>
        /// Kept so Unloaded removes exactly the delegate instance that Loaded added.
        /// </summary>
        private RoutedEventHandler _commandExecuted;

        public CoordinateSystem()
        {
            InitializeComponent();
        }

        protected override void OnInitialized(System.EventArgs e)
        {
            base.OnInitialized(e);
            // Subscribes on each load and unsubscribes on each unload, so the routed handler is
            // attached only while the button is in the visual tree.
            Loaded += CoordinateSystem_Loaded;
            Unloaded += CoordinateSystem_Unloaded;
        }

        private void CoordinateSystem_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_commandExecuted != null)
            {
                RemoveHandler(Property.CommandExecutedEvent, _commandExecuted);
            }
        }

        private void CoordinateSystem_Loaded(object sender, RoutedEventArgs e)
        {
            _commandExecuted = Command_Executed;
            AddHandler(Property.CommandExecutedEvent, _commandExecuted);
        }

        private void Command_Executed(object sender, RoutedEventArgs e)
        {
            // Unchecks the button first, whichever item ran, even if it is not a menu item.
            IsChecked = false;
            var item = e.OriginalSource as MenuItem;
            if (item != null)
            {
                var menuItem = item.DataContext as GuiElements.Common.Models.MenuItem;
                // These two commands are actions rather than coordinate systems, so they leave the
                // current selection unchanged.
                if (menuItem.Command.WParam != CoordinateSystemMessages.CM_SELECTUSERCOORDSYSTEM &&
                    menuItem.Command.WParam != CoordinateSystemMessages.CM_CS_OPTIONS)
                {
                    (DataContext as QuiPCoordSysModel).CurrrentCoordinateSystem = (int)menuItem.Command.LParam;
                }
            }
        }
    }
}
