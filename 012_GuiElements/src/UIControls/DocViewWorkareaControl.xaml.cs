/*
 * Code-behind for a XAML-defined control; the constructor only loads its markup.
 */
using System.Windows.Controls;

namespace GuiElements.UIControls
{
    public partial class DocViewWorkareaControl
    {
        public DocViewWorkareaControl()
        {
            InitializeComponent();
        }
    }
}
