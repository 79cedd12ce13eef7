using System.Collections.ObjectModel;
using GuiElements.Common.Models;

namespace GuiElements.Dialogs.OptionsDlg
{
    /// <summary>
    /// Sections of the options dialog, shown as a tree.
    /// </summary>
    public class TreeModel : BaseModel
    {
        public ObservableCollection<TreeItemModel> Items { get; } = new ObservableCollection<TreeItemModel>();
    }

    /// <summary>
    /// One section of the options dialog; selecting it asks the host for the section's options
    /// (Content.SelectSection).
    /// </summary>
    public class TreeItemModel : BaseModel
    {
        private string _header;
        private bool _isSelected;
        private bool _isExpanded;

        public TreeItemModel()
        {
        }

        public TreeItemModel(string id, string header)
        {
            Id = id;
            _header = header;
        }

        public string Id { get; set; }

        public string Header
        {
            get { return _header; }
            set
            {
                if (_header != value)
                {
                    _header = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public ObservableCollection<TreeItemModel> Items { get; } = new ObservableCollection<TreeItemModel>();

        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                if (_isExpanded != value)
                {
                    _isExpanded = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    NotifyPropertyChanged();
                    if (value)
                    {
                        Content.SelectSection(this);
                    }
                }
            }
        }
    }
}
