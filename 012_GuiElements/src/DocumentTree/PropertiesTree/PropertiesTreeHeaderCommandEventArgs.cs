/*
 * Header event arguments that add the CommandParams for a property's header. The tree pointer and
 * property ID go to PropertiesTreeHeaderEventArgs.
 */
using GuiElements.Commands;
using System;
using System.Windows;

namespace GuiElements.DocumentTree.PropertiesTree
{
    public class PropertiesTreeHeaderCommandEventArgs: PropertiesTreeHeaderEventArgs
    {
        public PropertiesTreeHeaderCommandEventArgs(RoutedEvent routedEvent, IntPtr treePtr, string propertyId, CommandParams cmd)
          :base(routedEvent, treePtr, propertyId)
        {
            Command = cmd;
        }

        /// <summary>
        /// The setter is public, so a handler can replace the command that later handlers see.
        /// </summary>
        public CommandParams Command { get; set; }
    }
}
