/*
 * Holds, for one document view context, the panel, tree and toolbar models that one or more layout
 * managers display, keyed by numeric panel id. It also keeps a static registry of live contexts
 * and a static table of models shared by all of them. A context joins the registry when its frame
 * count first reaches one, and leaves it when the count returns to zero or Free is called. Most
 * writes take the same path: the model goes into the dictionary, then each layout manager listed
 * in LayoutManagersId is asked to restore and subscribe it. The Sync and settings methods walk the
 * registry and copy visibility, column or panel settings between contexts that share a base
 * document type.
 */
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using GuiElements.Common.Models;

namespace GuiElements.ApplicationModels
{
    /// <summary>
    /// Panel ids below 100001 are fixed ids, often the MasterDetailModelPanel ledger value plus a
    /// small offset; ids from 100001 upward are handed out by the shared _nextUserModelId counter.
    /// </summary>
    public class DataContext : INotifyPropertyChanged
    {
        /// <summary>
        /// Set by the caller at construction; stamped as ContextId on the models stored here and
        /// matched by FindContext and RemoveLayoutObject(uint, bool).
        /// </summary>
        private readonly int _id;
        /// <summary>
        /// Models of this context keyed by panel id; layout managers are given this context and the
        /// key through RestoreLayoutObject(this, id).
        /// </summary>
        private readonly Dictionary<uint, Common.ILayoutObject> _models;
        /// <summary>
        /// Models shared by every context; each new context copies all of them into its own _models
        /// in the constructor, and StoreNewGlobalModel pushes new ones into every registered
        /// context.
        /// </summary>
        private static readonly Dictionary<uint, Common.ILayoutObjectLateral> _globalModels;
        private static readonly Dictionary<string, Common.ISearchable> _searchableModels;

        /// <summary>
        /// Fixed at construction; decides what ParametersPanelModel returns, whether a preview
        /// toolbar is built up front, and which contexts toolbar switching and the settings passes
        /// touch.
        /// </summary>
        private readonly DataContextModeEnum _dataContextMode;
        /// <summary>
        /// Number of frames showing this context; the step from 0 to 1 adds it to
        /// _allDataContextList and the step back to 0 removes it.
        /// </summary>
        private int _framesCount;

        /// <summary>
        /// Ids of the layout managers showing this context; every restore, subscribe and remove
        /// step loops over it, so a model stored while the list is empty reaches no layout manager.
        /// StoreNewModel for a dependencies tree, ActivePanel and GetLayoutManager read element 0.
        /// </summary>
        private List<int> _layoutManagersId;

        /// <summary>
        /// Complex basement detail models keyed by the masterDetailID offset given to
        /// SetDetailModel, not by the full panel key; filled only the first time an offset gets
        /// such a detail model.
        /// </summary>
        private readonly Dictionary<uint, ComplexBasementModel> _complexBasementModels;
        /// <summary>
        /// Registry of live contexts shared by all instances; FindContext, the Sync methods, the
        /// global-model methods and the settings passes all walk it.
        /// </summary>
        private static readonly List<DataContext> _allDataContextList = new List<DataContext>();

        private readonly MainMenuModel _mainMenuModel;

        private readonly ModePanelModel _modePanelModel;

        private ToolBarTrayModel _toolBarTrayModel;

        private DocumentPreviewToolBarModel _documentPreviewToolBarModel;

        private QuickPanelModel _quickPanelModel;


        private GroupsPanelModel _documentPreviewParametersPanelModel;
        private FloatingProcessPanelModel _floatingProcessPanel;

        private AuxiliaryToolBarModel _auxiliaryToolBarModel;

        private ContextPanelModel _contextPanelModel;

        private GuiElements.Panels.Constraints.ConstraintsPanelModel _constraintsPanelModel;

        /// <summary>
        /// Document type key handed to the panel settings serializer and to DeserializeVisibility;
        /// the Sync methods group contexts by it.
        /// </summary>
        private string _baseDocType;

        private string _lastActiveToolBarSetId;

        /// <summary>
        /// Builds the shared tables once, before any instance or static member can use them.
        /// </summary>
        static DataContext()
        {
            _globalModels = new Dictionary<uint, Common.ILayoutObjectLateral>();
            _searchableModels = new Dictionary<string, Common.ISearchable>();
        }

        public DataContext(DataContextModeEnum dataContextModeMode, int contextId)
        {
            // _id is assigned before anything else because the quick panel setup below reads Id.
            _id = contextId;
            _dataContextMode = dataContextModeMode;
            _layoutManagersId = new List<int>();
            _models = new Dictionary<uint, Common.ILayoutObject>();

            _complexBasementModels = new Dictionary<uint, ComplexBasementModel>();

            _toolBarTrayModel = new ToolBarTrayModel();

            _mainMenuModel = new MainMenuModel();

            _modePanelModel = new ModePanelModel();

            _quickPanelModel = new QuickPanelModel();
            _quickPanelModel.ContextId = Id;

            // Only preview contexts get a preview toolbar built from resources here; other modes
            // get a plain one on first read of DocumentPreviewToolBar.
            if (dataContextModeMode == DataContextModeEnum.Preview)
            {
                _documentPreviewToolBarModel = GuiResources.ResourcesManager.CreatePreviewToolBarModel(Properties.Internal.Preview_toolbar_id);
            }

            // The new context starts with a frame count of one, so it is already in the registry,
            // and visible to FindContext, when the constructor returns.
            IncrementFramesCount();

            // подкачиваем глобальную модель.
            // (все глобальные модели с их id)
            foreach (var globalModel in GlobalModels)
            {
                // _layoutManagersId is still empty here, so these calls only fill _models, stamp
                // ContextId and set IsBackgroundTab; LeftInside makes SetDockingOptions return at
                // once. Each global model is passed the key it was stored under, so when that key
                // is above zero the model keeps it as its PanelID.
                StoreNewModel(globalModel.Value, globalModel.Key, ParamPanelsDockingMode.LeftInside);
            }
        }
        
        /// <summary>
        /// Sends the type, tagged with this context's id, to the open-documents model of each
        /// listed layout manager; BaseDocType is not changed.
        /// </summary>
        public void SetContextType(string type)
        {
            foreach (var layoutManagerId in _layoutManagersId)
            {
                DocumentsModel.Model(layoutManagerId).SetDocumentType(Id, type);
            }
        }

        public List<int> LayoutManagersId
        {
            // Returns the live list, so ids a caller adds or removes change which layout managers
            // the restore, subscribe and remove loops reach.
            get { return _layoutManagersId; }
        }

        /// <summary>
        /// Ищет контекст с заданным id среди уже созданных.
        /// </summary>
        /// <param name="contextId"></param>
        /// <returns></returns>
        public static DataContext FindContext(int contextId)
        {
            // Searches only registered contexts, so one that was freed or whose frame count went
            // back to zero is not found; returns null when none matches.
            return _allDataContextList.FirstOrDefault(n => n.Id == contextId);
        }

        /// <summary>
        /// Возвращает список контекстов для заданного идентификатора менеджера компоновки
        /// </summary>
        /// <param name="id">
        /// </param>
        /// <returns></returns>
        public static List<DataContext> GetContextsForLayoutManager(int id)
        {
            // Builds a new list, so the caller can keep iterating it while contexts leave the
            // registry.
            return _allDataContextList.Where(n => n.LayoutManagersId.Contains(id)).ToList();
        }

		/// <summary>
		/// Удаление идентификатора менеджера компоновки из всех контекстов
		/// Если контекст стартовой страницы содержит этот идентификатор, то контекст освобождается
		/// </summary>
		/// <param name="id">
		/// идентификатор менеджера компоновки
		/// </param>
		internal static void RemoveLayoutManager(int id)
        {
            // Walks by index because Free removes the current start-page context from this same
            // list. Example: with [A, B, C] and B a start page holding the id, B is removed, i
            // drops from 1 to 0, and the next pass reads index 1, which is now C.
            for (var i = 0; i < _allDataContextList.Count; i++)
            {
                var dataContext = _allDataContextList[i];
                if (dataContext.DataContextMode == DataContextModeEnum.StartPage &&
                    dataContext._layoutManagersId.Contains(id))
                {
                    dataContext.Free();
                    i--;
                }
                // The id is removed from every context it was found in, including a start page
                // that was just freed.
                dataContext._layoutManagersId.Remove(id);
            }
        }

