/*
 * A text-box cell that never edits: setting IsEditMode is ignored, CommitEdit does nothing, and
 * FocusCell only takes keyboard focus.
 */
using System.Windows;
using System.Windows.Input;
using GuiElements.UIControls;

namespace GuiElements.DocumentTree.PropertiesTree.Cells
{
    internal class TitleCell : TextBoxElementary, IPropertyCell
    {
        public bool IsEditMode { get => false; set { } }

        public void FocusCell()
        {
            Keyboard.Focus(this);
        }

        public void CommitEdit() { }
    }
}
