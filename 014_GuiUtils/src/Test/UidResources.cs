/*
 * Holds the uid strings of the main window's parts, plus a reflection lookup that reports whether
 * a given string equals any of them. Adding a public field here makes it part of that lookup
 * automatically.
 */
namespace GuiUtils.Test
{
    public static class UidResources
    {
        public static bool Contains(string uid)
        {
            // GetFields returns the public fields, all of them static here, so GetValue(null)
            // reads them; the comparison is exact and case-sensitive, so a trailing bar such as in
            // QuickPanelControl| must match too.
            var fields = typeof(UidResources).GetFields();
            foreach (var field in fields)
            {
                if (field.GetValue(null).ToString() == uid)
                {
                    return true;
                }
            }
            return false;
        }

        public static string QuickPanelUid = "QuickPanelControl|";
        public static string TrayUid = "Inner_ShrinkableTray";
        public static string DockingLeftUid = "Inner_DockingHubLeft";
        public static string DockingRightUid = "Inner_DockingHubRight";
        public static string ParamTabUid = "Inner_GroupHost";
        public static string VarTabUid = "Inner_VarTree";
        public static string DrawTabUid = "Inner_MasterDetailTandem";
        public static string DocTabPanelUid = "Inner_DocTabPanel|";
        public static string TitleUid = "Title";
        public static string StartPageUid = "Inner_StartPage";
        public static string WindowBonesUid = "MainWindow";
        public static string LayersTreeUid = "Inner_LayersTree";
    }
}
