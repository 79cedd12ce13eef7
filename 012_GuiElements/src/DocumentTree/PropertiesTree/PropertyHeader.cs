/*
 * Renders one resizable column header of the properties tree and keeps it in sync with its
 * PropertyHeaderModel. OnApplyTemplate picks up the template parts; Loaded then attaches to the
 * model in the DataContext and to the splitter's drag events, and Unloaded detaches both. Dragging
 * the splitter changes the header's own Width. A right-click raises HeaderContextMenuRequestEvent
 * with the model's tree and header identifiers, and Escape closes an open drop-down. The header
 * text's tooltip is either the model's explicit ToolTip or a trimmed-text tooltip built from the
 * header.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

using GuiElements.DocumentTree.PropertiesTree.Models;
using GuiElements.UIControls;
using GuiElements.Utils;
using GuiUtils;

namespace GuiElements.DocumentTree.PropertiesTree
{
    public class PropertyHeader : Common.SlidingElement
    {
        public static readonly DependencyProperty IsSplitterVisibleProperty = DependencyProperty.Register("IsSplitterVisible", typeof(bool), typeof(PropertyHeader), new PropertyMetadata(false));
        public static readonly DependencyProperty IsDropDownOpenProperty = DependencyProperty.Register("IsDropDownOpen", typeof(bool), typeof(PropertyHeader), new UIPropertyMetadata(false));

        private TextBlock _header;
        private ComboPopupLinkButton _headerButton;
        private GridSplitter _splitter;
        private PopupEmbedded _popup;
        private PropertyHeaderModel _headerModel;
        public bool IsSplitterVisible
        {
            get
            {
                return Convert.ToBoolean(GetValue(IsSplitterVisibleProperty));
            }
            set
            {
                SetValue(IsSplitterVisibleProperty, value);
            }
        }

        public bool IsDropDownOpen
        {
            get
            {
                return (bool)GetValue(IsDropDownOpenProperty);
            }
            set
            {
                SetValue(IsDropDownOpenProperty, value);
            }
        }

        static PropertyHeader()
        {
            // Uses the theme style registered for PropertyHeader.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PropertyHeader), new FrameworkPropertyMetadata(typeof(PropertyHeader)));
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            // The model and splitter are hooked in Loaded, when the DataContext is read, and
            // released in Unloaded.
            Loaded += PropertyHeader_Loaded;
            Unloaded += PropertyHeader_Unloaded;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // A missing part leaves its field null; the tooltip and splitter code checks _header
            // and _splitter before use.
            _header = GetTemplateChild("PART_HeaderText") as TextBlock;
            _headerButton = GetTemplateChild("PART_HeaderLinkButton") as ComboPopupLinkButton;
            _splitter = GetTemplateChild("PART_Splitter") as GridSplitter;
            _popup = GetTemplateChild("PART_Popup") as PopupEmbedded;
        }

        #region Overrides of UIElement

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonDown(e);

            // While the drop-down is open, a left press over the header link button is marked
            // handled before the button receives it.
            if (IsDropDownOpen && _headerButton.IsMouseOverThis())
            {
                e.Handled = true;
            }
        }

        protected override void OnMouseRightButtonUp(MouseButtonEventArgs e)
        {
            // Hit-tests the point under the mouse and raises the context-menu request only when
            // the hit element lies inside a PropertyHeader. The event carries the model's tree
            // pointer, tree ID and header ID, and the click is then marked handled.
            FrameworkElement element = InputHitTest(Mouse.GetPosition(this)) as FrameworkElement;
            if (element != null && GuiUtils.VisualTreeHelper.GetParent<PropertyHeader>(element) != null)
            {
                RaiseEvent(new PropertiesHeaderEventArgs(PropertiesTree.HeaderContextMenuRequestEvent, _headerModel.TreeModel.TreePtr, _headerModel.TreeModel.ID, _headerModel.ID));

                e.Handled = true;
            }
            else
            {
                base.OnMouseRightButtonUp(e);
            }
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);

            // Escape is consumed only when it actually closes the drop-down; otherwise it keeps
            // travelling to other handlers.
            if (e.Key == Key.Escape)
            {
                if (IsDropDownOpen)
                {
                    IsDropDownOpen = false;

                    e.Handled = true;
                }
            }
        }

        #endregion

        #region Event  handlers
        private void PropertyHeader_Loaded(object sender, RoutedEventArgs e)
        {
            // The model is read from the DataContext again on every Loaded, and the tooltip is
            // refreshed right away.
            _headerModel = this.DataContext as PropertyHeaderModel;
            if (_headerModel != null)
            {
                _headerModel.PropertyChanged += HeaderModel_PropertyChanged;

                UpdateToolTip();
            }

            if (_splitter != null)
            {
                _splitter.DragDelta += Splitter_DragDelta;
            }
        }

        private void PropertyHeader_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_headerModel != null)
            {
                _headerModel.PropertyChanged -= HeaderModel_PropertyChanged;
            }
            if (_splitter != null)
            {
                _splitter.DragDelta -= Splitter_DragDelta;
            }
        }

        private void HeaderModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Header":
                {
                    // A header text change refreshes the trimmed tooltip only when no explicit
                    // ToolTip is set, because an explicit one takes precedence.
                    if (_header != null && String.IsNullOrEmpty(_headerModel.ToolTip))
                    {
                        GuiElements.Property.SetToolTipTrimmedBehavior(_header, _headerModel.Header);
                    }
                }
                    break;
                case "ToolTip":
                {
                    UpdateToolTip();
                }
                    break;
            }
        }

        private void Splitter_DragDelta(object sender, DragDeltaEventArgs e)
        {
            // Width is floored at MinWidth, or at 10 when MinWidth is 0, and capped at MaxWidth
            // when that is finite. Width 120 dragged by -130 gives max(10, -10) = 10; with
            // MaxWidth 200, a drag of +100 gives min(200, 220) = 200.
            double newWidth = Math.Max(MinWidth > 0 ? MinWidth : 10, Width + e.HorizontalChange);
            if (!Double.IsInfinity(MaxWidth))
            {
                newWidth = Math.Min(MaxWidth, newWidth);
            }

            Width = newWidth;
        }
        #endregion

        /// <summary>
        /// An explicit model ToolTip wins, and the trimmed-text behaviour is removed before it is
        /// set. Without one, any earlier explicit tooltip is cleared and the trimmed behaviour is
        /// reinstalled for the current header text.
        /// </summary>
        protected virtual void UpdateToolTip()
        {
            if (_header != null)
            {
                if (String.IsNullOrEmpty(_headerModel.ToolTip))
                {
                    _header.ClearValue(ToolTipProperty);
                    GuiElements.Property.SetToolTipTrimmedBehavior(_header, _headerModel.Header);
                }
                else
                {
                    GuiElements.Property.RemoveToolTipTrimmedBehavior(_header);
                    _header.ToolTip = _headerModel.ToolTip;
                }
            }
        }
    }
}
