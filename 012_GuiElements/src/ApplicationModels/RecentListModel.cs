using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using GuiElements.Commands;
using GuiElements.Common.Models;

namespace GuiElements.ApplicationModels
{
    /// <summary>
    /// Process-wide model shared by every document context; Model is the only way to obtain it.
    /// The host fills the recently opened files; the start page and the new-document menu show them.
    /// </summary>
    public class RecentListModel : BaseModel
    {
        private static RecentListModel _instance;
        private readonly ObservableCollection<RecentListItemModel> _recentItems = new ObservableCollection<RecentListItemModel>();
        private readonly List<RecentListItemModel> _sourceList = new List<RecentListItemModel>();
        private string _header = string.Empty;

        private RecentListModel() { }

        internal static RecentListModel Model => _instance ?? (_instance = new RecentListModel());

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

        public ObservableCollection<RecentListItemModel> RecentItems
        {
            get { return _recentItems; }
        }

        /// <summary>
        /// The same items as a plain list, which the display-name helper compares.
        /// </summary>
        public IList<RecentListItemModel> SourceList
        {
            get { return _sourceList; }
        }

        public void Add(string pathName)
        {
            var item = new RecentListItemModel { PathName = pathName };
            _sourceList.Add(item);
            _recentItems.Add(item);
        }

        public void Clear()
        {
            _sourceList.Clear();
            _recentItems.Clear();
        }

        /// <summary>
        /// One menu item per recent file (its path in OParam, command FILE_MRU_FIRST + index) and,
        /// when there are any, the clear-list item.
        /// </summary>
        public IEnumerable<MenuItem> MenuItems
        {
            get
            {
                var items = new List<MenuItem>();
                for (int i = 0; i < _recentItems.Count; i++)
                {
                    var command = new WmCommandParams(MainWindowCommands.FILE_MRU_FIRST + (uint)i);
                    command.OParam = _recentItems[i].PathName;
                    items.Add(new MenuItem
                    {
                        Text = Path.GetFileName(_recentItems[i].PathName),
                        Command = command
                    });
                }
                if (items.Count > 0)
                {
                    items.Add(new MenuItem
                    {
                        Text = Localization.Provider.Utils.LocText(Properties.Resources.String_ClearRecentList, "Braverio"),
                        Command = new WmCommandParams(MainWindowCommands.RECENT_FILES_CLEAR)
                    });
                }
                return items;
            }
        }
    }

    /// <summary>
    /// One recently opened file.
    /// </summary>
    public class RecentListItemModel : BaseModel
    {
        private string _pathName;

        public string PathName
        {
            get { return _pathName; }
            set
            {
                if (_pathName != value)
                {
                    _pathName = value;
                    NotifyPropertyChanged();
                }
            }
        }
    }
}
