/*
 * Code-behind for a ToggleButton-derived filter control that only loads its XAML.
 */
using System.Windows;
using System.Windows.Controls.Primitives;

namespace GuiElements.Trees.DocTemplateTree
{
	public partial class FilterButton : ToggleButton
	{
		public FilterButton()
		{
			InitializeComponent();
		}
	}
}
