/*
 * A toolbar segment that switches the toolbar set on click and shows a context menu built from its
 * SetSelectorModel. The menu control is created on Loaded and its handler is detached on Unloaded.
 * OnContextMenuOpening refills the items each time the menu opens. Executed menu commands go to UI
 * customization for the position command, and to the tray for all others.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using GuiElements.Common;
using GuiElements.Common.Models;
using GuiElements.GuiSettings;
using GuiElements.ToolBarTray.Model;
using GuiElements.UIControls;
using MenuItem = GuiElements.Common.Models.MenuItem;

namespace GuiElements.ToolBarTray
{
    public class SetSelector : BaseSegment
    {
        /// <summary>
        /// Stays null until the first Loaded, so OnContextMenuOpening relies on the control having
        /// been loaded.
        /// </summary>
        private ContextMenuControl      _contextMenuControl;

        static SetSelector()
        {
            // Makes WPF look up the default style keyed to SetSelector rather than the base class
            // style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SetSelector), new FrameworkPropertyMetadata(typeof(SetSelector)));
        }

        public SetSelector()
        {
            Loaded += ComboSegment_Loaded;
            Unloaded += ComboSegment_Unloaded;
        }

        protected override void OnContextMenuOpening(ContextMenuEventArgs e)
        {
            base.OnContextMenuOpening(e);
            List<MenuItem> menu = new List<MenuItem>();
            ((SetSelectorModel)DataContext).InflateContextMenu(menu);
            // In test mode, each item gets an ItemUid built from its command so automation can
            // find it.
            if (ProductInfo.IsTestMode)
            {
                foreach (MenuItem mi in menu)
                    mi.ItemUid = $"MenuItem_{mi.Command}";
            }
            _contextMenuControl.ItemsSource = menu;
        }

        private void ComboSegment_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_contextMenuControl != null)
                _contextMenuControl.CommandExecuted -= ContextMenu_CommandExecuted;
        }

        private void ComboSegment_Loaded(object sender, RoutedEventArgs e)
        {
            _contextMenuControl = new ContextMenuControl();
            _contextMenuControl.CommandExecuted += ContextMenu_CommandExecuted;
            ContextMenu = _contextMenuControl;
        }

        protected override  void Command_Executed(object sender, RoutedEventArgs e)
        {
            // The set name is the SParam of the StateAwareModel bound to the clicked element. Any
            // other source leaves it null, and no switch happens.
            string setName = (e?.OriginalSource as FrameworkElement)?.DataContext is StateAwareModel model ? model.Command.SParam : null;
            if (!string.IsNullOrEmpty(setName))
            {
                (Window.GetWindow(this) as IWindow)?.WindowLayoutManager.SwitchToolBarSet(setName, false, true);
            }
            // Set even when no switch happened, so the click event goes no further.
            e.Handled = true;
        }

        private void ContextMenu_CommandExecuted(Commands.CommandParams cmd)
        {
            // Ordinal comparison: only an exact match of the set-selector position command is
            // handled by UI customization, using the window's layout manager.
            if (string.CompareOrdinal(cmd.SParam, ApplicationCommands.UILayerCommands.CMUN_SET_SELECTOR_POSITION) == 0)
            {
                IWindow owner = (IWindow)Window.GetWindow(this);
                UICustomization.UICustomization.CommandExecuted(cmd, owner.WindowLayoutManager);
                return;
            }
            _tray.ContextMenu_CommandExecuted(cmd);
        }
    }
}
