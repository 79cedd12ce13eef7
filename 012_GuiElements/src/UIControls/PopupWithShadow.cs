using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace GuiElements.UIControls
{
    /// <summary>
    /// Popup that draws a drop shadow around its content; the content sits in a margin that leaves
    /// room for the shadow.
    /// </summary>
    public class PopupWithShadow : PopupEmbedded
    {
        private const double ShadowSize = 6;

        private readonly Border _shadowHost = new Border
        {
            Margin = new Thickness(0, 0, ShadowSize, ShadowSize),
            Effect = new DropShadowEffect { BlurRadius = ShadowSize, ShadowDepth = 2, Opacity = 0.4, Color = Colors.Black }
        };

        public PopupWithShadow()
        {
            base.Content = _shadowHost;
        }

        /// <summary>
        /// The element shown inside the shadow.
        /// </summary>
        public new UIElement Content
        {
            get { return _shadowHost.Child; }
            set { _shadowHost.Child = value; }
        }
    }
}
