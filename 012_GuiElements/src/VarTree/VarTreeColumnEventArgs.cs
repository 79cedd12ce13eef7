namespace GuiElements.VarTree
{
    using System.Windows;

    /// <summary>
    /// This class contains the column information which an event is related to
    /// </summary>
    internal class VarTreeColumnEventArgs : VarTreeEventArgs
   {
      /// <summary>
      /// Fixed at construction, so every handler along the route sees the same column.
      /// </summary>
      private readonly VarHeaderEnum _column;

      /// <summary>
      /// Constructor; sets the column
      /// </summary>
      /// <param name="routedEvent">The event the arguments are passed for</param>
      /// <param name="node">The node receiving this event or which caused the event</param>
      /// <param name="column">The column receiving this event or which caused the event</param>
      public VarTreeColumnEventArgs(RoutedEvent routedEvent, VarTreeItemModel node, VarHeaderEnum column)
         : base(routedEvent, node)
      {
         _column = column;
      }

      /// <summary>
      /// Gets the column the event is receiving the event or was raised by
      /// </summary>
      public VarHeaderEnum Column => _column;
   }
}
