/*
 * Code-behind for a property preview control. It finds its main border in the template and, on
 * hover, raises a routed command event carrying the bound property's id for both enter and leave.
 * In test mode, once loaded, it copies its own Uid to the border while playback runs, or a shared
 * fallback Uid if its own is empty. It then clears its own Uid, whether or not playback is
 * running.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GuiElements.Commands;
using GuiElements.GuiSettings;
using GuiElements.Panels.Model;
using GuiElements.UIControls;
using GuiUtils.Test;

namespace GuiElements.Panels.PropertyControls
{
    public partial class PropertyTextElementaryPreview
    {
        private Border _border;
        private const string _commonBorderUid = "|RegExTB";

        public PropertyTextElementaryPreview()
        {
            InitializeComponent();

            Loaded += PropertyTextElementaryPreview_Loaded;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Set when the template is applied, and null if the template has no Border part by
            // that name; AddUidForPlay relies on this having run before Loaded.
            _border = GetTemplateChild("PART_MainBorder") as Border;
        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);

            var model = DataContext as PropertyPointModel;
            // The event is raised only when the data context is a PropertyPointModel with
            // NeedMouseEnterLeaveMessage set; the message carries 0 and the model's PropId, aimed
            // at the window target.
            if (model != null && model.NeedMouseEnterLeaveMessage)
            RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent,
                new MessageCommandParams(
                (uint)BraverioMessages.WM_PROPERTY_MOUSEENTER,
                0,
                model.PropId,
                MessageTargetEnum.window)
                ));
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);

            var model = DataContext as PropertyPointModel;
            if (model != null && model.NeedMouseEnterLeaveMessage)
            RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent,
                new MessageCommandParams(
                    (uint)BraverioMessages.WM_PROPERTY_MOUSELEAVE,
                    0,
                    model.PropId,
                    MessageTargetEnum.window)
                ));
        }

        private void PropertyTextElementaryPreview_Loaded(object sender, RoutedEventArgs e)
        {
            if (ProductInfo.IsTestMode)
            {
                AddUidForPlay();
                // After this only the border holds the Uid, so a second Loaded sees an empty Uid
                // and gives the border the "|RegExTB" fallback.
                Uid = string.Empty;
            }
        }

        private void AddUidForPlay()
        {
            if (Player.Instance.Playing)
            {
                _border.Uid = Uid != string.Empty ? Uid : _commonBorderUid;
            }
        }
    }
}
