/*
 * Describes the active/background attribute of a tree item as icon menu items with localized
 * tooltips, on top of ModeSelectorModel. The None and Indeterminate items are added collapsed, so
 * they can show a state without being offered as choices. A short click on the selector calls
 * RotateEnumValue, which switches between the Active and Background values. The selector then
 * reads Attribute and Value to build its change event.
 */
using GuiElements.Commands;
using GuiElements.Common;
using GuiElements.Common.Models;
using GuiElements.Localization.Provider;
using GuiElements.Properties;
using System.Windows;

namespace GuiElements.DocumentTree
{
	using Utils = GuiElements.Localization.Provider.Utils;
	/// <summary>
	/// Атрибут активности Активный/Фоновый
	/// </summary>
	public class ActivityAttributeModel : ModeSelectorModel, IDraftAttribute
	{
		public ActivityAttributeModel()
		{
			this.Add(new MenuItem
			{
				Visibility = Visibility.Collapsed,
				CheckStyle = MenuItemStyleEnum.IconDecorated,
				IconSymbol = char.ConvertFromUtf32(61166),
				Command = new WpfCommandParams((uint)DraftAttributeEnum.None)
			});

			this.Add(new MenuItem
			{
				Visibility = Visibility.Collapsed,
				CheckStyle = MenuItemStyleEnum.IconDecorated,
				IconSymbol = char.ConvertFromUtf32(60268),
				ToolTipDefinition = new ToolTipDefinition(Utils.LocText(Resources.FeatureTree_AttrIndeterminate)),
				Command = new WpfCommandParams((uint)DraftAttributeEnum.Indeterminate)
			});

			this.Add(new MenuItem
			{
				CheckStyle = MenuItemStyleEnum.IconDecorated,
				IconSymbol = char.ConvertFromUtf32(59469),
				ToolTipDefinition = new ToolTipDefinition(Utils.LocText(Resources.FeatureTree_AttrActive)),
				Command = new WpfCommandParams((uint)DraftAttributeEnum.Active)
			});

			this.Add(new MenuItem
			{
				CheckStyle = MenuItemStyleEnum.IconDecorated,
				IconSymbol = char.ConvertFromUtf32(59470),
				ToolTipDefinition = new ToolTipDefinition(Utils.LocText(Resources.FeatureTree_AttrBackground)),
				Command = new WpfCommandParams((uint)DraftAttributeEnum.Background)
			});
		}

		/// <summary>
		/// A value from Active up to but not including Background becomes Background, and every
		/// other value, Background itself among them, becomes Active. When Active sorts below
		/// Background, clicks therefore alternate Active, Background, Active. Returning true tells
		/// the selector to raise its change event instead of opening the popup.
		/// </summary>
		internal override bool RotateEnumValue()
		{
			if (EnumValue < (uint)DraftAttributeEnum.Active || EnumValue >= (uint)DraftAttributeEnum.Background)
			{
				EnumValue = (uint)DraftAttributeEnum.Active;
			}
			else
			{
				EnumValue = (uint)DraftAttributeEnum.Background;
			}

			return true;
		}

		#region Implementation of IDraftAttribute

		public DraftAttributesEnum Attribute { get { return DraftAttributesEnum.Activity; } }
		public object Value { get { return ActiveItem.Command.WParam; } }

		#endregion Implementation of IDraftAttribute
	}
}
