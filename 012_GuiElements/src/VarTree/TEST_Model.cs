/*
 * Builds a sample variable tree for a data context: a header, one expanded caption row, a
 * user-variable row and thirty collapsed caption groups of three rows each.
 */
using System.Windows;
using GuiElements.ApplicationModels;
using GuiElements.Common.Models;
using System;

namespace GuiElements.VarTree
{
    public class TEST_Model
    {
        public static BaseTreeItem TEST_Item;

        public static VarTreeModel CreateTestModel(DataContext dc)
        {
            TreeID proj_id = Forest.Instance.PlantTree(dc.Id, TreeKindEnum.VarTree);
            // The tree is planted for dc.Id and its model is used straight after an as-cast, so
            // GetTreeModel must return a VarTreeModel here.
            VarTreeModel model = Forest.Instance.GetTreeModel(proj_id) as VarTreeModel;
            model.FillToolBar("VAR_TREE_PANEL");
            model.Header = "Переменные";
            VarTreeItemModel globalsItems = new VarTreeItemModel() { Header = "Начало координат", IsCaption = true, IsExpanded = true, HasError = true };
            model.Add(globalsItems);

            VarTreeItemModel user_var = new VarTreeItemModel() { Header = "", IsUserVar = true };
            globalsItems.Add(user_var);

            VarTreeItemModel sketch = null;
            VarTreeItemModel vi1 = null;
            for(int i = 0; i < 30; i++)
            {
                sketch = new VarTreeItemModel() { Header = String.Format("Эскиз {0}", i), IsCaption = true, IsExpanded = false };
                globalsItems.Add(sketch);
                // Only the group for i == 1 hides its header.
                if (i == 1)
                    sketch.IsHeaderVisible = false;
                for (int k = 0; k < 3; k++)
                {
                    // Each of these columns shows i + k, so row v_2_1 holds "3". The setters in
                    // this initializer run MakeSearchText before sketch.Add is called.
                    vi1 = new VarTreeItemModel() { Header = String.Format("v_{0}_{1}", i, k), Expression = (i + k).ToString(), CalculatedValue = (i + k).ToString(),ParameterDesc = (i + k).ToString(), Comment = "no comment" };
                    sketch.Add(vi1);
                    if (k == 1)
                        vi1.StateInfo = true;
                }
            }

            return model;
        }
    }
}
