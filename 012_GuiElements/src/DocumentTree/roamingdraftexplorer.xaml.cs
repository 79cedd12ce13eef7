/*
 * Starts a window drag from this explorer's drag widget when the left mouse button is pressed on
 * it, unless FeedbackDrag is already locked or the hosting RoamingWindow is already captured. A
 * drag records the window in FeedbackDrag, marks it captured and sets the lock. The close button
 * closes the hosting window.
 */
using GuiElements.Common;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace GuiElements.DocumentTree
{
    /// <summary>
    /// Interaction logic for RoamingDraftExplorer.xaml
    /// </summary>
    internal partial class RoamingDraftExplorer : RoamingWindowChrome
    {
        public RoamingDraftExplorer()
        {
            InitializeComponent();

            // The drag handler is attached on Loaded and detached on Unloaded, so it only responds
            // while the control is loaded.
            Loaded += RoamingExplorerTree_Loaded;

            Unloaded += RoamingExplorerTree_Unloaded;
        }

        private void RoamingExplorerTree_Unloaded(object sender, RoutedEventArgs e)
        {
            dragWidget.MouseLeftButtonDown -= DragWidget_MouseLeftButtonDown;
        }

        private void RoamingExplorerTree_Loaded(object sender, RoutedEventArgs e)
        {
            dragWidget.MouseLeftButtonDown += DragWidget_MouseLeftButtonDown;
        }

        private void DragWidget_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (FeedbackDrag.Lock)
                return;

            // This assumes the host is a RoamingWindow; any other host makes roamWin null.
            RoamingWindow roamWin = Window.GetWindow(this) as RoamingWindow;

            if (roamWin.IsCaptured)
                return;

            FeedbackDrag.RoamingWindow = roamWin;
            roamWin.IsCaptured = true;
            FeedbackDrag.Lock = true;
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            (Window.GetWindow(this) as RoamingWindow).Close();
        }
    }
}
