/*
 * Groups four settable properties, a test location, a comment, test options and a resume flag,
 * into one mutable value type.
 */
using System.Windows;
using GuiElements.Dialog;
using GuiThemes.Theme;
using GuiUtils.Dialog;

namespace GuiMainWindow
{
    public struct RecordData
    {
        public string TestLocation { get; set; }
        public string Comment { get; set; }
        public GuiUtils.Test.TestOptions Options { get; set; }
        public bool IsResumeRecord { get; set; }
    }
}
