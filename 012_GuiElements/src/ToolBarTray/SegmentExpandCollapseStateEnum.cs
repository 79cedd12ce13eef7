/*
 * Three-state zero-based enum whose type conversion uses SwitchStateEnumTypeConverter.
 */
using System.ComponentModel;

namespace GuiElements.ToolBarTray
{
	[TypeConverter(typeof(SwitchStateEnumTypeConverter))]
	public enum SegmentExpandCollapseStateEnum
	{
		Expand = 0,
		Collapse,
		Inactive
	}
}
