/*
 * Combo selection item that passes its data pointer to the base class and identifies itself as the
 * ComboEdit type.
 */
using System.Windows;

namespace GuiElements.UIControls
{
    public class ExtSelEditComboItem : ExtSelComboItem
    {
        static ExtSelEditComboItem()
        {
            // Makes WPF resolve a theme style keyed to this type rather than the base item's
            // style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ExtSelEditComboItem), new FrameworkPropertyMetadata(typeof(ExtSelEditComboItem)));
        }

        public ExtSelEditComboItem(System.IntPtr data) : base(data)
        {
        }

        public override ExtSelItemTypeEnum GetItemType()
        {
            return ExtSelItemTypeEnum.ComboEdit;
        }
    }
}
