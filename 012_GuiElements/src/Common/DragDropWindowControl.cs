/*
 * Shows a drag-and-drop overlay with an open area on top and, when CanInsertFile is true, an
 * insert area below it. During a drag, the handlers compare the pointer's Y position with the open
 * area's height to choose an area. They record the choice in _isOverInsert and mark it by raising
 * that area's opacity from 0.3 to 0.5. On drop the areas are dimmed and FileDropped passes on the
 * event args with whether the insert area was chosen. Mouse movement over the control posts a
 * NeedCloseOverlay request to the host.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace GuiElements.Common
{
    public partial class DragDropWindowControl : UserControl
    {
        /// <summary>
        /// The bool is true only when inserting is allowed and the pointer was last over the insert
        /// area.
        /// </summary>
        public event Action<DragEventArgs, bool> FileDropped;
        public event Action NeedCloseOverlay;

        public bool IsOverlayEnabled
        {
            get => (bool)GetValue(IsOverlayEnabledProperty);
            set => SetValue(IsOverlayEnabledProperty, value);
        }

        public bool CanInsertFile
        {
            get => (bool)GetValue(CanInsertFileProperty);
            set => SetValue(CanInsertFileProperty, value);
        }

        public static readonly DependencyProperty IsOverlayEnabledProperty;
        public static readonly DependencyProperty CanInsertFileProperty;

        static DragDropWindowControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DragDropWindowControl), new FrameworkPropertyMetadata(typeof(DragDropWindowControl)));
            IsOverlayEnabledProperty = DependencyProperty.Register("IsOverlayEnabled", typeof(bool), typeof(DragDropWindowControl), new UIPropertyMetadata(false));
            CanInsertFileProperty = DependencyProperty.Register("CanInsertFile", typeof(bool), typeof(DragDropWindowControl), new UIPropertyMetadata(false));
        }

        public DragDropWindowControl()
        {
            InitializeComponent();
        }

        private Border _openDropArea;
        private Border _insertDropArea;

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Both borders are looked up by part name in the applied template, and the drag
            // handlers read _openDropArea.ActualHeight, so they depend on this having run.
            _openDropArea = GetTemplateChild("PART_OpenDropArea") as Border;
            _insertDropArea = GetTemplateChild("PART_InsertDropArea") as Border;
        }

        /// <summary>
        /// Remembers which area is lit, so that OnDragOver only swaps highlights when the pointer
        /// crosses the boundary.
        /// </summary>
        private bool _isOverInsert = false;
        protected override void OnDragEnter(DragEventArgs e)
        {
            base.OnDragEnter(e);
            if (CanInsertFile)
            {
                // Points below the open area's bottom edge count as the insert area. For example,
                // with an open area 200 high, Y = 250 selects insert and Y = 200 still selects
                // open.
                if (e.GetPosition(this).Y > _openDropArea.ActualHeight)
                {
                    _isOverInsert = true;
                    HightLightArea(_insertDropArea);
                }
                else
                {
                    _isOverInsert = false;
                    HightLightArea(_openDropArea);
                }
            }
            else
            {
                // Without insert support _isOverInsert is left unchanged, and OnDrop masks it with
                // CanInsertFile.
                HightLightArea(_openDropArea);
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            // Posted at Background priority, so the close request runs after pending
            // higher-priority dispatcher work.
            Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                NeedCloseOverlay?.Invoke();
            }));
        }

        protected override void OnDragOver(DragEventArgs e)
        {
            base.OnDragOver(e);
            // Nothing changes here when insert is off, since only the open area can be lit.
            if (CanInsertFile)
            {
                if (e.GetPosition(this).Y > _openDropArea.ActualHeight)
                {
                    if (!_isOverInsert)
                    {
                        _isOverInsert = true;
                        LowLightArea(_openDropArea);
                        HightLightArea(_insertDropArea);
                    }
                }
                else
                {
                    if (_isOverInsert)
                    {
                        _isOverInsert = false;
                        HightLightArea(_openDropArea);
                        LowLightArea(_insertDropArea);
                    }
                }
            }
        }

        protected override void OnDragLeave(DragEventArgs e)
        {
            base.OnDragLeave(e);
            // Dims both areas regardless of which one was lit.
            LowLightArea(_openDropArea);
            LowLightArea(_insertDropArea);
        }

        protected override void OnDrop(DragEventArgs e)
        {
            base.OnDrop(e);
            LowLightArea(_openDropArea);
            if (CanInsertFile)
            {
                LowLightArea(_insertDropArea);
            }
            // The flag is ANDed with CanInsertFile because _isOverInsert can hold a value left
            // from an earlier drag.
            FileDropped?.Invoke(e, CanInsertFile && _isOverInsert);
        }

        private void HightLightArea(Border area)
        {
            // 0.5 marks the active area, and LowLightArea restores it to 0.3.
            area.Opacity = 0.5;
        }

        private void LowLightArea(Border area)
        {
            area.Opacity = 0.3;
        }
    }
}
