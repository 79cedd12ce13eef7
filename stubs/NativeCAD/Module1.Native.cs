// Stand-in for the native half of the bridge DLL and for the CAD program it links against: the global
// functions that the decompiled managed half (017 dialogs, Module1*.cs) calls and that were compiled as
// native code. Memory goes through NativeMemory, the gcroot-holding native objects keep their GCHandle in
// their first 8 bytes, host services come from NativeHost, and the STL/MFC tidy routines do nothing.
using System;
using System.Runtime.InteropServices;
using NativeCAD;

internal unsafe partial class Module1
{
	// CRT memory: operator new/delete and the large-block path of std::allocator.
	internal static void* @new(ulong size) => NativeMemory.Alloc((nuint)Math.Max(size, 1UL));
	internal static void* @new(long size) => @new((ulong)size);
	internal static void @delete(void* p) => NativeMemory.Free(p);
	internal static void @delete(void* p, ulong size) => NativeMemory.Free(p);
	internal static void @delete(void* p, long size) => NativeMemory.Free(p);
	internal static void* AllocateAlignedBlock(ulong size) => @new(size);
	internal static void* AllocateLargeBlock(ulong size) => @new(size);
	internal static void* ausa(ulong size) => @new(size);
	internal static void DeallocateBlock(void* p) => NativeMemory.Free(p);
	internal static void DeallocateBlock(ulong p) => NativeMemory.Free((void*)p);
	internal static void DeallocatePointerArray(ulong p) => NativeMemory.Free((void*)p);
	// Owned blocks released through their address (unique_ptr/vector buffer deletes).
	internal static void bbds(ulong p) => NativeMemory.Free((void*)p);
	internal static void blvn(ulong p) => NativeMemory.Free((void*)p);
	internal static void begt(ulong p) => NativeMemory.Free((void*)p);
	internal static void begv(ulong p) => NativeMemory.Free((void*)p);

	// CRT throw routines.
	internal static void atwg() => throw new OverflowException("array new length");
	internal static void ThrowBadAlloc() => throw new OutOfMemoryException();
	internal static void ThrowBadArrayLength() => throw new OverflowException("array length");
	internal static void ThrowBadArrayNewLength() => throw new OverflowException("array new length");

	// STL/boost/MFC destructor and tidy routines of in-place containers: the stand-in owns nothing there.
	internal static void bbbo(void* p) { }
	internal static void bdnv(void* a, void* b) { }
	internal static void bdog(void* p) { }
	internal static void bdpz(void* p) { }
	internal static void begt(void* p) { }
	internal static void begv(void* p) { }
	internal static void bhta(void* p) { }
	internal static void bimh(void* p, ulong n) { }
	internal static void bimi(void* p) { }
	internal static void biml(void* p) { }
	internal static void bimm(void* p) { }
	internal static void bimr(void* a, void* b) { }
	internal static void bimt(void* a, void* b) { }
	internal static long bimv(void* node) => (long)node;
	internal static void bini(void* p) { }
	internal static void binr(void* p) { }
	internal static void blve(void* p) { }
	internal static void bpkr(void* p) { }
	internal static void bply(void* p) { }
	internal static void bprk(void* p) { }
	internal static void cfwa(void* p) { }
	internal static void DestroyActivePanelKeeper(void* p) { }
	internal static void DestroyDocumentPtrStorage(void* p) { }
	internal static void DestroyIteratorProxy(void* p) { }
	internal static void DestroyLocale(void* p) { }
	internal static void DestroyNodeStorage(void* p) { }
	internal static void DestroyOptionalStorage(void* p) { }
	internal static void DestroyRangeEntries(void* p, long n) { }
	internal static void DestroySequence(void* p) { }
	internal static void DestroyStreamProxy(void* p) { }
	internal static void DisposeBaseBlockCore(void* p) { }
	internal static void OrphanAllIterators(void* p) { }
	internal static void ReleaseContainerIterators(void* p) { }
	internal static void ReleaseSharedBuffer(void* p) { }
	internal static void TidyNativeBlock02(void* p) { }
	internal static void TidyNativeBlock05(void* p) { }
	internal static void TidyNativeBlock18(void* p) { }
	internal static void TidyNativeBlock19(void* p) { }
	internal static void TidyNativeStruct01(void* p) { }
	internal static void TidyNativeStruct03(void* p) { }
	internal static void TidyNativeStruct05(void* p) { }
	internal static void TidyNativeStruct07(void* p) { }
	internal static void TidyNativeStruct09(void* p) { }
	internal static void TidyPanelList(void* p) { }
	internal static void TidySetKitVector(void* p) { }
	internal static void TidyTreeItemContainer(void* p) { }
	internal static void VariantClear(tagVARIANT* v) { }
	internal static void ReleaseNativeObject(long p) { }

