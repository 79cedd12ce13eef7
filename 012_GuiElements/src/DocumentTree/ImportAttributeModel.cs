using GuiElements.Commands;
using GuiElements.Common.Models;

namespace GuiElements.DocumentTree
{
	/// <summary>
	/// Import cell of an imported image: kept as an external link or incorporated in the document.
	/// </summary>
	public class ImportAttributeModel : ModeSelectorModel, IDraftAttribute
	{
		public ImportAttributeModel()
		{
			this.Add(new MenuItem
			{
				CheckStyle = MenuItemStyleEnum.IconDecorated,
				IconSymbol = char.ConvertFromUtf32(59471),
				Command = new WpfCommandParams((uint)ImportAttributeEnum.External)
			});
			this.Add(new MenuItem
			{
				CheckStyle = MenuItemStyleEnum.IconDecorated,
				IconSymbol = char.ConvertFromUtf32(59472),
				Command = new WpfCommandParams((uint)ImportAttributeEnum.Incorporated)
			});
		}

		/// <summary>
		/// External and incorporated alternate; anything else becomes external.
		/// </summary>
		internal override bool RotateEnumValue()
		{
			EnumValue = EnumValue == (uint)ImportAttributeEnum.External ? (uint)ImportAttributeEnum.Incorporated : (uint)ImportAttributeEnum.External;
			return true;
		}

		public DraftAttributesEnum Attribute { get { return DraftAttributesEnum.Import; } }

		public object Value { get { return ActiveItem.Command.WParam; } }
	}
}
