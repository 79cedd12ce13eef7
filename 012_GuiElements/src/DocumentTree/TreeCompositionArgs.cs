/*
 * Routed event arguments that carry the FeatureTreeModel a tree composition event refers to; the
 * model is set at construction and is read-only afterwards.
 */
namespace GuiElements.DocumentTree
{
    using GuiElements.ApplicationModels;
    using System.Windows;

    public class TreeCompositionArgs : RoutedEventArgs
    {
        private FeatureTreeModel _treeModel;

        public TreeCompositionArgs(RoutedEvent routedEvent, FeatureTreeModel treeModel)
            : base(routedEvent)
        {
            _treeModel = treeModel;
        }

        public FeatureTreeModel TreeModel => _treeModel;
    }
}