	// std::ctype<wchar_t> of a locale: the stand-in folds case with the invariant culture.
	internal static CtypeFacet* GetCtypeFacet(locale* loc) => (CtypeFacet*)loc;
	internal static ushort cftx(CtypeFacet* facet, ushort ch) => char.ToLowerInvariant((char)ch);

	// Native constructors of the *Impl adaptors: the object keeps a GCHandle of its managed model.
	static T* Construct<T>(T* p, object model) where T : unmanaged
	{
		if (p != null)
			*(long*)p = (long)GCHandle.ToIntPtr(GCHandle.Alloc(model));
		return p;
	}
	static object Target(void* p) => p == null || *(long*)p == 0 ? null : GCHandle.FromIntPtr(new IntPtr(*(long*)p)).Target;
	internal static AuxToolBarModelImpl* ConstructAuxToolBarModelImpl(AuxToolBarModelImpl* p, object model, int id) => Construct(p, model);
	internal static ComplexBasementModelImpl* ConstructComplexBasementModelImpl(ComplexBasementModelImpl* p, object model, int id) => Construct(p, model);
	internal static ComponentGroupsPanelModelImpl* ConstructComponentGroupsPanelModelImpl(ComponentGroupsPanelModelImpl* p, object model, int id) => Construct(p, model);
	internal static ContextMenuModelImpl* ConstructContextMenuModelImpl(ContextMenuModelImpl* p, object model, int id) => Construct(p, model);
	internal static BaseDocLibraryPanelModelImpl* ConstructDocLibraryPanelModelImpl(BaseDocLibraryPanelModelImpl* p, object model, int id) => Construct(p, model);
	internal static DocumentPreviewToolbarModelImpl* ConstructDocPreviewToolbarModelImpl(DocumentPreviewToolbarModelImpl* p, object model, int id) => Construct(p, model);
	internal static DocumentsModelImpl* ConstructDocumentsModelImpl(DocumentsModelImpl* p, object model, int id) => Construct(p, model);
	internal static FeatureTreeModelImpl* ConstructFeatureTreeModelImpl(FeatureTreeModelImpl* p, object model, int id) => Construct(p, model);
	internal static LibraryBasementModelImpl* ConstructLibraryBasementModelImpl(LibraryBasementModelImpl* p, object model, int id) => Construct(p, model);
	internal static MasterDetailModelImpl* ConstructMasterDetailModelImpl(MasterDetailModelImpl* p, object model, int id) => Construct(p, model);
	internal static MessagesFeedModelImpl* ConstructMessagesFeedModelImpl(MessagesFeedModelImpl* p, object model, int id) => Construct(p, model);
	internal static NumericComboImpl* ConstructNumericComboImpl(NumericComboImpl* p, object model, int id) => Construct(p, model);
	internal static NumericGroupModelImpl* ConstructNumericGroupModelImpl(NumericGroupModelImpl* p, object model, int id) => Construct(p, model);
	internal static NumericItemImpl* ConstructNumericItemImpl(NumericItemImpl* p, object model, int id) => Construct(p, model);
	internal static NumericPanelModelImpl* ConstructNumericPanelModelImpl(NumericPanelModelImpl* p, object model, int id) => Construct(p, model);
	internal static PropertiesTreeModelImpl* ConstructPropertiesTreeModelImpl(PropertiesTreeModelImpl* p, object model, int id) => Construct(p, model);
	internal static QuickCoordinateSystemImpl* ConstructQuickCoordinateSystemImpl(QuickCoordinateSystemImpl* p, object model, int id) => Construct(p, model);
	internal static QuickCoordModelImpl* ConstructQuickCoordModelImpl(QuickCoordModelImpl* p, object model, int id) => Construct(p, model);
	internal static QuickMenuButtonImpl* ConstructQuickMenuButtonImpl(QuickMenuButtonImpl* p, object model, int id) => Construct(p, model);
	internal static QuickOrientationModelImpl* ConstructQuickOrientationModelImpl(QuickOrientationModelImpl* p, object model, int id) => Construct(p, model);
	internal static QuickPanelModelImpl* ConstructQuickPanelModelImpl(QuickPanelModelImpl* p, object model, int id) => Construct(p, model);
	internal static RecentListModelImpl* ConstructRecentListModelImpl(RecentListModelImpl* p, object model, int id) => Construct(p, model);
	internal static ShellTreeModelImpl* ConstructShellTreeModelImpl(ShellTreeModelImpl* p, object model, int id) => Construct(p, model);
	internal static ToolBarPageModelImpl* ConstructToolBarPageModelImpl(ToolBarPageModelImpl* p, object model, int id) => Construct(p, model);
	internal static ToolBarScaleModelImpl* ConstructToolBarScaleModelImpl(ToolBarScaleModelImpl* p, object model, int id) => Construct(p, model);
	internal static TreeModelImpl* ConstructTreeModelImpl(TreeModelImpl* p, object model, int id) => Construct(p, model);
	internal static TutorialsModelImpl* ConstructTutorialsModelImpl(TutorialsModelImpl* p, object model, int id) => Construct(p, model);
	internal static VarTreeModelImpl* ConstructVarTreeModelImpl(VarTreeModelImpl* p, object model, int id) => Construct(p, model);

