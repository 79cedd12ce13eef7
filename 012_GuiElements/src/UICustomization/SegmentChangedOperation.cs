using GuiResources;
using GuiElements.LayoutManager;
using GuiUtils.Debug;
using System.Linq;
using System.Runtime.CompilerServices;
using GuiThemes;
using GuiElements.Docking.Model;
using GuiElements.ToolBarTray.Model;
using System.Windows;
using System.Windows.Controls;

namespace GuiElements.UICustomization
{
    /// <summary>
    /// Операция, изменяющая сегмент
    /// </summary>
    class SegmentChangedOperation : RibbonUndoOperation
    {
        private ToolBarDescription _undoSegment;

        private ToolBarDescription _redoSegment;

        /// <summary>
        /// Конструктор
        /// </summary>
        public SegmentChangedOperation()
            : base(UndoOperationType.ToolBarChanged)
        { }

        /// <summary>
        /// Свойство, содержащие данные сегмента до изменения операции.
        /// </summary>
        public ToolBarDescription UndoSegment
        {
            get
            {
                return _undoSegment;
            }
            set
            {
                // Stored as clones, so later edits to the passed description do not change undo or
                // redo data; assigning null throws.
                _undoSegment = value.Clone();
            }
        }

        /// <summary>
        /// Свойство, содержащие данные сегмента после изменения операции.
        /// </summary>
        public ToolBarDescription RedoSegment
        {
            get
            {
                return _redoSegment;
            }
            set
            {
                _redoSegment = value.Clone();
            }
        }

        /// <summary>
        /// Отображение UI при выполнении операции Undo.
        /// Вызывается в дочерних классах при переопределении данного метода.
        /// </summary>
        public override void Undo()
        {
            DoOperation(UndoSegment);
        }

        /// <summary>
        /// Отображение UI при выполнении операции Redo.
        /// Вызывается в дочерних классах при переопределении данного метода.
        /// </summary>
        public override void Redo()
        {
            DoOperation(RedoSegment);
        }

        /// <summary>
        /// Выполняет требуемую операцию
        /// </summary>
        /// <param name="segment">Сегмент, который необходимо заменить</param>
        private void DoOperation(ToolBarDescription segment)
        {
            // Updates the stored tool bar with the same Id in place; it throws if no tool bar has
            // that Id.
            ResourcesManager.ResourcesData.GetToolBar(segment.Id).Update(segment);

            // Nested operations skip restoring the ribbon set and refreshing the UI, leaving that
            // to the enclosing combined operation.
            if (!IsNestedOperation)
            {
                RestoreActiveRibbonSet();

                ResourcesManager.UpdateUI();
            }
        }
    }
}

namespace GuiElements.UICustomization
{
    /// <summary>
    /// Операция, изменяющая количество строк ленты
    /// </summary>
    internal class RibbonChangedOperation : UndoOperation
    {
        /// <summary>
        /// Идентификатор ленты
        /// </summary>
        public string RibbonId { get; set; }

        /// <summary>
        /// Количество строк ленты до операции
        /// </summary>
        public int UndoRibbonRows { get; set; }

        /// <summary>
        /// Количество строк ленты после операции
        /// </summary>
        public int RedoRibbonRows { get; set; }

        /// <summary>
        /// Конструктор
        /// </summary>
        public RibbonChangedOperation()
            : base(UndoOperationType.RibbonRowsChanged)
        { }

        /// <summary>
        /// Отображение UI при выполнении операции Undo.
        /// Вызывается в дочерних классах при переопределении данного метода.
        /// </summary>
        public override void Undo()
        {
            var curRibbonDescription = ResourcesManager.ResourcesData.GetToolBarTray(RibbonId);

            if (curRibbonDescription != null)
            {
                // Only the row count is restored; a missing ribbon is silently ignored.
                curRibbonDescription.RowsCount = UndoRibbonRows;

                ResourcesManager.UpdateUI();
            }
        }

        /// <summary>
        /// Отображение UI при выполнении операции Redo.
        /// Вызывается в дочерних классах при переопределении данного метода.
        /// </summary>
        public override void Redo()
        {
            var curRibbonDescription = ResourcesManager.ResourcesData.GetToolBarTray(RibbonId);

            if (curRibbonDescription != null)
            {
                curRibbonDescription.RowsCount = RedoRibbonRows;

                ResourcesManager.UpdateUI();
            }
        }
    }
}

namespace GuiElements.UICustomization
{
    /// <summary>
    /// Groups layout operations for the visible, non-combo segments of a set; with a null manager
    /// or model it stays empty.
    /// </summary>
    internal class RibbonLayoutOperation : CombinedOperation
    {
        public RibbonLayoutOperation(LayoutManager.LayoutManager layoutManager, ToolBarTray.Model.ToolBarSetModel setModel, bool isNested = false)
            : base(layoutManager)
        {
            if (layoutManager != null && setModel != null)
            {
                IsNestedOperation = isNested;
                LayoutManager = layoutManager;
                // Remembers the set that is active at creation so it can be restored later.
                ActiveToolBarSetId = layoutManager.CurrentDataContext.LastActiveToolBarSetId;

                foreach (ToolBarTray.Model.ToolBarSegmentModel item in setModel.Items)
                {
                    if(item.Visibility == Visibility.Visible &&
                        !(item is ToolBarTray.Model.ToolBarComboModel))
                    {
                        // Children are created as nested operations so that only this combined
                        // operation updates the UI.
                        var toolBarLayoutOperation = new ToolBarLayoutOperation(layoutManager, setModel.GetSegmentUniqueID(item), true);
                        Add(toolBarLayoutOperation);
                    }                    
                }

                // A top-level operation records its layout and redo state at once; a nested one
                // leaves this to its parent.
                if (!IsNestedOperation)
                {
                    UpdateLayoutData();

                    AddRedo();
                }
            }
        }

        public void AddRedo()
        {
            foreach (ToolBarLayoutOperation item in OperationsList.OfType<ToolBarLayoutOperation>())
            {
                item.AddRedo();
            };
        }
    }
}

namespace GuiElements.UICustomization
{
    /// <summary>
    /// Unlike RibbonLayoutOperation, this never calls UpdateLayoutData or AddRedo itself; the
    /// caller must call AddRedo.
    /// </summary>
    internal class SegmentsTrayLayoutOperation : CombinedOperation
    {
        public SegmentsTrayLayoutOperation(LayoutManager.LayoutManager layoutManager, Docking.Model.SegmentsTrayModel segmentsTrayModel)
            : base(layoutManager)
        {
            if (layoutManager != null && segmentsTrayModel != null)
            {
                LayoutManager = layoutManager;
                ActiveToolBarSetId = layoutManager.CurrentDataContext.LastActiveToolBarSetId;

                foreach (ToolBarTray.Model.ToolBarSegmentModel item in segmentsTrayModel.Items)
                {
                    if (item.Visibility == Visibility.Visible
                        && !(item is ToolBarTray.Model.ToolBarComboModel))
                    {
                        var toolBarLayoutOperation = new ToolBarLayoutOperation(layoutManager, item.LayoutObjectID, true);
                        Add(toolBarLayoutOperation);
                    }
                }
            }
        }

        /// <summary>
        /// Each child records its current layout as the redo state, so this must be called after
        /// the change is made.
        /// </summary>
        public void AddRedo()
        {
            foreach (ToolBarLayoutOperation item in OperationsList.OfType<ToolBarLayoutOperation>())
            {
                item.AddRedo();
            };
        }
    }
}
