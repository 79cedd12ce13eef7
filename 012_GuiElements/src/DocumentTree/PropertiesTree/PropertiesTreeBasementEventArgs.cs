/*
 * Routed event arguments that pair a command's parameters with the master tree pointer. They
 * derive from PropertiesTreeBaseEventArgs, so they carry no TreeID.
 */
using GuiElements.Commands;
using System;
using System.Windows;

namespace GuiElements.DocumentTree.PropertiesTree
{
    public class PropertiesTreeBasementEventArgs: PropertiesTreeBaseEventArgs
    {
        CommandParams _commandParams;
        public PropertiesTreeBasementEventArgs(RoutedEvent routedEvent, CommandParams commandParams, IntPtr masterTreePtr)
            : base(routedEvent, masterTreePtr)
        {
            _commandParams = commandParams;
        }

        /// <summary>
        /// Read-only, so handlers see the parameters exactly as they were passed in.
        /// </summary>
        public CommandParams CommandParams
        {
            get { return _commandParams; }
        }
    }
}
