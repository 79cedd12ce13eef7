/*
 * Describes the print attribute as Allowed and Forbidden icon items with localized tooltips. None
 * and Indeterminate items are added collapsed, so they can show a state without being offered as
 * choices. RotateEnumValue toggles between the two visible values. Attribute and Value supply the
 * kind and the current command parameter for the selector's change event.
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
	/// Атрибут печати Можно/Нельзя
	/// </summary>
	public class PrintAttributeModel : ModeSelectorModel, IDraftAttribute
	{
		public PrintAttributeModel()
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
				IconSymbol = char.ConvertFromUtf32(60269),
				ToolTipDefinition = new ToolTipDefinition(Utils.LocText(Resources.FeatureTree_AttrIndeterminate)),
				Command = new WpfCommandParams((uint)DraftAttributeEnum.Indeterminate)
			});

			this.Add(new MenuItem
			{
				CheckStyle = MenuItemStyleEnum.IconDecorated,
				IconSymbol = char.ConvertFromUtf32(59471),
				ToolTipDefinition = new ToolTipDefinition(Utils.LocText(Resources.PrintAttr_Allowed)),
				Command = new WpfCommandParams((uint)DraftAttributeEnum.PrintAllowed)
			});

			this.Add(new MenuItem
			{
				CheckStyle = MenuItemStyleEnum.IconDecorated,
				IconSymbol = char.ConvertFromUtf32(59472),
				ToolTipDefinition = new ToolTipDefinition(Utils.LocText(Resources.PrintAttr_Forbidden)),
				Command = new WpfCommandParams((uint)DraftAttributeEnum.PrintForbidden)
			});
		}

		/// <summary>
		/// A value from PrintAllowed up to but not including PrintForbidden becomes PrintForbidden,
		/// and every other value, PrintForbidden among them, becomes PrintAllowed. When Allowed
		/// sorts first, clicks alternate Allowed, Forbidden, Allowed. Returning true tells the
		/// selector to raise its event.
		/// </summary>
		internal override bool RotateEnumValue()
		{
			if (EnumValue < (uint)DraftAttributeEnum.PrintAllowed || EnumValue >= (uint)DraftAttributeEnum.PrintForbidden)
			{
				EnumValue = (uint)DraftAttributeEnum.PrintAllowed;
			}
			else
			{
				EnumValue = (uint)DraftAttributeEnum.PrintForbidden;
			}

			return true;
		}

		#region Implementation of IDraftAttribute

		public DraftAttributesEnum Attribute { get { return DraftAttributesEnum.Print; } }
		public object Value { get { return ActiveItem.Command.WParam; } }

		#endregion Implementation of IDraftAttribute
	}
}
