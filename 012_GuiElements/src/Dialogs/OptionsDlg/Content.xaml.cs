/*
 * Code-behind for the body of the options dialog. It exposes a section tree, the option models for
 * the current view and the search results as bindable collections, and relays user actions outward
 * through static events. Outside code fills Options and SearchItems and clears them through the
 * Add and Clear methods. It also listens to SelectSectionEvent, OptionNewValueEvent,
 * SearchQueryEvent and SelectSearchEvent. The IBaseDialogControl members return true for every
 * button and supply no data or focus target, so nothing here refuses a button press.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using GuiElements.Common;
using GuiElements.Dialogs.BaseDialogControls;

namespace GuiElements.Dialogs.OptionsDlg
{
    /// <summary>
    /// Interaction logic for Content.xaml
    /// </summary>
    public partial class Content : UserControl, IBaseDialogControl
    {
        #region Properties

        public TreeModel TreeModel { get; private set; } = new TreeModel();

        /// <summary>
        /// Observable collections, so bound lists update as items are added or cleared; the
        /// collection instances themselves never change, only their contents.
        /// </summary>
        private ObservableItemsCollection<OptionModel> _options = new ObservableItemsCollection<OptionModel>();
        public ObservableItemsCollection<OptionModel> Options
        {
            get { return _options; }
        }

        private ObservableItemsCollection<SearchToken> _searchItems = new ObservableItemsCollection<SearchToken>();
        public ObservableItemsCollection<SearchToken> SearchItems
        {
            get { return _searchItems; }
        }

        #endregion

        #region Events

        /// <summary>
        /// The events are static, so a subscriber hears from every Content instance and stays
        /// referenced by the event until it unsubscribes.
        /// </summary>
        public static event Action<TreeItemModel> SelectSectionEvent;
        public static event Action<string> OptionNewValueEvent;

        public static event Action<string> SearchQueryEvent;
        public static event Action<int> SelectSearchEvent;

        #endregion


        public Content()
        {
            InitializeComponent();
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
        }


        /// <summary>
        /// Static so callers need no reference to a control instance; with no subscriber the call
        /// does nothing.
        /// </summary>
        public static void SelectSection(TreeItemModel model)
        {
            SelectSectionEvent?.Invoke(model);
        }

        public static void OptionNewValue(string id)
        {
            OptionNewValueEvent?.Invoke(id);
        }


        public void AddOption(OptionModel model)
        {
            _options.Add(model);
        }

        public void ClearOptions()
        {
            _options.Clear();
        }


        public void AddSearchItem(SearchToken item)
        {
            _searchItems.Add(item);
        }

        public void ClearSearch()
        {
            _searchItems.Clear();
        }

        /// <summary>
        /// Forward the typed query text and the chosen result index to static subscribers, doing
        /// nothing when none are attached.
        /// </summary>
        void SearchQueryChanged(string str)
        {
            SearchQueryEvent?.Invoke(str);
        }

        void SearchItemSelected(int index)
        {
            SelectSearchEvent?.Invoke(index);
        }

        #region IDialogControl

        /// <summary>
        /// Each button handler returns true unconditionally; they are virtual so a derived control
        /// can change that.
        /// </summary>
        public virtual bool PositiveButtonClick()
        {
            return true;
        }

        public virtual bool NegativeButtonClick()
        {
            return true;
        }

        public virtual bool CancelButtonClick()
        {
            return true;
        }

        public virtual bool AdditionalButtonClick()
        {
            return true;
        }

        public virtual void HelpButtonClick()
        {
        }

        /// <summary>
        /// No result data and no focus target are provided; callers receive null from both.
        /// </summary>
        public virtual object GetData()
        {
            return null;
        }

        public virtual UIElement GetElementToFocus()
        {
            return null;
        }

        /// <summary>
        /// Parent notifications are accepted and ignored.
        /// </summary>
        public void OnParentNotify(IntPtr wParam, IntPtr lParam)
        {
        }

        #endregion

    }

    /// <summary>
    /// The search box of the options dialog: a chosen result is reported by its index among the
    /// box's items (Content.SearchItems).
    /// </summary>
    public class OptionsSearchBox : GuiElements.UIControls.ComboBoxSearch.ComboBoxSearch
    {
        public event Action<int> ItemSelected;

        protected override void PopupListBoxItemSelected(GuiElements.Common.Models.MenuItem item)
        {
            // Read before the base handler runs; IndexOf yields -1 when the item is not among
            // Items.
            int index = Items.IndexOf(item);
            base.PopupListBoxItemSelected(item);
            ItemSelected?.Invoke(index);
        }
    }
}
