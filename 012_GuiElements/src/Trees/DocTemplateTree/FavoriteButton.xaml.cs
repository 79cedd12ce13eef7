/*
 * A check box placed inside a tree item. When clicked, it scrolls the tree containing it by that
 * item's height, and it keeps double clicks on it from reaching the item.
 */
using GuiUtils;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace GuiElements.Trees.DocTemplateTree
{
    /// <summary>
    /// Логика взаимодействия для FavoriteButton.xaml
    /// </summary>
    public partial class FavoriteButton : CheckBox
    {
        /// <inheritdoc/>
        public FavoriteButton()
        {
            InitializeComponent();
        }

        /// <inheritdoc/>
        protected override void OnPreviewMouseDoubleClick(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseDoubleClick(e);
            // Marking the preview event handled suppresses the matching bubbling double-click
            // event, so ancestors such as the tree item do not react to it.
            e.Handled = true;
        }

        /// <inheritdoc/>
        protected override void OnClick()
        {
            base.OnClick();

            var parentItem = VisualTreeHelper.GetParent<TreeItem>(this);
            if (parentItem != null)
            {
                double offset = parentItem.ActualHeight;
                var owner = VisualTreeHelper.GetParent<Tree>(this);
                if (owner != null)
                {
                    // A null IsChecked, which only a three-state box gives, scrolls nothing. A
                    // checked box scrolls by plus the item height and an unchecked box by minus
                    // it.
                    if (IsChecked.HasValue)
                    {
                        if (IsChecked.Value)
                            owner.ScrollOffset(offset);
                        else
                            owner.ScrollOffset(-offset);
                    }
                }
            }
        }
    }
}
