using System.Windows;
using System.Windows.Controls;

namespace GuiElements.Panels.ParameterControls
{
    /// <summary>
    /// Base grid of the parameter and property controls of the panels.
    /// </summary>
    public class GroupsPanelControlGrid : Grid
    {
        /// <summary>
        /// True while a property row shows its lightweight placeholder instead of the full editor.
        /// </summary>
        public static readonly DependencyProperty IsSimpleTemplateProperty =
            DependencyProperty.Register("IsSimpleTemplate", typeof(bool), typeof(GroupsPanelControlGrid), new FrameworkPropertyMetadata(false));

        public bool IsSimpleTemplate
        {
            get { return (bool)GetValue(IsSimpleTemplateProperty); }
            set { SetValue(IsSimpleTemplateProperty, value); }
        }

        /// <summary>
        /// Width available to a header text before it wraps to a second line.
        /// </summary>
        public virtual double MultilineTextWidth => ActualWidth;
    }
}
