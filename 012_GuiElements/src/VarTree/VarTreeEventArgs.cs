namespace GuiElements.VarTree
{
    using System.Windows;

    /// <summary>
    /// Class to expose the VarTreeItemModel (VarTree node or its cell (columns)
    /// </summary>
    internal class VarTreeEventArgs : RoutedEventArgs
   {
      /// <summary>
      /// This is the node the event concerns, which need not belong to the element whose handler
      /// receives it. It is assigned only in the constructor.
      /// </summary>
      private VarTreeItemModel _node;

      /// <summary>
      /// Constructor: Sets values
      /// </summary>
      /// <param name="routedEvent">The event the arguments are passed for</param>
      /// <param name="node">The node the event has been raised for (not necessarily the one with which the event action handler was registered)</param>
      public VarTreeEventArgs(RoutedEvent routedEvent, VarTreeItemModel node)
         : base(routedEvent)
      {
         _node = node;
      }

      /// <summary>
      /// Gets the underlying element's ItemModel. Convenience for e.g. ItemModel to be cast to a certain subclass
      /// </summary>
      public VarTreeItemModel NodeModelItem => _node;
   }
}
