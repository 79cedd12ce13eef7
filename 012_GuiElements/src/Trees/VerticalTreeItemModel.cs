/*
 * Defines a tree item that reports itself as a verticalItem, offers no roaming control, and
 * exposes a ShowIdentation flag that raises a change notification when toggled. Each constructor
 * sets the header, and optionally the icon, before building the search token, so the token takes
 * those values.
 */
using GuiElements.Common;
using GuiElements.Common.Types;
using GuiElements.DocumentTree;
using System.Windows;
using System.Windows.Controls;

namespace GuiElements.Trees
{
    public class VerticalTreeItemModel : ExplorerTreeItemModel
    {
        /// <summary>
        /// Icon is not set here, so the token's IconSymbol takes whatever the base class holds.
        /// </summary>
        public VerticalTreeItemModel(string header)
        {
            Header = header;
            SearchToken = new SelectableSearchTreeToken() { Text = Header, IconSymbol = Icon, IntrinsicModel = this };
        }

        public VerticalTreeItemModel(string header, string icon)
        {
            Header = header;
            Icon = icon;
            SearchToken = new SelectableSearchTreeToken() { Text = Header, IconSymbol = Icon, IntrinsicModel = this };
        }

        public override TreeItemType Type()
        {
            return TreeItemType.verticalItem;
        }

        public override FrameworkElement ProvideRoamingControl() => null;

        public bool ShowIdentation
        {
            get => _showIdentation;
            set
            {
                if (value != _showIdentation)
                {
                    _showIdentation = value;
                    NotifyPropertyChanged(nameof(ShowIdentation));
                }
            }
        }

        /// <summary>
        /// Starts false; ShowIdentation notifies only when a different value is assigned.
        /// </summary>
        private bool _showIdentation;
    }
}
