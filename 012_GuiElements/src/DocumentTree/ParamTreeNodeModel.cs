/*
 * Tree node model for a parameter entry in the explorer tree. It adds a chosen flag and a
 * description to ExplorerTreeItemModel, and both raise property-change notifications for bound
 * views. It reports its kind as TreeItemType.paramTreeNode and returns null as its roaming
 * control.
 */
using system = System.Collections.Generic;
using siw = System.Windows;
using GuiElements.Utils;
using GuiElements.Localization.Provider;
using dat = GuiElements.Common;
using dui = GuiElements.Common.Models;
using utl = System.Windows.Data;
using GuiElements.Common.Types;

namespace GuiElements.DocumentTree
{
    /// <summary>
    /// Implements GuiElements.Common.Models.BaseTreeItem for Parameters
    /// </summary>
    public class ParamTreeNodeModel : ExplorerTreeItemModel
    {
        private string _description;
        private bool _isChosen;

        /// <summary>
        /// Defines default icon.
        /// </summary>
        public ParamTreeNodeModel()
        {
            // Icon holds a one-character string built from this code point, not an image.
            Icon = char.ConvertFromUtf32(0xEEEE);
            _isChosen = false;
        }

        #region public properties

        public bool IsChosen
        {
            get
            {
                return this._isChosen;
            }

            set
            {
                // Notification fires only when the value actually changes, so assigning the same
                // flag again does not re-trigger bindings.
                if (this._isChosen != value)
                {
                    this._isChosen = value;
                    NotifyPropertyChanged("IsChosen");
                }
            }
        }

        /// <summary>
        /// Variable description
        /// </summary>
        public string Description
        {
            get
            {
                return _description;
            }

            set
            {
                // Same change guard as IsChosen; strings compare by value, so assigning an equal
                // string raises nothing.
                if (_description != value)
                {
                    _description = value;
                    NotifyPropertyChanged("Description");
                }
            }
        }

        public void UpdateIconBrush()
        {
            // Raises a change for IconBrush without altering any value here, which makes bindings
            // on IconBrush read its current value again.
            NotifyPropertyChanged("IconBrush");
        }

        public override TreeItemType Type()
        {
            // Lets code holding only a base tree item tell parameter nodes apart from other node
            // kinds.
            return TreeItemType.paramTreeNode;
        }

        public override siw.FrameworkElement ProvideRoamingControl() { return null; }
        #endregion
    }
}
