/*
 * Links each item to its owning VerticalTree when its template is applied, and changes how
 * bring-into-view requests are handled: it swallows a request while the tree's LockBringIntoView
 * flag is set, and for items with children it scrolls to the PART_Railing border instead.
 */
using GuiUtils;
using System.Windows;
using System.Windows.Controls;
using VisualTreeHelper = GuiUtils.VisualTreeHelper;

namespace GuiElements.Trees
{
    class LicenceTreeItem : VerticalTreeItem
    {
        Border _railing;
        static LicenceTreeItem()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(LicenceTreeItem), new FrameworkPropertyMetadata(typeof(LicenceTreeItem)));
        }
        public LicenceTreeItem()
        {
            RequestBringIntoView += LicenceTreeItem_RequestBringIntoView;
        }


        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The DataContext must be a LicenceTreeItemModel, because ParentNode is read right
            // away.
            _model = DataContext as LicenceTreeItemModel;

            if (_model.ParentNode == null)
            {
                _tree = VisualTreeHelper.GetParent<VerticalTree>(this);
            }
            else
            {                
                LicenceTreeItem parentTreeItem = VisualTreeHelper.GetParent<LicenceTreeItem>(this);
                // Nested items take the tree from their parent container rather than searching the
                // visual tree for it.
                _tree = parentTreeItem.TreeInstance;
            }

            _railing = GetTemplateChild("PART_Railing") as Border;
        }
        private void LicenceTreeItem_RequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
        {
            if (_tree.LockBringIntoView)
            {
                // The flag is cleared here, so it suppresses only one request each time it is set.
                _tree.LockBringIntoView = false;
                e.Handled = true;
                return;
            }
            //Если в поддереве
            if (e.OriginalSource != _railing
                && sender == e.OriginalSource
                && HasItems)
            {
                e.Handled = true;
                // The railing's own request skips this branch because its OriginalSource is the
                // railing, so this does not loop.
                _railing.BringIntoView();
            }
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            // Child containers are the same type, so they run the same tree lookup and scroll
            // handling.
            return new LicenceTreeItem();
        }
      
    }    
}
