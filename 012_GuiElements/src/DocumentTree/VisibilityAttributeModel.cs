/*
 * Describes the visibility attribute with four visible choices: visible, invisible and their
 * by-layer counterparts. Collapsed None and Indeterminate items can be shown but are not offered.
 * A short click cycles only between Visible and Invisible through RotateEnumValue. Attribute and
 * Value supply the data for the selector's change event.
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
	/// Атрибут видимости 
	/// </summary>
	public class VisibilityAttributeModel : ModeSelectorModel, IDraftAttribute
	{
		public VisibilityAttributeModel()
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
				IconSymbol = char.ConvertFromUtf32(60267),
				ToolTipDefinition = new ToolTipDefinition(Utils.LocText(Resources.FeatureTree_AttrIndeterminate)),
				Command = new WpfCommandParams((uint)DraftAttributeEnum.Indeterminate)
			});

			this.Add(new MenuItem
			{
				CheckStyle = MenuItemStyleEnum.IconDecorated,
				IconSymbol = char.ConvertFromUtf32(59494),
				ToolTipDefinition = new ToolTipDefinition(Utils.LocText(Resources.FeatureTree_AttrVisible)),
				Command = new WpfCommandParams((uint)DraftAttributeEnum.Visible)

			});

			this.Add(new MenuItem
			{
				CheckStyle = MenuItemStyleEnum.IconDecorated,
				IconSymbol = char.ConvertFromUtf32(59493),
				ToolTipDefinition = new ToolTipDefinition(Utils.LocText(Resources.FeatureTree_AttrInvisible)),
				Command = new WpfCommandParams((uint)DraftAttributeEnum.Invisible)

			});

			this.Add(new MenuItem
			{
				CheckStyle = MenuItemStyleEnum.IconDecorated,
				IconSymbol = char.ConvertFromUtf32(58744),
				ToolTipDefinition = new ToolTipDefinition(Utils.LocText(Resources.FeatureTree_AttrVisibleByLayer)),
				Command = new WpfCommandParams((uint)DraftAttributeEnum.ByLayerVisible)

			});

			this.Add(new MenuItem
			{
				CheckStyle = MenuItemStyleEnum.IconDecorated,
				IconSymbol = char.ConvertFromUtf32(61255),
				ToolTipDefinition = new ToolTipDefinition(Utils.LocText(Resources.FeatureTree_AttrInvisibleByLayer)),
				Command = new WpfCommandParams((uint)DraftAttributeEnum.ByLayerInvisible)

			});
		}

		/// <summary>
		/// A value from Visible up to but not including Invisible becomes Invisible, and every
		/// other value becomes Visible. Only these two values are ever assigned here, so a short
		/// click moves an item shown as by-layer onto one of the plain states and never back to
		/// by-layer.
		/// </summary>
		internal override bool RotateEnumValue()
		{
			if (EnumValue < (uint)DraftAttributeEnum.Visible || EnumValue >= (uint)DraftAttributeEnum.Invisible)
			{
				EnumValue = (uint)DraftAttributeEnum.Visible;
			}
			else
			{
				EnumValue = (uint)DraftAttributeEnum.Invisible;
			}

			return true;
		}

		#region Implementation of IDraftAttribute

		public DraftAttributesEnum Attribute { get { return DraftAttributesEnum.Visibility; } }
		/// <summary>
		/// The command parameter of the active item, which can be one of the by-layer values even
		/// though short clicks never set one.
		/// </summary>
		public object Value { get { return ActiveItem.Command.WParam; } }

		#endregion Implementation of IDraftAttribute
	}
}
