/*
 * Holds the shared, static state of one feedback drag-drop operation carried by a RoamingWindow,
 * so only one such operation exists at a time. DetermineStartDrag waits until the pressed mouse
 * has moved past a threshold and then records the dragged element. OnDragBegin, OnDragMove and
 * OnDrop pass the operation to subscribers through the DragBegin, DragMove and Drop events, and
 * only for dockable roaming windows. Subscribers report back through HighlightElement and
 * DropProcessed. Cancel and Reset end the operation, and _lockCancel stops Cancel from acting
 * while a drop is handled or the roaming window is being closed.
 */
using GuiElements.Common;
using GuiElements.Docking;
using GuiElements.GuiSettings;
using GuiElements.ToolBarTray.Model;
using GuiUtils;
using GuiUtils.Memory;
using GuiUtils.Test;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace GuiElements.Common
{
    /// <summary>
    /// Обеспечивает drag-drop операции для разных контролов.
    /// </summary>
    public static class FeedbackDrag
    {
        #region События

        /// <summary>
        /// Backing store for DragBegin; it is raised only from OnDragBegin, after ObjectType has
        /// been set, so handlers can already read the kind of dragged object.
        /// </summary>
        private static WeakTargetEvent _dragBegin = new WeakTargetEvent();
        
        internal static event Action DragBegin
        {
            add
            {
                _dragBegin += value;
            }
            remove
            {
                _dragBegin -= value;
            }
        }


        /// <summary>
        /// Backing store for Drop; it receives the cursor in screen coordinates, and a handler that
        /// accepts the drop sets DropProcessed, which OnDrop reads for toolbars.
        /// </summary>
        private static WeakTargetEvent<WeakAction<Point>> _drop = new WeakTargetEvent<WeakAction<Point>>();
        
        internal static event Action<Point> Drop 
        {
            add
            {
                _drop += value;
            }
            remove
            {
                _drop -= value;
            }
        }

        /// <summary>
        /// Backing store for DragMove; HighlightElement is cleared just before it is raised, so the
        /// toolbar cursor depends only on whether a handler assigns HighlightElement during this
        /// move.
        /// </summary>
        private static WeakTargetEvent<WeakAction<Point>> _dragMove = new WeakTargetEvent<WeakAction<Point>>();
        
        internal static event Action<Point> DragMove
        {
            add
            {
                _dragMove += value;
            }
            remove
            {
                _dragMove -= value;
            }
        }


        /// <summary>
        /// Backing store for DragInterrupted; Cancel raises it before Undo and Reset, so handlers
        /// still see the current DragDropData and ObjectType.
        /// </summary>
        private static WeakTargetEvent _dragInterrupted = new WeakTargetEvent();
        
        internal static event Action DragInterrupted
        {
            add
            {
                _dragInterrupted += value;
            }
            remove
            {
                _dragInterrupted -= value;
            }
        }
        #endregion События


        #region Свойства

        private static RoamingWindow _roamingWindow;

        /// <summary>
        /// Даёт знать о том, что процесс drag-drop ещё не завершён.
        /// </summary>
        private static bool _lock;

        /// <summary>
        /// Даёт знать что Cancel сейчас не будет отменён.
        /// </summary>
        private static bool _lockCancel;


        /// <summary>
        /// Retrieves/assigns a flag that indicates whether drag-drop process is still running.
        /// </summary>
        internal static bool Lock
        {
            get
            {
                return _lock;
            }
            set
            {
                _lock = value;
            }
        }

        /// <summary>
        /// A RoamingWindow object associated with current feedback drag operation.
        /// </summary>
        internal static RoamingWindow RoamingWindow
        {
            get
            {
                return _roamingWindow;
            }
            set
            {
                // Clearing the window also clears Lock, so once CloseRoamingWindow has run, Cancel
                // returns false until Lock is set again.
                _roamingWindow = value;
                if (_roamingWindow == null)
                {
                    Lock = false;
                }
            }
        }
        
        private static FrameworkElement _dragElement;
        private static string _dragElementUid; // необходим для случаев, когда _dragElement освобождается до окончания операции drag-drop

        internal static FrameworkElement DragElement
        {
            get
            {
                return _dragElement;
            }
            set
            {
                _dragElement = value;
                // The full Uid is computed only in test mode; OnDrop records it, and it stays
                // readable even if the element itself is gone by then.
                if (ProductInfo.IsTestMode)
                {
                    _dragElementUid = _dragElement.ConstructFullUid();
                }
            }
        }

        
        private static DragDropData _dragDropData;
        
        internal static DragDropData DragDropData
        {
            get
            {
                return _dragDropData;
            }
            set
            {
                _dragDropData = value;
            }
        }
        
        /// <summary>
        /// Indicates whether a drag-drop operation has been successfully completed.
        /// </summary>
        private static bool _dropProcessed;
        
        internal static bool DropProcessed
        {
            get
            {
                return _dropProcessed;
            }
            set
            {
                if (_dropProcessed != value)
                {
                    _dropProcessed = value;
                }
            }
        }
        
        private static FrameworkElement _highlightElement;

        internal static FrameworkElement HighlightElement
        {
            get
            {
                return _highlightElement;
            }
            set
            {
                _highlightElement = value;
            }
        }

        
        private static string _dropMessage;
        
        internal static string DropMessage
        {
            get
            {
                return _dropMessage;
            }
            set
            {
                _dropMessage = value;
            }
        }

        
        private static DragObjectType _objectType;
        
        internal static DragObjectType ObjectType
        {
            get
            {
                return _objectType;
            } 
            private set
            {
                _objectType = value;
            }
        }

        /// <summary>
        /// Cleared both when a drag starts in DetermineStartDrag and in Reset, so no capture target
        /// carries over from an earlier operation.
        /// </summary>
        internal static object Captured { get; set; }

        #endregion Свойства

        #region Методы

        /// <summary>
        /// Read once, when the class is first used; the application resources must already hold a
        /// double under this key, or the cast fails.
        /// </summary>
        private static double _dragTreshold = (double)Application.Current.Resources["DragTriggerTreshold"];
        /// <summary>
        /// The element and screen point at which a pending drag was first seen; they last across
        /// MouseMove calls until the threshold is crossed or Reset runs.
        /// </summary>
        private static FrameworkElement _dragStartElement;
        private static Point? _dragStartPoint;

        // Возвращает признак успешного начала выполнения операции drag-drop.
        // Удерживает операцию drag-drop в исходном состоянии до выполнения одного из следующих условий:
        // - захват мыши (LeftMouseButton)
        // - пересечение границы зоны допустимого смещения курсора мыши (MouseMove)
        internal static bool DetermineStartDrag(MouseEventArgs e, FrameworkElement element)
        {
            bool result = false;
            if (element != null && !Lock && e.LeftButton == MouseButtonState.Pressed)
            {
                var currentMousePoint = e.GetPosition(element);
                // Only the first call anchors the start; later calls measure against that anchor,
                // even if they pass a different element, and the anchored element becomes
                // DragElement.
                if (_dragStartElement == null)
                {
                    _dragStartElement = element;
                    _dragStartPoint = element.PointToScreen(currentMousePoint);
                }
                // Both points are in screen coordinates, so the distance stays correct while the
                // element moves. With a threshold of 4 and an anchor at (100,100), a move to
                // (103,105) starts the drag because dy is 5. A move to (104,104) does not, because
                // each axis is compared on its own with a strict greater-than.
                Point screenCurrentMousePoint = element.PointToScreen(currentMousePoint);
                if (Math.Abs(_dragStartPoint.Value.X - screenCurrentMousePoint.X) > _dragTreshold ||
                    Math.Abs(_dragStartPoint.Value.Y - screenCurrentMousePoint.Y) > _dragTreshold)
                {
                    DragElement = _dragStartElement;
                    Captured = null;
                    
                    // The anchor is cleared so that the next press starts a new measurement; an
                    // anchor is also kept if the button is released before the threshold is
                    // reached.
                    _dragStartPoint = null;
                    _dragStartElement = null;

                    result = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Закрывает переносное окно с запретом отмены.
        /// </summary>
        /// <param name="el">Если не null, то фокус переносится на этот элемент, иначе на владельца.</param>
        internal static void CloseRoamingWindow(IInputElement el = null)
        {
            // While this flag is set, any Cancel caused by the focus change or by Close returns
            // false, so closing never undoes the drag.
            _lockCancel = true;
            if (el != null)
            {
                Keyboard.Focus(el);
            }
            // Освобождение перенесенного окна заключается в его закрытии.
            else if (RoamingWindow?.Owner != null)
            {
                Keyboard.Focus(RoamingWindow.Owner);
            }
            RoamingWindow?.Close();
            // This assignment also clears Lock through the RoamingWindow setter.
            RoamingWindow = null;
            _lockCancel = false;
        }

        /// <summary>
        /// Выполняет отмену операции drag-drop осуществляемой системой автоматического перетаскивания.
        /// </summary>
        /// <returns>Да - была обработана и отменена.</returns>
        public static bool Cancel()
        {
            // Cancel acts only during a running operation and never while OnDrop's handlers or
            // CloseRoamingWindow are in progress.
            if (Lock && !_lockCancel)
            {
                RoamingWindow.ReleaseCapture(false);
            
                OnDragInterrupted();
                // Undo must run before Reset, because Reset sets DragDropData to null.
                DragDropData?.Undo();
                Reset();
            
                // Reset leaves RoamingWindow untouched, so the window can still be told about the
                // cancellation after the state is cleared.
                RoamingWindow?.DragCancelled();

                return true;
            }
            return false;
        }
        
        /// <summary>
        /// Вызывает переносное окно.
        /// </summary>
        internal static void OnDragBegin()
        {
            // Cleared so that the result of an earlier drop cannot count as accepting this one.
            DropProcessed = false;

            // For a non-dockable window no event is raised and ObjectType keeps its previous
            // value.
            if (RoamingWindow.Dockable)
            {
                SetDragObjectType();
                _dragBegin.Raise();
            }
        }

        /// <summary>
        /// Производит отслеживание движения мыши.
        /// </summary>
        /// <param name="cursorScreenCoordinates"></param>
        internal static void OnDragMove(Point cursorScreenCoordinates)
        {
            if (RoamingWindow.Dockable)
            {
                // Cleared first so that a target highlighted on an earlier move does not count for
                // this position.
                HighlightElement = null;
                _dragMove.Raise(cursorScreenCoordinates);

                if (ObjectType == DragObjectType.ToolBar)
                {
                    // While a toolbar is dragged the cursor shows No when no handler accepted the
                    // position and SizeAll when one did.
                    Mouse.OverrideCursor = HighlightElement == null ? Cursors.No : Cursors.SizeAll;
                }
            }
        }

        /// <summary>
        /// Выполняет окончание операции drag-drop.
        /// </summary>
        internal static void OnDrop(Point cursorScreenCoordinates)
        {
            if (RoamingWindow.Dockable)
            {
                if (ProductInfo.IsTestMode)
                {
                    // The drop point is recorded relative to the main window, using the Uid
                    // captured when DragElement was set.
                    Recorder.Instance.AddFeedbackDragAction(_dragElementUid, Application.Current.MainWindow.PointFromScreen(cursorScreenCoordinates));
                }
                _lockCancel = true;
                // Drop handlers run with Cancel disabled, so a handler cannot undo the drop it is
                // processing.
                _drop.Raise(cursorScreenCoordinates);
                _lockCancel = false;
                if (ObjectType == DragObjectType.ToolBar)
                {
                    // A toolbar that no handler accepted is undone, and then its roaming window is
                    // closed.
                    if (!DropProcessed)
                    {
                        Cancel();
                        CloseRoamingWindow();
                    }
                }
            }
            // Reset runs for every drop, dockable or not, but it leaves RoamingWindow and
            // HighlightElement as they are.
            Reset();
        }

        /// <summary>
        /// Сбрасывает значения переменных состояния drag-drop операции.
        /// </summary>
        internal static void Reset()
        {
            Lock = false;
            DropProcessed = false;
            DragDropData = null;
            DragElement = null;
            DropMessage = null;
            ObjectType = DragObjectType.Undefined;
            Captured = null;
            _dragStartElement = null;
            _dragStartPoint = null;
            _lockCancel = false;
        }
        private static void OnDragInterrupted()
        {
            if (RoamingWindow != null && RoamingWindow.Dockable)
            {
                _dragInterrupted.Raise();
            }
        }

        
        private static void SetDragObjectType()
        {
            ObjectType = DragObjectType.Undefined;
            // The checks run in order and the first match wins; with no content, or with content
            // that matches none, ObjectType stays Undefined.
            FrameworkElement contentControl = RoamingWindow?.Content as FrameworkElement;
            if (contentControl != null)
            {
                if (contentControl.DataContext is ToolBarSegmentModel)
                {
                    ObjectType = DragObjectType.ToolBar;
                    return;
                }
                if (contentControl.DataContext is ToolBarSplitCommandModel)
                {
                    ObjectType = DragObjectType.Button;
                    return;
                }
                if (contentControl.DataContext is CustomizingSetSelectorButtonModel)
                {
                    ObjectType = DragObjectType.SetSelector;
                    return;
                }
                if (DockingAdapterTemplateSelector.IsDockingElement(contentControl))
                {
                    ObjectType = DragObjectType.Panel;
                    return;
                }
            }
        }

        #endregion Методы
    }
}
