using GuiElements.Common.Types;

namespace GuiElements.Trees
{
    /// <summary>
    /// Entry of the licence-configuration tree (LicenceConfigDlg), shown by LicenceTreeItem; the host
    /// creates and fills the entries.
    /// </summary>
    public class LicenceTreeItemModel : VerticalTreeItemModel
    {
        public LicenceTreeItemModel(string header)
            : base(header)
        {
        }

        public LicenceTreeItemModel(string header, string icon)
            : base(header, icon)
        {
        }

        public override TreeItemType Type()
        {
            return TreeItemType.licenceItem;
        }
    }
}
