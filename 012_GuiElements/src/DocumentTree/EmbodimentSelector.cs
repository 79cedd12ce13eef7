/*
 * A WPF mode-selector button offering three embodiment choices, each a menu item whose command
 * carries a numeric code, with the model bound as data context. When a command executes, base
 * handling runs first, then the enclosing RegularTreeItem is looked up and, if its data is still
 * connected, a bubbling EmbodimentChanged event carries that item's data upward.
 */
using GuiElements.Commands;
using GuiElements.Common.Models;
using GuiElements.Common.Types;
using GuiUtils;
using System.Windows;
using System.Windows.Data;

namespace GuiElements.DocumentTree
{
	/// <summary>
	/// Wpf component: Visual appearance of regular document tree selector.
	/// </summary>
	internal class EmbodimentSelector : ModeSelectorButton
	{
		/// <summary>
		/// Codes carried in each item's command; OnShortClick compares the model's EnumValue
		/// against WYSIWYG.
		/// </summary>
		private const uint REGULAR = 0u;
		private const uint WYSIWYG = 1u;
		private const uint JSON = 2u;

		/// <summary>
		/// Embodiment changed event
		/// </summary>
		public static readonly RoutedEvent EmbodimentChangedEvent;

		/// <summary>
		/// Static constructor
		/// </summary>
		static EmbodimentSelector()
		{
			// Bubble routing lets any ancestor element of the selector handle the change.
			EmbodimentChangedEvent =
				EventManager.RegisterRoutedEvent(nameof(EmbodimentChanged),
					RoutingStrategy.Bubble,
					typeof(RoutedEventHandler),
					typeof(EmbodimentSelector));
		}

		/// <summary>
		/// Constructor
		/// </summary>
		public EmbodimentSelector()
		{
			this.model = new ModeSelectorModel();
			// Unlike the other two items, this one sets no check style or icon.
			this.model.Add(new MenuItem() { Command = new WpfCommandParams(REGULAR, 0L, "") });
			this.model.Add(new MenuItem()
			{
				CheckStyle = MenuItemStyleEnum.IconDecorated,
				IconSymbol = char.ConvertFromUtf32(0xEEEE),
				Command = new WpfCommandParams(WYSIWYG, 0L, "")
			});
			this.model.Add(new MenuItem()
			{
				CheckStyle = MenuItemStyleEnum.IconDecorated,
				IconSymbol = char.ConvertFromUtf32(0xF6D5),
				Command = new WpfCommandParams(JSON, 0L, "")
			});

			this.DataContext = this.model;
		}

		/// <summary>
		/// Embodiment changed event handler
		/// </summary>
		public event RoutedEventHandler EmbodimentChanged
		{
			add { this.AddHandler(EmbodimentChangedEvent, value); }
			remove { this.RemoveHandler(EmbodimentChangedEvent, value); }
		}

		/// <inheritdoc/>
		protected override void OnShortClick()
		{
			// A short click re-runs the command path only while WYSIWYG is selected; other values
			// do nothing.
			if (this.model.EnumValue == WYSIWYG)
			{
				this.CommandExecuted(this, new RoutedEventArgs(Property.CommandExecutedEvent, this));
			}
		}

		/// <inheritdoc/>
		protected override void CommandExecuted(object sender, RoutedEventArgs e)
		{
			base.CommandExecuted(sender, e);
			var item = VisualTreeHelper.GetParent<RegularTreeItem>(this, null);
			// A disconnected data context means the tree item is detached, so no event is raised.
			if ((item != null) && (item.DataContext != BindingOperations.DisconnectedSource))
			{
				this.RaiseEvent(new TreeEventArgs(EmbodimentChangedEvent, (BaseTreeItem)item.DataContext));
			}
		}
	}
}
