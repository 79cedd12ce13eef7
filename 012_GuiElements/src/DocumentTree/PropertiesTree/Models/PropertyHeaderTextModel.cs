/*
 * Header for a text column, holding a text value that starts empty and a list of extra menu items.
 * Text notifies only when the new value differs by string equality.
 */
using System.Collections.ObjectModel;
using GuiElements.ApplicationModels;
using GuiElements.Common;
using GuiElements.Common.Models;

namespace GuiElements.DocumentTree.PropertiesTree.Models
{
    public class PropertyHeaderTextModel : PropertyHeaderModel
    {
        #region Fields

        private string _text;

        private readonly ObservableCollection<MenuItem> _customMenuItems;
        #endregion

        #region Properties
        
        public string Text
        {
            get => _text;
            set
            {
                if (_text != value)
                {
                    _text = value;
                    NotifyPropertyChanged(nameof(Text));
                }
            }
        }

        /// <summary>
        /// Created once in the constructor and never replaced, so callers change its contents
        /// rather than assign a new list.
        /// </summary>
        public ObservableCollection<MenuItem> CustomMenuItems => _customMenuItems;
        #endregion

        #region Constructors
        
        public PropertyHeaderTextModel(PropertiesTreeModel treeModel)
            : base(treeModel)
        {
            _text = string.Empty;
            _customMenuItems = new ObservableItemsCollection<MenuItem>();
        }
        #endregion
    }
}
