/*
 * Split button for the toolbar tray. A plain click runs the button, while holding the left button
 * down for an interval read from application resources opens a popup of menu items. The popup
 * opens only when the data context's split-command model has more than one item. The timer is
 * created on the first such press, stopped on release, mouse leave or command execution, and
 * discarded on unload together with the command-executed handler added on load. Template parts
 * found in OnApplyTemplate supply the popup, whose handlers sync monochrome state on open and
 * collapse the owning segment's basement on close.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using GuiElements.UIControls;
using GuiElements.Utils;
using GuiUtils;

namespace GuiElements.ToolBarTray
{
    /// <summary>
    /// split-button for toolbartray: button-part + popup-part
    /// </summary>
    partial class ToolSplitButton : ToolButton
    {
        #region fields

        PopupEmbedded _popup; // the popup-part of the split-button
        TwoLineTextBlock _txt; // text of button-part
        /// <summary>
        /// Null until the first qualifying press and again after unload, so every use checks for
        /// null.
        /// </summary>
        System.Windows.Threading.DispatcherTimer _popupTimer;
        /// <summary>
        /// Kept so the same delegate instance can be removed on unload.
        /// </summary>
        RoutedEventHandler _commandExecutedHandler;

        #endregion

        #region construction

        /// <summary>
        /// standard constructor
        /// </summary>
        public ToolSplitButton() : base()
        {
            InitializeComponent();
            Loaded += ToolButton_Loaded;
            Unloaded += ToolButton_Unloaded;
        }

        /// <summary>
        /// post template part initialization
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _popup = GetTemplateChild("PART_Popup") as PopupEmbedded;
            _txt = GetTemplateChild("PART_Txt") as TwoLineTextBlock;
            if (_popup != null)
            {
                // Placement comes from DeterminePopupLocation, which subclasses may override.
                _popup.CustomPopupPlacementCallback = DeterminePopupLocation;
                // XAML cannot attach handlers to a template element of this assembly's own type.
                _popup.Opened += Popup_Opened;
                _popup.Closed += Popup_Closed;
            }
        }

        #endregion

        #region methods

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            // If IsMouseOverThis still reports the pointer over this element, the leave event is
            // ignored; otherwise a pending open is cancelled and the popup closed.
            if (!FrameworkElementEx.IsMouseOverThis(this))
            {
                if (_popupTimer != null)
                {
                    _popupTimer.Stop();
                }
                _popup.IsOpen = false;
            }
        }
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // Header changes re-run the multiline check only once loaded and after the template
            // supplied the text part.
            if (IsLoaded && e.Property == ToolButton.HeaderProperty && _txt != null)
            {
                _txt.UpdateMultilineStatus();
            }
        }

        /// <summary>
        /// determines the popup placements
        /// </summary>
        /// <param name="popupSize">the popup size</param>
        /// <param name="targetSize">the target size</param>
        /// <param name="offset">the offset</param>
        /// <returns>the array with the popup placements to calculate</returns>
        protected virtual CustomPopupPlacement[] DeterminePopupLocation(Size popupSize, Size targetSize, Point offset)
        {
            // The first choice opens below the button at (0, targetSize.Height). The fallback
            // opens above with a 5-pixel overlap, so a popup 100 high gives (0, -95).
            CustomPopupPlacement placementA = new CustomPopupPlacement(new Point(0.0, targetSize.Height), PopupPrimaryAxis.Vertical);
            CustomPopupPlacement placementB = new CustomPopupPlacement(new Point(0.0, -popupSize.Height + 5), PopupPrimaryAxis.Vertical);
            return new[] { placementA, placementB };
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            // A single-item split command never starts the timer, and the direct cast throws if
            // DataContext is not a ToolBarSplitCommandModel.
            if (((Model.ToolBarSplitCommandModel)DataContext).Items.Count > 1)
            {
                if (_popupTimer == null)
                {
                    _popupTimer = new System.Windows.Threading.DispatcherTimer();
                    // The unboxing cast requires this resource key to hold a TimeSpan.
                    _popupTimer.Interval = (TimeSpan)Application.Current.Resources["ToolSplitButtonPopupInterval"];
                    _popupTimer.Tick += PopupTimer_Tick;
                }
                _popupTimer.Start();
            }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            // Releasing before the interval elapses cancels the popup, leaving a plain click.
            if (_popupTimer != null)
            {
                _popupTimer.Stop();
            }
            base.OnMouseLeftButtonUp(e);
        }

        void PopupTimer_Tick(object sender, EventArgs e)
        {
            // The timer fires once per press and is restarted by the next press.
            _popupTimer.Stop();
            if (FrameworkElementEx.IsMouseOverThis(this))
            {
                ReleaseMouseCapture();
                _popup.IsOpen = true;
            }
        }

        void ToolButton_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_popupTimer != null)
            {
                _popupTimer.Tick -= PopupTimer_Tick; // remove eventhandler; otherwise may lead to memory leaks
                _popupTimer.Stop();
                _popupTimer = null;
            }
            if (_commandExecutedHandler != null)
            {
                RemoveHandler(Property.CommandExecutedEvent, _commandExecutedHandler);
            }
        }

        void ToolButton_Loaded(object sender, RoutedEventArgs e)
        {
            _commandExecutedHandler = OnCommandExecuted;
            AddHandler(Property.CommandExecutedEvent, _commandExecutedHandler);
        }

        void OnCommandExecuted(object sender, RoutedEventArgs e)
        {
            if (_popupTimer != null)
            {
                _popupTimer.Stop();
            }
            // Any CommandExecutedEvent reaching this element stops a pending open and closes the
            // popup.
            _popup.IsOpen = false;
        }

        void Popup_Opened(object sender, EventArgs e)
        {
            // Every item must be a MenuItem, or the foreach cast throws. An item is monochrome
            // only when the popup's attached IsMonochrome is true and the item's ForceMonochrome
            // is false, so true and true give false.
            foreach (Common.Models.MenuItem item in GuiUtils.VisualTreeHelper.GetChild<UIControls.ListOfMenuItems>((sender as Popup).Child).ItemsSource)
            {
                item.IsMonochrome = ShrinkableTray.GetIsMonochrome(_popup) && !item.ForceMonochrome;
            }
        }

        private void Popup_Closed(object sender, EventArgs e)
        {
            // The segment is found as a visual ancestor or, when the button sits in a
            // SegmentPopup, through that popup's Segment.
            ShrinkableSegment segment = GuiUtils.VisualTreeHelper.GetParent<ShrinkableSegment>(this);
            if (segment == null)
            {
                SegmentPopup popup = GuiUtils.VisualTreeHelper.GetParent<SegmentPopup>(this);
                if (popup != null)
                {
                    segment = popup.Segment;
                }
            }
            // An expanded basement is collapsed only when the segment cannot take mouse capture
            // after the popup closes.
            if (segment != null && segment.IsBasementExpanded && !segment.AttemptCaptureMouse())
            {
                segment.CollapseBasement();
            }
        }

        #endregion
    }
}
