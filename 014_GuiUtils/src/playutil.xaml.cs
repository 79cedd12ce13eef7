/*
 * Window that keeps a window and a shrinkable element from its creator. Its Play button loads and
 * plays a test case.
 */
using System.Windows;
using System.Windows.Controls;
using GuiUtils.Test;

namespace GuiUtils
{
    public partial class PlayUtil : Window
    {
        private Window _braverioWnd;
        private UIElement _shrinkableTray;

        public PlayUtil(Window window, UIElement shrinkable)
        {
            _braverioWnd = window;
            _shrinkableTray = shrinkable;

            InitializeComponent();
        }

        private void Play_Click(object sender, RoutedEventArgs e)
        {
            // Loads the case from the text box path, passing null as the second argument, and
            // plays it with a fixed report directory.
            Player.Instance.Play(TestCase.Load(CasePathTextBox.Text, null), @"D:\ReportDirectory");
        }
    }
}
