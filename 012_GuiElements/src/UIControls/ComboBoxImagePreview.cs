/*
 * A combo box with an IsSelectedHeaderVisible flag that reports mouse enter and leave for its
 * property and, during playback, gives its template parts fixed Uids. OnApplyTemplate caches the
 * border, content presenter and popup-button parts. The Loaded handler then assigns the Uids when
 * Player.Instance.Playing is true, so it depends on the template having been applied before
 * Loaded.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using GuiElements.Commands;
using GuiElements.Panels.Model;
using GuiUtils.Test;

namespace GuiElements.UIControls
{
    internal partial class ComboBoxImagePreview : ComboBox
    {
        private Border _border;
        private ContentPresenter _presenter;
        private TextBlock _popupButton;
        /// <summary>
        /// Fixed Uids that are written onto the cached template parts only while playback is
        /// running.
        /// </summary>
        private const string _comboBoxBorderUid = "|ReadOnlyCombo|";
        private const string _presenterUid = "|LongDelayItem_Content";
        private const string _popupButtonUid = "|LongDelayItem_ExpandButton";

        /// <summary>
        /// Defaults to true.
        /// </summary>
        public static readonly DependencyProperty IsSelectedHeaderVisibleProperty =
            DependencyProperty.Register(
                "IsSelectedHeaderVisible", typeof(bool), typeof(ComboBoxImagePreview),
                new FrameworkPropertyMetadata(true)
            );

        public bool IsSelectedHeaderVisible
        {
            get { return (bool)GetValue(IsSelectedHeaderVisibleProperty); }
            set { SetValue(IsSelectedHeaderVisibleProperty, value); }
        }

        public ComboBoxImagePreview()
        {
            InitializeComponent();
            Loaded += ComboBoxImagePreview_Loaded;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            _border = GetTemplateChild("PART_ComboBoxBorder") as Border;
            _presenter = GetTemplateChild("PART_Content") as ContentPresenter;
            _popupButton = GetTemplateChild("PART_ComboPopupButton") as TextBlock;
        }

        protected override void OnMouseEnter(System.Windows.Input.MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            PropertyControlModel data = DataContext as PropertyControlModel;
            // A message is sent only when the DataContext is a PropertyControlModel that asks for
            // enter and leave messages. The MessageCommandParams, which carries the property id,
            // is passed as the event's Source and bubbles as CommandExecutedEvent.
            if (data != null && data.NeedMouseEnterLeaveMessage)
                RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent,
                    new MessageCommandParams(BraverioMessages.WM_PROPERTY_MOUSEENTER, 0, data.PropId,
                        MessageTargetEnum.window
                    )));
        }

        protected override void OnMouseLeave(System.Windows.Input.MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            PropertyControlModel data = DataContext as PropertyControlModel;
            // Same as OnMouseEnter, but it sends the mouse-leave message instead.
            if (data != null && data.NeedMouseEnterLeaveMessage)
                RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent,
                    new MessageCommandParams(BraverioMessages.WM_PROPERTY_MOUSELEAVE, 0, data.PropId,
                        MessageTargetEnum.window
                                             )));
        }

        private void ComboBoxImagePreview_Loaded(object sender, RoutedEventArgs e)
        {
            AddUidForPlay();
        }

        /// <summary>
        /// Runs only from Loaded, so if playback starts after the control has loaded, its Uids stay
        /// unchanged.
        /// </summary>
        private void AddUidForPlay()
        {
            if (Player.Instance.Playing)
            {
                _border.Uid = _comboBoxBorderUid;
                _presenter.Uid = _presenterUid;
                _popupButton.Uid = _popupButtonUid;
            }
        }
    }
}
