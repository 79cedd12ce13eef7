using System.Windows;

namespace GuiElements.ToolBarElements
{
    /// <summary>
    /// Interaction logic for PreviewToolBarControl.xaml
    /// </summary>
    internal partial class PreviewToolBarControl
    {
        /// <summary>
        /// Adds no members; all behaviour comes from the ToolBarControl base.
        /// </summary>
        public PreviewToolBarControl()
        {
            InitializeComponent();
        }
    }
}
