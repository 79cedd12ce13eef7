/*
 * Mode selector buttons placed in tree rows. Each finds its enclosing TreeViewItem and reports a
 * new state value for that row's tree item through an application command, without changing its
 * own state. PropSubject2CalculationsSelector reuses the calculation selector but reroutes its
 * change notification to a command. The composition and specification-description selectors each
 * build a five-entry ModeSelectorModel whose entries carry WParam values 0 to 4. A short click
 * cycles to the next defined enum value, and the tooltip is localized from the current value.
 */
using System.Windows;
using System;
using System.Windows.Data;
using GuiElements.ApplicationCommands;
using GuiElements.Localization.Provider;
using dui = GuiElements.Common.Models;
using GuiElements.Commands;
using GuiElements.Common;
using GuiElements.Common.Types;
using GuiElements.Common.Models;

namespace GuiElements.DocumentTree
{
    internal class PropSubject2CalculationsSelector : Subject2CalculationsSelector
    {
        protected override void NotifyValueChanged(uint value)
        {
            // The selector sits inside a tree row, so the row's TreeViewItem carries the tree item
            // as its DataContext.
            var node = GuiUtils.VisualTreeHelper.GetParent<System.Windows.Controls.TreeViewItem>(this);

            // A detached or recycled container holds BindingOperations.DisconnectedSource as
            // DataContext; skipping it avoids an invalid cast to BaseTreeItem below.
            if (node != null && BindingOperations.DisconnectedSource != node.DataContext)
            {
                // No routed event is passed because the args travel as a command parameter, unlike
                // the base class, which raises CalcChanged with RaiseEvent.
                GuiCommands.PropTreeNodeCalcChanged.Execute(new TreeStateEventArgs(null, (dui.BaseTreeItem)node.DataContext, value));
            }
        }
    }

    internal class Subject2CompositionSelector : ModeSelectorButton
    {
        public Subject2CompositionSelector()
            : base()
        {
            // Each entry's WParam equals its position, 0 to 4, and only entries 1 and 2 get an
            // icon and the IconDecorated style.
            model = new ModeSelectorModel();
            model.Add(new dui.MenuItem
            {
                Command = new WpfCommandParams(0u, 0, "")
            });
            model.Add(new dui.MenuItem
            {
                CheckStyle = MenuItemStyleEnum.IconDecorated,
                IconSymbol = char.ConvertFromUtf32(0xED33),
                Command = new WpfCommandParams(1u, 0, "")
            });
            model.Add(new dui.MenuItem
            {
                CheckStyle = MenuItemStyleEnum.IconDecorated,
                IconSymbol = char.ConvertFromUtf32(0xED34),
                Command = new WpfCommandParams(2u, 0, "")
            });
            model.Add(new dui.MenuItem
            {
                Command = new WpfCommandParams(3u, 0, "")
            });
            model.Add(new dui.MenuItem
            {
                Command = new WpfCommandParams(4u, 0, "")
            });

            this.DataContext = model;
        }

        protected override void OnShortClick()
        {
            // If frmVal+1 is a defined Subject2CompositionEnum value, the state advances by one;
            // otherwise it wraps to 1. So the last defined value, or any value whose successor is
            // undefined, goes back to 1.
            uint frmVal = this.model.EnumValue;
            if (System.Enum.IsDefined(typeof(Subject2CompositionEnum), frmVal + 1))
            {
                frmVal++;
            }
            else
            {
                frmVal = 1u;
            }
            // The button's own model is left unchanged here. The new value goes out only through
            // PropTreeNodeCompChanged, and nothing is sent when no live tree row encloses the
            // button.
            var node = GuiUtils.VisualTreeHelper.GetParent<System.Windows.Controls.TreeViewItem>(this);
            if (node != null && BindingOperations.DisconnectedSource != node.DataContext)
            {
                GuiCommands.PropTreeNodeCompChanged.Execute(new TreeStateEventArgs(null, (dui.BaseTreeItem)node.DataContext, frmVal));
            }
        }

        protected override void AssignToolTip()
        {
            // Only the two composition states get a tooltip; every other value clears it to null.
            switch ((Subject2CompositionEnum)model.EnumValue)
            {
                case Subject2CompositionEnum.InComposition:
                    ToolTip = Localization.Provider.Utils.LocText(GuiElements.Properties.Resources.PropTree_AttrInComp, "Braverio");
                    break;
                case Subject2CompositionEnum.NotInComposition:
                    ToolTip = Localization.Provider.Utils.LocText(GuiElements.Properties.Resources.PropTree_AttrNotInComp, "Braverio");
                    break;
                default:
                    ToolTip = null;
                    break;
            }
        }
    }

    internal class Subject2SpecDescrSelector : ModeSelectorButton
    {
        public Subject2SpecDescrSelector()
            : base()
        {
            // Built the same way as the composition selector, with its own glyphs for entries 1
            // and 2.
            model = new ModeSelectorModel();
            model.Add(new dui.MenuItem
            {
                Command = new WpfCommandParams(0u, 0, "")
            });
            model.Add(new dui.MenuItem
            {
                CheckStyle = MenuItemStyleEnum.IconDecorated,
                IconSymbol = char.ConvertFromUtf32(0xED31),
                Command = new WpfCommandParams(1u, 0, "")
            });
            model.Add(new dui.MenuItem
            {
                CheckStyle = MenuItemStyleEnum.IconDecorated,
                IconSymbol = char.ConvertFromUtf32(0xED32),
                Command = new WpfCommandParams(2u, 0, "")
            });
            model.Add(new dui.MenuItem
            {
                Command = new WpfCommandParams(3u, 0, "")
            });
            model.Add(new dui.MenuItem
            {
                Command = new WpfCommandParams(4u, 0, "")
            });

            this.DataContext = model;
        }

        protected override void OnShortClick()
        {
            uint frmVal = this.model.EnumValue;
            // Same cycling rule as the composition selector, checked against
            // Subject2SpecDescrEnum: advance when the successor is defined, otherwise restart at
            // 1.
            if (System.Enum.IsDefined(typeof(Subject2SpecDescrEnum), frmVal + 1))
            {
                frmVal++;
            }
            else
            {
                frmVal = 1u;
            }
            var node = GuiUtils.VisualTreeHelper.GetParent<System.Windows.Controls.TreeViewItem>(this);
            if (node != null && BindingOperations.DisconnectedSource != node.DataContext)
            {
                // Sent through PropTreeNodeSpecDescrChanged with the row's tree item and the
                // cycled value; the local model stays as it was.
                GuiCommands.PropTreeNodeSpecDescrChanged.Execute(new TreeStateEventArgs(null, (dui.BaseTreeItem)node.DataContext, frmVal));
            }
        }

        protected override void AssignToolTip()
        {
            // Tooltip text exists only for the two specification-description states; any other
            // value leaves no tooltip.
            switch ((Subject2SpecDescrEnum)model.EnumValue)
            {
                case Subject2SpecDescrEnum.InSpecDescription:
                    ToolTip = Localization.Provider.Utils.LocText(GuiElements.Properties.Resources.PropTree_AttrInSpecDescr, "Braverio");
                    break;
                case Subject2SpecDescrEnum.NotInSpecDescription:
                    ToolTip = Localization.Provider.Utils.LocText(GuiElements.Properties.Resources.PropTree_AttrNotInSpecDescr, "Braverio");
                    break;
                default:
                    ToolTip = null;
                    break;
            }
        }
    }
}