	// Native tree model and tree item methods: forwarded to the managed model the object holds.
	static GuiElements.ApplicationModels.BaseTreeModel Tree(TreeModelImpl* p) => (GuiElements.ApplicationModels.BaseTreeModel)Target(p);
	internal static int GetTreeModelCount(TreeModelImpl* p) => Tree(p)?.Items.Count ?? 0;
	internal static int GetTreeModelDepth(TreeModelImpl* p) => 0;
	internal static FeatureTreeType GetTreeModelFeatureType(TreeModelImpl* p) => FeatureTreeType.None;
	internal static void ClearTreeModel(TreeModelImpl* p) => Tree(p)?.RemoveItems();
	internal static void InitializeTreeModel(TreeModelImpl* p) { }
	internal static void RefreshTreeModel(TreeModelImpl* p) { }
	internal static bool IsTreeModelActive(TreeModelImpl* p) => Tree(p) != null;
	internal static bool IsTreeModelAvailable(TreeModelImpl* p) => Tree(p) != null;
	internal static bool IsTreeModelVisible(TreeModelImpl* p) => Tree(p) != null;
	internal static void SetTreeModelActive(TreeModelImpl* p, bool value) { }
	internal static void SetTreeModelAvailable(TreeModelImpl* p, bool value) { }
	internal static void SetTreeModelHeader(TreeModelImpl* p, ushort* header)
	{
		var tree = Tree(p);
		if (tree != null && header != null)
			tree.Header = new string((char*)header);
	}
	internal static void ResetFeatureTreeModelState(FeatureTreeModelImpl* p) { }
	internal static void ResetFeatureTreeModelTypes(FeatureTreeModelImpl* p, FilteringTypeVector* types) { }
	internal static void SetFeatureTreeModelLegit(FeatureTreeModelImpl* p, bool value)
	{
		if (Target(p) is GuiElements.ApplicationModels.BaseTreeModel tree)
			tree.IsFinLegit = value;
	}
	internal static void SetFeatureTreeModelResources(FeatureTreeModelImpl* p, ResourceVector* resources) { }
	internal static void SetFeatureTreeModelText(FeatureTreeModelImpl* p, NativeLayouts.StringRef* text) { }
	internal static void SetFeatureTreeModelTypes(FeatureTreeModelImpl* p, FilteringTypeVector* types) { }
	internal static int GetBaseTreeItemIndex(BaseTreeItemImpl* p) => -1;
	internal static void CloseBaseTreeItem(BaseTreeItemImpl* p) { }
	internal static void DisposeBaseTreeItem(BaseTreeItemImpl* p) { }
	internal static void SetBaseTreeItemIconAndFont(BaseTreeItemImpl* p, ushort icon, NativeLayouts.StringRef* font)
	{
		if (Target(p) is GuiElements.Common.Models.BaseTreeItem item)
			item.Icon = ((char)icon).ToString();
	}
	internal static void SetBaseTreeItemText(BaseTreeItemImpl* p, NativeLayouts.StringRef* text)
	{
		if (Target(p) is GuiElements.Common.Models.BaseTreeItem item && text != null)
			item.Header = WideString(text);
	}
	// A std::wstring of the host (32 bytes): the characters in place while the capacity is under 8,
	// else through the pointer in the first 8 bytes; then the length and the capacity.
	static string WideString(NativeLayouts.StringRef* s)
	{
		ulong length = ((ulong*)s)[2], capacity = ((ulong*)s)[3];
		return new string(capacity < 8 ? (char*)s : *(char**)s, 0, (int)length);
	}
	internal static void SetBaseTreeItemType(BaseTreeItemImpl* p, short type, short subType) { }
	internal static void InvalidatePropertyItem(PropertyItemModel* p) { }
	internal static void SetUIContextDocking(UIContextImpl* p, uint id, GuiElements.ApplicationModels.ParamPanelsDockingMode mode) { }
	internal static int ToManagedTreeId(TreeModelId* id) => id == null ? 0 : *(int*)id;

