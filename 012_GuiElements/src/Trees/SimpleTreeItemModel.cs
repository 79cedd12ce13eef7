/*
 * Defines a plain tree item with a header, a tooltip and a settable row background, plus a search
 * token that refers back to the item. Both constructors clear the icon before creating the token,
 * so the token's icon symbol is an empty string.
 */
using GuiElements.Common;
using GuiElements.Common.Types;
using GuiElements.DocumentTree;
using System.Windows;
using System.Windows.Media;

namespace GuiElements.Trees
{
    public class SimpleTreeItemModel : ExplorerTreeItemModel
    {
        /// <summary>
        /// Header is not set here, so the token's Text takes whatever header the base class holds
        /// at this point.
        /// </summary>
        public SimpleTreeItemModel()
        {
            Icon = string.Empty;
            SearchToken = new SelectableSearchTreeToken() { Text = Header, IconSymbol = Icon, IntrinsicModel = this };
        }

        public SimpleTreeItemModel(string header)
        {
            Icon = string.Empty;
            // Header is assigned before the token is built so the token's Text gets this header.
            Header = header;
            SearchToken = new SelectableSearchTreeToken() { Text = Header, IconSymbol = Icon, IntrinsicModel = this };
        }

        public override FrameworkElement ProvideRoamingControl() => null;

        public string ToolTip
        {
            get => _toolTip;
            set
            {
                if (_toolTip != value)
                {
                    _toolTip = value;
                    NotifyPropertyChanged(nameof(ToolTip));
                }
            }
        }

        public Brush ItemBackground
        {
            get => _backGround;
            set
            {
                if (_backGround != value)
                {
                    _backGround = value;
                    NotifyPropertyChanged(nameof(ItemBackground));
                }
            }
        }

        private string _toolTip;

        /// <summary>
        /// Starts transparent; ItemBackground notifies listeners only when a different brush is
        /// assigned.
        /// </summary>
        private Brush _backGround = Brushes.Transparent;
    }
}
