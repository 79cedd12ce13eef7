using System.Windows;
using System.Windows.Controls;
using GuiElements.ApplicationCommands;
using GuiElements.ApplicationModels;
using GuiElements.Docking;
using GuiElements.ModePanel;
using GuiElements.QuickPanel;

namespace GuiElements.Common
{
    /// <summary>
    /// Overlay over the native work area: holds the quick panel, the mode buttons and the progress
    /// bar placeholder, and reports the part of the work area that the quick panel leaves free.
    /// </summary>
    public class WorkareaControl : ContentControl
    {
        private readonly Grid _grid = new Grid();
        private readonly ModeButtons _modeButtons = new ModeButtons
        {
            HorizontalAlignment = HorizontalAlignment.Right,
            VerticalAlignment = VerticalAlignment.Bottom
        };
        private readonly ProgressBar _progressBarPlaceholder = new ProgressBar
        {
            IsIndeterminate = true,
            Height = 4,
            VerticalAlignment = VerticalAlignment.Bottom,
            Visibility = Visibility.Collapsed
        };

        public WorkareaControl()
        {
            _modeButtons.SetBinding(ItemsControl.ItemsSourceProperty, "ModesPanelModel.Modes");
            _grid.Children.Add(_modeButtons);
            _grid.Children.Add(_progressBarPlaceholder);
            Content = _grid;
        }

        public QuickPanelControl QuickPanel { get; private set; }

        public DockingHub LeftHub { get; set; }

        public DockingHub RightHub { get; set; }

        public DockingHub BottomHub { get; set; }

        /// <summary>
        /// Creates the quick panel on first use and hands it the model of the current context; the
        /// mode buttons bind to the modes of that context.
        /// </summary>
        public void CreateQuickPanel(QuickPanelModel model)
        {
            DataContext = model.ModelContext;
            if (QuickPanel == null)
            {
                QuickPanel = new QuickPanelControl
                {
                    HorizontalAlignment = HorizontalAlignment.Left,
                    VerticalAlignment = VerticalAlignment.Top
                };
                _grid.Children.Add(QuickPanel);
            }
            QuickPanel.DataContext = model;
        }

        /// <summary>
        /// Keeps the quick panel inside the work area after a size change.
        /// </summary>
        public void AdjustContentPosition()
        {
            QuickPanel?.AdjustPosition();
        }

        /// <summary>
        /// Stores the work area without the quick panel in the layout manager and tells the host.
        /// </summary>
        public void UpdateClearWorkareaRect()
        {
            Window wnd = Window.GetWindow(this);
            if (!(wnd is IWindow owner) || owner.WindowLayoutManager == null)
                return;

            owner.WindowLayoutManager.ClearWorkareaRect = QuickPanel != null && QuickPanel.DataContext is QuickPanelModel
                ? QuickPanel.GetClearWorkareaRect()
                : new Rect(owner.WindowLayoutManager.WorkAreaRect.Size);
            new ClearWorkareaChangedCommand().Execute(owner.WindowLayoutManager.ChromeWnd);
        }

        /// <summary>
        /// Left edge of the mode buttons within the work area.
        /// </summary>
        public double ModeButtonsOffsetX()
        {
            if (!_modeButtons.IsVisible)
                return 0;
            return _modeButtons.TranslatePoint(new Point(0, 0), this).X;
        }

        public void AdoptProgressBarPlaceholder(Visibility visibility)
        {
            _progressBarPlaceholder.Visibility = visibility;
        }
    }
}
