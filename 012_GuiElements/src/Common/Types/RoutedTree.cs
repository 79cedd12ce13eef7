/*
 * Routed event argument types: one carries the tree node a tree event concerns, and the other
 * carries the document type string for a new-document request.
 */
using System.Windows;
using GuiElements.Common.Models;
using GuiUtils;

namespace GuiElements.Common.Types
{
    public class TreeEventArgs : RoutedEventArgs
    {
        private readonly BaseTreeItem _node;

        public TreeEventArgs(RoutedEvent routedEvent, BaseTreeItem node) : base(routedEvent)
        {
            _node = node;
        }

        public BaseTreeItem NodeModelItem { get => _node; }
    }

    /// <summary>
    /// DocType is fixed at construction and cannot be changed afterwards.
    /// </summary>
    internal class NewDocumentEventArgs : RoutedEventArgs
    {
        private string _docType;

        public NewDocumentEventArgs(RoutedEvent routedEvent, string docType) : base(routedEvent)
        {
            _docType = docType;
        }

        public string DocType { get => _docType; }
    }
}
