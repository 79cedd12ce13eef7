/*
 * Hosts a tree in a floating roaming window and keeps that window's drag, close and layout state
 * in step with the tree's model. Loaded and Unloaded attach and detach handlers for the drag
 * widget and for the host window's moves and resizes. Pressing the drag widget hands the window to
 * the shared FeedbackDrag state. For a DependenciesTreeModel, each move, resize or close writes
 * the window's position and size into the host's layout manager. Closing also marks the model
 * unavailable, drops it from its context and raises the tree-closed command.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GuiElements.ApplicationCommands;
using GuiElements.ApplicationModels;
using GuiElements.Common;
using GuiUtils;

namespace GuiElements.DocumentTree {
    internal partial class RoamingTree : RoamingWindowChrome {
        // Constructor
        public RoamingTree () {
            InitializeComponent ();
            // Handlers are attached in Loaded and removed in Unloaded, so loading the control
            // again does not stack duplicate subscriptions.
            Loaded += RoamingExplorerTree_Loaded;
            Unloaded += RoamingExplorerTree_Unloaded;
        }

        private void RoamingExplorerTree_Unloaded (object sender, RoutedEventArgs e) {
            dragWidget.MouseLeftButtonDown -= DragWidget_MouseLeftButtonDown;
            // Mirrors the null check in the Loaded handler, so only subscriptions that were
            // actually made are removed.
            if (HostWindow != null) {
                HostWindow.LocationChanged -= HostWindow_LocationChanged;
                HostWindow.SizeChanged -= HostWindow_SizeChanged;
            }
        }

        private void RoamingExplorerTree_Loaded (object sender, RoutedEventArgs e) {
            dragWidget.MouseLeftButtonDown += DragWidget_MouseLeftButtonDown;
            if (HostWindow != null) {
                HostWindow.LocationChanged += HostWindow_LocationChanged;
                HostWindow.SizeChanged += HostWindow_SizeChanged;
            }
        }

        private void DragWidget_MouseLeftButtonDown (object sender, MouseButtonEventArgs e) {
            // A drag starts only when no drag holds the shared lock and this window is not
            // captured yet; the window is then registered and both flags are set.
            if (!FeedbackDrag.Lock) {
                var window = Window.GetWindow (this) as RoamingWindow;
                if (!window.IsCaptured) {
                    FeedbackDrag.RoamingWindow = window;
                    window.IsCaptured = true;
                    FeedbackDrag.Lock = true;
                }
            }
        }

        private void Close_Click (object sender, RoutedEventArgs e) {
            if (DataContext is DependenciesTreeModel) {
                // Layout is saved before the window closes, so the last position and size are
                // kept.
                DependenciesTreeUpdateLayoutData ();
            }
            (Window.GetWindow (this) as RoamingWindow).Close ();

            // Notify the model
            var model = (DataContext as BaseTreeModel);
            model.IsAvailable = false;
            if (model.ModelContext != null) {
                model.ModelContext.RemoveModel (model.PanelID);
            }
            GuiCommands.TreeWndClosed.Execute (model.ID);
        }

        private void HostWindow_SizeChanged (object sender, SizeChangedEventArgs e) {
            if (DataContext is DependenciesTreeModel) {
                DependenciesTreeUpdateLayoutData ();
            }
        }

        private void HostWindow_LocationChanged (object sender, EventArgs e) {
            if (DataContext is DependenciesTreeModel) {
                DependenciesTreeUpdateLayoutData ();
            }
        }

        private void DependenciesTreeUpdateLayoutData () {
            var layoutparams = ((IWindow) HostWindow).WindowLayoutManager.DependenciesTreeLayoutParams;
            // Left and Top are scaled to physical pixels, but the size uses this control's own
            // Width and Height unscaled.
            layoutparams.ScreenCoordinatesModern = DPIAwareness.ScaleToPhysical (new Point (HostWindow.Left, HostWindow.Top));
            layoutparams.Size = new Size (Width, Height);
            ((IWindow) HostWindow).WindowLayoutManager.DependenciesTreeLayoutParams = layoutparams;
        }
    }
}
