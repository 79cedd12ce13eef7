using System;
using System.Windows;
using System.Windows.Controls;
using GuiElements.Dialogs.BaseDialogControls;
using GuiElements.GuiSettings;

namespace GuiElements.Dialogs.CustomDialogs
{
    /// <summary>
    /// The "About" dialog body: product name, version and build, and the licence text the host
    /// hands in (shown as given, nothing here decides a licence).
    /// </summary>
    public class AboutDlg : UserControl, IBaseDialogControl
    {
        private readonly TextBlock _licenceText = new TextBlock { TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 8, 0, 0) };

        public AboutDlg()
        {
            var panel = new StackPanel { Margin = new Thickness(8), MaxWidth = 450 };
            panel.Children.Add(new TextBlock { Text = ProductInfo.ProductName, FontWeight = FontWeights.Bold });
            panel.Children.Add(new TextBlock { Text = string.Format("Версия {0}", ProductInfo.Version) });
            panel.Children.Add(new TextBlock { Text = ProductInfo.BuildInfo, TextWrapping = TextWrapping.Wrap });
            panel.Children.Add(_licenceText);
            Content = panel;
        }

        /// <summary>
        /// Licence state text given by the host.
        /// </summary>
        public string LicenceText
        {
            get => _licenceText.Text;
            set => _licenceText.Text = value;
        }

        public virtual bool PositiveButtonClick() => true;
        public virtual bool NegativeButtonClick() => true;
        public virtual bool CancelButtonClick() => true;
        public virtual bool AdditionalButtonClick() => true;
        public virtual void HelpButtonClick() { }
        public virtual object GetData() => null;
        public virtual UIElement GetElementToFocus() => null;
        public void OnParentNotify(IntPtr wParam, IntPtr lParam) { }
    }
}
