/*
 * Lets a variable-tree column header be resized by dragging its splitter, keeping the width in the
 * bound VarHeaderItemModel. Drag handlers are attached on Loaded and detached on Unloaded.
 * Completed drags notify the model and, in test mode, record every header's width.
 */
using GuiElements.ApplicationModels;
using GuiElements.Common;
using GuiElements.GuiSettings;
using GuiUtils.Test;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace GuiElements.VarTree
{
    internal partial class HeaderItem : SlidingElement
    {
        public HeaderItem()
        {
            this.InitializeComponent();
        }

        private void SlidingElement_Unloaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire again when the control is re-added, so detaching here keeps each
            // drag from running its handlers twice.
            this._splitter.DragDelta -= Splitter_DragDelta;
            this._splitter.DragCompleted -= Splitter_DragCompleted;
        }

        private void SlidingElement_Loaded(object sender, RoutedEventArgs e)
        {
            VarHeaderItemModel vhi = DataContext as VarHeaderItemModel;
            // The Name header stays fixed: moving is disabled and the cursor reset to an arrow.
            if (vhi?.HeaderID == VarHeaderEnum.Name)
            {
                CanMove = false;
                Cursor = Cursors.Arrow;
            }

            this._splitter.DragDelta += Splitter_DragDelta;
            this._splitter.DragCompleted += Splitter_DragCompleted;
        }

        private void Splitter_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            (this.DataContext as VarHeaderItemModel).NotifySplitterDragCompleted(sender, e);

            if (ProductInfo.IsTestMode)
            {

                // Recording needs both a VarTreeModel context for the widths and a HeaderPanel
                // whose Uid identifies the columns.
                UIElement element = GuiUtils.VisualTreeHelper.FindWithCondition(this, false, p => (p as FrameworkElement).DataContext is VarTreeModel);
                UIElement panel = GuiUtils.VisualTreeHelper.FindWithCondition(this, false, el => el is HeaderPanel);
                if (element != null && panel != null && !string.IsNullOrEmpty(panel.Uid))
                {
                    var model = (element as FrameworkElement).DataContext as VarTreeModel;
                    Recorder.Instance.AddColumnsResizeAction(panel.Uid, model.HeaderItems.Select(h => h.Width).ToList());
                }

            }
        }
        private void Splitter_DragDelta(object sender, DragDeltaEventArgs e)
        {
            VarHeaderItemModel vhi = DataContext as VarHeaderItemModel;
            // NaN means no explicit width yet, so start from the rendered width. E.g. width 120,
            // change -30, MinWidth 100: Width becomes 100.
            if (double.IsNaN(vhi.Width))
            {
                vhi.Width = this.ActualWidth;
            }

            vhi.Width = Math.Max(vhi.MinWidth, vhi.Width + e.HorizontalChange);
        }
    }
}
