using System.ComponentModel;
using System.Linq;
using GuiElements.Common.Models;

namespace GuiElements.ApplicationModels
{
    /// <summary>
    /// Tree of the dependencies of the selected feature, shown under the feature tree. Its
    /// attribute columns follow the attribute-mode menu items of that feature tree.
    /// </summary>
    public class DependenciesTreeModel : FeatureTreeModel
    {
        public DependenciesTreeModel() : base(TreeKindEnum.RelationTree)
        {
        }

        /// <summary>
        /// Gives this tree's menu item of the same attribute (same command WParam) the state of the
        /// feature tree's item, so the column is shown exactly when it is shown there.
        /// </summary>
        public void UpdateAttrubuteMode(MenuItem attributeModeItem)
        {
            if (attributeModeItem?.Command == null)
                return;
            var own = _menuItems.FirstOrDefault(n => n.Command != null && n.Command.WParam == attributeModeItem.Command.WParam);
            if (own != null && !ReferenceEquals(own, attributeModeItem))
            {
                SetAttrAvailability(own, attributeModeItem.Visibility == System.Windows.Visibility.Visible, attributeModeItem.IsChecked);
            }
        }

        public void AttributeMode_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsChecked" || e.PropertyName == "Visibility")
            {
                UpdateAttrubuteMode(sender as MenuItem);
            }
        }
    }
}
