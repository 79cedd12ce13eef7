/*
 * Column header for yes/no cells, built on the list header with "Yes" at index 0 and "No" at index
 * 1. It keeps IsChecked and SelectedIndex in step in both directions: true maps to 0, false to 1
 * and null to -1. When multi-edit is switched on, it looks at the matching bool cells of the
 * accented nodes and shows their shared index, or -1 when they disagree.
 */
using System.ComponentModel;
using System.Linq;
using GuiElements.ApplicationModels;
using GuiElements.Properties;

namespace GuiElements.DocumentTree.PropertiesTree.Models
{
    public class PropertyHeaderBoolModel : PropertyHeaderListModel
    {
        #region Fields

        private bool? _isChecked;
        #endregion

        #region Properties
        
        public bool? IsChecked
        {
            get => _isChecked;
            set
            {
                if (_isChecked != value)
                {
                    _isChecked = value;

                    // Setting SelectedIndex raises its change, and the handler writes IsChecked
                    // back. That value already equals the stored one, so the round trip stops
                    // there.
                    if (value == null)
                        SelectedIndex = -1;
                    else
                        SelectedIndex = (bool)value ? 0 : 1;
                    NotifyPropertyChanged(nameof(IsChecked));
                }
            }
        }
        #endregion

        #region Constructors

        public PropertyHeaderBoolModel(PropertiesTreeModel treeModel)
            : base(treeModel)
        {
            _isChecked = null;

            Items.Add(GuiElements.Localization.Provider.Utils.LocText(Resources.Property_Bool_Yes, "Braverio"));
            Items.Add(GuiElements.Localization.Provider.Utils.LocText(Resources.Property_Bool_No, "Braverio"));

            // Subscribing to its own PropertyChanged is how SelectedIndex changes, including those
            // made through the list base, flow back into IsChecked.
            PropertyChanged += PropertyHeaderBoolModel_PropertyChanged;
        }
        #endregion

        #region Private methods
        
        private void PropertyHeaderBoolModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // Runs only when multi-edit turns on and a tree model is set. For example, cells
                // at indexes 0, 0, 1 give -1 and the loop stops at the third; cells at 0, 0 give
                // 0; no matching bool cells leave index null, which becomes -1.
                case "IsMultiEditOn" when IsMultiEditOn && TreeModel != null:
                    int? index = null;
                
                    foreach (PropertiesTreeNodeModel node in TreeModel.AccentedNodes)
                    {
                        // Section nodes are skipped, and so are nodes whose first cell with this
                        // ID is not a bool cell.
                        if (!node.IsSection)
                        {
                            PropertyCellBoolModel model = node.PropertyModels.Where(n => n.CellId == ID).FirstOrDefault() as PropertyCellBoolModel;

                            if (model != null)
                            {
                                if (index == null)
                                    index = model.SelectedIndex;
                                else if (index.Value != model.SelectedIndex)
                                {
                                    index = -1;
                                    break;
                                }
                            }
                        }
                    }
                
                    SelectedIndex = index ?? -1;
                    break;
                // Any negative index, including -1, means no answer, so IsChecked becomes null.
                case "SelectedIndex" when _selectedIndex < 0:
                    IsChecked = null;
                    break;
                case "SelectedIndex":
                    IsChecked = _selectedIndex == 0;
                    break;
            }
        }
        #endregion
    }
}