        public void LoadToolBarTray(string id)
        {
            // The resource manager gets the current tray and this context id; a null result keeps
            // the current tray, and ContextId is stamped on whichever tray remains.
            ToolBarTrayModel toolBarModel = GuiResources.ResourcesManager.CreateToolBarTrayModel(id, ToolBarTrayModel, Id);
            if (toolBarModel != null)
            {
                ToolBarTrayModel = toolBarModel;
            }
            this.ToolBarTrayModel.ContextId = Id;
        }

        public static void ReloadAllToolBarTrays()
        {
            // Each registered context reloads its own tray from that tray's id and active set.
            foreach (DataContext dataContext in AllDataContextList)
            {
                dataContext.ReloadToolBarTray();
            }
        }

        internal void ReloadToolBarTray()
        {
            ToolBarTrayModel currentToolBarTray = ToolBarTrayModel;
            // A context with no tray is skipped.
            if (currentToolBarTray != null)
            {
                InflateToolBarTray(currentToolBarTray.Id, currentToolBarTray.ActiveSetId);
            }
        }

        /// <summary>
        /// Reloads the tray by id and then switches the active set in the layout managers that show
        /// this context.
        /// </summary>
        public void InflateToolBarTray(string id, string activeSetId)
        {
            // Загружаем панель инструментов
            LoadToolBarTray(id);

            // И если панель инструментов успешно загужена, рассылаем ее всем panelm
            if (ToolBarTrayModel.Items.Count > 0)
            {
                // выводим панели с заданными id
                foreach (var layoutManagerId in _layoutManagersId)
                {
                    // This loop is reached only when the loaded tray has at least one item; an
                    // empty tray switches nothing.
                    LayoutManager.LayoutManager layoutManager = LayoutManager.LayoutManager.GetLayoutManager(layoutManagerId);
                    // Only a layout manager whose current context is this one switches sets, and
                    // only when the mode is Document or UICustomizing.
                    if (layoutManager.CurrentDataContext == this)
                    {
                        if (layoutManager.CurrentDataContext.DataContextMode == DataContextModeEnum.Document ||
                            layoutManager.CurrentDataContext.DataContextMode == DataContextModeEnum.UICustomizing)
                        {
                            layoutManager.SwitchToolBarSet(activeSetId, true, false);
                        }
                    }
                }
            }
        }
        
        public void InflateQuickPanel(string id)
        {
            // Clearing first means the panel ends up with only the items for the given resource
            // id, not a merge with earlier ones.
            _quickPanelModel.Clear();
            GuiResources.ResourcesManager.InflateQuickPanelModel(_quickPanelModel, id);
        }

        /// <summary>
        /// Сохраняет в себе слепок модели.
        /// Необходимо для того, чтобы восстановить модели 
        /// при перезагрузке новой страницой было недоступно.
        /// Например: дерево -- после открытия документа двойным кликом
        /// по иконке в стартовой странице
        /// </summary>
        /// <param name="layoutObject"></param>
        /// <param name="panelId"></param>
        /// <param name="dockingMode"></param>
        public uint StoreNewModel(GuiElements.Common.ILayoutObjectLateral layoutObject, uint panelId, ParamPanelsDockingMode dockingMode)
        {
            // Stays 0 when panelId is already a key, so a return value of 0 means nothing was
            // stored.
            uint newId = 0;

            // A duplicate panel id leaves the existing entry as it is and skips every step below,
            // docking and subscription included.
            if (!_models.ContainsKey(panelId))
            {
                if (panelId > 0)
                {
                    newId = layoutObject.PanelID = panelId;
                }
                else
                {
                    // A panelId of zero means assign one: the object takes the next shared user
                    // id. The first such call in any context gives 100001 and leaves the counter
                    // at 100002.
                    newId = layoutObject.PanelID = _nextUserModelId++;
                }
                // Each stored object is marked a background tab and stamped with this context id;
                // the cast needs the object to derive from BaseModel, otherwise
                // InvalidCastException is thrown.
                layoutObject.IsBackgroundTab = true;
                ((BaseModel)layoutObject).ContextId = this.Id;
                _models[newId] = layoutObject;

                if (layoutObject is DependenciesTreeModel)
                {
                    // A dependencies tree takes its screen position and size from the first layout
                    // manager's dependencies-tree layout, so this branch needs at least one layout
                    // manager id. The object's parameters are read, changed and assigned back to
                    // CustomLayoutParameters.
                    var mainLayout = LayoutManager.LayoutManager.GetLayoutManager(_layoutManagersId[0]).DependenciesTreeLayoutParams;
                    var layoutParameters = layoutObject.CustomLayoutParameters;

                    layoutParameters.ScreenCoordinatesModern = new Point(mainLayout.ScreenCoordinatesModern.X, mainLayout.ScreenCoordinatesModern.Y);
                    layoutParameters.Size = mainLayout.Size;
                    layoutObject.CustomLayoutParameters = layoutParameters;
                }

                // Docking is set before RestoreLayoutObject, so the parameters chosen there are in
                // place when the layout managers restore the object by its new id.
                SetDockingOptions(layoutObject, dockingMode);
                
                RestoreLayoutObject(newId);

                // feature trees события предыдущие
                SubscribeLayoutObject(layoutObject);
            }

            return newId;
        }

