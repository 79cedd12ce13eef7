using GuiElements.LayoutManager;
using GuiElements.ToolBarTray;
using GuiElements.ToolBarTray.Model;
using GuiElements.Trees.DocTemplateTree;
using GuiResources;

namespace GuiElements.Common
{
    internal class ToolButtonDragData : DragDropData
    {
        private ToolBarSegmentModel _startSegmentModel;
        private ToolBarSegmentModel _lastSegmentModel;
        private LayoutDockEnum _lastSegmentDock;
        /// <summary>
        /// The target tray index is stored because the tray is rebuilt when the segment is removed,
        /// and a looked-up index would be stale.
        /// </summary>
        public int _lastSegmentsTrayIndex;                  // индекс тулбар трэя, куда перемещается сегмент, во избежаение бэйса при удалении(т.к. тулбар трэ перестроится)
        #region Свойства и методы

        public ToolBarSegmentModel StartSegmentModel
        {
            get { return _startSegmentModel; }
            set { _startSegmentModel = value; }
        }

        /// <summary>
        /// Вместо SegmentModel. В какой сегмент переносится кнопка. Тип DataContext в сегмента.
        /// Сделано, чтобы реализовать точное определение сегмента для переноса кнопки. По "старому" способу перенос кнопки мог зависеть и от размера, и от
        /// количества сегментов и т.д. А это оказалось неправильным.
        /// </summary>
        public ToolBarSegmentModel LastSegmentModel
        {
            get { return _lastSegmentModel; }
            private set { _lastSegmentModel = value; }
        }

        public LayoutDockEnum LastSegmentDock
        {
            get { return _lastSegmentDock; }
            private set { _lastSegmentDock = value; }
        }

        /// <summary>
        /// Номер TrayControl, в котором будет сегмент.
        /// </summary>
        public int LastSegmentsTrayIndex
        {
            get { return _lastSegmentsTrayIndex; }
            set { _lastSegmentsTrayIndex = value; }
        }

        public void SetLastSegment(ShrinkableSegment segment, LayoutDockEnum segmentDock)
        {
            // The segment's DataContext must be a ToolBarSegmentModel or the cast throws.
            LastSegmentModel = (ToolBarSegmentModel)segment.DataContext;
            LastSegmentDock = segmentDock;
        }

        public void SetLastSegment(ToolBarSegmentModel segment, LayoutDockEnum segmentDock, int dockingHubColumn)
        {
            LastSegmentModel = segment;
            LastSegmentDock = segmentDock;
            LastSegmentsTrayIndex = dockingHubColumn;
        }

        public void Apply(LayoutManager.LayoutManager layoutManager)
        {
            // No start segment means a new button was added; the same start and end segment means
            // a reorder inside one toolbar; otherwise the button moved between toolbars.
            if (StartSegmentModel == null && LastSegmentModel != null)
            {
                ResourcesManager.ApplyCustomizingToolBar(LastSegmentModel, layoutManager);
            }
            else if (StartSegmentModel != null && LastSegmentModel != null)
            {
                if (StartSegmentModel.Equals(LastSegmentModel))
                {
                    ResourcesManager.ApplyCustomizingToolBar(LastSegmentModel, layoutManager);
                }
                else
                {
                    ResourcesManager.Customizing_ChangeToolBars(StartSegmentModel, LastSegmentModel, layoutManager);
                }
            }
            // The UI is refreshed in every case, including when no target segment was recorded and
            // nothing was applied.
            ResourcesManager.UpdateUI();
        }

        /// <summary>
        /// Необходим для отката последней операции Drag&amp;Drop. Данные копируются в UndoRedoStack, а затем StartSegmentModel и LastSegmentModel становятся null
        /// </summary>
        public void Undo()
        {
            ;
        }

        #endregion
    }

    internal class ContextPanelItemDragData : DragDropData
    {
        private GuiResources.ContextPanelCollectionEnum _startCollection;
        private int _startIndex;

        public ContextPanelItemDragData(GuiElements.ApplicationModels.ContextPanelModel panelModel,
            GuiElements.ContextPanel.ContextPanelItemModel itemModel)
        {
            // With a null argument nothing is captured: the models stay null and the start index
            // stays 0.
            if (panelModel != null && itemModel != null)
            {
                PanelModel = panelModel;
                ItemModel = itemModel;
                _startCollection = panelModel.GetItemCollectionType(itemModel);
                _startIndex = panelModel.GetItemIndex(itemModel);
            }
        }

        public GuiElements.ApplicationModels.ContextPanelModel PanelModel { get; private set; } = null;

        public GuiElements.ContextPanel.ContextPanelItemModel ItemModel { get; private set; } = null;

        public GuiResources.ContextPanelCollectionEnum StartCollection => _startCollection;
        public int StartIndex => _startIndex;

        public void Undo()
        {
            ;
        }
    }

    /// <summary>
    /// Данные, сопоставленные с тулбаром при таске Drag&amp;Drop
    /// </summary>
    internal class ToolBarDragData : DragDropData
    {
        private string _toolBarId;

