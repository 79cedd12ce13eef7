/*
 * Code-behind for a Button-derived delete control that only loads its XAML.
 */
using System.Windows.Controls;

namespace GuiElements.Trees.DocTemplateTree
{
	public partial class DeleteButton : Button
	{
		public DeleteButton()
		{
			this.InitializeComponent();
		}
	}
}
