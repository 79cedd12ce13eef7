/*
 * Describes the scaling attribute as Scaled and NonScaled icon items plus a collapsed None item.
 * Unlike several sibling models, it has no Indeterminate entry. Short clicks switch between the
 * two visible values through RotateEnumValue.
 */
using GuiElements.Commands;
using GuiElements.Common;
using GuiElements.Common.Models;
using GuiElements.DocumentTree;
using GuiElements.Localization.Provider;
using GuiElements.Properties;
using System.Windows;

namespace GuiElements.DocumentTree
{
	using Utils = GuiElements.Localization.Provider.Utils;
	/// <summary>
	/// Атрибут масштабирования 
	/// </summary>
	public class ScaleAttributeModel : ModeSelectorModel, IDraftAttribute
	{
		public ScaleAttributeModel()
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
				CheckStyle = MenuItemStyleEnum.IconDecorated,
				IconSymbol = char.ConvertFromUtf32(59475),
				ToolTipDefinition = new ToolTipDefinition(Utils.LocText(Resources.ScaleAttr_Scaled)),
				Command = new WpfCommandParams((uint)DraftAttributeEnum.Scaled)

			});

			this.Add(new MenuItem
			{
				CheckStyle = MenuItemStyleEnum.IconDecorated,
				IconSymbol = char.ConvertFromUtf32(59476),
				ToolTipDefinition = new ToolTipDefinition(Utils.LocText(Resources.ScaleAttr_NonScaled)),
				Command = new WpfCommandParams((uint)DraftAttributeEnum.NonScaled)

			});
		}

		/// <summary>
		/// A value from Scaled up to but not including NonScaled becomes NonScaled, and any other
		/// value, NonScaled itself included, becomes Scaled. Returning true makes the selector
		/// raise AttributeChanged rather than open its popup.
		/// </summary>
		internal override bool RotateEnumValue()
		{
			if (EnumValue < (uint)DraftAttributeEnum.Scaled || EnumValue >= (uint)DraftAttributeEnum.NonScaled)
			{
				EnumValue = (uint)DraftAttributeEnum.Scaled;
			}
			else
			{
				EnumValue = (uint)DraftAttributeEnum.NonScaled;
			}

			return true;
		}

		#region Implementation of IDraftAttribute

		public DraftAttributesEnum Attribute { get { return DraftAttributesEnum.Scale; } }
		/// <summary>
		/// Read from the active item's command parameter, not from EnumValue.
		/// </summary>
		public object Value { get { return ActiveItem.Command.WParam; } }

		#endregion Implementation of IDraftAttribute
	}
}
