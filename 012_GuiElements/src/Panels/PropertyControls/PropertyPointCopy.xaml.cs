using System.Windows.Controls;

namespace GuiElements.Panels.PropertyControls
{
	/// <summary>
	/// Interaction logic for PropertyPointCopy.xaml
	/// </summary>
	internal partial class PropertyPointCopy
	{
		/// <summary>
		/// Has no handlers of its own; the constructor only loads its markup.
		/// </summary>
		public PropertyPointCopy()
		{
			InitializeComponent();
		}
	}
}
