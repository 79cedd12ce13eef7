/*
 * Describes the multiplicity attribute as nine visible icon menu items: one non-leaving mode, four
 * leaving modes and four symmetric modes. RotateEnumValue always returns false, so a short click
 * on the selector opens the popup instead of cycling. The new value then comes from the item
 * picked there, and Value reports the command parameter of the active item.
 */
using GuiElements.Commands;
using GuiElements.Common;
using GuiElements.Common.Models;
using GuiElements.DocumentTree;
using GuiElements.Localization.Provider;
using GuiElements.Properties;

namespace GuiElements.DocumentTree
{
	using Utils = GuiElements.Localization.Provider.Utils;
	/// <summary>
	/// Атрибут множественности 
	/// Влияет на механизм покидания учета формы объекта (дублирование/симметрия)
	/// </summary>
	public class MultipleAttributeModel : ModeSelectorModel, IDraftAttribute
	{
		/// <summary>
		/// Unlike the other attribute models here, there are no collapsed None or Indeterminate
		/// entries. Every item shares the same Multiplicity tooltip text, so only the icon tells
		/// the modes apart. The order of the Add calls sets the order of the entries in the
		/// collection.
		/// </summary>
		public MultipleAttributeModel()
		{
			this.Add(new MenuItem
			{
				IconSymbol = char.ConvertFromUtf32(59457),
				CheckStyle = MenuItemStyleEnum.IconDecorated,
				Command = new WpfCommandParams((uint)DraftAttributeEnum.MultipleNonLeaving),
				ToolTipDefinition = new ToolTipDefinition(Utils.LocText(Resources.String_Multiplicity))
			});

			this.Add(new MenuItem
			{
				IconSymbol = char.ConvertFromUtf32(59458),
				CheckStyle = MenuItemStyleEnum.IconDecorated,
				Command = new WpfCommandParams((uint)DraftAttributeEnum.MultipleLeavingOnlyOriginalHorizontally),
				ToolTipDefinition = new ToolTipDefinition(Utils.LocText(Resources.String_Multiplicity))
			});

			this.Add(new MenuItem
			{
				IconSymbol = char.ConvertFromUtf32(59459),
				CheckStyle = MenuItemStyleEnum.IconDecorated,
				Command = new WpfCommandParams((uint)DraftAttributeEnum.MultipleLeavingOnlyOriginalVertically),
				ToolTipDefinition = new ToolTipDefinition(Utils.LocText(Resources.String_Multiplicity))
			});

			this.Add(new MenuItem
			{
				IconSymbol = char.ConvertFromUtf32(59460),
				CheckStyle = MenuItemStyleEnum.IconDecorated,
				Command = new WpfCommandParams((uint)DraftAttributeEnum.MultipleLeavingAll),
				ToolTipDefinition = new ToolTipDefinition(Utils.LocText(Resources.String_Multiplicity))
			});

			this.Add(new MenuItem
			{
				IconSymbol = char.ConvertFromUtf32(59461),
				CheckStyle = MenuItemStyleEnum.IconDecorated,
				Command = new WpfCommandParams((uint)DraftAttributeEnum.MultipleLeavingMax8),
				ToolTipDefinition = new ToolTipDefinition(Utils.LocText(Resources.String_Multiplicity))
			});

			this.Add(new MenuItem
			{
				IconSymbol = char.ConvertFromUtf32(59462),
				CheckStyle = MenuItemStyleEnum.IconDecorated,
				Command = new WpfCommandParams((uint)DraftAttributeEnum.MultipleSymmetricOnlyOriginalHorizontally),
				ToolTipDefinition = new ToolTipDefinition(Utils.LocText(Resources.String_Multiplicity))
			});

			this.Add(new MenuItem
			{
				IconSymbol = char.ConvertFromUtf32(59463),
				CheckStyle = MenuItemStyleEnum.IconDecorated,
				Command = new WpfCommandParams((uint)DraftAttributeEnum.MultipleSymmetricOnlyOriginalVertically),
				ToolTipDefinition = new ToolTipDefinition(Utils.LocText(Resources.String_Multiplicity))
			});

			this.Add(new MenuItem
			{
				IconSymbol = char.ConvertFromUtf32(59464),
				CheckStyle = MenuItemStyleEnum.IconDecorated,
				Command = new WpfCommandParams((uint)DraftAttributeEnum.MultipleSymmetricAll),
				ToolTipDefinition = new ToolTipDefinition(Utils.LocText(Resources.String_Multiplicity))
			});

			this.Add(new MenuItem
			{
				IconSymbol = char.ConvertFromUtf32(59465),
				CheckStyle = MenuItemStyleEnum.IconDecorated,
				Command = new WpfCommandParams((uint)DraftAttributeEnum.MultipleSymmetricMax8),
				ToolTipDefinition = new ToolTipDefinition(Utils.LocText(Resources.String_Multiplicity))
			});
		}

		/// <summary>
		/// Returning false makes DraftAttributeSelector open its popup on a short click, and it
		/// leaves EnumValue unchanged.
		/// </summary>
		internal override bool RotateEnumValue()
		{
			return false;
		}

		#region Implementation of IDraftAttribute

		public DraftAttributesEnum Attribute { get { return DraftAttributesEnum.Multiple; } }
		/// <summary>
		/// Taken from the active item's command, so it follows whichever entry the base model marks
		/// active, for example after a pick in the popup.
		/// </summary>
		public object Value { get { return ActiveItem.Command.WParam; } }

		#endregion Implementation of IDraftAttribute
	}
}
