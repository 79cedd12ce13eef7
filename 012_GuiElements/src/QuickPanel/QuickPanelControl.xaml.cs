/*
 * Hosts the quick-access panel, placed horizontally by its left margin inside the window's clear
 * work area. Template parts found in OnApplyTemplate are wired on Loaded and unwired on Unloaded.
 * On load the control also runs the QuickPanelLoaded command and queues one size-change pass. The
 * first pass that finds items with measured width centers the panel. After that, size and
 * data-context changes set visibility from the item count, clamp the margin with AdjustPosition
 * and ask the layout manager to recompute the clear rect. Dragging PART_DragWidget captures the
 * mouse and moves the margin until button-up or window deactivation releases it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GuiElements.ApplicationCommands;
using GuiElements.ApplicationModels;
using GuiElements.Common;
using GuiElements.LayoutManager;
using GuiUtils;

namespace GuiElements.QuickPanel
{
    public partial class QuickPanelControl : ItemsControl
    {
        #region Private properties

        /// <summary>
        /// True while a drag owns the mouse. It is set through IsCaptured and cleared in
        /// ReleaseCapture.
        /// </summary>
        bool _isCaptured;
        Border _dragWidget;
        /// <summary>
        /// The last cursor position in logical units; each MouseMove shifts the margin by the
        /// cursor's distance from it.
        /// </summary>
        Point _referencePosition;
        Border _outerBorder;
        /// <summary>
        /// Set by the first successful CenterInWorkarea. Until then, the size and context handlers
        /// do not set visibility from the item count.
        /// </summary>
        bool _alreadyCentered;

        #endregion

        #region Public properties

        public static readonly DependencyProperty IsOverlayEnabledProperty =
                                DependencyProperty.Register("IsOverlayEnabled",
                                typeof(bool),
                                typeof(QuickPanelControl),
                                new UIPropertyMetadata(false));
        #endregion
        #region Public members

        static QuickPanelControl()
        {
        }

        public QuickPanelControl()
        {
            InitializeComponent();

            Loaded += QuickPanel_Loaded;
            Unloaded += QuickPanel_Unloaded;
        }

        public bool IsOverlayEnabled
        {
            get { return (bool)GetValue(IsOverlayEnabledProperty); }
            set { SetValue(IsOverlayEnabledProperty, value); }
        }

		/// <summary>
		/// Обработчик сбора шаблона QuickPanel, устанавливает "ручки" передвижения панели быстрого доступа
		/// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Either part may be absent from the template, so every later use checks for null
            // first.
            _dragWidget = GetTemplateChild("PART_DragWidget") as Border;
            _outerBorder = GetTemplateChild("PART_Border") as Border;
        }

        #endregion

        #region private functions

		/// <summary>
		/// Действия после загрузки QuickPanel
		/// </summary>
        private void QuickPanel_Loaded(object sender, RoutedEventArgs e)
        {
            if (_dragWidget != null)
                _dragWidget.MouseLeftButtonDown += _DragWidget_MouseLeftButtonDown;
            if (_outerBorder != null)
                _outerBorder.SizeChanged += _outerBorder_SizeChanged;

            // Added here and removed on Unloaded, so data-context changes are followed only while
            // the control is loaded.
            DataContextChanged += QuickPanelControl_DataContextChanged;

            GuiCommands.QuickPanelLoaded.Execute(null);

            // Runs at Loaded priority so that layout has produced DesiredSize values before
            // centering is tried. The null arguments are never read by the handler.
            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Loaded,
                new System.Action(() => { _outerBorder_SizeChanged(null, null);}));
        }

		/// <summary>
		/// Действия после выгрузки QuickPanel
		/// </summary>
        private void QuickPanel_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_outerBorder != null)
                _outerBorder.SizeChanged -= _outerBorder_SizeChanged;
            if (_dragWidget != null)
                _dragWidget.MouseLeftButtonDown -= _DragWidget_MouseLeftButtonDown;

            DataContextChanged -= QuickPanelControl_DataContextChanged;
        }

		/// <summary>
		/// После изменения размеров панели быстрого доступа. Если кнопок на панели нет - скрыть контрол
		/// </summary>
        private void _outerBorder_SizeChanged(object sender, SizeChangedEventArgs e)
        {
			// Отцентровка - если контрол еще не был отцентрован
            if (!_alreadyCentered)
            {
                // Centering fails while there are no items or they are not measured yet; a later
                // size change tries again.
                CenterInWorkarea();
            }

            //Настройка видимости
            if (_alreadyCentered)
            {
                // Requires DataContext to be a QuickPanelModel. The panel is hidden when it has no
                // items.
                Visibility = (DataContext as QuickPanelModel).Items.Count == 0
                             ? Visibility.Hidden
                             : Visibility.Visible;
            }

            // Следим за правильностью окончательного положения
            if (Visibility == Visibility.Visible)
            {
                AdjustPosition();
            }

            (Window.GetWindow(this) as IWindow)?.WindowLayoutManager.UpdateClearWorkareaRect();
        }

		/// <summary>
		/// Действия при изменении контекста контрола
		/// </summary>
        private void QuickPanelControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            //Настройка видимости
            if (_alreadyCentered)
            {
                // Reads the incoming model from e.NewValue instead of DataContext. Like the size
                // handler, it is skipped until the panel has been centered.
                Visibility = (e.NewValue as QuickPanelModel).Items.Count == 0
                             ? Visibility.Hidden
                             : Visibility.Visible;
            }

            (Window.GetWindow(this) as IWindow)?.WindowLayoutManager.UpdateClearWorkareaRect();

            if (!_alreadyCentered)
            {
                // The margin is clamped only after a successful centering; a failed attempt waits
                // for a later size or context change.
                if (CenterInWorkarea())
                {
                    AdjustPosition();
                }
            }
        }

		/// <summary>
		/// Корректирует положение контрола так, чтобы он не выходил за границы рабочей области
		/// </summary>
        internal void AdjustPosition()
        {
            // With no outer border part there is no width to measure, so the margin is left as it
            // is.
            if (_outerBorder == null)
                return;

            if (Visibility == Visibility.Visible)
            {
                Rect clearWorkRect = ((IWindow)Window.GetWindow(this)).WindowLayoutManager.ClearWorkareaRect;
                var outerBorderWidth = _outerBorder.DesiredSize.Width;
                var thicknessLeft = Margin.Left;
                // Example: clear area Left 40, Right 1040. Margin 1000 with width 200 gives 1200 >
                // 1040, so the margin becomes 840. Margin 20 lies left of 40, so it becomes 40.
                // Any width above 1000 snaps to the left edge.
                if (outerBorderWidth > clearWorkRect.Width ||
                    thicknessLeft < clearWorkRect.Left)
                {
                    var newThicknessLeft = System.Math.Round(clearWorkRect.Left);
                    Margin = new Thickness(newThicknessLeft, 0, 0, 0);
                }
                else if (thicknessLeft + outerBorderWidth > clearWorkRect.Right)
                {
                    var newThicknessLeft = System.Math.Round(clearWorkRect.Right - outerBorderWidth);
                    Margin = new Thickness(newThicknessLeft, 0, 0, 0);
                }
            }
        }

		/// <summary>
		/// Центрирует контрол в рабочей области, если на панели есть элементы
		/// </summary>
		/// <returns> Получилось ли отцентрировать </returns>
        internal bool CenterInWorkarea()
        {
            // Returns false without moving anything when there are no items or the presenter's
            // measured width is under 1.
            if ((DataContext as QuickPanelModel).Items.Count == 0)
                return false;
            if ((GetTemplateChild("PART_ItemsPresenter") as ItemsPresenter).DesiredSize.Width < 1)
                return false;

            double scale = (double)Application.Current.Resources["ScaleFactor"];

            LayoutManager.LayoutManager windowLayout = ((IWindow)Window.GetWindow(this)).WindowLayoutManager;
            // Example: clear X 0, width 1500, scale 1.5, border width 400 gives (1500/1.5 - 400)/2
            // = 300, so the margin is 300. Only the width is divided by the scale, not X.
            double left = windowLayout.ClearWorkareaRect.X + (windowLayout.ClearWorkareaRect.Width/scale - _outerBorder.DesiredSize.Width)/2d;

            Margin = new Thickness(System.Math.Round(left), 0, 0, 0);
            // From here on, the size and context handlers set visibility from the item count.
            _alreadyCentered = true;

            Visibility = (DataContext as QuickPanelModel).Items.Count == 0
                         ? Visibility.Hidden
                         : Visibility.Visible;
            return true;
        }
        

        /// <summary>
        /// Возвращает прямоугольник рабочей области за вычетом высоты панели,
        /// если панель видна
        /// </summary>
        internal Rect GetClearWorkareaRect()
        {
            var  rc = new Rect();


            // The panel's height is subtracted only when it has items and is not hidden.
            double height = 0;
            // определяем высоту которая будет вычтена из рабочей области (если видна быстрая панель)
            if ((DataContext as QuickPanelModel).Items.Count != 0 && Visibility != Visibility.Hidden)
                height = ActualHeight;

            var Wnd = Window.GetWindow(this) as IWindow;
            // An empty work area yields the empty default Rect.
            if (!Wnd.WindowLayoutManager.WorkAreaRect.IsEmpty)
            {
                double width = Wnd.WindowLayoutManager.WorkAreaRect.Width;
                double newHeight = Wnd.WindowLayoutManager.WorkAreaRect.Height - height;
                
                // Example: a 1200 by 800 work area with a visible 40-high panel gives Rect(0, 40,
                // 1200, 760). The height never drops below 0.
                Point pos = new Point(0, height);
                
                rc = new Rect(pos, new Size ( width, newHeight > 0 ? newHeight : 0));
            }
            return rc;
        }
		#endregion	

		#region Перемещение панели мышью
		/// <summary>
		/// A drag starts only when FeedbackDrag.Lock is clear and no drag is running; the
		/// IsCaptured setter does the wiring.
		/// </summary>
		private void _DragWidget_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
			// Захват мыши, если перетаскивание не заблокировано
            if (!FeedbackDrag.Lock && !IsCaptured)
                IsCaptured = true;
        }

        void QuickPanelControl_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ReleaseCapture();
        }

		/// <summary>
		/// Обработчик перетаскивания панели мышью
		/// </summary>
        void QuickPanelControl_MouseMove(object sender, MouseEventArgs e)
        {
            if (IsCaptured)
            {
                // The cursor is converted to screen coordinates, then to logical units, the same
                // units as _referencePosition.
                Point physicalCursorPosition = this.PointToScreen(e.GetPosition(this));

                double scaleFactor = (double)Application.Current.Resources["ScaleFactor"];
                // Example: margin 300, reference X 500, cursor now at logical X 560, scale 1.5
                // gives 300 + 60/1.5 = 340.
                double newLeft = System.Math.Round(Margin.Left + (DPIAwareness.ScaleToLogicalX(physicalCursorPosition.X) - _referencePosition.X) / scaleFactor);

                bool updateReferencePosition = true;

                // проверим - не пытаемся ли мы завести панель за пределы видимой области
                Window wnd = Window.GetWindow(this);
                // Window width in the same scaled units as the margin.
                double wndWidth = wnd.ActualWidth / scaleFactor;
                if (ActualWidth + newLeft > wndWidth)
                {
                    // When the panel is clamped to the window edge, the reference point is kept,
                    // so dragging back starts from where the cursor first reached the edge.
                    updateReferencePosition = false;
                    newLeft = wndWidth - ActualWidth;
                }
                if (newLeft < 0)
                {
                    updateReferencePosition = false;
                    newLeft = 0;
                }

                Rect clearWorkRect = ((IWindow)wnd).WindowLayoutManager.ClearWorkareaRect;
                // A position strictly inside the clear area is accepted. Otherwise the panel snaps
                // to the edge it touches. The right snap happens only if the panel fits in the
                // clear area, and a position matching neither branch leaves the margin unchanged.
                if (newLeft > clearWorkRect.Left && newLeft + ActualWidth < clearWorkRect.Right)
                {
                    if (updateReferencePosition)
                        _referencePosition = DPIAwareness.ScaleToLogical(physicalCursorPosition);
                    Margin = new Thickness(newLeft, 0, 0, 0);
                }
                else if (newLeft - 1 < clearWorkRect.Left)
                {
                    Margin = new Thickness(clearWorkRect.Left, 0, 0, 0);
                }
                else if (newLeft + 1 + ActualWidth > clearWorkRect.Right && clearWorkRect.Width > ActualWidth)
                {
                    Margin = new Thickness(clearWorkRect.Right - ActualWidth, 0, 0, 0);
                }

            }
        }

        void WorkareaRoamingWnd_Deactivated(object sender, System.EventArgs e)
        {
            ReleaseCapture();
        }

        /// <summary>
        /// Undoes everything the IsCaptured setter attached, clears the override cursor and resets
        /// FeedbackDrag.Lock. It does nothing when no drag is active.
        /// </summary>
        void ReleaseCapture()
        {
            if (IsCaptured)
            {
                ReleaseMouseCapture();
                _isCaptured = false;
                MouseLeftButtonUp -= QuickPanelControl_MouseLeftButtonUp;
                MouseMove -= QuickPanelControl_MouseMove;
                Window.GetWindow(this).Deactivated -= WorkareaRoamingWnd_Deactivated;
                Mouse.OverrideCursor = null;

                // Снять блокировку перетаскивания
                FeedbackDrag.Lock = false;
            }
        }

        private bool IsCaptured
        {
            get { return _isCaptured; }
            set
            {
                // Any assignment, false included, is ignored while some element holds mouse
                // capture; ReleaseCapture writes _isCaptured directly instead.
                if (Mouse.Captured == null)
                {
                    _isCaptured = value;

                    if (_isCaptured)
                    {
                        // Removing each handler before adding it keeps it attached at most once.
                        MouseMove -= QuickPanelControl_MouseMove;
                        MouseMove += QuickPanelControl_MouseMove;

                        MouseLeftButtonUp -= QuickPanelControl_MouseLeftButtonUp;
                        MouseLeftButtonUp += QuickPanelControl_MouseLeftButtonUp;

                        Window currentWnd = Window.GetWindow(this);
                        currentWnd.Deactivated -= WorkareaRoamingWnd_Deactivated;
                        currentWnd.Deactivated += WorkareaRoamingWnd_Deactivated;

                        Mouse.OverrideCursor = Cursors.SizeAll;

                        WinAPI.POINT lpPoint = new WinAPI.POINT();
                        // The reference point starts at the physical cursor position. If the call
                        // fails, the previous reference is kept.
                        if (WinAPI.GetPhysicalCursorPos(ref lpPoint))
                        {
                            Point logicalPosition = DPIAwareness.ScaleToLogical(new Point(lpPoint.X, lpPoint.Y));
                            _referencePosition = logicalPosition;
                        }
                        // Capture sends MouseMove and button-up to this control even when the
                        // cursor leaves it.
                        CaptureMouse();
                    }
                }
            }
        }
        #endregion
    }
}
