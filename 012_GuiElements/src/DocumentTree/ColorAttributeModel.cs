/*
 * Color attribute model whose behaviour all comes from ColorBaseAttrModel. This subclass only tags
 * the attribute kind as Color, so events built from it carry that kind.
 */
using GuiElements.Commands;
using GuiElements.Common;
using GuiElements.Common.Models;
using GuiElements.Localization.Provider;
using GuiElements.Properties;

namespace GuiElements.DocumentTree
{
	/// <summary>
	/// Атрибут цвета 
	/// </summary>
	public class ColorAttributeModel : ColorBaseAttrModel
	{
		#region Implementation of IDraftAttribute

		public override DraftAttributesEnum Attribute { get { return DraftAttributesEnum.Color; } }

		#endregion Implementation of IDraftAttribute
	}
}
