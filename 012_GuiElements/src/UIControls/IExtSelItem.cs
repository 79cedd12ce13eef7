/*
 * Items report one of eighteen kinds and carry a settable IntPtr of item data.
 */
using System;

namespace GuiElements.UIControls
{
	public interface IExtSelItem
	{
		ExtSelItemTypeEnum GetItemType();

		IntPtr ItemData { get; set; }
	}

	public enum ExtSelItemTypeEnum
	{
		Empty,
		ItemsGroup,
		Text,
		Int,
		Double,
		Bool,
		Combo,
		ComboEdit,
		ComboImage,
		ComboInt,
		ComboDouble,
		Color,
		Style,
		Font,
		LineStyle,
		Group,
		Header,
		Original
	}
}
