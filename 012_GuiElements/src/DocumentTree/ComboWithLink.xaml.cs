/*
 * A combo box that toggles its list when the left button goes down on its content area, and
 * reports clicks on list entries through AttrLinkClicked with the entry's index. OnApplyTemplate
 * hooks the popup and content handlers. A request to open the list while the control is hidden is
 * reverted, and Left/Right keys are swallowed. In test mode, each popup opening gives its list
 * items sequential Uids.
 */
using GuiElements.GuiSettings;
using GuiElements.UIControls;
using GuiUtils;
using GuiUtils.Test;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using static GuiUtils.VisualTreeHelper;

namespace GuiElements.DocumentTree
{
    /// <summary>
    /// Interaction logic for ComboWithLink.xaml
    /// </summary>
    internal partial class ComboWithLink : ComboBox
    {
        /// <summary>
        /// Never reset, so a three-item list opened twice is numbered 0 to 2, then 3 to 5.
        /// </summary>
        private int _itemUid;
        
        private PopupEmbedded _popup;
        public event Action<int> AttrLinkClicked;

        public ComboWithLink()
        {
            InitializeComponent();
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The template must supply a PopupEmbedded named PART_Popup and a ContentPresenter
            // named PART_Content; any other type yields null here.
            _popup = GetTemplateChild("PART_Popup") as PopupEmbedded;
            // Removing before adding keeps a single subscription when the template is applied
            // again.
            _popup.Opened -= popup_Opened;
            _popup.Opened += popup_Opened;
            var content = GetTemplateChild("PART_Content") as ContentPresenter;
            content.MouseLeftButtonDown -= Content_LMB_Down;
            content.MouseLeftButtonDown += Content_LMB_Down;
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // Reverting at once means the list does not stay open on a control that is not
            // visible.
            if (e.Property == IsDropDownOpenProperty && (bool)e.NewValue && !IsVisible)
            {
                IsDropDownOpen = false;
            }
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            // Marking these handled in the preview phase keeps the later KeyDown handling from
            // acting on them.
            if (e.Key == Key.Left || e.Key == Key.Right)
            {
                e.Handled = true;
            }
        }

        private void popup_Opened(object sender, EventArgs e)
        {
            if (ProductInfo.IsTestMode)
            {
                // The found popup takes this control's popup Uid, so tests can locate it by the
                // same identifier.
                var popup = TestUtil.FindPopup(true);
                popup.Uid = _popup.Uid;
                foreach (var listItem in popup.GetChildren<ComboBoxItem>())
                {
                    listItem.Uid = $"|ComboBoxItem{_itemUid++}";
                }
            }
        }

        /// <summary>
        /// Raised by mouse-up on an entry's border with the entry's index in the list. Outside a list
        /// entry, listeners get -1; an entry whose data is not an AttrComboItem raises nothing. The list
        /// always closes.
        /// </summary>
        private void Click(object sender, MouseButtonEventArgs e)
        {
            if (AttrLinkClicked != null)
            {
                ComboBoxItem listItem = (sender as UIElement).GetParent<ComboBoxItem>();
                if (listItem != null)
                {
                    AttrComboItem attrItem = listItem.DataContext as AttrComboItem;
                    if (attrItem != null)
                    {
                        AttrLinkClicked(Items.IndexOf(attrItem));
                    }
                }
                else
                {
                    AttrLinkClicked(-1);
                }
            }
            e.Handled = true;
            IsDropDownOpen = false;
        }

        private void Content_LMB_Down(object sender, MouseButtonEventArgs e)
        {
            var border = (sender as FrameworkElement).GetChild<FrameworkElement>("PART_Border");
            // A press landing directly on PART_Border leaves the list unchanged; anywhere else in
            // the content flips it.
            if (e.OriginalSource != border)
            {
                IsDropDownOpen = !IsDropDownOpen;
            }
        }
    }
}
