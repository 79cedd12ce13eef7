/*
 * Declares a WPF user control built from its paired XAML markup. Its only state is the bool
 * dependency property IsPropertiesContent, which defaults to true.
 */
using System.Windows;
using System.Windows.Controls;

namespace GuiElements.TreeBasements
{
	public partial class GroupHostBasement : UserControl
	{
		#region Public fields

		/// <summary>Содержимое свойств. True - раскрыть Properties. False - раскрыть Content.</summary>
		public static readonly DependencyProperty IsPropertiesContentProperty =
			DependencyProperty.Register("IsPropertiesContent", typeof(bool), typeof(GroupHostBasement),
			new FrameworkPropertyMetadata(true));
		/// <summary>
		/// CLR wrapper over the dependency property. WPF bindings and styles call GetValue and
		/// SetValue directly, so logic added here would be skipped by them.
		/// </summary>
		public bool IsPropertiesContent
		{
			get
			{
				return (bool)(GetValue(IsPropertiesContentProperty));
			}
			set
			{
				SetValue(IsPropertiesContentProperty, value);
			}
		}

		#endregion

		#region Constructors and destructor
		static GroupHostBasement()
		{
		}
		public GroupHostBasement()
		{
			// Builds the visual tree from the XAML file; the control has no content until this
			// runs.
			this.InitializeComponent();
		}
		#endregion
	}
}
