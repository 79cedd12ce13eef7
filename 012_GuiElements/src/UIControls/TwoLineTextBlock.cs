/*
 * Text block that shows at most two lines. When the measured single-line text is wider than the
 * rendered width and can break, it caps MaxHeight at two lines and sets IsMultiline; otherwise it
 * clears the cap. The check runs after each render size change and on request through
 * IMultiline.UpdateMultilineStatus. While loaded it also watches its ActualWidth, and for an item
 * flagged IsLastWithHeader it asks the enclosing GroupHostBase to recompute the widest header.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using GuiElements.Panels;
using GuiElements.Panels.Model;
using GuiUtils;

namespace GuiElements.UIControls 
{
    internal class TwoLineTextBlock : MeasurableTextBlock, IMultiline
    {
        static TwoLineTextBlock()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TwoLineTextBlock), new FrameworkPropertyMetadata(typeof(TwoLineTextBlock)));
        }

        public TwoLineTextBlock()
        {
            // Text without a space, comma or hyphen cannot break, so DetermineMultiline treats it
            // as single-line.
            _wrapMarkers = new[] {' ', ',', '-'};
            _isMultilineAllowed = true;
            _actualWidthDescriptor = DependencyPropertyDescriptor.FromProperty(ActualWidthProperty, typeof(TextBlock));
        }

        public bool IsMultilineAllowed
        {
            get
            {
                return _isMultilineAllowed;
            }
            set
            {
                _isMultilineAllowed = value;
                // WrapWithOverflow lets a word longer than the line run past the edge instead of
                // being split.
                TextWrapping = _isMultilineAllowed ? TextWrapping.WrapWithOverflow : TextWrapping.NoWrap;
            }
        }

        #region IMultiline

        public bool IsMultiline
        {
            get 
            {
                return (bool)GetValue(IsMultilineProperty);
            }
            set 
            {
                SetValue(IsMultilineProperty, value);
            }
        }
        
        public double MultilineTextWidth
        {
            get
            {
                return ActualWidth;
            }
        }

        public void UpdateMultilineStatus()
        {
            DetermineMultiline();
        }

        #endregion

        #region Members

        public static readonly DependencyProperty IsMultilineProperty = DependencyProperty.Register("IsMultiline", typeof(bool), typeof(TwoLineTextBlock), new FrameworkPropertyMetadata(false));

        private bool _isMultilineAllowed;
        private readonly char[] _wrapMarkers;
        /// <summary>
        /// False from Loaded until the next render size change, so the multiline check waits for a
        /// real ActualWidth.
        /// </summary>
        private bool _isRendered;
        private readonly DependencyPropertyDescriptor _actualWidthDescriptor;

        #endregion

        #region Base class overriden

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            Loaded += OnLoad;
            Unloaded += OnUnloaded;
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            _isRendered = true;
            DetermineMultiline();
        }

        #endregion

        private void DetermineMultiline()
        {
            if (_isRendered && !string.IsNullOrEmpty(Text))
            {
                // Compares the one-line width from MeasureTextWidth with the space actually given,
                // so 140 needed in 100 available means wrapping.
                if (MeasureTextWidth() > ActualWidth && _isMultilineAllowed)
                {
                    if (Text.IndexOfAny(_wrapMarkers) >= 0)
                    {
                        if (double.IsNaN(LineHeight))
                        {
                            // Without an explicit line height, the shared TextBlockLineHeight
                            // resource is referenced so the cap below can be computed.
                            SetResourceReference(TextBlock.LineHeightProperty, "TextBlockLineHeight");
                        }
                        // Two lines plus one unit of slack: a line height of 16 gives a MaxHeight
                        // of 33, and any third line is cut off.
                        MaxHeight = LineHeight * 2 + 1;
                        IsMultiline = true;
                    }
                    else
                    {
                        ClearValue(MaxHeightProperty);
                        IsMultiline = false;
                    }
                }
                else
                {
                    ClearValue(MaxHeightProperty);
                    IsMultiline = false;
                }
            }
            else
            {
                ClearValue(MaxHeightProperty);
                IsMultiline = false;
            }
        }

        #region Max Width for Header

        private void OnLoad(object sender, RoutedEventArgs e)
        {
            _isRendered = false;
            //Watch width changes to determine the real width of the widest header
            _actualWidthDescriptor.AddValueChanged(this, ActualWidthChangedHandler); 
            DetermineMaxHeaderWidth();
        }
        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            if (DataContext is GroupsPanelItemModel item)
            {
                item.IsLastWithHeader = false;
            }
            // The descriptor keeps a reference to this element until the handler is removed, so
            // each Loaded registration is paired with a removal here.
            _actualWidthDescriptor.RemoveValueChanged(this, ActualWidthChangedHandler);
        }

        private void DetermineMaxHeaderWidth()
        {
            var item = DataContext as GroupsPanelItemModel;
            // Zero width means no layout pass yet, so the host is asked only once a real width
            // exists; the width watcher repeats the request on every change.
            if (item != null && item.IsLastWithHeader && ActualWidth > 0)
            {
                // Find the host control
                var host = VisualTreeHelper.GetParent<GroupHostBase>(this, null);
                host?.DetermineMaxHeaderWidth();
            }
        }

        private void ActualWidthChangedHandler(object sender, EventArgs e)
        {
            DetermineMaxHeaderWidth();
        }
        #endregion
    }
}
