using System.Windows.Controls;

namespace GuiElements.UIControls
{
    /// <summary>
    /// The product's rich text box (dialogs fill its Document); it keeps the standard RichTextBox
    /// look and behaviour.
    /// </summary>
    public class RichTextBoxControl : RichTextBox
    {
    }
}