	// Native parameter controls: the object keeps a GCHandle of its managed GuiElements model.
	internal static GuiElements.Panels.Model.ParameterControlModel bpnk(ParameterControlModel* p) => (GuiElements.Panels.Model.ParameterControlModel)Target(p);
	internal static AnyValueBuffer* bphd(AnyValueBuffer* buffer, NativeLayouts.StringRef* value)
	{
		NativeMemory.Clear(buffer, 40);
		*(long*)buffer = value == null ? 0 : *(long*)value;
		return buffer;
	}
	internal static GuiElements.Panels.Model.ParameterStyleComboItemModel bnzn(ControlStyleService* service, int styleId, uint size)
		=> new GuiElements.Panels.Model.ParameterStyleComboItemModel { StyleId = styleId, Header = NativeHost.StyleName(styleId) };
	internal static GuiElements.Panels.Model.ParameterStyleComboBoxModel CreateStyleComboBoxModel(ControlStyleService* service, uint size)
		=> new GuiElements.Panels.Model.ParameterStyleComboBoxModel();
	internal static int ConvertStyleId(WsStyleId* id) => id == null ? -1 : *(int*)id;
	internal static ObjPropBase* bhte(ScaleFactor* props, ulong index) => null;

	// Host services.
	internal static void* GetApplicationUIPointer() => NativeHost.Singleton(nameof(IApplicationUI));
	internal static void* GetUiSysOptionsInstance() => NativeHost.Singleton(nameof(IUISysOptions));
	internal static void* GetValidationFactoryInstance() => NativeHost.Singleton(nameof(uiValidation.IFactory));
	internal static void* GetResourcesManagerInstance() => NativeHost.Singleton(nameof(IResourcesManager));
	internal static void* GetLoggerInstance() => NativeHost.Singleton(nameof(ILogger));
	internal static void* GetDefaultDocTypes() => NativeHost.Singleton(nameof(IDocTypes));
	internal static void* GetGrCurveStylesBank() => NativeHost.Singleton("GrCurveStylesBank");
	internal static WsStylesBank* GetGrCurve3DStylesBank() => (WsStylesBank*)NativeHost.Singleton("GrCurve3DStylesBank");
	internal static void* GetGrSysSymbolsBank() => NativeHost.Singleton("GrSysSymbolsBank");
	internal static void* GetHBank() => NativeHost.Singleton("HBank");
	internal static void* GetTextStylesBank() => NativeHost.Singleton("TextStylesBank");
	internal static IWindow* FindWindowByFrameId(int frameId) => (IWindow*)NativeHost.Window(frameId);
	internal static void ActivateLayoutManagerById(int id) => NativeHost.ActiveLayoutManager = id;
	internal static bool IsFrameAttached(CFrameWnd* frame) => NativeHost.IsFrameAttached((IntPtr)frame);
	internal static void ApplyUiFlag(bool value) => NativeHost.UiFlag = value;
	internal static void ResetUiStateCore() => NativeHost.UiFlag = false;
	internal static void ForwardMessageToWindow(uint msg, ulong wParam, long lParam) => NativeHost.Send(msg, wParam, lParam);
	internal static void LoadRecentFiles(CRecentFileList* list) { }
	internal static void SaveRecentFiles(CRecentFileList* list) { }
	internal static void UpdateRecentFiles(CRecentFileList* list) { }
	internal static void ShowLicenseMessageCore(LicenseMessageParams* p) => NativeHost.LicenseMessages.Add((IntPtr)p);
	internal static string MsgGet(uint id) => NativeHost.MsgGet(id);
}
