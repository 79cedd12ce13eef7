/*
 * Register control that raises a REG_ACTIVATE command for its model when clicked anywhere except
 * inside a TextBox. The user can resize it vertically with a splitter. In test mode the final size
 * is recorded against an element, found from this control, whose Uid contains "Resizable". During
 * playback, Resize restores the recorded height.
 */
using GuiElements.Commands;
using GuiElements.GuiSettings;
using GuiElements.Panels.Model;
using GuiUtils;
using GuiUtils.Test;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Recorder = GuiUtils.Test.Recorder;
using VisualTreeHelper = GuiUtils.VisualTreeHelper;

namespace GuiElements.Panels.ParameterControls
{
    internal partial class ParamGroupRegister : ITestResizeProvider
    {
        public ParamGroupRegister()
        {
            InitializeComponent();
            Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            MouseLeftButtonUp += OnMouseLeftButtonUp;
        }

        private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Clicks that land inside a TextBox are left to the text box and do not activate the
            // register.
            if (e.OriginalSource is DependencyObject source && source.GetParent<TextBox>() != null)
            {
                return;
            }

            // возможность актирировать контрол
            SendActivateEvent();
        }

        private void SendActivateEvent()
        {
            var model = (ParamGroupRegisterModel)DataContext;
            RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent,
                new ProcessCommandParams(ProcessMessages.REG_ACTIVATE, model.Id, 0)));
        }
        
        private void GridSplitter_DragDelta(object sender, DragDeltaEventArgs e)
        {
            // Height is pinned to the rendered height first, so the drag offset applies to a real
            // value even when Height was unset. For example, 200 plus 30 gives 230, while a change
            // that would reach MinHeight or below is ignored.
            Height = ActualHeight;
            if (Height + e.VerticalChange > MinHeight)
            {
                Height = Height + e.VerticalChange;
            }
        }

        private void GridSplitter_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            if (ProductInfo.IsTestMode)
            {
                var resizableElement = VisualTreeHelper.FindWithCondition(this, true, el => el.Uid.Contains("Resizable"));
                if (resizableElement != null)
                {
                    // The recorded size is the control's whole rendered size, with a zero offset
                    // point.
                    Recorder.Instance.AddResizeAction(resizableElement, ActualWidth, ActualHeight, new Point(0, 0));
                }
            }
        }

        public void Resize(ResizeInfo resizeInfo)
        {
            if (!Player.Instance.Playing)
            {
                return;
            }

            // Only the height is restored; the recorded width is not used here.
            Height = resizeInfo.NewHeight;
        }
    }
}
