using System.Windows.Controls;

namespace GuiElements.Dialogs.CustomDialogs
{
    /// <summary>
    /// Button of the template dialog that adds a user folder of templates (DrawingByTemplateDlg
    /// handles its Click).
    /// </summary>
    public class OpenDirButton : Button
    {
    }
}
