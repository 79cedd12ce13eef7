using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace GuiElements.DocumentTree.PropertiesTree
{
    /// <summary>
    /// Horizontal tab host of the properties panel. The panel inside sets CloseButtonClick, and the
    /// template's PART_CloseButton calls it (PropertiesMasterDetailTandem hands in its close handler).
    /// </summary>
    public class DockingTabHorizontalControl : TabControl
    {
        private ButtonBase _closeButton;

        public Action CloseButtonClick { get; set; }

        public override void OnApplyTemplate()
        {
            if (_closeButton != null)
                _closeButton.Click -= CloseButton_Click;
            base.OnApplyTemplate();
            _closeButton = GetTemplateChild("PART_CloseButton") as ButtonBase;
            if (_closeButton != null)
                _closeButton.Click += CloseButton_Click;
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            CloseButtonClick?.Invoke();
        }
    }
}
