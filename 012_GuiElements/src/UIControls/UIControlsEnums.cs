/*
 * Adorner kinds, button types converted through ButtonTypeConverter, comparison conditions and
 * variables table cell types.
 */
using System.ComponentModel;
using GuiElements.Utils;

namespace GuiElements.UIControls
{
	public enum AdornerKind
	{
		SeveralDifferentValues,
		Error,
		RedBorder,
		ColoredBorder,
		KbdFocus,
		CurState,
		MouseOver,
		SelectionPropertiesTree
	}

	[TypeConverter(typeof(ButtonTypeConverter))]
	public enum ButtonTypeEnum
	{
		Push,
		Check,
		Radio
	}

	/// <summary>
	/// NoCondition is 0, so a default ConditionEnum is NoCondition.
	/// </summary>
	public enum ConditionEnum
	{
		NoCondition,
		Equal,
		NotEqual,
		GeatherEqual,
		LessEqual,
		Geather,
		Less,
		Contains,
		NotContains
	}

	public enum VariablesTableCellType
	{
		Text,
		Numeric
	}
}