        /// <summary>
        /// Writes a hub dock and hub index into both the default and the custom layout parameters;
        /// LeftInside leaves the object's own parameters unchanged.
        /// </summary>
        private void SetDockingOptions(GuiElements.Common.ILayoutObjectLateral layoutObject, ParamPanelsDockingMode dockingMode)
        {
            if (dockingMode == ParamPanelsDockingMode.LeftInside)
            {
                return;
            }

            // One pass runs for each layout manager whose current context is in Document mode,
            // whichever context that is. Each pass writes both parameter sets, so a later
            // manager's hub index overwrites an earlier one's.
            foreach (var layoutManagerId in _layoutManagersId)
            {
                LayoutManager.LayoutManager layoutManager =
                    LayoutManager.LayoutManager.GetLayoutManager(layoutManagerId);

                if (layoutManager.CurrentDataContext.DataContextMode == DataContextModeEnum.Document)
                {
                    var parameters = new Common.LayoutParameters();

                    switch (dockingMode )
                    {
                        case ParamPanelsDockingMode.Left:
                            {
                                // Left docks after the last tab-control column in the left hub: a
                                // last such column at index 2 gives HubIndexModern 3. With no hub
                                // data context, or no tab-control column, the index taken from the
                                // defaults is kept.
                                parameters = layoutObject.DefaultLayoutParameters;
                                parameters.LayoutDockModern = Common.LayoutDockEnum.LeftHub;
                                if (layoutManager.LeftHub.DataContext != null)
                                {
                                    Docking.Model.HubColumnModel hubColumnModel =
                                        (layoutManager.LeftHub.DataContext as Docking.Model.HubModel).Items
                                        .LastOrDefault(column => column is Docking.Model.TabControlModel);

                                    if (hubColumnModel != null)
                                    {
                                        parameters.HubIndexModern = hubColumnModel.Index + 1;
                                    }
                                }
                                layoutObject.CustomLayoutParameters = layoutObject.DefaultLayoutParameters = parameters;
                            }
                            break;
                        case ParamPanelsDockingMode.Right:
                            {
                                // Right docks before the first tab-control column in the right
                                // hub: a first such column at index 1 gives HubIndexModern 0.
                                parameters = layoutObject.DefaultLayoutParameters;
                                parameters.LayoutDockModern = Common.LayoutDockEnum.RightHub;
                                if (layoutManager.RightHub.DataContext != null)
                                {
                                    Docking.Model.HubColumnModel hubColumnModel =
                                        (layoutManager.RightHub.DataContext as Docking.Model.HubModel).Items
                                        .FirstOrDefault(column => column is Docking.Model.TabControlModel);
                                    if (hubColumnModel != null)
                                    {
                                        parameters.HubIndexModern = hubColumnModel.Index - 1;
                                    }
                                }
                                layoutObject.CustomLayoutParameters = layoutObject.DefaultLayoutParameters = parameters;
                            }
                            break;
                        case ParamPanelsDockingMode.RightInside:
                            {
                                // RightInside takes the index of the last tab-control column in
                                // the right hub with no offset: a last column at index 3 gives 3.
                                parameters = layoutObject.DefaultLayoutParameters;
                                parameters.LayoutDockModern = Common.LayoutDockEnum.RightHub;
                                if (layoutManager.RightHub.DataContext != null)
                                {
                                    Docking.Model.HubColumnModel hubColumnModel =
                                        (layoutManager.RightHub.DataContext as Docking.Model.HubModel).Items
                                        .LastOrDefault(column => column is Docking.Model.TabControlModel);

                                    if (hubColumnModel != null)
                                    {
                                        parameters.HubIndexModern = hubColumnModel.Index;
                                    }
                                }
                                layoutObject.CustomLayoutParameters = layoutObject.DefaultLayoutParameters = parameters;
                            }
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Сохраняет в себе слепок модели.
        /// Необходимо для того, чтобы восстановить модели 
        /// при перезагрузке новой страницой было недоступно.
        /// Например: дерево -- после открытия документа двойным кликом
        /// по иконке в стартовой странице
        /// </summary>
        /// <param name="layoutObject"></param>
        public void StoreNewModel(Common.ILayoutObject layoutObject)
        {
            // The key comes from LayoutObjectID through the ledger converter, not from a PanelID.
            // Unlike the other overload, no docking or background flag is set, and a key that is
            // already present leaves everything unchanged.
            uint panelId =LayoutObjectsIdLedger.LobjID2modelKeyConverter(layoutObject.LayoutObjectID);

            if (!_models.ContainsKey(panelId))
            {
                ((BaseModel)layoutObject).ContextId = this.Id;
                _models[panelId] = layoutObject;
                // Layout managers are given the object itself here rather than its key.
                RestoreLayoutObject(layoutObject);

                SubscribeLayoutObject(layoutObject);
            }
        }

        public Common.ILayoutObject GetModel(uint id)
        {
            // An unknown id gives null instead of an exception.
            if (_models.ContainsKey(id))
                return _models[id];
            else
                return null;
        }

        /// <summary>
        /// Удаление модели
        /// </summary>
        /// <param name="layoutObject"></param>
        public void RemoveModel(Common.ILayoutObject layoutObject)
        {
            // Uses the same key conversion as StoreNewModel(ILayoutObject), so it finds what that
            // overload stored.
            uint id = LayoutObjectsIdLedger.LobjID2modelKeyConverter(layoutObject.LayoutObjectID);
            RemoveModel(id);
        }

        /// <summary>
        /// Удаление модели по идентификатору
        /// </summary>
        /// <param name="id"></param>
        public void RemoveModel(uint id)
        {
            // Layout managers drop the panel only where this context is current. This step runs
            // even when the id is not in _models, while the unsubscribe below reaches every listed
            // manager.
            RemoveLayoutObject(id, true);

            if (_models.ContainsKey(id))
            {
                foreach (var layoutManagerId in _layoutManagersId)
                {
                    LayoutManager.LayoutManager.GetLayoutManager(layoutManagerId).UnsubscribeObj(_models[id]);
                }
                _models.Remove(id);
            }
        }

        /// <summary>
        /// Visits only available models. For a master-detail entry it handles the master tree, then
        /// either the detail tree or every tree inside a complex basement detail; a plain tree
        /// model is handled directly.
        /// </summary>
        internal void DetachTreeCollapsedItems()
        {
            foreach (var model in Models.Values)
            {
                if ((model is MasterDetailModel) && model.IsAvailable)
                {
                    var masterDetailModel = (MasterDetailModel)model;

                    var masterModel = masterDetailModel.MasterModel as BaseTreeModel;
                    if (masterModel != null)
                    {
                        masterModel.DetachCollapsedItems();
                    }

                    var detailModelAsTree = masterDetailModel.DetailModel as BaseTreeModel;
                    if (detailModelAsTree != null)
                    {
                        detailModelAsTree.DetachCollapsedItems();
                        // A tree detail ends the work for this entry, so the complex basement
                        // check is skipped.
                        continue;
                    }
                    
                    var detailModelAsComplexBasement = masterDetailModel.DetailModel as ComplexBasementModel;
                    if (detailModelAsComplexBasement != null)
                    {
                        foreach (var model1 in detailModelAsComplexBasement.Models)
                        {
                            if (model1 is BaseTreeModel)
                            {
                                ((BaseTreeModel)model1).DetachCollapsedItems();
                            }
                        }
                    }
                }
                else if ((model is BaseTreeModel) && model.IsAvailable)
                {
                    ((BaseTreeModel)model).DetachCollapsedItems();
                }
            }
        }

        #region Свойства

        public Dictionary<uint, Common.ILayoutObject> Models
        {
            // Returns the live dictionary, so changes made by callers bypass the restore and
            // subscribe steps.
            get { return _models; }
        }

        public static Dictionary<uint, Common.ILayoutObjectLateral> GlobalModels
        {
            get { return _globalModels; }
        }

        public int Id
        {
            get { return _id; }
        }

        public DataContextModeEnum DataContextMode
        {
            get { return _dataContextMode; }
        }

        /// <summary>
        /// модель типов документов жестко привязана к контексту
        /// причина: 
        /// множество компонент пользовательских интерфейсов привязываются к событиям изменения данной модели,
        /// при этом их привязка не проиходит до обращения к геттеру, который инициализирует модель для данного контекста
        /// что приводит к ошибкам чтения из список документов 
        /// </summary>
        /// <returns></returns>
        public DocumentTypesModel DocumentTypesModel
        {
            // Every context returns the same shared instance from the static Model property.
            get { return ApplicationModels.DocumentTypesModel.Model; }
        }

        /// <summary>
        /// Модель вкладок открытых документов
        /// </summary>
        /// <param name="layoutManagerId"></param>
        /// <returns></returns>
        public DocumentsModel OpenDocumentsModel(int layoutManagerId)
        {
            // One documents model per layout manager id, shared by all contexts that layout
            // manager shows.
            return DocumentsModel.Model(layoutManagerId);
        }

        /// <summary>
        /// Модель последних открытых документов
        /// </summary>
        public RecentListModel RecentDocumentsModel
        {
            get { return RecentListModel.Model; }
        }

        public ContextMenuModel ContextModel
        {
            get { return ContextMenuModel.Model; }
        }

        /// <summary>
        /// модель списка сохраненных уроков
        /// </summary>
        public TutorialsModel TutorialModel
        {
            get { return TutorialsModel.Model; }
        }

        public ModePanelModel ModesPanelModel
        {
            get { return _modePanelModel; }
        }

        public GlobalSearchModel CommandSearchModel(int layoutManagerId)
        {
            // As with OpenDocumentsModel, the search model is chosen by layout manager id, not by
            // context.
            return GlobalSearchModel.Model(layoutManagerId);
        }

        public MainMenuModel MainMenuModel
        {
            get { return _mainMenuModel; }
        }

        public ToolBarTrayModel ToolBarTrayModel
        {
            get { return _toolBarTrayModel; }
            set { _toolBarTrayModel = value; }
        }

        public DocumentPreviewToolBarModel DocumentPreviewToolbarModel
        {
            get
            {
                // Returns the field without creating it, so this is null unless the context was
                // built in Preview mode or DocumentPreviewToolBar was read first.
                return _documentPreviewToolBarModel;
            }
        }

        public QuickPanelModel QuickPanelModel
        {
            get { return _quickPanelModel; }
        }

        #endregion

        #region Работа с ID

        #region Запись, получение, удаление модели по ID

        /// <summary>
        /// Помещает в новый контекст связанную с деревом модель XAML-объекта-свойств.
        /// </summary>
        /// <param name="masterDetailId"></param>
        /// <param name="masterModel"></param>
        /// <param name="isBackground"></param>
        public void SetMasterModel(uint masterDetailId, BaseModel masterModel, bool isBackground = true)
        {
            // Key is the MasterDetailModelPanel ledger value plus the offset; offset 1 gives the
            // same key ShowTransparentTree uses to find the feature tree's entry.
            uint id = (uint)LayoutObjectsIdLedger.PanelID.MasterDetailModelPanel + masterDetailId;

            // For an existing entry only the master is swapped and feature tree settings are
            // reloaded; visibility and layout restore are not run again.
            if (_models.ContainsKey(id))
            {
                ((Common.IMasterDetailModel)_models[id]).MasterModel = masterModel;

                var featureMasterModel = masterModel as FeatureTreeModel;
                if (featureMasterModel != null)
                {
                    Trees.PanelSettingsSerializer.Deserialize(featureMasterModel, BaseDocType);
                }
            }
            else
            {
                // A new entry starts with this context id and the given background flag; its
                // settings and then its visibility for BaseDocType are loaded before the layout
                // managers restore it by key.
                _models[id] = new MasterDetailModel(id)
                {
                    MasterModel = masterModel,
                    ContextId = Id,
                    IsBackgroundTab = isBackground
                };

                var featureMasterModel = masterModel as FeatureTreeModel;
                if (featureMasterModel != null)
                {
                    Trees.PanelSettingsSerializer.Deserialize(featureMasterModel, BaseDocType);
                }

                _models[id].DeserializeVisibility(BaseDocType);
                RestoreLayoutObject(id);
            }

            // Both branches end by subscribing the entry with every listed layout manager.
            SubscribeLayoutObject(_models[id]);
        }


        /// <summary>
        /// В данный метод прется использовать только когда нужно присвоить дереву уникальный ID.
        /// (В основном вызывается для dataModel)
        /// </summary>
        /// <param name="masterModel"></param>
        /// <returns>ID присвоенное дереву</returns>
        public uint SetMasterModel(BaseModel masterModel)
        {
            // The counter value serves as both dictionary key and MasterDetailModel id; it is
            // returned and then incremented, so the first call anywhere returns 100001 and leaves
            // 100002. No ContextId or background flag is set here, unlike the keyed overload.
            _models[_nextUserModelId] = new MasterDetailModel(_nextUserModelId) { MasterModel = masterModel };
            RestoreLayoutObject(_nextUserModelId);
            SubscribeLayoutObject(_models[_nextUserModelId]);

            return _nextUserModelId++;
        }
        
        /// <summary>
        /// Помещает в новый контекст связанную с деревом модель XAML-объекта-свойств.
        /// </summary>
        /// <param name="masterDetailId"></param>
        /// <param name="masterModel"></param>
        /// <param name="isBackground"></param>
        public void SetPropertiesMasterModel(uint masterDetailId, BaseModel masterModel, bool isBackground = true)
        {
            uint id = (uint)LayoutObjectsIdLedger.PanelID.MasterDetailModelPanel + masterDetailId;

            // For an existing entry only the master is swapped, and the method returns without
            // loading settings or subscribing again.
            if (_models.ContainsKey(id))
            {
                ((Common.IMasterDetailModel)_models[id]).MasterModel = masterModel;
                return;
            }

            var model = new PropertiesMasterDetailModel()
                        {
                            MasterModel = masterModel,
                            ContextId = this.Id,

                        };
            // The entry is stored before InitializeModels receives this context, so during that
            // call it can already be found under its key.
            _models[id] = model;

            model.InitializeModels(this);


            _models[id].DeserializeVisibility(BaseDocType);

            var propertiesMasterModel = masterModel as PropertiesTreeModel;
            if (propertiesMasterModel != null)
            {
                Trees.PanelSettingsSerializer.Deserialize(propertiesMasterModel, BaseDocType);
            }

            // Only subscription follows; this method makes no RestoreLayoutObject call.
            SubscribeLayoutObject(_models[id]);

            
        }

        /// <summary>
        /// Устанавливает основную модель.
        /// </summary>
        /// <param name="masterDetailID"></param>
        /// <param name="detailModel"></param>
        /// <returns></returns>
        public bool SetDetailModel(uint masterDetailID, BaseModel detailModel)
        {
            // Ids from 100001 upward come from the counter and are used as keys directly; smaller
            // ids are offsets added to MasterDetailModelPanel. Example: 100005 is looked up as is,
            // while 3 is looked up as MasterDetailModelPanel plus 3. The boundary equals the
            // counter's start value.
            if (masterDetailID >= 100001)
            {
                // Counter ids only get their detail replaced; no complex basement is registered
                // for them.
                if (_models.ContainsKey(masterDetailID))
                {
                    (_models[masterDetailID] as Common.IMasterDetailModel).DetailModel = detailModel;
                    return true;
                }
            }
            else
            {
            uint id = (uint)LayoutObjectsIdLedger.PanelID.MasterDetailModelPanel + masterDetailID;

            if (_models.ContainsKey(id))
            {
                ((Common.IMasterDetailModel)_models[id]).DetailModel = detailModel;

                    var complexBasementModel = detailModel as ComplexBasementModel;
                    // A complex basement is cached only once per offset. A later one for the same
                    // offset replaces the detail but keeps the earlier cached model and skips the
                    // var tree settings load.
                    if (complexBasementModel != null && !_complexBasementModels.ContainsKey(masterDetailID))
                    {
                        foreach (var model in complexBasementModel.Models)
                        {
                            var varTreeModel = model as VarTreeModel;
                            if (varTreeModel != null)
                            {
                                Trees.PanelSettingsSerializer.Deserialize(varTreeModel, BaseDocType);
                            }
                        }
                        _complexBasementModels.Add(masterDetailID, detailModel as ComplexBasementModel);
                    }

                return true;
            }
        }

            // Reached when no entry exists under the counter id or under the offset key.
            return false;
        }

        public ComplexBasementModel GetComplexBasementModel(uint masterDetailId)
        {
            // Looked up by the same offset SetDetailModel cached it under; null when none is
            // cached.
            if (_complexBasementModels.ContainsKey(masterDetailId))
            {
                return _complexBasementModels[masterDetailId];
            }
            return null;
        }

        #endregion Запись, получение, удаление модели по ID

        #region Показ/скрытие прозрачного дерева.

        /// <summary>
        /// При желании показать прозрачное дерево.
        /// </summary>
        /// <param name="tree"></param>
        /// <param name="id"></param>
        /// <param name="show">Показ/скрытие.</param>
        /// <param name="showBackground">Раскрывать ли под курсором фон дерева.</param>
        /// <param name="scrollOverlay">Нужно ли перекрывать полностью на время скролл документа модели.</param>
        /// <returns></returns>
        public bool ShowTransparentTree(BaseTreeModel tree, uint id, string toolBarId, bool show, bool showBackground, bool scrollOverlay)
        {
            // A null tree changes nothing and returns false.
            if (tree != null)
            {
                // Every mirror uses the single TransparentTree key, so a new call replaces
                // whatever mirror was stored there.
                uint panelID = (uint)LayoutObjectsIdLedger.PanelID.TransparentTree;
                MirrorModel mirror = null;
                var masterDetail = new MasterDetailModel(0)
                                       {
                                           MasterModel = tree
                                       };

                // Offset 1 for feature trees, 2 for draft trees, 0 for any other tree; it selects
                // the master-detail entry at MasterDetailModelPanel plus offset whose visibility
                // the mirror binds to.
                uint masterDetailID = 0;
                if (tree is FeatureTreeModel)
                {
                    // Only feature and draft trees get the background and scroll flags, and only
                    // the feature mirror is given toolBarId.
                    tree.ShowBackground = showBackground;
                    tree.ScrollOverlay = scrollOverlay;

                    mirror = new FeatureTreeMirrorModel(masterDetail, id, toolBarId);
                    masterDetailID = 1;
                }
                else if (tree is DraftTreeModel)
                {
                    ((DraftTreeModel)tree).ShowBackground = showBackground;
                    ((DraftTreeModel)tree).ScrollOverlay = scrollOverlay;

                    mirror = new DraftTreeMirrorModel(masterDetail, id);

                    masterDetailID = 2;
                }
				else {
					mirror = new MirrorModel(masterDetail, id);
				}

                mirror.ContextId = this.Id;
                
                uint baseTreeID = (uint)LayoutObjectsIdLedger.PanelID.MasterDetailModelPanel + masterDetailID;

                // When no master-detail entry exists at that key, the mirror is stored without a
                // visibility binding.
                if (_models.ContainsKey(baseTreeID))
                {
                    var master = _models[baseTreeID] as MasterDetailModel;
                    mirror.SetVisibilityBindingModel(master);
                }

                mirror.IsAvailable = show;
                _models[panelID] = mirror;
                // RestoreState here pairs with the SaveState call in HideTransparentTree, so a
                // mirror's saved state is applied the next time a mirror is shown.
                mirror.RestoreState();
                mirror.DeserializeVisibility(this.BaseDocType);

                foreach (var layoutManagerId in _layoutManagersId)
                {
                    var layoutManager = LayoutManager.LayoutManager.GetLayoutManager(layoutManagerId);
                    // Each manager's maximized flag is copied into the mirror just before that
                    // manager initializes it, so the mirror keeps the flag of the last listed
                    // manager.
                    mirror.IsMaximizedWorkArea = layoutManager.IsMaximizedWorkArea;
                    layoutManager.InitTransparentTree(mirror);
                }

                // The tree button in the parameters panel is shown and checked to match the
                // mirror's availability; reading ParametersPanelModel may create that panel.
                ParametersPanelModel.ShowTreeButton = true;
                ParametersPanelModel.TreeButtonModel.IsChecked = mirror.IsAvailable;

                return true;
            }

            return false;
        }


        /// <summary>
        /// Hides only a mirror that wraps the given tree, and returns true whether or not anything
        /// was hidden.
        /// </summary>
        public bool HideTransparentTree(BaseTreeModel tree)
        {
            uint panelID = (uint)LayoutObjectsIdLedger.PanelID.TransparentTree;
            if (_models.ContainsKey(panelID))
            {
                var mirror = _models[panelID] as MirrorModel;
                if ((mirror.OriginalModel as MasterDetailModel).MasterModel == tree)
                {
                    // State is saved before the layout managers release the tree, so it reflects
                    // the mirror as it was shown.
                    mirror.SaveState();

                    foreach (var layoutManagerId in _layoutManagersId)
                    {
                        LayoutManager.LayoutManager.GetLayoutManager(layoutManagerId).ReleaseTransparentTree(Id);
                    }

                    // RemoveModel drops the panel from the managers where this context is current,
                    // then unsubscribes it from all of them and deletes the entry.
                    RemoveModel(panelID);

                    ParametersPanelModel.ShowTreeButton = false;
                }
            }

            return true;
        }

        public bool IsTransparentTreeVisible()
        {
            uint panelID = (uint)LayoutObjectsIdLedger.PanelID.TransparentTree;

            Common.ILayoutObject layoutObject = GetModel(panelID);
            // False both when no mirror is stored and when the stored mirror is not available.
            return ((layoutObject != null) && layoutObject.IsAvailable);
        }

        #endregion Показ/скрытие прозрачного дерева.

        /// <summary>
        /// Возвращает модель связанную с группами компонентов в панели фрагмента
        /// </summary>
        /// <returns></returns>
        public ComponentGroupsModel ComponentGroupsModel
        {
            get
            {
                // Created on first read: marked a background tab, given a localized header and the
                // visibility for the BaseDocType current at that moment, then restored and
                // subscribed. Later reads return the stored entry.
                if (!_models.ContainsKey((uint)LayoutObjectsIdLedger.PanelID.ComponentsGroups))
                {
                    _models[(uint)LayoutObjectsIdLedger.PanelID.ComponentsGroups] = new ComponentGroupsModel(this.Id)
                                                                                    {
                                                                                        IsBackgroundTab = true,
                                                                                        Header = GuiElements.Localization.Provider.Utils.LocText(GuiElements.Properties.Resources.ComponentGroups_Header, "Braverio")
                                                                                    };
                    _models[(uint)LayoutObjectsIdLedger.PanelID.ComponentsGroups].DeserializeVisibility(BaseDocType);

                    RestoreLayoutObject((uint)LayoutObjectsIdLedger.PanelID.ComponentsGroups);
                    SubscribeLayoutObject(_models[(uint)LayoutObjectsIdLedger.PanelID.ComponentsGroups]);
                }
                return _models[(uint)LayoutObjectsIdLedger.PanelID.ComponentsGroups] as ComponentGroupsModel;
            }
        }

        /// <summary>
        /// Возвращает модель связанную с панелью параметров.
        /// Содержит 3 вспомогательных режима:
        /// 1) Режим настройки стилей - возвращает пустую модель
        /// 2) Режим просмотра предопределёнов - возвращает модель, используемую в предопределённесм вкладке PanelLibMain 
        /// 3) Обычный режим (возможно расширить новыми)
        /// </summary>
        /// <returns></returns>
        public GroupsPanelModel ParametersPanelModel
        {
            get
            {
                ///Если режим просмотра стилей
                if (_dataContextMode == DataContextModeEnum.UICustomizing)
                {
                    // UICustomizing contexts have no parameters panel, so callers get null.
                    return null;
                }
                ///Если превью
                if (_dataContextMode == DataContextModeEnum.Preview)
                {
                    // Preview contexts use the separate preview parameters panel, which is kept in
                    // a field and never put into _models.
                    return DocumentPreviewParametersPanelModel;
                }

                if (!_models.ContainsKey((uint)LayoutObjectsIdLedger.PanelID.ProcessParamsModel))
                {
                    // On the start page the panel is created with IsAvailable false; every other
                    // mode creates it available.
                    var needHideParamPanel = _dataContextMode == DataContextModeEnum.StartPage;

                    _models[(uint)LayoutObjectsIdLedger.PanelID.ProcessParamsModel] = new GroupsPanelModel(false)
                            {
                                IsBackgroundTab = true,
                                IsAvailable = !needHideParamPanel,
                                Header = GuiElements.Localization.Provider.Utils.LocText(GuiElements.Properties.Resources.ProcessParamsModel_Header, "Braverio")
                            };
                    _models[(uint)LayoutObjectsIdLedger.PanelID.ProcessParamsModel].DeserializeVisibility(BaseDocType);

                    // Visibility is loaded first, then the panel's stored settings for
                    // BaseDocType, and only then do layout managers restore it.
                    Trees.PanelSettingsSerializer.Deserialize(_models[(uint)LayoutObjectsIdLedger.PanelID.ProcessParamsModel] as GroupsPanelModel, BaseDocType);

                    RestoreLayoutObject((uint)LayoutObjectsIdLedger.PanelID.ProcessParamsModel);
                    SubscribeLayoutObject(_models[(uint)LayoutObjectsIdLedger.PanelID.ProcessParamsModel]);
                }
                GroupsPanelModel model = _models[(uint)LayoutObjectsIdLedger.PanelID.ProcessParamsModel] as GroupsPanelModel;

                // ContextId is stamped on every read, not only when the panel is created.
                model.ContextId = this.Id;
                return model;

            }
        }

        /// <summary>
        /// Возвращает модель связанную с панелью параметров.
        /// </summary>
        /// <returns></returns>
        public NumericGroupsModel NumericGroupsModel
        {
            get
            {
                if (!_models.ContainsKey((uint)LayoutObjectsIdLedger.PanelID.NumericGroupsModel))
                {
                    // Unlike the parameters and component-groups panels, this one is not marked a
                    // background tab.
                    _models[(uint)LayoutObjectsIdLedger.PanelID.NumericGroupsModel] = new NumericGroupsModel(this.Id)
                                                                                       {
                                                                                           Header = GuiElements.Localization.Provider.Utils.LocText(GuiElements.Properties.Resources.NumericGroups_Header, "Braverio")
                                                                                       };

                    _models[(uint)LayoutObjectsIdLedger.PanelID.NumericGroupsModel].DeserializeVisibility(BaseDocType);

                    RestoreLayoutObject((uint)LayoutObjectsIdLedger.PanelID.NumericGroupsModel);
                    SubscribeLayoutObject(_models[(uint)LayoutObjectsIdLedger.PanelID.NumericGroupsModel]);
                }

                return _models[(uint)LayoutObjectsIdLedger.PanelID.NumericGroupsModel] as NumericGroupsModel;

            }
        }


        /// <summary>
        /// Возвращает модель связанную с панелью перечисляемых объектов.
        /// </summary>
        /// <returns></returns>
        public Common.EnumeratingObjectsModel EnumeratingObjectsModel
        {
            get
            {
                if (!_models.ContainsKey((uint)LayoutObjectsIdLedger.PanelID.EnumeratingObjectsModel))
                {
                    // Only created and subscribed; it gets no visibility load and no layout
                    // restore.
                    _models[(uint)LayoutObjectsIdLedger.PanelID.EnumeratingObjectsModel] = new Common.EnumeratingObjectsModel(this.Id);

                    SubscribeLayoutObject(_models[(uint)LayoutObjectsIdLedger.PanelID.EnumeratingObjectsModel]);
                }

                return _models[(uint)LayoutObjectsIdLedger.PanelID.EnumeratingObjectsModel] as Common.EnumeratingObjectsModel;

            }
        }

        /// <summary>
        /// Возвращает модель связанную с панелью групп параметров всплывающего окна
        /// </summary>
        public GroupsPanelModel FloatingParamsModel
        {
            get
            {
                if (_floatingProcessPanel == null)
                {
                    // Kept in a field rather than in _models, so no layout manager is asked to
                    // restore or subscribe it here.
                    _floatingProcessPanel = new FloatingProcessPanelModel(this.Id);
                }
                return _floatingProcessPanel;
            }
        }

        public AuxiliaryToolBarModel AuxiliaryToolBarModel
        {
            get
            {
                if (_auxiliaryToolBarModel == null)
                {
                    _auxiliaryToolBarModel = new AuxiliaryToolBarModel();
                }
                return _auxiliaryToolBarModel;
            }
        }

        public ContextPanelModel ContextPanelModel
        {
            get
            {
                if (_contextPanelModel == null)
                {
                    _contextPanelModel = new ContextPanelModel();
                }
                return _contextPanelModel;
            }
        }

        public GuiElements.Panels.Constraints.ConstraintsPanelModel ConstraintsPanelModel
        {
            get
            {
                if (_constraintsPanelModel == null)
                {
                    _constraintsPanelModel = new GuiElements.Panels.Constraints.ConstraintsPanelModel();
                }
                return _constraintsPanelModel;
            }
        }

        /// <summary>
        /// Возвращает модель связанную с панелью инструментов, используемой в панели предпросмотра
        /// </summary>
        public DocumentPreviewToolBarModel DocumentPreviewToolBar
        {
            get
            {
                if (_documentPreviewToolBarModel == null)
                {
                    _documentPreviewToolBarModel = new DocumentPreviewToolBarModel();
                }
                return _documentPreviewToolBarModel;
            }
        }

        /// <summary>
        /// Возвращает модель связанную с панелью параметров индикатора, используемого в панели предпросмотра
        /// </summary>
        public GroupsPanelModel DocumentPreviewParametersPanelModel
        {
            get
            {
                if (_documentPreviewParametersPanelModel == null)
                {
                    // Created on first read with this context id and a fixed layout object id;
                    // ParametersPanelModel returns it for Preview contexts.
                    _documentPreviewParametersPanelModel = new GroupsPanelModel(false)
                                                           {
                                                               ContextId = this.Id,
                                                               LayoutObjectID = "LOBJ_PREVIEW_PROCESS_PANEL"
                                                           };
                }
                return _documentPreviewParametersPanelModel;
            }
        }

        public IEnumerable<Common.ISearchable> SearchableModels
        {
            get
            {
                // Yields the main menu model and nothing else.
                yield return _mainMenuModel;
            }
        }

        public static IReadOnlyList<DataContext> AllDataContextList
        {
            // A read-only view of the live list, so later registrations and removals show through
            // it.
            get { return _allDataContextList; }
        }

        public string BaseDocType
        {
            get { return _baseDocType; }
            set
            {
                // Changing the type does not reload any stored settings; models created after the
                // change use the new value.
                _baseDocType = value;
            }
        }

        #endregion

        #region Работа с контекстом

        /// <summary>
        /// Увеличение числа фреймов, отображающих данный контекст
        /// </summary>
        public void IncrementFramesCount()
        {
            _framesCount++;

			// Если данный контекст отображается хотя бы на 1 фрейме 
			// контекст  добавляется к контекстам, отображающимся в данный момент
            if (_framesCount == 1)
            {
                // Only the exact step to 1 adds the context, so further increments do not add
                // duplicates.
                _allDataContextList.Add(this);
            }
        }

		
        /// <summary>
        /// Уменьшение числа фреймов, отображающих данный контекст
        /// </summary>
        public int DecrementFramesCount()
        {
            // Returns the new count, and removes the context only when the count is exactly zero.
            var result = --_framesCount;

			// Если контекст больше не отображается ни в одном менеджере компоновки то он удаляется
            if (_framesCount == 0)
            {
                _allDataContextList.Remove(this);
            }

            return result;
        }

        /// <summary>
        /// Освобождение контекста. Удаление из коллекции существующих в настоящее время контекстов
        /// </summary>
        public void Free()
        {
            // Removes the context whatever its frame count; a later IncrementFramesCount adds it
            // back only if the count steps to exactly 1.
            _allDataContextList.Remove(this);
        }

        /// <summary>
        /// Works on the shared tables; the default panelId of 0 takes the next counter id.
        /// </summary>
        public void StoreNewGlobalModel(GuiElements.Common.ILayoutObjectLateral layoutObject, uint panelId = 0,
                ParamPanelsDockingMode dockingMode = ParamPanelsDockingMode.LeftInside)
        {
            // A key that is already global is ignored, and no context receives the object again.
            if (!_globalModels.ContainsKey(panelId))
            {
                if (panelId == 0)
                {
                    panelId = _nextUserModelId++;
                }
                _globalModels[panelId] = layoutObject;

                // Only contexts registered now receive the model; contexts created later pick it
                // up in their constructor.
                foreach (var dataContext in _allDataContextList)
                {
                    dataContext.StoreNewModel(layoutObject, panelId, dockingMode);
                }
            }
        }

        public void RemoveGlobalModel(uint id)
        {
            // Layout objects are removed from this context's layout managers without the
            // current-context check. The model is then deleted straight from each registered
            // context's Models, without the unsubscribe step RemoveModel does.
            RemoveLayoutObject(id, false);
            foreach (var dataContext in _allDataContextList)
            {
                if (dataContext.Models.ContainsKey(id))
                {
                    dataContext.Models.Remove(id);
                }
            }

            _globalModels.Remove(id);

        }

        public void StoreGlobalLibTree(uint masterDetailId)
        {
            uint id = (uint)LayoutObjectsIdLedger.PanelID.MasterDetailModelPanel + masterDetailId;

            var newMasterDetailModelForLibTree = new MasterDetailModel(id);
            
            // Registers a fresh, empty master-detail model under MasterDetailModelPanel plus the
            // offset as a global model in every registered context.
            StoreNewGlobalModel(newMasterDetailModelForLibTree, id);
        }

        public void RemoveGlobalLibTree(uint masterDetailId)
        {
            uint id = (uint)LayoutObjectsIdLedger.PanelID.MasterDetailModelPanel + masterDetailId;
            RemoveGlobalModel(id);
        }

        public static bool IsGlobalModel(uint panelId)
        {
            return GlobalModels.ContainsKey(panelId);
        }

        /// <summary>
        /// Возвращает модель, соответствующую активной панели документа
		/// PanelLib считается активной панелью, если она содержит хотя бы одну вкладку
        /// </summary>
        /// <param name="baseObj"></param>
        /// <returns></returns>
        public Common.ILayoutObjectLateral ActivePanel(Common.ILayoutObjectLateral baseObj)
        {
            if (LayoutManagersId.Count > 0)
            {
                // Only the first listed layout manager is asked; null when the list is empty.
                return LayoutManager.LayoutManager.GetLayoutManager(LayoutManagersId[0]).GetHubActivePanel(baseObj);
            }
            return null;
        }

        public LayoutManager.LayoutManager GetLayoutManager()
        {
            // Throws ArgumentOutOfRangeException when no layout manager id is listed.
            return LayoutManager.LayoutManager.GetLayoutManager(LayoutManagersId[0]);
        }

        public void AddLayoutObject(GuiElements.Common.ILayoutObject obj)
        {
            uint key = 0;

			// Objects that have a PanelID are keyed by it, and a zero PanelID is replaced with the
			// next counter id, which the object keeps; other objects are keyed by their converted
			// LayoutObjectID.
			var lateralModel = obj as Common.ILayoutObjectLateral;
			if (lateralModel != null) // объект-вкладка PanelLib c автоматическим id
			{
				if (lateralModel.PanelID == 0)
				{
					lateralModel.PanelID = _nextUserModelId++;
				}
				key = lateralModel.PanelID;
			}
			else
			{
				key = LayoutObjectsIdLedger.LobjID2modelKeyConverter(obj.LayoutObjectID);
			}

            // A key of zero stores nothing.
            if (key != 0)
            {
                if (_models.ContainsKey(key))
                {
                    // An entry already under this key is removed first so that Add does not throw
                    // ArgumentException; that call works from obj, the incoming object, and its
                    // key resolves to the same value.
                    RemoveLayoutObject(obj);
                }
                _models.Add(key, obj);

                // Subscription runs before restore here, the reverse of the order in the
                // StoreNewModel overloads.
                SubscribeLayoutObject(obj);
                RestoreLayoutObject(obj);
            }

        }

        public void RemoveLayoutObject(GuiElements.Common.ILayoutObject obj)
        {
            uint key = 0;

            var lateralModel = obj as Common.ILayoutObjectLateral;
            if (lateralModel != null)
            {
                // Uses the same key rules as AddLayoutObject, but a zero PanelID is not replaced,
                // so it resolves to key 0 and nothing is removed.
                key = lateralModel.PanelID;
            }
			else
			{
				key = LayoutObjectsIdLedger.LobjID2modelKeyConverter(obj.LayoutObjectID);
			}

			if (key != 0)
            {
                // Unsubscribes and removes from every listed manager, not only where this context
                // is current.
                UnsubscribeLayoutObject(obj);
                foreach (var layoutManagerId in _layoutManagersId)
                {
                    LayoutManager.LayoutManager.GetLayoutManager(layoutManagerId).RemoveLayoutObject(key);
                }
                _models.Remove(key);
            }
        }

        public void SyncPanelVisibility(GuiElements.Common.ILayoutObject obj)
        {
            // Without a base document type no context is synchronized.
            if (string.IsNullOrEmpty(BaseDocType))
            {
                return;
            }

            foreach (var context in _allDataContextList)
            {
                // This context matches itself as well, so obj's own entry is given its own values.
                if (context.BaseDocType == BaseDocType)
                {
                    uint key = LayoutObjectsIdLedger.LobjID2modelKeyConverter(obj.LayoutObjectID);
                    if (context.Models.ContainsKey(key))
                    {
                        Common.ILayoutObject objModel = context.Models[key];
                        var masterDetailModel = objModel as Common.IMasterDetailModel;
                        if (masterDetailModel != null)
                        {
                            // The master model of a master-detail entry gets the same availability
                            // as the entry itself.
                            var masterModel = masterDetailModel.MasterModel as Common.ILayoutObject;
                            if (masterModel != null)
                            {
                                masterModel.IsAvailable = obj.IsAvailable;
                                masterModel.IsCustomAvailability = obj.IsCustomAvailability;
                            }
                        }
                        objModel.IsAvailable = obj.IsAvailable;
                        objModel.IsCustomAvailability = obj.IsCustomAvailability;

                        // For the transparent tree key, the tree button in that context's
                        // parameters panel follows the new availability.
                        if (key == (uint)LayoutObjectsIdLedger.PanelID.TransparentTree)
                        {
                            context.ParametersPanelModel.TreeButtonModel.IsChecked = obj.IsAvailable;
                        }
                    }
                }
            }
        }

        public void SyncVarTreeColumns(VarTreeModel treeModel, string docType)
        {
            if (string.IsNullOrEmpty(docType))
            {
                return;
            }

            foreach (var context in _allDataContextList)
            {
                if (context.BaseDocType != docType)
                {
                    continue;
                }

                // Same-key var trees in each context of that document type take the source's
                // column parameters.
                var key = LayoutObjectsIdLedger.LobjID2modelKeyConverter(treeModel.LayoutObjectID);
                if (context.Models.ContainsKey(key))
                {
                    var existingTreeModel = context.Models[key] as VarTreeModel;
                    // The source tree itself, recognized by equal ID, is skipped.
                    if (existingTreeModel.ID != treeModel.ID)
                    {
                        existingTreeModel.RestoreColumnsParams(treeModel);
                    }
                }

                // Inside complex basements every var tree takes the source's columns, whatever its
                // LayoutObjectID, except the source itself.
                foreach (var complexBasementModel in context.ComplexBasementModels.Values)
                {
                    foreach (var model in complexBasementModel.Models)
                    {
                        var varTreeModel = model as VarTreeModel;
                        if (varTreeModel != null && varTreeModel.ID != treeModel.ID)
                        {
                            varTreeModel.RestoreColumnsParams(treeModel);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Pushes the source model's panel settings to matching feature trees, properties trees and
        /// groups panels in every context whose BaseDocType equals docType.
        /// </summary>
        public void SyncPanelSettings(BaseModel baseModel, string docType)
        {
            if (string.IsNullOrEmpty(docType))
            {
                return;
            }

            foreach (var context in _allDataContextList)
            {
                if (context.BaseDocType != docType)
                {
                    continue;
                }

                foreach (var obj in context.Models.Values)
                {
                    GroupsPanelModel groupsPanelModel;
                    if (obj is MasterDetailModel)
                    {
                        var featureTreeModel = (obj as MasterDetailModel).MasterModel as FeatureTreeModel;
                        if (featureTreeModel != null)
                        {
                            var modelAsBaseTree = baseModel as BaseTreeModel;
                            // Feature trees match on LayoutObjectID and must differ in ID; when
                            // the source is not a FeatureTreeModel, the as cast passes null to
                            // UpdateSettingsFromModel.
                            if (modelAsBaseTree != null &&
                                featureTreeModel.LayoutObjectID == modelAsBaseTree.LayoutObjectID &&
                                featureTreeModel.ID != modelAsBaseTree.ID)
                            {
                                featureTreeModel.UpdateSettingsFromModel(modelAsBaseTree as FeatureTreeModel);
                            }
                        }
                    }
                    if (obj is PropertiesMasterDetailModel)
                    {
                        var featureTreeModel = (obj as PropertiesMasterDetailModel).PropertiesTree;
                        if (featureTreeModel != null)
                        {
                            var modelAsBaseTree = baseModel as BaseTreeModel;
                            if (modelAsBaseTree != null &&
                                featureTreeModel.LayoutObjectID == modelAsBaseTree.LayoutObjectID &&
                                featureTreeModel.ID != modelAsBaseTree.ID)
                            {
                                featureTreeModel.UpdateSettingsFromModel(modelAsBaseTree as PropertiesTreeModel);
                            }
                        }
                    }

                    // Groups panels match on LayoutObjectID, but the source is excluded by
                    // ContextId, so a matching panel in the source's own context is skipped.
                    if ((groupsPanelModel = obj as GroupsPanelModel) != null)
                    {
                        var modelAsGroups = baseModel as GroupsPanelModel;
                        if (modelAsGroups != null &&
                            groupsPanelModel.LayoutObjectID == modelAsGroups.LayoutObjectID &&
                            groupsPanelModel.ContextId != modelAsGroups.ContextId)
                        {
                            groupsPanelModel.UpdateSettingsFromModel(modelAsGroups);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reloads stored settings in each Document context from its own BaseDocType: var trees,
        /// master feature trees, properties trees, groups panels and the var trees inside complex
        /// basements.
        /// </summary>
        internal static  void UpdateAllPanelSettings()
        {
            foreach (var context in AllDataContextList)
                {
                if (context.DataContextMode == DataContextModeEnum.Document)
                {
                    foreach (var pair in context.Models)
                    {
                        var varTreeModel = pair.Value as VarTreeModel;
                        if (varTreeModel != null)
                        {
                            Trees.PanelSettingsSerializer.Deserialize(varTreeModel, context.BaseDocType);
                        }

                        if (pair.Value is MasterDetailModel)
                        {
                            var featureTreeModel = (pair.Value as MasterDetailModel).MasterModel as FeatureTreeModel;

                            if (featureTreeModel != null)
                            {
                                Trees.PanelSettingsSerializer.Deserialize(featureTreeModel, context.BaseDocType);
                            }
                        }

                        if (pair.Value is PropertiesMasterDetailModel)
                        {
                            var propertiesTreeModel = (pair.Value as PropertiesMasterDetailModel).PropertiesTree;
                            if (propertiesTreeModel != null)
                            {
                                Trees.PanelSettingsSerializer.Deserialize(propertiesTreeModel, context.BaseDocType);
                            }
                        }

                        var groupsPanelModel = pair.Value as GroupsPanelModel;
                        if (groupsPanelModel != null)
                        {
                            Trees.PanelSettingsSerializer.Deserialize(groupsPanelModel, context.BaseDocType);
                        }
                    }

                    foreach (var complexBasementModel in context.ComplexBasementModels)
                    {
                        foreach (var model in complexBasementModel.Value.Models)
                        {
                            var varTreeModel = model as VarTreeModel;
                            if (varTreeModel != null)
                            {
                                Trees.PanelSettingsSerializer.Deserialize(varTreeModel, context.BaseDocType);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Resets the same kinds of models in Document contexts to their defaults; each var tree
        /// then passes itself to RestoreColumnsParams so its columns follow the reset settings.
        /// </summary>
        internal static void RestoreAllPanelSettings()
                {
                    foreach (var context in AllDataContextList)
                    {
                        if (context.DataContextMode == DataContextModeEnum.Document)
                        {
                            foreach (var pair in context.Models)
                            {
                                var varTreeModel = pair.Value as VarTreeModel;
                                if (varTreeModel != null)
                                {
                                    varTreeModel.RestoreDefaultSettings();
                                    varTreeModel.RestoreColumnsParams(varTreeModel);
                                }

                                if (pair.Value is MasterDetailModel)
                                {
                                    var featureTreeModel = (pair.Value as MasterDetailModel).MasterModel as FeatureTreeModel;
                                    if (featureTreeModel != null)
                                    {
                                        featureTreeModel.RestoreDefaultSettings();
                                    }
                                }

                                if (pair.Value is PropertiesMasterDetailModel)
                                {
                                    var propertiesTreeModel = (pair.Value as PropertiesMasterDetailModel).PropertiesTree;
                                    if (propertiesTreeModel != null)
                                    {
                                        propertiesTreeModel.RestoreDefaultSettings();
                                    }
                                }

                                var groupsPanelModel = pair.Value as GroupsPanelModel;
                                if (groupsPanelModel != null)
                                {
                                    groupsPanelModel.RestoreDefaultSettings();
                                }
                            }
                            foreach (var complexBasementModel in context.ComplexBasementModels)
                            {
                                foreach (var model in complexBasementModel.Value.Models)
                                {
                                    var varTreeModel = model as VarTreeModel;
                                    if (varTreeModel != null)
                                    {
                            varTreeModel.RestoreDefaultSettings();
                                        varTreeModel.RestoreColumnsParams(varTreeModel);
                                    }
                                }
                            }
                        }
                    }
        }

        internal void RestoreLayoutObject(uint id)
        {
            // Each manager is given this context and the key, so it looks the model up here rather
            // than being handed the object.
            foreach (var layoutManagerId in _layoutManagersId)
            {
                LayoutManager.LayoutManager.GetLayoutManager(layoutManagerId).RestoreLayoutObject(this, id);
            }
        }

        internal void RestoreLayoutObject(GuiElements.Common.ILayoutObject obj)
        {
            foreach (var layoutManagerId in _layoutManagersId)
            {
                LayoutManager.LayoutManager.GetLayoutManager(layoutManagerId).RestoreLayoutObject(this, obj);
            }
        }

        /// <summary>
        /// With checkIsCurrent true, only managers currently showing this context remove the
        /// object; with false, every listed manager does.
        /// </summary>
        internal void RemoveLayoutObject(uint id, bool checkIsCurrent)
        {
            foreach (var layoutManagerId in _layoutManagersId)
            {
                LayoutManager.LayoutManager layoutManager =
                        LayoutManager.LayoutManager.GetLayoutManager(layoutManagerId);
                if (!checkIsCurrent || layoutManager.CurrentDataContext.Id == Id)
                {
                    layoutManager.RemoveLayoutObject(id);
                }
            }
        }

        internal void SubscribeLayoutObject(GuiElements.Common.ILayoutObject obj)
        {
            foreach (var layoutManagerId in _layoutManagersId)
            {
                LayoutManager.LayoutManager.GetLayoutManager(layoutManagerId).SubscribeObj(obj);
            }
        }

        internal void UnsubscribeLayoutObject(GuiElements.Common.ILayoutObject obj)
        {
            foreach (var layoutManagerId in _layoutManagersId)
            {
                LayoutManager.LayoutManager.GetLayoutManager(layoutManagerId).UnsubscribeObj(obj);
            }
        }

        public string LastActiveToolBarSetId { 
            get
            {
                return _lastActiveToolBarSetId;
            }
            set { 
                // Assigns only when the value changes, and raises no PropertyChanged notification.
                if (_lastActiveToolBarSetId != value)
                {
                    _lastActiveToolBarSetId = value;
                }
                    }
        }

        #endregion

        #region Для составных документов - ID счетчик пользовательских моделей

        /// <summary>
        /// Shared by all contexts and by global models. It starts at 100001, the boundary
        /// SetDetailModel uses to tell counter ids from offsets, and each hand-out increments it.
        /// </summary>
        private static uint _nextUserModelId = 100001;

        internal Dictionary<uint, ComplexBasementModel> ComplexBasementModels
        {
            // Keyed by masterDetailID offset, as filled by SetDetailModel; the Sync and settings
            // passes walk its values.
            get { return _complexBasementModels; }
        }

        #endregion

        #region NotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling member's name when none is passed; the null check
        /// skips raising when no handler is attached.
        /// </summary>
        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
