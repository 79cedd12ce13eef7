/*
 * Connects native UI code with managed GuiElements objects and process-wide services. Most methods
 * that take an App* pointer pass their other arguments to a native or managed service and return
 * its result unchanged. A large group keeps managed objects reachable from native structs. Each
 * handle struct holds a GCHandle as its first 64-bit word: Alloc creates an empty handle, Set
 * replaces its target, Get reads and casts the target, and Free releases the handle and writes
 * zero back. Another group allocates element arrays and model wrapper blocks in native memory,
 * checking the byte size against overflow and deleting a block whose in-place construction throws.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using GuiElements;
using GuiElements.Panels.Model;
using NativeLayouts;
using uiValidation;

internal partial class Module1
{
	/// <summary>
	/// Reinterprets the holder as DocumentPtrStorage and hands it to DestroyDocumentPtrStorage, so
	/// the holder must begin with that storage layout.
	/// </summary>
	internal static unsafe void ReleaseDocumentPointer(DocumentPtrHolder* holder)
	{
		DestroyDocumentPtrStorage((DocumentPtrStorage*)holder);
	}

	/// <summary>
	/// Same pattern for object pointers: the holder is treated as the NodeStorage that
	/// ReleaseNodeBuffer also destroys.
	/// </summary>
	internal static unsafe void ReleaseObjectPointer(ObjectPtrHolder* holder)
	{
		DestroyNodeStorage((NodeStorage*)holder);
	}

	/// <summary>
	/// Casts the raw pointer from GetApplicationUIPointer to the UI interface without any check, so
	/// whatever the source returns is passed through as is.
	/// </summary>
	internal static unsafe IApplicationUI* GuiApp()
	{
		return (IApplicationUI*)GetApplicationUIPointer();
	}

	internal static unsafe void ShowLicenseMessage(App* app, LicenseMessageParams* messageParams)
	{
		ShowLicenseMessageCore(messageParams);
	}

	/// <summary>
	/// The lookup uses frameId only, so the App pointer has no effect on which window comes back.
	/// </summary>
	internal static unsafe IWindow* GetWindowByFrameId(App* app, int frameId)
	{
		return FindWindowByFrameId(frameId);
	}

	internal static unsafe void ActivateLayoutManager(App* app, int layoutManagerId)
	{
		ActivateLayoutManagerById(layoutManagerId);
	}

	/// <summary>
	/// U1 marshalling sends the bool to native callers as a single byte, like a C++ bool, instead
	/// of the four-byte Win32 BOOL default.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsFrameWindowAttached(App* app, CFrameWnd* frame)
	{
		return IsFrameAttached(frame);
	}

	internal static unsafe void SetUiFlag(App* app, [MarshalAs(UnmanagedType.U1)] bool value)
	{
		ApplyUiFlag(value);
	}

	internal static unsafe void ResetUiState(App* app)
	{
		ResetUiStateCore();
	}

	/// <summary>
	/// Returns the outcome of FeedbackDrag.Cancel unchanged, marshalled as one byte like the other
	/// bool members.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool CancelFeedbackDrag(App* app)
	{
		return GuiElements.Common.FeedbackDrag.Cancel();
	}

	/// <summary>
	/// Always returns null, so callers must treat a missing stat logger as the normal case.
	/// </summary>
	internal static unsafe IStatLogger* GetStatLogger(App* app)
	{
		return null;
	}

	/// <summary>
	/// Adds the filter to the shared BarEventsHandler instance. The same pointer must later be
	/// passed to RemoveCommandsFilter, which ejects it from that same instance.
	/// </summary>
	internal static unsafe void AddCommandsFilter(App* app, ICommandsFilter* filter)
	{
		BarEventsHandler.Instance().InjectFilter(filter);
	}

	internal static unsafe void RemoveCommandsFilter(App* app, ICommandsFilter* filter)
	{
		BarEventsHandler.Instance().EjectFilter(filter);
	}

	/// <summary>
	/// Casts the service pointer without checks, as do the validation factory, resources manager
	/// and logger getters in this class.
	/// </summary>
	internal static unsafe IUISysOptions* GetUiSysOptions(App* app)
	{
		return (IUISysOptions*)GetUiSysOptionsInstance();
	}

	internal static unsafe uiValidation.IFactory* GetUiValidationFactory(App* app)
	{
		return (uiValidation.IFactory*)GetValidationFactoryInstance();
	}

	internal static unsafe IResourcesManager* GetResourcesManager(App* app)
	{
		return (IResourcesManager*)GetResourcesManagerInstance();
	}

	/// <summary>
	/// header is read as a zero-terminated UTF-16 string and copied into a managed string before
	/// the call, so the native buffer only needs to live for the length of this call.
	/// </summary>
	internal static unsafe void ShowReturnButtonForCommand(App* app, uint cmd, ushort* header)
	{
		GuiElements.LayoutManager.LayoutManager.ShowReturnButton(cmd, new string((char*)header));
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsTestModeEnabled(App* app)
	{
		// Reads the static ProductInfo.IsTestMode setting each time; nothing is cached here.
		return GuiElements.GuiSettings.ProductInfo.IsTestMode;
	}

	internal static unsafe ILogger* GetLogger(App* app)
	{
		return (ILogger*)GetLoggerInstance();
	}

	/// <summary>
	/// Maps an object type to its styles bank: for example, Hatch yields GetHBank and Text yields
	/// GetTextStylesBank. Any type not listed in the switch falls through to the curve bank, the
	/// same one Curve returns.
	/// </summary>
	internal static unsafe WsStylesBank* GetStylesBankForType(App* app, OpeObjectType styleType)
	{
		switch (styleType)
		{
		case OpeObjectType.Curve:
			return (WsStylesBank*)GetGrCurveStylesBank();
		case OpeObjectType.Hatch:
			return (WsStylesBank*)GetHBank();
		case OpeObjectType.Symbol:
			return (WsStylesBank*)GetGrSysSymbolsBank();
		case OpeObjectType.Text:
			return (WsStylesBank*)GetTextStylesBank();
		case OpeObjectType.Curve3D:
			// The Curve3D getter already returns WsStylesBank*, so this branch needs no cast.
			return GetGrCurve3DStylesBank();
		}
		return (WsStylesBank*)GetGrCurveStylesBank();
	}

	/// <summary>
	/// Passes the message and both parameters through unchanged, with wParam unsigned and lParam
	/// signed, as in the 64-bit Win32 WPARAM and LPARAM types.
	/// </summary>
	internal static unsafe void ForwardWindowMessage(App* app, uint msg, ulong wParam, long lParam)
	{
		ForwardMessageToWindow(msg, wParam, lParam);
	}

	/// <summary>
	/// Load, Save and Update work on the same list object, and each passes the list pointer to its
	/// matching native routine.
	/// </summary>
	internal static unsafe void LoadRecentFileList(App* app, CRecentFileList* list)
	{
		LoadRecentFiles(list);
	}

	internal static unsafe void SaveRecentFileList(App* app, CRecentFileList* list)
	{
		SaveRecentFiles(list);
	}

	internal static unsafe void UpdateRecentFileList(App* app, CRecentFileList* list)
	{
		UpdateRecentFiles(list);
	}

	/// <summary>
	/// Reads the LayoutManager overlay flag at call time.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsOverlayModeEnabled(App* app)
	{
		return GuiElements.LayoutManager.LayoutManager.IsOverlayEnabled;
	}

	/// <summary>
	/// The handle's first 64 bits hold a GCHandle whose target is a weak reference. The window may
	/// already have been collected, so callers must check the reference before using it.
	/// </summary>
	[SecuritySafeCritical]
	internal static unsafe WeakReference<GuiMainWindow.ChromeWindow> GetChromeWindowWeakRef(ChromeWindowWeakRefHandle* handle)
	{
		return (WeakReference<GuiMainWindow.ChromeWindow>)System.Runtime.InteropServices.GCHandle.FromIntPtr(new System.IntPtr(*(long*)handle)).Target;
	}

	/// <summary>
	/// Treats the first 64-bit word of holder as the native object's address and passes it to
	/// ReleaseNativeObject.
	/// </summary>
	internal static unsafe void FreeNativeHandle(msclr.interop.details.NativeHandleHolder* holder)
	{
		ReleaseNativeObject(*(long*)holder);
	}

	/// <summary>
	/// The cast throws InvalidCastException if the handle's target is not a MenuItem; a null target
	/// comes back as null.
	/// </summary>
	[SecuritySafeCritical]
	internal static unsafe GuiElements.Common.Models.MenuItem GetMenuItemFromHandle(MenuItemHandle* handle)
	{
		return (GuiElements.Common.Models.MenuItem)System.Runtime.InteropServices.GCHandle.FromIntPtr(new System.IntPtr(*(long*)handle)).Target;
	}

	[SecuritySafeCritical]
	internal static unsafe GuiElements.Common.Models.MenuModel GetMenuModelFromHandle(MenuModelHandle* handle)
	{
		return (GuiElements.Common.Models.MenuModel)System.Runtime.InteropServices.GCHandle.FromIntPtr(new System.IntPtr(*(long*)handle)).Target;
	}

	/// <summary>
	/// Setting Target writes into the runtime's handle table. So although gcHandle is a local copy
	/// of the struct, every later read of the same stored handle sees the new target. Returning
	/// handle lets callers chain the call.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal static unsafe MenuModelHandle* SetMenuModelHandle(MenuModelHandle* handle, GuiElements.Common.Models.MenuModel t)
	{
		GCHandle gcHandle = GCHandle.FromIntPtr(new System.IntPtr(*(long*)handle));
		gcHandle.Target = t;
		return handle;
	}

	/// <summary>
	/// Frees the GCHandle so the menu model can be collected, then zeroes the stored word. A second
	/// Free or a later Get would then call GCHandle.FromIntPtr on zero, which throws.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal static unsafe void FreeMenuModelHandle(MenuModelHandle* handle)
	{
		GCHandle.FromIntPtr(new System.IntPtr(*(long*)handle)).Free();
		*(long*)handle = 0L;
	}

	/// <summary>
	/// Passes the block straight to DeallocateBlock, whereas FreeGcBuffer first checks the stored
	/// address for zero.
	/// </summary>
	internal static unsafe void ReleaseFaBuffer(NativeBlock20* block)
	{
		DeallocateBlock(block);
	}

	internal static unsafe void ReleaseNodeBuffer(NodeStorage* storage)
	{
		DestroyNodeStorage(storage);
	}

	/// <summary>
	/// Only reinterprets the pointer and touches no memory, so the block must already have the
	/// allocator's layout.
	/// </summary>
	internal static unsafe StringRefAllocator* CastToFj(NativeBlock19* block)
	{
		return (StringRefAllocator*)block;
	}

	/// <summary>
	/// Same Get pattern as the menu handles, here for the executable shortcuts map; a target of
	/// another type throws on the cast.
	/// </summary>
	[SecuritySafeCritical]
	internal static unsafe GuiElements.Common.Shortcuts.ExecutableShortcutsMap GetShortcutsMap(ShortcutsMapHandle* handle)
	{
		return (GuiElements.Common.Shortcuts.ExecutableShortcutsMap)System.Runtime.InteropServices.GCHandle.FromIntPtr(new System.IntPtr(*(long*)handle)).Target;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal static unsafe void FreeShortcutsMapHandle(ShortcutsMapHandle* handle)
	{
		GCHandle.FromIntPtr(new System.IntPtr(*(long*)handle)).Free();
		*(long*)handle = 0L;
	}

	[SecuritySafeCritical]
	internal static unsafe GuiElements.SplashScreen.SplashScreen GetSplashScreen(SplashScreenHandle* handle)
	{
		return (GuiElements.SplashScreen.SplashScreen)System.Runtime.InteropServices.GCHandle.FromIntPtr(new System.IntPtr(*(long*)handle)).Target;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal static unsafe SplashScreenHandle* SetSplashScreen(SplashScreenHandle* handle, GuiElements.SplashScreen.SplashScreen t)
	{
		GCHandle gcHandle = GCHandle.FromIntPtr(new System.IntPtr(*(long*)handle));
		gcHandle.Target = t;
		return handle;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal static unsafe void FreeSplashScreenHandle(SplashScreenHandle* handle)
	{
		GCHandle.FromIntPtr(new System.IntPtr(*(long*)handle)).Free();
		*(long*)handle = 0L;
	}

	/// <summary>
	/// Allocates a normal GCHandle with no target and stores its IntPtr as a 64-bit value in
	/// handle. Until SetSplashScreen fills the target, GetSplashScreen returns null. Use the calls
	/// in the order Alloc, Set, Get, Free.
	/// </summary>
	[SecuritySafeCritical]
	[DebuggerStepThrough]
	internal static unsafe SplashScreenHandle* AllocSplashScreenHandle(SplashScreenHandle* handle)
	{
		System.IntPtr intPtr = GCHandle.ToIntPtr(GCHandle.Alloc(null));
		*(long*)handle = intPtr.ToInt64();
		return handle;
	}

	/// <summary>
	/// GetChromeWindowFromHandle and GetChromeWindowTarget read the stored handle in the same way
	/// and return its target cast to ChromeWindow.
	/// </summary>
	[SecuritySafeCritical]
	internal static unsafe GuiMainWindow.ChromeWindow GetChromeWindowFromHandle(ChromeWindowHandle* handle)
	{
		return (GuiMainWindow.ChromeWindow)System.Runtime.InteropServices.GCHandle.FromIntPtr(new System.IntPtr(*(long*)handle)).Target;
	}

	[SecuritySafeCritical]
	internal static unsafe GuiMainWindow.ChromeWindow GetChromeWindowTarget(ChromeWindowHandle* handle)
	{
		return (GuiMainWindow.ChromeWindow)System.Runtime.InteropServices.GCHandle.FromIntPtr(new System.IntPtr(*(long*)handle)).Target;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal static unsafe ChromeWindowHandle* SetChromeWindowTarget(ChromeWindowHandle* handle, GuiMainWindow.ChromeWindow t)
	{
		GCHandle gcHandle = GCHandle.FromIntPtr(new System.IntPtr(*(long*)handle));
		gcHandle.Target = t;
		return handle;
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal static unsafe void FreeChromeWindowHandle(ChromeWindowHandle* handle)
	{
		GCHandle.FromIntPtr(new System.IntPtr(*(long*)handle)).Free();
		*(long*)handle = 0L;
	}

	/// <summary>
	/// Allocates a second GCHandle to the source's current target instead of copying the handle
	/// value. Target and source then each own a handle and each must be freed with
	/// FreeChromeWindowHandle; freeing one leaves the other valid. Target's slot is overwritten, so
	/// it should not already hold a live handle.
	/// </summary>
	[SpecialName]
	internal static unsafe ChromeWindowHandle* CopyChromeWindowHandle(ChromeWindowHandle* target, ChromeWindowHandle* source)
	{
		System.IntPtr intPtr = GCHandle.ToIntPtr(GCHandle.Alloc(GCHandle.FromIntPtr(new System.IntPtr(*(long*)source)).Target));
		*(long*)target = intPtr.ToInt64();
		return target;
	}

	[SecuritySafeCritical]
	internal static unsafe GuiElements.App GetAppFromHandle(AppHandle* handle)
	{
		return (GuiElements.App)System.Runtime.InteropServices.GCHandle.FromIntPtr(new System.IntPtr(*(long*)handle)).Target;
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal static unsafe AppHandle* SetAppHandleTarget(AppHandle* handle, GuiElements.App t)
	{
		GCHandle gcHandle = GCHandle.FromIntPtr(new System.IntPtr(*(long*)handle));
		gcHandle.Target = t;
		return handle;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal static unsafe void FreeAppHandle(AppHandle* handle)
	{
		GCHandle.FromIntPtr(new System.IntPtr(*(long*)handle)).Free();
		*(long*)handle = 0L;
	}

	/// <summary>
	/// Same empty-handle allocation as AllocSplashScreenHandle: the slot gets a handle whose target
	/// stays null until SetAppHandleTarget.
	/// </summary>
	[DebuggerStepThrough]
	[SecuritySafeCritical]
	internal static unsafe AppHandle* AllocAppHandle(AppHandle* handle)
	{
		System.IntPtr intPtr = GCHandle.ToIntPtr(GCHandle.Alloc(null));
		*(long*)handle = intPtr.ToInt64();
		return handle;
	}

	internal static unsafe void NoOpFy(EmptyTagA* tag)
	{
	}

	internal static unsafe void NoOpFz(EmptyTagB* tag)
	{
	}

	/// <summary>
	/// The buffer's first word holds the block address, and zero means nothing was allocated, so
	/// only a nonzero address reaches DeallocateBlock. FreeGdBuffer applies the same rule with
	/// DeallocatePointerArray.
	/// </summary>
	internal static unsafe void FreeGcBuffer(WideCharBuffer* buffer)
	{
		ulong num = (ulong)(*(long*)buffer);
		if (num != 0)
		{
			DeallocateBlock(num);
		}
	}

	internal static unsafe void FreeGdBuffer(PointerBuffer* buffer)
	{
		ulong num = (ulong)(*(long*)buffer);
		if (num != 0)
		{
			DeallocatePointerArray(num);
		}
	}

	/// <summary>
	/// The vector's first word is both the start passed to DestroyRangeEntries and the block
	/// deleted afterwards. The entries are destroyed first because the memory cannot be read once
	/// delete has released the 24-byte block.
	/// </summary>
	internal static unsafe void DestroyCbBuffer(RangeEntryVector* vector)
	{
		DestroyRangeEntries((RangeEntryAllocator*)vector, *(long*)vector);
		delete((void*)(*(long*)vector), 24uL);
	}

	internal static unsafe void NoOpGp(boost.EmptyPolicy* policy)
	{
	}

	internal static unsafe void NoOpGaBxty(WideStringValueA._Bxty* value)
	{
	}

	internal static unsafe ushort* AllocUshortArray(WideCharAllocator* allocator, ulong _Count)
	{
		// This limit is ulong.MaxValue divided by 2 and rounded down, the largest count whose
		// doubled size still fits in 64 bits.
		if (_Count > 9223372036854775807uL)
		{
			ThrowBadAlloc();
		}
		ulong num = _Count * 2;
		void* result;
		if (num >= 4096)
		{
			result = AllocateAlignedBlock(num);
		}
		else if (num != 0)
		{
			result = @new(num);
		}
		else
		{
			result = null;
		}
		return (ushort*)result;
	}

	/// <summary>
	/// Reports the same count limit that AllocUshortArray checks, whatever traits points to.
	/// </summary>
	internal static unsafe ulong GetMaxCapacity(WideCharAllocatorTraits* traits)
	{
		return 9223372036854775807uL;
	}

	internal static unsafe void NoOpGbBxty(WideStringValueB._Bxty* value)
	{
	}

	internal static unsafe void NoOpFrameRange(FrameWndRange* range, CFrameWnd** _First, CFrameWnd** _Last)
	{
	}

	internal static unsafe CFrameWnd** AllocFrameWndPointerArray(FrameWndPointerAllocator* allocator, ulong _Count)
	{
		if (_Count > 2305843009213693951uL)
		{
			ThrowBadAlloc();
		}
		ulong num = _Count * 8;
		void* result;
		if (num >= 4096)
		{
			result = AllocateAlignedBlock(num);
		}
		else if (num != 0)
		{
			result = @new(num);
		}
		else
		{
			result = null;
		}
		return (CFrameWnd**)result;
	}

	internal static unsafe RangeEntry* AllocGuArray(RangeEntryAllocator* allocator, ulong _Count)
	{
		if (_Count > 768614336404564650uL)
		{
			ThrowBadAlloc();
		}
		ulong num = _Count * 24;
		void* result;
		if (num >= 4096)
		{
			result = AllocateAlignedBlock(num);
		}
		else if (num != 0)
		{
			result = @new(num);
		}
		else
		{
			result = null;
		}
		return (RangeEntry*)result;
	}

	internal static unsafe LargeEntry* AllocDiArray(LargeEntryAllocator* allocator, ulong _Count)
	{
		if (_Count > 461168601842738790uL)
		{
			ThrowBadAlloc();
		}
		ulong num = _Count * 40;
		void* result;
		if (num >= 4096)
		{
			result = AllocateAlignedBlock(num);
		}
		else if (num != 0)
		{
			result = @new(num);
		}
		else
		{
			result = null;
		}
		return (LargeEntry*)result;
	}

	internal static unsafe StringRef* AllocCaArray(StringRefAllocator* allocator, ulong _Count)
	{
		if (_Count > 576460752303423487uL)
		{
			ThrowBadAlloc();
		}
		ulong num = _Count * 32;
		void* result;
		if (num >= 4096)
		{
			result = AllocateAlignedBlock(num);
		}
		else if (num != 0)
		{
			result = @new(num);
		}
		else
		{
			result = null;
		}
		return (StringRef*)result;
	}

	/// <summary>
	/// Returns a fixed constant that does not depend on stringRef.
	/// </summary>
	internal static unsafe ulong GetMaxCaCount(StringRef* stringRef)
	{
		return 9223372036854775806uL;
	}

	/// <summary>
	/// Both the owner and the view are reinterpreted as SharedBuffer, so either one is released
	/// through ReleaseSharedBuffer.
	/// </summary>
	internal static unsafe void ReleaseHoBuffer(SharedBufferOwner* owner)
	{
		ReleaseSharedBuffer((SharedBuffer*)owner);
	}

	internal static unsafe void ReleaseHtBuffer(SharedBufferView* view)
	{
		ReleaseSharedBuffer((SharedBuffer*)view);
	}

	internal static unsafe CompositeEntry* AllocFuArray(CompositeEntryAllocator* allocator, ulong _Count)
	{
		if (_Count > 384307168202282325uL)
		{
			ThrowBadAlloc();
		}
		ulong num = _Count * 48;
		void* result;
		if (num >= 4096)
		{
			result = AllocateAlignedBlock(num);
		}
		else if (num != 0)
		{
			result = @new(num);
		}
		else
		{
			result = null;
		}
		return (CompositeEntry*)result;
	}

	internal static void NoOpVoid()
	{
	}

	/// <summary>
	/// VariantClear releases what the VARIANT owns, such as a string, interface reference or array,
	/// and leaves it empty. The _variant_t must begin with a tagVARIANT for this cast to hold.
	/// </summary>
	internal static unsafe void ClearVariant(_variant_t* variant)
	{
		VariantClear((tagVARIANT*)variant);
	}

	/// <summary>
	/// The record is reinterpreted as an AuxToolBarHandle and freed through FreeAuxToolBarHandle,
	/// so its first word must be a GCHandle.
	/// </summary>
	internal static unsafe void ReleaseLrHandle(RangeRecord* record)
	{
		FreeAuxToolBarHandle((AuxToolBarHandle*)record);
	}

	internal static unsafe AuxToolBarModelImpl* CreateAuxToolBarModelImpl(GuiElements.ApplicationModels.AuxiliaryToolBarModel auxToolBar)
	{
		AuxToolBarModelImpl* ptr = (AuxToolBarModelImpl*)@new(40uL);
		bool flag = false;
		try
		{
			AuxToolBarModelImpl* result = (ptr != null) ? ConstructAuxToolBarModelImpl(ptr, auxToolBar, 1) : null;
			flag = true;
			return result;
		}
		finally
		{
			if (!flag)
			{
				delete(ptr, 40uL);
			}
		}
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal static unsafe void FreeAuxToolBarHandle(AuxToolBarHandle* handle)
	{
		GCHandle.FromIntPtr(new System.IntPtr(*(long*)handle)).Free();
		*(long*)handle = 0L;
	}

	[SecuritySafeCritical]
	internal static unsafe GuiElements.ApplicationModels.AuxiliaryToolBarModel GetAuxToolBarModel(AuxToolBarHandle* handle)
	{
		return (GuiElements.ApplicationModels.AuxiliaryToolBarModel)System.Runtime.InteropServices.GCHandle.FromIntPtr(new System.IntPtr(*(long*)handle)).Target;
	}

	/// <summary>
	/// Here a null model returns null before any memory is allocated. Otherwise it follows the same
	/// allocate, construct and delete-on-throw steps with 40 bytes.
	/// </summary>
	internal static unsafe ComplexBasementModelImpl* CreateComplexBasementModelImpl(GuiElements.ApplicationModels.ComplexBasementModel model)
	{
		if (model == null)
		{
			return null;
		}
		ComplexBasementModelImpl* ptr = (ComplexBasementModelImpl*)@new(40uL);
		bool flag = false;
		try
		{
			ComplexBasementModelImpl* result = (ptr != null) ? ConstructComplexBasementModelImpl(ptr, model, 1) : null;
			flag = true;
			return result;
		}
		finally
		{
			if (!flag)
			{
				delete(ptr, 40uL);
			}
		}
	}

	/// <summary>
	/// The pointer is reinterpreted as a ComplexBasementHandle, and the GCHandle in its first word
	/// is freed and zeroed.
	/// </summary>
	internal static unsafe void ReleaseBasementHandle(LineWidth* handle)
	{
		FreeComplexBasementHandle((ComplexBasementHandle*)handle);
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal static unsafe void FreeComplexBasementHandle(ComplexBasementHandle* handle)
	{
		GCHandle.FromIntPtr(new System.IntPtr(*(long*)handle)).Free();
		*(long*)handle = 0L;
	}

	[SecuritySafeCritical]
	internal static unsafe GuiElements.ApplicationModels.BaseTreeModel GetBaseTreeModel(BaseTreeHandle* handle)
	{
		return (GuiElements.ApplicationModels.BaseTreeModel)System.Runtime.InteropServices.GCHandle.FromIntPtr(new System.IntPtr(*(long*)handle)).Target;
	}

	[SecuritySafeCritical]
	internal static unsafe GuiElements.ApplicationModels.GroupsPanelModel GetGroupsPanelModel(GroupsPanelHandle* handle)
	{
		return (GuiElements.ApplicationModels.GroupsPanelModel)System.Runtime.InteropServices.GCHandle.FromIntPtr(new System.IntPtr(*(long*)handle)).Target;
	}

	[SecuritySafeCritical]
	internal static unsafe GuiElements.ApplicationModels.ComplexBasementModel GetComplexBasementModel(ComplexBasementHandle* handle)
	{
		return (GuiElements.ApplicationModels.ComplexBasementModel)System.Runtime.InteropServices.GCHandle.FromIntPtr(new System.IntPtr(*(long*)handle)).Target;
	}

	internal static unsafe void ReleaseComponentHandle(LayerZone* handle)
	{
		FreeComponentGroupsHandle((ComponentGroupsHandle*)handle);
	}

	/// <summary>
	/// Same allocate, construct and delete-on-throw steps with 40 bytes. compGroups is passed to
	/// the constructor without a null check.
	/// </summary>
	internal static unsafe ComponentGroupsPanelModelImpl* CreateComponentGroupsPanelModelImpl(GuiElements.ApplicationModels.ComponentGroupsModel compGroups)
	{
		ComponentGroupsPanelModelImpl* ptr = (ComponentGroupsPanelModelImpl*)@new(40uL);
		bool flag = false;
		try
		{
			ComponentGroupsPanelModelImpl* result = (ptr != null) ? ConstructComponentGroupsPanelModelImpl(ptr, compGroups, 1) : null;
			flag = true;
			return result;
		}
		finally
		{
			if (!flag)
			{
				delete(ptr, 40uL);
			}
		}
	}

	[SecuritySafeCritical]
	internal static unsafe GuiElements.Common.Models.MenuModel GetMenuModelHandle(MenuModelHandle* handle)
	{
		return (GuiElements.Common.Models.MenuModel)System.Runtime.InteropServices.GCHandle.FromIntPtr(new System.IntPtr(*(long*)handle)).Target;
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal static unsafe void FreeComponentGroupsHandle(ComponentGroupsHandle* handle)
	{
		GCHandle.FromIntPtr(new System.IntPtr(*(long*)handle)).Free();
		*(long*)handle = 0L;
	}

	[SecuritySafeCritical]
	internal static unsafe GuiElements.ApplicationModels.ComponentGroupsModel GetComponentGroupsModel(ComponentGroupsHandle* handle)
	{
		return (GuiElements.ApplicationModels.ComponentGroupsModel)System.Runtime.InteropServices.GCHandle.FromIntPtr(new System.IntPtr(*(long*)handle)).Target;
	}

	internal static unsafe void ReleaseContextMenuHandle(MaskFilter* handle)
	{
		FreeContextMenuHandle((ContextMenuHandle*)handle);
	}

	/// <summary>
	/// Same steps as the other wrapper factories, but with a 48-byte block, used for both the
	/// allocation and the delete on failure.
	/// </summary>
	internal static unsafe ContextMenuModelImpl* CreateContextMenuModelImpl(GuiElements.ApplicationModels.ContextMenuModel contextMenu)
	{
		ContextMenuModelImpl* ptr = (ContextMenuModelImpl*)@new(48uL);
		bool flag = false;
		try
		{
			ContextMenuModelImpl* result = (ptr != null) ? ConstructContextMenuModelImpl(ptr, contextMenu, 1) : null;
			flag = true;
			return result;
		}
		finally
		{
			if (!flag)
			{
				delete(ptr, 48uL);
			}
		}
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal static unsafe void FreeContextMenuHandle(ContextMenuHandle* handle)
	{
		GCHandle.FromIntPtr(new System.IntPtr(*(long*)handle)).Free();
		*(long*)handle = 0L;
	}

	[SecuritySafeCritical]
	internal static unsafe GuiElements.ApplicationModels.ContextMenuModel GetContextMenuModel(ContextMenuHandle* handle)
	{
		return (GuiElements.ApplicationModels.ContextMenuModel)System.Runtime.InteropServices.GCHandle.FromIntPtr(new System.IntPtr(*(long*)handle)).Target;
	}

	/// <summary>
	/// Builds a combo box model from stylesProvider, then points its dialog and item-creation
	/// delegates at one StyleContextPanelNativeProvider wrapping that same service. Both callbacks
	/// therefore share one provider, which the model's delegates keep alive. Finally, the native
	/// current style id is converted to its managed form and set on the model.
	/// </summary>
	internal static unsafe GuiElements.Panels.Model.ParameterStyleComboBoxModel BuildComboBox(ControlStyleService* stylesProvider, WsStyleId* current)
	{
		GuiElements.Panels.Model.ParameterStyleComboBoxModel comboBox = CreateStyleComboBoxModel(stylesProvider, 100u);
		StyleContextPanelNativeProvider provider = new StyleContextPanelNativeProvider(stylesProvider);
		comboBox.ShowStyleDialogProvider = new GuiElements.Panels.Model.ShowStyleDialogDelegate(provider.ShowStyleDialog);
		comboBox.CreateStyleItemProvider = new GuiElements.Panels.Model.CreateStyleItemDelegate(provider.CreateContextPanelComboBoxItem);
		comboBox.CurrentStyleId = ConvertStyleId(current);
		return comboBox;
	}

	internal static unsafe void ReleaseContextPanelHandle(MeshHandle* handle)
	{
		FreeContextPanelHandle((ContextPanelHandle*)handle);
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal static unsafe void FreeContextPanelHandle(ContextPanelHandle* handle)
	{
		GCHandle.FromIntPtr(new System.IntPtr(*(long*)handle)).Free();
		*(long*)handle = 0L;
	}

	[SecuritySafeCritical]
	internal static unsafe GuiElements.ApplicationModels.ContextPanelModel GetContextPanelModel(ContextPanelHandle* handle)
	{
		return (GuiElements.ApplicationModels.ContextPanelModel)System.Runtime.InteropServices.GCHandle.FromIntPtr(new System.IntPtr(*(long*)handle)).Target;
	}

	internal static unsafe void ReleaseBaseTreeHandle(DisplayPart* handle)
	{
		FreeBaseTreeHandle((BaseTreeHandle*)handle);
	}

	/// <summary>
	/// The doc-library panel methods from here on cast the panel to TreeModelImpl* and call the
	/// matching tree-model routine. A BaseDocLibraryPanelModelImpl must therefore be usable as a
	/// TreeModelImpl, which CreateTreeModelImpl also relies on.
	/// </summary>
	internal static unsafe void InitializeDocLibraryPanel(BaseDocLibraryPanelModelImpl* panel)
	{
		InitializeTreeModel((TreeModelImpl*)panel);
	}

	internal static unsafe int GetPanelDepth(BaseDocLibraryPanelModelImpl* panel)
	{
		return GetTreeModelDepth((TreeModelImpl*)panel);
	}

	internal static unsafe FeatureTreeType GetFeatureTreeType(BaseDocLibraryPanelModelImpl* panel)
	{
		return GetTreeModelFeatureType((TreeModelImpl*)panel);
	}

	internal static unsafe void RefreshDocLibraryPanel(BaseDocLibraryPanelModelImpl* panel)
	{
		RefreshTreeModel((TreeModelImpl*)panel);
	}

	internal static unsafe void SetPanelHeader(BaseDocLibraryPanelModelImpl* panel, ushort* header)
	{
		SetTreeModelHeader((TreeModelImpl*)panel, header);
	}

	internal static unsafe void SetPanelAvailable(BaseDocLibraryPanelModelImpl* panel, [MarshalAs(UnmanagedType.U1)] bool available)
	{
		SetTreeModelAvailable((TreeModelImpl*)panel, available);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsPanelAvailable(BaseDocLibraryPanelModelImpl* panel)
	{
		return IsTreeModelAvailable((TreeModelImpl*)panel);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsPanelVisible(BaseDocLibraryPanelModelImpl* panel)
	{
		return IsTreeModelVisible((TreeModelImpl*)panel);
	}

	internal static unsafe void SetPanelActive(BaseDocLibraryPanelModelImpl* panel, [MarshalAs(UnmanagedType.U1)] bool active)
	{
		SetTreeModelActive((TreeModelImpl*)panel, active);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsPanelActive(BaseDocLibraryPanelModelImpl* panel)
	{
		return IsTreeModelActive((TreeModelImpl*)panel);
	}

	internal static unsafe void NoOpDocLibraryCa(BaseDocLibraryPanelModelImpl* panel, StringRef* value)
	{
	}

	internal static unsafe void ReleaseDocLibraryHandle(MatrixTransform* handle)
	{
		FreeDocLibraryHandle((DocLibraryHandle*)handle);
	}

	/// <summary>
	/// Allocates 56 bytes for a BaseDocLibraryPanelModelImpl, constructs the panel around model and
	/// returns it as a TreeModelImpl*. If the constructor throws, the 56-byte block is deleted.
	/// </summary>
	internal static unsafe TreeModelImpl* CreateTreeModelImpl(GuiElements.ApplicationModels.BaseTreeModel model)
	{
		BaseDocLibraryPanelModelImpl* ptr = (BaseDocLibraryPanelModelImpl*)@new(56uL);
		bool flag = false;
		try
		{
			BaseDocLibraryPanelModelImpl* result = (ptr != null) ? ConstructDocLibraryPanelModelImpl(ptr, model, 1) : null;
			flag = true;
			return (TreeModelImpl*)result;
		}
		finally
		{
			if (!flag)
			{
				delete(ptr, 56uL);
			}
		}
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal static unsafe void FreeDocLibraryHandle(DocLibraryHandle* handle)
	{
		GCHandle.FromIntPtr(new System.IntPtr(*(long*)handle)).Free();
		*(long*)handle = 0L;
	}

	/// <summary>
	/// Reads the stored handle's target and casts it to ExplorerTreeItemModel; a target of another
	/// type throws on the cast.
	/// </summary>
	[SecuritySafeCritical]
	internal static unsafe GuiElements.DocumentTree.ExplorerTreeItemModel GetExplorerTreeItemModel2(ExplorerTreeItemHandle* handle)
	{
		return (GuiElements.DocumentTree.ExplorerTreeItemModel)System.Runtime.InteropServices.GCHandle.FromIntPtr(new System.IntPtr(*(long*)handle)).Target;
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal static unsafe void FreeBaseTreeHandle(BaseTreeHandle* handle)
	{
		GCHandle.FromIntPtr(new System.IntPtr(*(long*)handle)).Free();
		*(long*)handle = 0L;
	}

	[SecuritySafeCritical]
	internal static unsafe GuiElements.DocumentTree.LibraryComboModel GetLibraryComboModel(DocLibraryHandle* handle)
	{
		return (GuiElements.DocumentTree.LibraryComboModel)System.Runtime.InteropServices.GCHandle.FromIntPtr(new System.IntPtr(*(long*)handle)).Target;
	}

	[SecuritySafeCritical]
	internal static unsafe GuiElements.ApplicationModels.DocumentTypesModel GetDocumentTypesModel(DocumentTypesHandle* handle)
	{
		return (GuiElements.ApplicationModels.DocumentTypesModel)System.Runtime.InteropServices.GCHandle.FromIntPtr(new System.IntPtr(*(long*)handle)).Target;
	}

	internal static unsafe void ReleaseDocPreviewHandle(MoveVector* handle)
	{
		FreeDocPreviewToolbarHandle((DocPreviewToolbarHandle*)handle);
	}

	internal static unsafe DocumentPreviewToolbarModelImpl* CreateDocPreviewToolbarModelImpl(GuiElements.ApplicationModels.DocumentPreviewToolBarModel model)
	{
		DocumentPreviewToolbarModelImpl* ptr = (DocumentPreviewToolbarModelImpl*)@new(40uL);
		bool flag = false;
		try
		{
			DocumentPreviewToolbarModelImpl* result = (ptr != null) ? ConstructDocPreviewToolbarModelImpl(ptr, model, 1) : null;
			flag = true;
			return result;
		}
		finally
		{
			if (!flag)
			{
				delete(ptr, 40uL);
			}
		}
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal static unsafe void FreeDocPreviewToolbarHandle(DocPreviewToolbarHandle* handle)
	{
		GCHandle.FromIntPtr(new System.IntPtr(*(long*)handle)).Free();
		*(long*)handle = 0L;
	}

	[SecuritySafeCritical]
	internal static unsafe GuiElements.ApplicationModels.DocumentPreviewToolBarModel GetDocPreviewToolBarModel(DocPreviewToolbarHandle* handle)
	{
		return (GuiElements.ApplicationModels.DocumentPreviewToolBarModel)System.Runtime.InteropServices.GCHandle.FromIntPtr(new System.IntPtr(*(long*)handle)).Target;
	}

	/// <summary>
	/// Converts the native id to a managed TreeID and cuts that tree from the Forest singleton; the
	/// forest pointer does not choose which forest is used.
	/// </summary>
	internal static unsafe void CutForestTree(ForestImpl* forest, TreeModelId* treeModelId)
	{
		GuiElements.ApplicationModels.TreeID treeId = new GuiElements.ApplicationModels.TreeID(ToManagedTreeId(treeModelId));
		GuiElements.ApplicationModels.Forest.Instance.CutTree(treeId);
	}

	internal static unsafe void ReleaseDocumentsReference(NameAlias* handle)
	{
		FreeDocumentsHandle((DocumentsHandle*)handle);
	}

	internal static unsafe DocumentsModelImpl* CreateDocumentsModelImpl(GuiElements.ApplicationModels.DocumentsModel model)
	{
		DocumentsModelImpl* ptr = (DocumentsModelImpl*)@new(40uL);
		bool flag = false;
		try
		{
			DocumentsModelImpl* result = (ptr != null) ? ConstructDocumentsModelImpl(ptr, model, 1) : null;
			flag = true;
			return result;
		}
		finally
		{
			if (!flag)
			{
				delete(ptr, 40uL);
			}
		}
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal static unsafe void FreeDocumentsHandle(DocumentsHandle* handle)
	{
		GCHandle.FromIntPtr(new System.IntPtr(*(long*)handle)).Free();
		*(long*)handle = 0L;
	}

	[SecuritySafeCritical]
	internal static unsafe GuiElements.ApplicationModels.DocumentsModel GetDocumentsModel(DocumentsHandle* handle)
	{
		return (GuiElements.ApplicationModels.DocumentsModel)System.Runtime.InteropServices.GCHandle.FromIntPtr(new System.IntPtr(*(long*)handle)).Target;
	}

	/// <summary>
	/// The NodeCache pointer is reinterpreted as a LibraryBasementModelHandle and freed, so its
	/// first word must hold that handle.
	/// </summary>
	internal static unsafe void ReleaseDocumentsTreeHandle(NodeCache* handle)
	{
		FreeLibraryBasementModelHandle((LibraryBasementModelHandle*)handle);
	}
}
