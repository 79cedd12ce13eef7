/*
 * Code-behind for a property preview control bound to a PropertyControlModel. When the model asks
 * for it, hovering raises a routed command event with the property id on both enter and leave.
 * After loading, if playback is running, the main border and popup button get fixed Uids. Template
 * parts are looked up in OnApplyTemplate and must be there by Loaded for the Uid step.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GuiElements.Commands;
using GuiElements.Panels.Model;
using GuiElements.UIControls;
using GuiUtils.Test;

namespace GuiElements.Panels.PropertyControls
{
    public partial class PropertyTextPreview
    {
        private const string _mainBorderUid = "|RegExTB";
        private const string _popupButtonUid = "|LongDelayItem_ExpandButton";

        private Border _border;
        private ComboPopupButton _popupButton;

        public PropertyTextPreview()
        {
            InitializeComponent();
            Loaded += PropertyTextPreview_Loaded;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            _border = GetTemplateChild("PART_MainBorder") as Border;
            // The as-casts give null when a part is missing or of another type.
            _popupButton = GetTemplateChild("PART_PopupButton") as ComboPopupButton;
        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);

            var model = DataContext as PropertyControlModel;
            // Nothing is raised unless the data context is a PropertyControlModel with
            // NeedMouseEnterLeaveMessage set; the enter message carries 0 and the model's PropId,
            // aimed at the window target.
            if (model != null && model.NeedMouseEnterLeaveMessage)
            RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent,
                new MessageCommandParams(
                (uint)BraverioMessages.WM_PROPERTY_MOUSEENTER,
                0,
                model.PropId,
                MessageTargetEnum.window)
                ));
        }

        protected override void OnMouseLeave(System.Windows.Input.MouseEventArgs e)
        {
            base.OnMouseLeave(e);

            var model = DataContext as PropertyControlModel;
            // Same condition and arguments as the enter case; only the message id differs.
            if (model != null && model.NeedMouseEnterLeaveMessage)
            RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent,
                new MessageCommandParams(
                    (uint)BraverioMessages.WM_PROPERTY_MOUSELEAVE,
                    0,
                    model.PropId,
                    MessageTargetEnum.window)
                ));
        }

        private void PropertyTextPreview_Loaded(object sender, RoutedEventArgs e)
        {
            AddUidForPlay();
        }

        private void AddUidForPlay()
        {
            // Only the two template parts are tagged, and only if playback is running at load
            // time; the control's own Uid is not touched.
            if (Player.Instance.Playing)
            {
                _border.Uid = _mainBorderUid;
                _popupButton.Uid = _popupButtonUid;
            }
        }
    }
}
