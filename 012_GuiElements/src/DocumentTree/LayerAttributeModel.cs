/*
 * Describes the layer attribute of a tree item as icon menu items for the source layer and the
 * current layer. It also adds None and Indeterminate items collapsed, so they can be shown but not
 * chosen. Short clicks go through RotateEnumValue, which switches between LayerSource and
 * LayerCurrent. Attribute and Value give the selector what it puts into its change event.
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
	/// Атрибут слоя 
	/// </summary>
	public class LayerAttributeModel : ModeSelectorModel, IDraftAttribute
	{
		public LayerAttributeModel()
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
				IconSymbol = char.ConvertFromUtf32(63178),
				ToolTipDefinition = new ToolTipDefinition(Utils.LocText(Resources.FeatureTree_AttrIndeterminate)),
				Command = new WpfCommandParams((uint)DraftAttributeEnum.Indeterminate)
			});

			this.Add(new MenuItem
			{
				CheckStyle = MenuItemStyleEnum.IconDecorated,
				IconSymbol = char.ConvertFromUtf32(59478),
				ToolTipDefinition = new ToolTipDefinition(Utils.LocText(Resources.LayerAttr_SourceLayer)),
				Command = new WpfCommandParams((uint)DraftAttributeEnum.LayerSource)

			});

			this.Add(new MenuItem
			{
				CheckStyle = MenuItemStyleEnum.IconDecorated,
				IconSymbol = char.ConvertFromUtf32(59477),
				ToolTipDefinition = new ToolTipDefinition(Utils.LocText(Resources.LayerAttr_CurrentLayer)),
				Command = new WpfCommandParams((uint)DraftAttributeEnum.LayerCurrent)

			});
		}

		/// <summary>
		/// A value from LayerSource up to but not including LayerCurrent becomes LayerCurrent, and
		/// any other value, LayerCurrent included, becomes LayerSource. Short clicks therefore only
		/// ever assign these two values, never None or Indeterminate.
		/// </summary>
		internal override bool RotateEnumValue()
		{
			if (EnumValue < (uint)DraftAttributeEnum.LayerSource || EnumValue >= (uint)DraftAttributeEnum.LayerCurrent)
			{
				EnumValue = EnumValue = (uint)DraftAttributeEnum.LayerSource;
			}
			else
			{
				EnumValue = EnumValue = (uint)DraftAttributeEnum.LayerCurrent;
			}

			return true;
		}

		#region Implementation of IDraftAttribute

		public DraftAttributesEnum Attribute { get { return DraftAttributesEnum.Layer; } }
		public object Value
		{
			get
			{
				// Read from the command of the base model's active item rather than from
				// EnumValue.
				return ActiveItem.Command.WParam;
			}
		}

		#endregion Implementation of IDraftAttribute
	}
}