        private UICustomization.ToolBarSetLayoutOperation _undoOperation = null;

        private string _message_ToolBarAlreadyExist;

        /// <summary>
        /// Конструктор класса данных тулбара для таска Drag&amp;Drop
        /// </summary>
        /// <param name="toolBarId">Id перетягиваемого тулбара</param>
        /// <param name="layoutManager">Лэйаут, с которым ведётся работа в данный момент</param>
        /// <param name="dragFromDlg">Термящивка из диалогового окна</param>
        public ToolBarDragData(string toolBarId, LayoutManager.LayoutManager layoutManager, bool dragFromDlg)
        {
            _toolBarId = toolBarId;
            DragFromDlg = dragFromDlg;
            if (!dragFromDlg)
            {
                _undoOperation = new UICustomization.ToolBarSetLayoutOperation(layoutManager);
                _undoOperation.AddUndo();
            }

            _message_ToolBarAlreadyExist = GuiElements.Localization.Provider.Utils.LocText(Properties.Resources.Message_ToolBarAlreadyExist, "Braverio");
        }

        /// <summary>
        /// Флаг, идёт ли перемещение из диалогового окна
        /// </summary>
        public bool DragFromDlg { get; private set; }

        /// <summary>
        /// Message
        /// </summary>
        public string Message_ToolBarAlreadyExist => _message_ToolBarAlreadyExist;
        /// <summary>
        /// Можно ли добавить тулбар в окно
        /// </summary>
        /// <param name="window"></param>
        /// <returns></returns>
        public bool IsAddToolBarPermitted(IWindow window)
        {
            bool result = false;
            if (window != null)
            {
                var toolBarSetModel = window?.WindowLayoutManager?.Ribbon.DataContext as GuiElements.ToolBarTray.Model.ToolBarSetModel;
                ToolBarSetDescription toolBarSetDescription = GuiResources.ResourcesManager.ResourcesData.GetToolBarSet(toolBarSetModel?.SetID);
                // ищем парсенный для этого id тулбар сет
                if (toolBarSetDescription != null)
                {
                    // Only a toolbar taken from the dialog can duplicate an existing one; moving a
                    // toolbar within the layout is always allowed once the set is found.
                    if (DragFromDlg)
                    {
                        // если перетаскиваем из диалогового окна, то все же нужно проверить не содержит ли уже тулбара с таким Id
                        if (toolBarSetDescription.Contains(_toolBarId))
                        {
                            result = false;
                        }
                        else
                        {
                            result = true;
                        }
                    }
                    else
                    {
                        result = true;
                    }
                }
            }
            // Without a window or a parsed toolbar set for its ribbon, adding is refused.
            return result;
        }

        /// <summary>
        /// Undo операции
        /// </summary>
        public void Undo()
        {
            _undoOperation?.Undo();
        }
    }

    internal class SetSelectorButtonDragData : DragDropData
    {
        /// <summary>
        /// -1 marks an index not yet set.
        /// </summary>
        public int OldIndex { get; set; } = -1;
        public int NewIndex { get; set; } = -1;
        public SetSelectorButtonDragData(ToolBarTray.Model.CustomizingSetSelectorButtonModel model)
        {
            Model = model;
        }
        public ToolBarTray.Model.CustomizingSetSelectorButtonModel Model { get; private set; } = null;
        public void Undo()
        {
            ;
        }
    }

    /// <summary>
    /// Параметры операции перетаскивания вкладки(layout element) в дереве элементов оформления.<br/>
    /// Нужны для запоминания вкладки, с которой мы взялись и индекса, куда её сбросили при драгндроп. Они потребуются нам когда
    /// мы будем перемещать вкладку в программе на новое место
    /// </summary>
    internal class DocTemplateDragData : DragDropData
    {
        /// <summary>
        /// Индекс в списке вкладок до перетаскивания
        /// </summary>
        public int OldIndex
        {
            get; set;
        } = -1;

        /// <summary>
        /// Индекс в списке вкладок после перетаскивания
        /// </summary>
        public int NewIndex
        {
            get; set;
        } = -1;

        /// <summary>
        /// Конструктор параметров перетаскивания вкладки(layout element)
        /// </summary>
        /// <param name="tree">В каком дереве происходит изменение состава вкладок</param>
        /// <param name="model">Модель элемента, с которым мы работаем</param>
        public DocTemplateDragData(Tree tree, TemplateItemModel model)
        {
            Tree = tree;
            Model = model;
        }

        /// <summary>
        /// В каком дереве происходит изменение состава вкладок
        /// </summary>
        public Tree Tree
        {
            get; private set;
        } = null;

        /// <summary>
        /// Модель элемента, с которым мы работаем
        /// </summary>
        public TemplateItemModel Model
        {
            get; private set;
        } = null;

        /// <summary>
        /// Отменяет последнее действие
        /// </summary>
        public void Undo()
        {
            ;
        }
    }
}
