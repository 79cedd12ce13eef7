/*
 * Header cell for one group register column. Dragging its splitter changes the Width of the column
 * model in its DataContext, never below MinWidth. In test mode the finished drag is recorded
 * together with every column width of the register.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls.Primitives;
using GuiElements.GuiSettings;
using GuiElements.Panels.Model;
using GuiElements.Utils;
using GuiUtils.Test;
using Recorder = GuiUtils.Test.Recorder;
using VisualTreeHelper = GuiUtils.VisualTreeHelper;

namespace GuiElements.Panels.ParameterControls
{
    public partial class GroupRegisterHeaderItem
    {
        public GroupRegisterHeaderItem()
        {
            InitializeComponent();

            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            _splitter.DragDelta -= Splitter_DragDelta;
            _splitter.DragCompleted -= Splitter_DragCompleted;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Removing before adding keeps the delta handler attached only once, even if Loaded is
            // raised more than once.
            _splitter.DragDelta -= Splitter_DragDelta;
            _splitter.DragDelta += Splitter_DragDelta;
            _splitter.DragCompleted += Splitter_DragCompleted;
        }

        private void Splitter_DragDelta(object sender, DragDeltaEventArgs e)
        {
            var model = DataContext as GroupRegisterColumnModel;

            // A NaN width is replaced by the rendered width first, so the drag offset is added to
            // a real number. For example, ActualWidth 120 and a change of -30 give 90, while a
            // change of -100 with MinWidth 50 gives 50.
            if (double.IsNaN(model.Width))
            {
                model.Width = ActualWidth;
            }

            model.Width = System.Math.Max(model.MinWidth, model.Width + e.HorizontalChange);
        }

        private void Splitter_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            if (ProductInfo.IsTestMode)
            {
                var column = VisualTreeHelper.FindWithCondition(this, false,
                    p => (p as FrameworkElement).DataContext is ParamGroupRegisterModel);

                var grh = VisualTreeHelper.FindWithCondition(this, false, el => el is GroupRegisterHeaderPanel);

                // The panel's Uid names the header to the recorder, so nothing is recorded when
                // either lookup fails or the Uid is empty.
                if (column != null && grh != null && !string.IsNullOrEmpty(grh.Uid))
                {
                    var grm = (column as FrameworkElement).DataContext as ParamGroupRegisterModel;
                    Recorder.Instance.AddColumnsResizeAction(grh.Uid, grm.Columns.Select(c => c.Width).ToList());
                }
            }
        }
    }
}
