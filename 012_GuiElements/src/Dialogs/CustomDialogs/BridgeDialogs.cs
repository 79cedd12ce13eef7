using System.Windows.Controls;

namespace GuiElements.Dialogs.CustomDialogs
{
    // Dialog contents that the native program creates and hands to the bridge (017) as GCHandle
    // targets. The bridge only casts the handle's target to them; neither it nor anything else in
    // the repository uses a member of theirs.

    public class ButtonsDlg : UserControl
    {
    }

    public class NewDocumentDlg : UserControl
    {
    }

    public class PropertiesManagementDlg : UserControl
    {
    }

    public class ReportDataSortDlg : UserControl
    {
    }

    public class SaveToRasterDlg : UserControl
    {
    }

    public class SheetFormatDlg : UserControl
    {
    }

    public class SymbolDlg : UserControl
    {
    }

    public class ToleranceClassDlg : UserControl
    {
    }
}
