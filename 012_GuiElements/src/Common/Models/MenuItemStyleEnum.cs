/*
 * Lists menu item styles, which are converted through their own TypeConverter, and declares a
 * node-data callback that returns an unsigned count.
 */
using System;
using System.ComponentModel;

namespace GuiElements.Common.Models
{
	[TypeConverter(typeof(MenuItemStyleEnumTypeConverter))]
	public enum MenuItemStyleEnum
	{
		PlainStyle,
		Checkable,
		RadioButton,
		IconDecorated,
		IconCheckBox,
		ComboItem
	}

	public delegate uint TreeAccentedNodesCountHandler(IntPtr nodeData);
}
