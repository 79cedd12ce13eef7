/*
 * Describes a tree item that carries a header, an optional line of extra text and a tooltip, and
 * registers a search token that points back at itself. Both constructors set the header before
 * building the token, and the two text properties notify listeners only when their value actually
 * changes.
 */
using GuiElements.Common;
using GuiElements.Common.Types;
using GuiElements.DocumentTree;
using System.Windows;
using System.Windows.Media;

namespace GuiElements.Trees
{
    public class HandbookTreeItemModel : ExplorerTreeItemModel
    {
        public HandbookTreeItemModel(string header)
        {
            // Header is assigned before the token so the token's Text gets the header rather than
            // an unset value; Icon is not set here, so IconSymbol takes whatever the base class
            // holds.
            Header = header;
            SearchToken = new SelectableSearchTreeToken() { Text = Header, IconSymbol = Icon, IntrinsicModel = this };
        }

        public HandbookTreeItemModel(string header, string additionalText)
        {
            Header = header;
            // AdditionalText is set through the property, but no listener can be attached yet, so
            // the notification during construction has no effect.
            AdditionalText = additionalText;
            SearchToken = new SelectableSearchTreeToken() { Text = Header, IconSymbol = Icon, IntrinsicModel = this };
        }

        public override FrameworkElement ProvideRoamingControl() => null;

        public string AdditionalText
        {
            get => _additionalText;
            set
            {
                if (_additionalText != value)
                {
                    _additionalText = value;
                    NotifyPropertyChanged(nameof(AdditionalText));
                }
            }
        }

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


        private string _toolTip;

        /// <summary>
        /// Starts empty rather than null, so the one-argument constructor yields an empty
        /// additional text; _toolTip starts null.
        /// </summary>
        private string _additionalText = string.Empty;

        private Brush _backGround = Brushes.Transparent;
    }
}
