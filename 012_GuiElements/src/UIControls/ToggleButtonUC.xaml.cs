/*
 * Code-behind for a ToolButton-derived toggle button control that only loads its markup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using GuiElements.UIControls.DataTableControl;

namespace GuiElements.UIControls
{
	/// <summary>
	/// Interaction logic for ToggleButtonUC.xaml
	/// </summary>
	public partial class ToggleButtonUC : ToolButton
	{
		public ToggleButtonUC()
		{
			InitializeComponent();
		}
	}
}
