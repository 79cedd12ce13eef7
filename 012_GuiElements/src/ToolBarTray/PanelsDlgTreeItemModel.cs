/*
 * View models for the panels dialog tree. The abstract base holds id, title, description, search
 * text, selection, system flag and drag visibility, and raises change notification for the mutable
 * display fields. ToolBarSetTreeItemModel is built from a set description through Create. Create
 * calls Update, which fills Items with ToolBarTreeItemModel children and assigns CollectionView;
 * Update can be run again to refresh titles and add newly listed toolbars. Each model's
 * Description lists the localized titles of the trays that contain it, joined with " | ". Search
 * runs through TitleSearchQuery, where a set filters its children's view and matches if its own
 * title or any child matches.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Xml.Serialization;
using GuiElements.Common;
using GuiElements.Common.Models;
using GuiElements.Localization.Provider;
using GuiElements.Utils;
using GuiResources;


namespace GuiElements.ToolBarTray
{
    internal abstract class PanelsDlgTreeItemModel : BaseModel
    {
        private bool _isSelected;

        public string Id { get; set; }

        private string _title;
        public string Title
        {
            get => _title;
            set
            {
                if (value != _title)
                {
                    _title = value;
                    NotifyPropertyChanged(nameof(Title));
                }
            }
        }

        private string _description;
        public string Description
        {
            get => _description;
            set
            {
                if (value != _description)
                {
                    _description = value;
                    NotifyPropertyChanged(nameof(Description));
                }
            }
        }

        private string _searchSelection;
        public string SearchSelection
        {
            get => _searchSelection;
            set
            {
                if (value != _searchSelection)
                {
                    _searchSelection = value;
                    NotifyPropertyChanged(nameof(SearchSelection));
                }
            }
        }

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                if (value != _isSelected)
                {
                    _isSelected = value;
                    NotifyPropertyChanged(nameof(IsSelected));
                }
            }
        }

        public bool IsSystem { get; set; }
        /// <summary>
        /// The tree item containers start a drag only when this is Visible.
        /// </summary>
        public Visibility DragVisibility { get; set; }

        /// <summary>
        /// Implementations store the query in SearchSelection and return whether the node should
        /// stay visible.
        /// </summary>
        public abstract bool TitleSearchQuery(string searchQuery);
    }

    internal class ToolBarSetTreeItemModel : PanelsDlgTreeItemModel
    {
        public ObservableItemsCollection<ToolBarTreeItemModel> Items { get; set; } =
            new ObservableItemsCollection<ToolBarTreeItemModel>();

        public string RibbonId { get; set; }

        private string _icon;
        public string Icon
        {
            get => _icon;
            set
            {
                if (value != _icon)
                {
                    _icon = value;
                    NotifyPropertyChanged(nameof(Icon));
                }
            }
        }

        /// <summary>
        /// The initial font comes from the application resource GlyphDefaultFont. The getter
        /// returns an empty FontFamily whenever AppFontsFamilyUtil rejects the stored font's path.
        /// </summary>
        private FontFamily _iconFont = (FontFamily)Application.Current.Resources["GlyphDefaultFont"];
        public FontFamily IconFont
        {
            get =>
                AppFontsFamilyUtil.IsValidFontFamilyPath(_iconFont) ? _iconFont : new FontFamily();
            set
            {
                // Null fonts, fonts equal to the current one, and fonts with an empty Source are
                // ignored, so the stored font is never replaced by an empty one.
                if (value != null && !_iconFont.Equals(value) && !string.IsNullOrEmpty(value.Source))
                {
                    _iconFont = value;
                    NotifyPropertyChanged(nameof(IconFont));
                }
            }
        }

        private bool _isExpanded = true;
        public bool IsExpanded
        {
            get => _isExpanded;
            set
            {
                if (value != _isExpanded)
                {
                    _isExpanded = value;
                    NotifyPropertyChanged(nameof(IsExpanded));
                }
            }
        }

        private CollectionView _collectionView;
        public CollectionView CollectionView
        {
            get => _collectionView;
            // Unlike the other setters, this one notifies on every assignment, including each call
            // to Update.
            set
            {
                _collectionView = value;
                NotifyPropertyChanged(nameof(CollectionView));
            }
        }

        /// <summary>
        /// Returns null when the set id is unknown to the resources.
        /// </summary>
        public static ToolBarSetTreeItemModel Create(string ribbonId, string setId)
        {
            ToolBarSetTreeItemModel md = null;
            ToolBarSetDescription set = ResourcesManager.ResourcesData.GetToolBarSet(setId);
            if (set != null)
            {
                md = new ToolBarSetTreeItemModel
                {
                    Id = set.Id,
                    RibbonId = ribbonId,
                    Title = Localization.Provider.Utils.LocText(set.Header, set.FirstOwner),
                    Icon = set.IconSymbol,
                    IsSystem = !set.IsСustom,
                    DragVisibility = set.IsСustom ? Visibility.Visible : Visibility.Hidden
                };
                // A custom icon font is loaded only for non-"Braverio" owners with a font name.
                // Every other set keeps the default glyph font.
                if (set.FirstOwner != "Braverio" && !string.IsNullOrEmpty(set.IconFont))
                {
                    AppFontsFamilyUtil fontsFamilyUtil = new AppFontsFamilyUtil(set.FirstOwner, set.IconFont,
                        set.IconColorFonts);
                    // The monochrome variant is used, which matches the ForceMonochrome flag set
                    // on dragged set buttons.
                    md.IconFont = fontsFamilyUtil.MonochromeFontFamily;
                }
                // Update fills Items and CollectionView. Because both are assigned together,
                // CollectionView is non-null whenever Items is non-empty, which TitleSearchQuery
                // depends on.
                md.Update();
            }
            return md;
        }

        public void Update()
        {
            ToolBarSetDescription set = ResourcesManager.ResourcesData.GetToolBarSet(Id);
            if (set != null)
            {
                Title = Localization.Provider.Utils.LocText(set.Header, set.FirstOwner);
                Icon = set.IconSymbol;
                UpdateDescription();
                // Existing children are matched by Id and refreshed in place, and missing ones are
                // created. Children whose ids no longer appear in the set are left in Items, and
                // unknown toolbar ids, for which Create returns null, are skipped.
                foreach (string toolBarId in set.Items)
                {
                    ToolBarTreeItemModel tmm = Items.FirstOrDefault(n => n.Id == toolBarId);
                    if (tmm == null)
                    {
                        ToolBarTreeItemModel toolBarItem = ToolBarTreeItemModel.Create(toolBarId);
                        if (toolBarItem != null)
                        {
                            Items.Add(toolBarItem);
                        }
                    }
                    else
                    {
                        tmm.Update();
                    }
                }
                // The filter that TitleSearchQuery installs is applied to this default view of
                // Items.
                CollectionView = CollectionViewSource.GetDefaultView(Items) as CollectionView;
            }
        }

        private void UpdateDescription()
        {
            System.Collections.Generic.List<string> ds = new System.Collections.Generic.List<string>();
            // For a set, tray membership is checked directly, and duplicate localized titles are
            // collapsed. For example, trays titled Edit, View and Edit that all contain the set
            // produce "Edit | View".
            foreach (ToolBarTrayDescription tray in ResourcesManager.ResourcesData.ToolBarTray.Values)
            {
                // Tray titles are localized with a fixed owner name rather than the set's own
                // owner.
                string locText = Localization.Provider.Utils.LocText(tray.Title, "Braverio");
                if (tray.Contains(Id) && !ds.Contains(locText))
                {
                    ds.Add(locText);
                }
            }
            System.Text.StringBuilder sb = new System.Text.StringBuilder(50);
            foreach (string title in ds)
            {
                if (sb.Length != 0)
                {
                    sb.Append(" | ");
                }
                sb.Append(title);
            }
            Description = sb.ToString();
        }

        public override bool TitleSearchQuery(string searchQuery)
        {
            SearchSelection = searchQuery;
            bool itemsFilter = false;
            // With no children, only the title decides the match and IsExpanded is left unchanged.
            if (Items.Count > 0)
            {
                CollectionView.Filter = n => (n as ToolBarTreeItemModel).TitleSearchQuery(searchQuery);
                itemsFilter = CollectionView.Count > 0;
                // Expansion follows child matches, so a set that matches only by its own title is
                // collapsed. For example, with query "line", a set titled "Drawing" that has one
                // child "Line tools" ends with Count 1, is expanded, and returns true.
                IsExpanded = itemsFilter;
            }
            // An empty query yields IndexOf 0, so every set and child matches and all children are
            // shown.
            return Title.IndexOf(searchQuery, StringComparison.CurrentCultureIgnoreCase) >= 0 || itemsFilter;
        }
    }
    internal class ToolBarTreeItemModel : PanelsDlgTreeItemModel
    {

        public static ToolBarTreeItemModel Create(string toolBarId)
        {
            ToolBarTreeItemModel md = null;
            ToolBarDescription toolbar = ResourcesManager.ResourcesData.GetToolBar(toolBarId);
            if (toolbar != null)
            {
                md = new ToolBarTreeItemModel
                {
                    Id = toolbar.Id,
                    Title = Localization.Provider.Utils.LocText(toolbar.Header, toolbar.AppId),
                    IsSystem = !toolbar.UserToolBar,
                    DragVisibility = toolbar.ContainsControl ? Visibility.Hidden : Visibility.Visible
                };
                md.UpdateDescription();
            }
            return md;
        }

        public void Update()
        {
            ToolBarDescription tb = ResourcesManager.ResourcesData.GetToolBar(Id);
            if (tb != null)
            {
                Title = Localization.Provider.Utils.LocText(tb.Header, tb.AppId);
                UpdateDescription();
            }
        }

        private void UpdateDescription()
        {
            System.Collections.Generic.List<string> ds = new System.Collections.Generic.List<string>();
            // A toolbar's tray membership is indirect: each tray's sets are searched for the
            // toolbar id. A tray's title is added once even when several of its sets contain the
            // toolbar.
            foreach (ToolBarTrayDescription tray in ResourcesManager.ResourcesData.ToolBarTray.Values)
            {
                string locText = Localization.Provider.Utils.LocText(tray.Title, "Braverio");
                foreach (string setId in tray.Items)
                {
                    ToolBarSetDescription set = ResourcesManager.ResourcesData.GetToolBarSet(setId);
                    if (set != null && set.Contains(Id) && !ds.Contains(locText))
                    {
                        ds.Add(locText);
                    }
                }
            }
            System.Text.StringBuilder sb = new System.Text.StringBuilder(50);
            foreach (string title in ds)
            {
                if (sb.Length != 0)
                {
                    sb.Append(" | ");
                }
                sb.Append(title);
            }
            Description = sb.ToString();
        }

        /// <summary>
        /// The match is a case-insensitive substring test under the current culture. For example,
        /// "tool" matches "Line Tools".
        /// </summary>
        public override bool TitleSearchQuery(string searchQuery)
        {
            SearchSelection = searchQuery;
            return Title.IndexOf(searchQuery, StringComparison.CurrentCultureIgnoreCase) >= 0;
        }
    }
}
