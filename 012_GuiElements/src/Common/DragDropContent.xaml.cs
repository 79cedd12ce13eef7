/*
 * ContentPresenter code-behind; its visual definition comes from the XAML that InitializeComponent
 * loads.
 */
using System.Windows.Controls;

namespace GuiElements.Common
{
    public partial class DragDropContent : ContentPresenter
    {
        public DragDropContent()
        {
            InitializeComponent();
        }
    }
}
