/*
 * Code-behind for a property preview control. It looks up its main border and popup button in the
 * template and, once loaded while playback is running, gives both of them fixed Uids. It raises no
 * mouse messages and leaves its own Uid as it is.
 */
using System.Windows;
using GuiUtils.Test;
using GuiElements.UIControls;
using System.Windows.Controls;

namespace GuiElements.Panels.PropertyControls
{
    public partial class PropertyTextExPreview
    {
        private const string _mainBorderUid = "|RegExTB";
        private const string _popupButtonUid = "|LongDelayItem_ExpandButton";

        private Border _border;
        private ComboPopupButton _popupButton;

        public PropertyTextExPreview()
        {
            InitializeComponent();
            Loaded += PropertyTextExPreview_Loaded;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            _border = GetTemplateChild("PART_MainBorder") as Border;
            // Either field is null if its part is missing; AddUidForPlay uses both and needs the
            // template to be applied before Loaded.
            _popupButton = GetTemplateChild("PART_PopupButton") as ComboPopupButton;
        }

        private void PropertyTextExPreview_Loaded(object sender, RoutedEventArgs e)
        {
            AddUidForPlay();
        }

        private void AddUidForPlay()
        {
            if (Player.Instance.Playing)
            {
                _border.Uid = _mainBorderUid;
                _popupButton.Uid = _popupButtonUid;
            }
        }
    }
}
