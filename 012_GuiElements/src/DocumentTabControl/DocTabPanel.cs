using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using GuiElements.ApplicationModels;
using GuiElements.Common;
using GuiUtils;

namespace GuiElements.DocumentTabControl
{
	/// <summary>
	/// The strip of document tabs. Its DataContext is the window's DocumentsModel; each document is
	/// shown by a DocTabItem inside a SlidingElement, so tabs can be reordered by dragging. A tab
	/// hovered long enough shows the document preview in Preview.
	/// </summary>
	public class DocTabPanel : SlidingItemsControl
	{
		public static readonly DependencyProperty IsHomeActiveProperty = DependencyProperty.Register("IsHomeActive",
			typeof(bool), typeof(DocTabPanel), new FrameworkPropertyMetadata(false));

		private readonly Popup _preview;

		static DocTabPanel()
		{
			// The default style puts the items into a DocTabPanelScroll (Themes/Generic.xaml).
			DefaultStyleKeyProperty.OverrideMetadata(typeof(DocTabPanel), new FrameworkPropertyMetadata(typeof(DocTabPanel)));
		}

		public DocTabPanel()
		{
			SetBinding(ItemsSourceProperty, new Binding("Items"));
			SetOrientation(this, Orientation.Horizontal);
			var stackPanel = new FrameworkElementFactory(typeof(StackPanel));
			stackPanel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
			ItemsPanel = new ItemsPanelTemplate(stackPanel);
			ItemTemplate = CreateItemTemplate();

			_preview = new Popup { StaysOpen = true, Placement = PlacementMode.Bottom, AllowsTransparency = true };
			ItemsSwapped += DocTabPanel_ItemsSwapped;
		}

		/// <summary>
		/// True while the pointer is over the strip, so moving to the next tab shows its preview at
		/// once.
		/// </summary>
		internal bool IsEntered { get; set; }

		internal Popup Preview
		{
			get { return _preview; }
		}

		internal bool IsMouseOverSmthTabItem
		{
			get { return AcquireSlidingItemsFromContainer().Any(n => n.IsMouseOver); }
		}

		/// <summary>
		/// The scroller of the strip (it holds the tabs and the substitutes of the active tab).
		/// </summary>
		internal DocTabPanelScroll Scroll
		{
			get { return this.GetParent<DocTabPanelScroll>(null) ?? this.GetChild<DocTabPanelScroll>(); }
		}

		/// <summary>
		/// The tab of the active document, or null.
		/// </summary>
		internal SlidingElement SelectedDocument
		{
			get { return AcquireSlidingItemsFromContainer().FirstOrDefault(n => (n.DataContext as Document)?.Active == true); }
		}

		public bool IsHomeActive
		{
			get { return (bool)GetValue(IsHomeActiveProperty); }
			set { SetValue(IsHomeActiveProperty, value); }
		}

		internal void HidePreview()
		{
			_preview.IsOpen = false;
			_preview.Child = null;
		}

		/// <summary>
		/// The home button is checked while the start page is shown instead of a document.
		/// </summary>
		public void SwitchHomeButtonState(bool isHomeActive)
		{
			IsHomeActive = isHomeActive;
		}

		private void DocTabPanel_ItemsSwapped(int oldIndex, int newIndex)
		{
			(DataContext as DocumentsModel)?.Move(oldIndex, newIndex);
		}

		private static DataTemplate CreateItemTemplate()
		{
			var sliding = new FrameworkElementFactory(typeof(SlidingElement));
			sliding.SetValue(SlidingElement.CanMoveProperty, true);
			sliding.AppendChild(new FrameworkElementFactory(typeof(DocTabItem)));
			var template = new DataTemplate { VisualTree = sliding };
			template.Seal();
			return template;
		}
	}
}
