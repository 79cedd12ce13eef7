namespace GuiElements.VarTree
{
    using System.Windows;

    /// <summary>
    /// Additional items for commit events
    /// </summary>
    internal class VarTreeCommitEventArgs : VarTreeColumnEventArgs
   {
      /// <summary>
      /// All values are set only in the constructor and stay fixed while the event routes.
      /// </summary>
      private readonly bool _isVarTreeClosed;
      private readonly VarTreeItemModel _targetNode;
      /// <summary>
      /// TargetNode and TargetColumn say where the next edit goes, when there is one.
      /// IsVarTreeClosed says the tree will close once cell editing ends.
      /// </summary>
      private readonly VarHeaderEnum _targetColumn;

      /// <summary>
      /// Constructor: set values
      /// </summary>
      /// <param name="routedEvent">Event to which these args are attached</param>
      /// <param name="node">Node in which editing was committed</param>
      /// <param name="column">Column of node in which editing was committed</param>
      /// <param name="isVarTreeClosed">If true, VarTree is closed and will be closed after cell editing ends</param>
      /// <param name="targetNode">Tell to which node next edit will go (if applicable)</param>
      /// <param name="targetColumn">Tell to which column next edit will go in targetNode (if applicable)</param>
      public VarTreeCommitEventArgs(RoutedEvent routedEvent, VarTreeItemModel node, VarHeaderEnum column, bool isVarTreeClosed, VarTreeItemModel targetNode, VarHeaderEnum targetColumn)
         : base(routedEvent, node, column)
      {
         _isVarTreeClosed = isVarTreeClosed;
         _targetNode = targetNode;
         _targetColumn = targetColumn;
      }

      /// <summary>
      /// If true, VarTree is closed and will be closed after cell editing ends
      /// </summary>
      public bool IsVarTreeClosed => _isVarTreeClosed;

      /// <summary>
      /// Tell to which node next edit will go (if applicable)
      /// </summary>
      public VarTreeItemModel TargetNode => _targetNode;

      /// <summary>
      /// Tell to which column next edit will go (if applicable)
      /// </summary>
      public VarHeaderEnum TargetColumn => _targetColumn;
   }
}
