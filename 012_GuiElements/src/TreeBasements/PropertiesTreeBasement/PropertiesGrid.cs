/*
 * Turns the base grid's trigger hooks into four bubbling routed events, so that ancestor elements
 * can handle value edits, selection changes, toolbar commands and context menu requests. Each
 * override packs data from the inherited model into PropertiesTree event args: the last edited row
 * and column plus MasterTreePtr, or, for toolbar commands, the CommandParams plus MasterTreePtr.
 */
using System.Windows;
using GuiElements.Commands;
using GuiElements.DocumentTree.PropertiesTree;
using GuiElements.UIControls;

namespace GuiElements.TreeBasements.PropertiesTreeBasement
{
    internal class PropertiesGrid: PParPropertiesGrid 
    {
        public static readonly RoutedEvent NewValueEvent;
        public static readonly RoutedEvent SelectedIndexChangedEvent;
        public static readonly RoutedEvent ToolBarCommandEvent;
        public static readonly RoutedEvent ContextMenuRequestEvent;
        /// <summary>
        /// The routed events are registered once per type, all bubbling with the plain
        /// RoutedEventHandler signature, so handlers cast the args to the PropertiesTree types.
        /// </summary>
        static PropertiesGrid()
        {
            NewValueEvent = EventManager.RegisterRoutedEvent("NewValue", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(PropertiesGrid));
            SelectedIndexChangedEvent = EventManager.RegisterRoutedEvent("SelectedIndexChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(PropertiesGrid));
            ToolBarCommandEvent = EventManager.RegisterRoutedEvent("ToolBarCommand", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(PropertiesGrid));
            ContextMenuRequestEvent = EventManager.RegisterRoutedEvent("ContextMenuRequest", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(PropertiesGrid));
        }

        /// <summary>
        /// The CLR events only wrap AddHandler and RemoveHandler, so subscribing here and
        /// subscribing through the static RoutedEvent on an ancestor are equivalent.
        /// </summary>
        public event RoutedEventHandler NewValue { add { AddHandler(NewValueEvent, value); } remove { RemoveHandler(NewValueEvent, value); } }
        public event RoutedEventHandler SelectedIndexChanged { add { AddHandler(SelectedIndexChangedEvent, value); } remove { RemoveHandler(SelectedIndexChangedEvent, value); } }
        public event RoutedEventHandler ToolBarCommand { add { AddHandler(ToolBarCommandEvent, value); } remove { RemoveHandler(ToolBarCommandEvent, value); } }
        public event RoutedEventHandler ContextMenuRequest { add { AddHandler(ContextMenuRequestEvent, value); } remove { RemoveHandler(ContextMenuRequestEvent, value); } }

        protected override void TriggerNewValueEvent()
        {
            // Row and column are read at raise time, so they describe the most recent edit
            // recorded in the model.
            RaiseEvent(new PropertiesTreeEventArgs(NewValueEvent, model.LastEditedRow, model.LastEditedColumn, model.MasterTreePtr));
        }

        protected override void TriggerSelectedIndexChangedEvent() 
        {
            RaiseEvent(new PropertiesTreeEventArgs(SelectedIndexChangedEvent, model.LastEditedRow, model.LastEditedColumn, model.MasterTreePtr));
        }
        protected override void TriggerToolBarCommandEvent(CommandParams commandParams)
        {
            // Toolbar commands carry no cell position; the command parameters go through
            // unchanged.
            RaiseEvent(new PropertiesTreeCommandEventArgs(ToolBarCommandEvent, commandParams, model.MasterTreePtr));
        }
        protected override void TriggerContextMenuRequestEvent()
        {
            // The context menu request reuses the last edited cell as its position.
            RaiseEvent(new PropertiesTreeEventArgs(ContextMenuRequestEvent, model.LastEditedRow, model.LastEditedColumn, model.MasterTreePtr));
        }
    }
}
