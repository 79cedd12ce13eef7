/*
 * A search combo box whose popup lists tree search tokens. Picking one raises a bubbling routed
 * event that carries the token's model, then lets the base class handle the selection with
 * AutoClear forced on. The popup is sized two ways: its width comes from the measured text of the
 * filtered tokens, clamped between the control's border width and a scaled maximum. Its height is
 * recomputed on every layout pass, from the screen space below the control, while the control is
 * loaded and visible.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Media;
using GuiElements.Common;
using GuiElements.Common.Models;
using GuiElements.DocumentTree;
using GuiUtils;
using GuiThemes;

namespace GuiElements.UIControls.ComboBoxSearch
{
    public class ComboBoxTreeSearch : ComboBoxSearch
    {
        public ComboBoxTreeSearch()
        {
            // AutoClear stays off by default and is switched on only for the duration of a
            // selection.
            AutoClear = false;
            PopupMaxWidth = _popupMaxWidth;

            // LayoutUpdated is attached only between Loaded and Unloaded, so height recalculation
            // runs only while the control is in the visual tree.
            Loaded += ComboBoxTreeSearch_Loaded;
            Unloaded += ComboBoxTreeSearch_Unloaded;
        }

        private void ComboBoxTreeSearch_Loaded(object sender, RoutedEventArgs e)
        {
            LayoutUpdated += ComboBoxTreeSearch_LayoutUpdated;
        }

        private void ComboBoxTreeSearch_Unloaded(object sender, RoutedEventArgs e)
        {
            LayoutUpdated -= ComboBoxTreeSearch_LayoutUpdated;
        }

        private void ComboBoxTreeSearch_LayoutUpdated(object sender, EventArgs e)
        {
            if (IsVisible)
            {
                double maxHeight = CalculatePopupMaxHeight();

                // When the space below the control is no more than MinHeight, for example near the
                // screen bottom, the themed resource height is used instead of an unusably small
                // popup.
                SearchPopup.MaxHeight = maxHeight > SearchPopup.MinHeight ? maxHeight :
                    (double)Application.Current.Resources["ComboBoxSearchPopupMaxHeight"];
            }
        }

        public static readonly RoutedEvent SearchResSelectedEvent =
            EventManager.RegisterRoutedEvent("SearchResSelected", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ComboBoxTreeSearch));

        public event RoutedEventHandler SearchResSelected
        {
            add { AddHandler(SearchResSelectedEvent, value); }
            remove { RemoveHandler(SearchResSelectedEvent, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
        }

        protected override void PopupListBoxItemSelected(GuiElements.Common.Models.MenuItem item)
        {
            SearchTreeToken token = item as SearchTreeToken;
            IntPtr docPtr = IntPtr.Zero;
            // IntrinsicModel is either a native pointer or a BaseTreeItem. A pointer goes out as
            // docPtr with a null tree item; a tree item goes out with docPtr left at zero.
            if (token.IntrinsicModel is IntPtr ptr)
                docPtr = ptr;
            RaiseEvent(new TreeSelectionEventArgs(SearchResSelectedEvent, token.IntrinsicModel as BaseTreeItem,
                null, ModifierKeys.None, docPtr));

            // The caller's AutoClear value is saved and restored around the base call, so only
            // this selection path clears.
            bool autoclear = AutoClear;
            AutoClear = true;
            base.PopupListBoxItemSelected(item);
            AutoClear = autoclear;
        }

        protected override void CalculatePopupMaxWidth()
        {
            if (_filteredTokens != null)
            {
                double maxWidth = 0;
                foreach (SearchTreeToken token in _filteredTokens)
                {
                    double newWidth = CalculatedElementWidth(token);
                    if (newWidth > maxWidth)
                        maxWidth = newWidth;
                }

                // Get data to set max width
                Border mainBorder = GetTemplateChild("PART_Border") as Border;
                double maxWidthScaled = ScaleHelper.ScaleValue(PopupMaxWidth);

                // Example: if the widest token is 250 and the border is 300, the popup is 300. If
                // the widest is 500 and the scaled maximum is 400, the popup is 400, or the border
                // width if that is larger. Otherwise it is the widest token.
                if (maxWidth < mainBorder.ActualWidth) 
                {
                    PopupWidth = mainBorder.ActualWidth;
                }
                else if (maxWidth > maxWidthScaled)
                {
                    PopupWidth = maxWidthScaled < mainBorder.ActualWidth ? mainBorder.ActualWidth :
                        maxWidthScaled; 
                } 
                else 
                {
                     PopupWidth = maxWidth;
                }
            }
        }

        private double CalculatedElementWidth(SearchTreeToken el)
        {
            // Width is the text width, plus 8 when ExtraHeader is non-empty, plus 36. For example,
            // text of 100 with a header gives 144.
            double result = MeasureString(el.SearchString);

            if (el is SearchTreeToken token)
            {
                if (!String.IsNullOrEmpty(token.ExtraHeader))
                {
                    result += _extraTextWidthAdd;
                }
            }

            return result + _textWidthAdd;
        }

        private double CalculatePopupMaxHeight()
        {
            // Find current screen
            Point absolutePoint = this.PointToScreen(new Point(this.ActualWidth * 0.5, this.ActualHeight));
            System.Windows.Forms.Screen screen = System.Windows.Forms.Screen.FromPoint(new System.Drawing.Point((int)absolutePoint.X, (int)absolutePoint.Y));

            // Screen coordinates are physical pixels. With bounds 0–1080, a working area at y 40
            // of height 1040 and a point at 500, this gives 540 + 40 = 580, the distance to the
            // screen's bottom edge.
            double maxHeight = screen.WorkingArea.Height - (absolutePoint.Y - screen.Bounds.Y);
            if (screen.WorkingArea.Y != screen.Bounds.Y)
            {
                maxHeight += (screen.Bounds.Height - screen.WorkingArea.Height);
            }

            // The result is converted to logical units, reduced by the popup's vertical offset and
            // floored.
            return Math.Floor(DPIAwareness.ScaleToLogicalY(maxHeight) - SearchPopup.VerticalOffset);
        }

        private double MeasureString(string candidate)
        {
            FormattedText formattedText = new FormattedText(
                candidate,
                System.Globalization.CultureInfo.CurrentCulture,
                FlowDirection.LeftToRight,
                new Typeface(this.FontFamily, this.FontStyle, this.FontWeight, this.FontStretch),
                this.FontSize,
                Brushes.Black);

            // Rounding up keeps fractional text widths from being truncated.
            return Math.Ceiling(formattedText.Width);
        }

        private static readonly double _textWidthAdd = 36;
        private static readonly double _popupMaxWidth = 400;
        private static readonly double _extraTextWidthAdd = 8;
    }
}
