using System.Windows;
using System.Windows.Controls.Primitives;

using GuiElements.DocumentTree.PropertiesTree.Models;

namespace GuiElements.DocumentTree.PropertiesTree
{
    /// <summary>
    /// Link button in a column header of the properties tree (DataContext: PropertyHeaderModel).
    /// A click asks the host to follow the column's link (HeaderLinkButtonClick).
    /// </summary>
    public class ComboPopupLinkButton : ButtonBase
    {
        static ComboPopupLinkButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ComboPopupLinkButton), new FrameworkPropertyMetadata(typeof(ComboPopupLinkButton)));
        }

        protected override void OnClick()
        {
            base.OnClick();

            if (DataContext is PropertyHeaderModel header && header.TreeModel != null)
                RaiseEvent(new PropertiesTreeHeaderEventArgs(PropertiesTree.HeaderLinkButtonClickEvent, header.TreeModel.TreePtr, header.ID));
        }
    }
}
