using System;
using System.Windows;

using GuiElements.Commands;

namespace GuiElements.DocumentTree.PropertiesTree
{
    /// <summary>
    /// A basement tool-bar command: its parameters and the master tree pointer.
    /// </summary>
    public class PropertiesTreeCommandEventArgs : PropertiesTreeBaseEventArgs
    {
        private CommandParams _commandParams;

        public PropertiesTreeCommandEventArgs(RoutedEvent routedEvent, CommandParams commandParams, IntPtr masterTreePtr)
            : base(routedEvent, masterTreePtr)
        {
            _commandParams = commandParams;
        }

        public CommandParams CommandParams
        {
            get { return _commandParams; }
        }
    }
}
