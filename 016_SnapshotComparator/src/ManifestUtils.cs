/*
 * Maps the element name of a manifest XML node to the uid string that identifies the matching
 * snapshot. The match is on the node's Name exactly, so it is case-sensitive and includes any
 * namespace prefix. Unknown names yield an empty string rather than null or an exception.
 */
using System.Xml;

namespace SnapshotComparator
{
    public static class ManifestUtils
    {
        /// <summary>
        /// A null node throws NullReferenceException when its Name is read.
        /// </summary>
        public static string GetSnapshotUid(XmlNode node)
        {
            var snapshotUid = string.Empty;
            // The returned values do not share one form: two end with a vertical bar, and workarea
            // maps to a file path equal to NamesOfSnapshots.WorkAreaName. Callers should use the
            // value exactly as returned.
            switch (node.Name)
            {
                case "quickpanel":
                    snapshotUid = "QuickPanelControl|";
                    break;
                case "tray":
                    snapshotUid = "Inner_ShrinkableTray";
                    break;
                case "lefthub":
                    snapshotUid = "Inner_DockingHubLeft";
                    break;
                case "righthub":
                    snapshotUid = "Inner_DockingHubRight";
                    break;
                case "grouphost":
                    snapshotUid = "Inner_GroupHost";
                    break;
                case "vartree":
                    snapshotUid = "Inner_VarTree";
                    break;
                case "doctree":
                    snapshotUid = "Inner_MasterDetailTandem";
                    break;
                case "doctabs":
                    snapshotUid = "Inner_DocTabPanel|";
                    break;
                case "startpage":
                    snapshotUid = "Inner_StartPage";
                    break;
                case "mainwindow":
                    snapshotUid = "MainWindow";
                    break;
                case "workarea":
                    snapshotUid = @"\WorkArea.bin";
                    break;
                case "transparenttree":
                    snapshotUid = "Inner_TransparentTree";
                    break;
                case "modebuttons":
                    snapshotUid = "Inner_ModeButtons";
                    break;
                case "preview":
                    snapshotUid = "Inner_Preview";
                    break;
                case "propertiestree":
                    snapshotUid = "Inner_PropertiesMasterDetailTandem";
                    break;
                case "customizing":
                    snapshotUid = "Inner_Customizing";
                    break;
                case "librarytree":
                    snapshotUid = "Inner_LibraryTree";
                    break;
                case "componentgroups":
                    snapshotUid = "Inner_ComponentGroups";
                    break;
                case "numerictable":
                    snapshotUid = "Inner_NumericTable";
                    break;
                case "layerstree":
                    snapshotUid = "Inner_LayersTree";
                    break;
                // Unlisted names fall through here and keep the empty initial value.
                default:
                    break;
            }
            return snapshotUid;
        }
    }
}
