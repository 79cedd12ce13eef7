/*
 * Describes the orientation attribute with two icon items, Vertical and Horizontal, that are never
 * collapsed. Their command parameters come from OrientationAttributeEnum rather than from the
 * shared draft attribute enum.
 */
using GuiElements.Commands;
using GuiElements.Common;
using GuiElements.Common.Models;
using GuiElements.DocumentTree;
using GuiElements.Localization.Provider;
using GuiElements.Properties;
using System;

namespace GuiElements.DocumentTree
{
	using Utils = GuiElements.Localization.Provider.Utils;
	/// <summary>
	/// Атрибут ориентации 
	/// </summary>
	public class OrientationAttributeModel : ModeSelectorModel, IDraftAttribute
	{
		public OrientationAttributeModel()
		{
			this.Add(new MenuItem
			{
				CheckStyle = MenuItemStyleEnum.IconDecorated,
				IconSymbol = char.ConvertFromUtf32(60255),
				Command = new WpfCommandParams((uint)OrientationAttributeEnum.Vertical),
				ToolTipDefinition = new ToolTipDefinition(Utils.LocText(Resources.DraftTree_AttrOrientationVertical))
			});

			this.Add(new MenuItem
			{
				CheckStyle = MenuItemStyleEnum.IconDecorated,
				IconSymbol = char.ConvertFromUtf32(60256),
				Command = new WpfCommandParams((uint)OrientationAttributeEnum.Horizontal),
				ToolTipDefinition = new ToolTipDefinition(Utils.LocText(Resources.DraftTree_AttrOrientationHorizontal))
			});
		}

		/// <summary>
		/// Steps to the next value defined in OrientationAttributeEnum and wraps to 1 when there is
		/// none. With members valued 1 and 2, for example, 1 goes to 2 and 2 goes back to 1. A
		/// start of 0 steps to 1 when 1 is defined.
		/// </summary>
		internal override bool RotateEnumValue()
		{
			if (Enum.IsDefined(typeof(OrientationAttributeEnum), EnumValue + 1))
			{
				EnumValue++;
			}
			else
			{
				EnumValue = 1;
			}

			return true;
		}

		#region Implementation of IDraftAttribute

		public DraftAttributesEnum Attribute { get { return DraftAttributesEnum.Orientation; } }
		public object Value { get { return ActiveItem.Command.WParam; } }

		#endregion Implementation of IDraftAttribute
	}
}
