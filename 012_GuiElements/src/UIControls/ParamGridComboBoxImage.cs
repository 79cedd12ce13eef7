using System;

namespace GuiElements.Panels.Model
{
    /// <summary>
    /// Grid column shown as an image combo box (ComboBoxImageCell). IsEnableEvents lets the host
    /// fill the value without the cell reporting it back as a user change.
    /// </summary>
    public class ParamGridComboBoxImage : ParamGridColumn
    {
        public ParamGridComboBoxImage()
        {
            IsEnableEvents = true;
        }

        public bool IsEnableEvents { get; set; }

        public override Object Clone()
        {
            return new ParamGridComboBoxImage { IsEnableEvents = IsEnableEvents };
        }

        public override ParamGridColumnEnum ColumnType
        {
            get { return ParamGridColumnEnum.ComboBoxImage; }
        }
    }
}
