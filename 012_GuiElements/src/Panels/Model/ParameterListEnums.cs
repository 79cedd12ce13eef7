/*
 * Parameter list kinds, converted through ParameterListTypeConverter, and list selection modes,
 * all implicitly numbered from 0.
 */
using System.ComponentModel;

namespace GuiElements.Panels.Model
{
	[TypeConverter(typeof(ParameterListTypeConverter))]
	public enum ParameterListTypeEnum
	{
		PlainList,
      CheckBoxList,
		RadioList
	}

	public enum ParameterListSelectionEnum
	{
		Single,
		Multiple,
      Extended,
      DownToEnd,
      SingleWithKeyboard
	}
}
