/*
 * Connects native structures to managed GUI objects and modal dialogs. Native slots hold the
 * 64-bit value of a GCHandle. The Get and Read methods turn that value back into a handle and cast
 * its target, the Set methods swap the target in place, and the Free methods release the handle
 * and zero the slot. Typed array allocators check the element count against an overflow limit,
 * then choose an aligned path for blocks of 4096 bytes or more, `@new` for smaller ones and null
 * for zero. Other helpers pass container teardown to tidy routines, return fixed attribute tags,
 * and show message dialogs built from native UTF-16 strings, mapping the clicked button onto
 * `DialogResultButton`.
 */
using boost;
using boost.optional_detail;
using dialogs;
using NativeLayouts;
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

internal partial class Module1
{
	/// <summary>
	/// Treats the slot's first 8 bytes as a GCHandle value and casts its target to the weak
	/// reference. A target of another type throws InvalidCastException. The weak reference itself
	/// may already have lost its object, so callers still have to check it.
	/// </summary>
	[SecuritySafeCritical]
	internal static unsafe WeakReference<GuiElements.ApplicationModels.DataContext> GetDataContextReference(DataContextHandleSlot* slot)
	{
		GCHandle gCHandle = (GCHandle)new IntPtr(*(long*)slot);
		return (WeakReference<GuiElements.ApplicationModels.DataContext>)gCHandle.Target;
	}

	/// <summary>
	/// Reads the handle before zeroing the slot, because the zeroed slot no longer identifies it.
	/// After this call the slot must not be passed to a getter until a new handle is stored.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal static unsafe void FreeDataContextHandle(DataContextHandleSlot* slot)
	{
		GCHandle gCHandle = (GCHandle)new IntPtr(*(long*)slot);
		gCHandle.Free();
		*(long*)slot = 0L;
	}

	/// <summary>
	/// Uses the same slot-to-handle read as the other getters, with a strong cast to the model
	/// type.
	/// </summary>
	[SecuritySafeCritical]
	internal static unsafe GuiElements.ApplicationModels.VarTreeModel GetVarTreeModel2(VarTreeHandleSlot* slot)
	{
		GCHandle gCHandle = (GCHandle)new IntPtr(*(long*)slot);
		return (GuiElements.ApplicationModels.VarTreeModel)gCHandle.Target;
	}

	/// <summary>
	/// Repoints an already allocated handle at `value` without allocating or freeing anything. The
	/// handle value in the slot stays the same, so every holder of that value sees the new target.
	/// The slot is returned so calls can chain.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal static unsafe ToolBarTrayHandleSlot* SetToolBarTrayModel(ToolBarTrayHandleSlot* slot, GuiElements.ApplicationModels.ToolBarTrayModel value)
	{
		GCHandle gCHandle = (GCHandle)new IntPtr(*(long*)slot);
		gCHandle.Target = value;
		return slot;
	}

	/// <summary>
	/// Returns raw, uninitialised storage for `_Count` 8-byte elements, or null when `_Count` is
	/// zero.
	/// </summary>
	internal static unsafe BoostBlock01* AllocateDmArray(BoostBlock01Allocator* allocator, ulong _Count)
	{
		// 2305843009213693951 is 2^61−1, the largest count whose product with 8 still fits in 64
		// bits. Larger counts fail here instead of wrapping to a small size.
		if (_Count > 2305843009213693951L)
		{
			ThrowBadArrayLength();
		}
		ulong size = _Count * 8;
		void* memory;
		// The boundary is in bytes, not elements: 512 elements give 4096 bytes and take the
		// aligned path, while 511 give 4088 bytes and go to `@new`.
		if (size >= 4096)
		{
			memory = AllocateAlignedBlock(size);
		}
		else
		{
			// A zero count never calls `@new`, so callers must accept a null array.
			memory = ((size != 0) ? @new(size) : null);
		}
		return (BoostBlock01*)memory;
	}

	/// <summary>
	/// Same limit and size split as `AllocateDmArray`, for an array of 8-byte pointers.
	/// </summary>
	internal static unsafe BoostBlock01** AllocateDmPointerArray(BoostBlock01PointerAllocator* allocator, ulong _Count)
	{
		if (_Count > 2305843009213693951L)
		{
			ThrowBadArrayLength();
		}
		ulong size = _Count * 8;
		void* memory;
		if (size >= 4096)
		{
			memory = AllocateAlignedBlock(size);
		}
		else
		{
			memory = ((size != 0) ? @new(size) : null);
		}
		return (BoostBlock01**)memory;
	}

	internal static unsafe void ResetVarTreeItem(VarTreeItemImpl* item, NativeBlock18* storage)
	{
	}

	/// <summary>
	/// Reinterprets the storage as a handle slot, so its first 8 bytes must hold a live GCHandle
	/// value; the slot is zeroed afterwards.
	/// </summary>
	internal static unsafe void ReleaseVarTreeModelStorage(TokenKind* storage)
	{
		FreeVarTreeModelHandle((VarTreeHandleSlot*)storage);
	}

	/// <summary>
	/// Treats the container's start as the proxy owner, so the teardown orphans iterators and frees
	/// its proxy.
	/// </summary>
	internal static unsafe void DisposeVarTreeModelContainer(VarTreeModelContainer* container)
	{
		DisposeContainerProxy((ContainerProxyOwner*)container);
	}

	/// <summary>
	/// Allocates 48 bytes and constructs the model object in them. A null allocation returns null
	/// without running the constructor.
	/// </summary>
	internal static unsafe VarTreeModelImpl* CreateVarTreeModelImpl(GuiElements.ApplicationModels.VarTreeModel model)
	{
		VarTreeModelImpl* ptr = (VarTreeModelImpl*)@new(48uL);
		bool flag = default(bool);
		VarTreeModelImpl* result;
		try
		{
			if (ptr != null)
			{
				// The flag is set only after the constructor returns, so it marks whether
				// ownership has passed to the caller.
				result = ConstructVarTreeModelImpl(ptr, model, 1);
				flag = true;
				return result;
			}
			result = null;
			flag = true;
			return result;
		}
		finally
		{
			// When the constructor throws, the flag is still false, so the 48 bytes are returned
			// with the same size and the exception continues to the caller.
			if (!flag)
			{
				delete(ptr, 48uL);
			}
		}
	}

	/// <summary>
	/// Iterators are orphaned first, while the proxy they refer to still exists. The owner slot is
	/// then cleared before the 16-byte proxy is deleted, so the owner never points at freed memory.
	/// </summary>
	internal static unsafe void DisposeContainerProxy(ContainerProxyOwner* owner)
	{
		OrphanAllIterators(owner);
		_Container_proxy* proxy = (_Container_proxy*)(*(long*)owner);
		*(long*)owner = 0L;
		delete(proxy, 16uL);
	}

	/// <summary>
	/// Same free-then-zero sequence as the other handle slots; the handle is read before the slot
	/// is cleared.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal static unsafe void FreeVarTreeModelHandle(VarTreeHandleSlot* slot)
	{
		GCHandle gCHandle = (GCHandle)new IntPtr(*(long*)slot);
		gCHandle.Free();
		*(long*)slot = 0L;
	}

	/// <summary>
	/// Same body as `ReadVarTreeItemModelHandle`: both decode the slot and cast the target.
	/// </summary>
	[SecuritySafeCritical]
	internal static unsafe GuiElements.VarTree.VarTreeItemModel GetVarTreeItemModel(VarTreeItemHandleSlot* slot)
	{
		GCHandle gCHandle = (GCHandle)new IntPtr(*(long*)slot);
		return (GuiElements.VarTree.VarTreeItemModel)gCHandle.Target;
	}

	[SecuritySafeCritical]
	internal static unsafe GuiElements.VarTree.VarTreeItemModel ReadVarTreeItemModelHandle(VarTreeItemHandleSlot* slot)
	{
		GCHandle gCHandle = (GCHandle)new IntPtr(*(long*)slot);
		return (GuiElements.VarTree.VarTreeItemModel)gCHandle.Target;
	}

	/// <summary>
	/// Frees the item model's handle and zeroes the slot, leaving it empty for reuse.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal static unsafe void FreeVarTreeItemModelHandle(VarTreeItemHandleSlot* slot)
	{
		GCHandle gCHandle = (GCHandle)new IntPtr(*(long*)slot);
		gCHandle.Free();
		*(long*)slot = 0L;
	}

	/// <summary>
	/// Uses the same 2^61−1 limit and 4096-byte split as the other 8-byte allocators. For example,
	/// 600 pointers need 4800 bytes and are aligned.
	/// </summary>
	internal static unsafe VarTreeItemImpl** AllocateVarTreeItemImplArray(VarTreeItemImplAllocator* allocator, ulong _Count)
	{
		if (_Count > 2305843009213693951L)
		{
			ThrowBadArrayLength();
		}
		ulong size = _Count * 8;
		void* memory;
		if (size >= 4096)
		{
			memory = AllocateAlignedBlock(size);
		}
		else
		{
			memory = ((size != 0) ? @new(size) : null);
		}
		return (VarTreeItemImpl**)memory;
	}

	/// <summary>
	/// Allocates storage for 8-byte pointers to pointer arrays under the same overflow guard and
	/// size split.
	/// </summary>
	internal static unsafe VarTreeItemImpl*** AllocateVarTreeItemImplPointerArray(VarTreeItemImplPointerAllocator* allocator, ulong _Count)
	{
		if (_Count > 2305843009213693951L)
		{
			ThrowBadArrayLength();
		}
		ulong size = _Count * 8;
		void* memory;
		if (size >= 4096)
		{
			memory = AllocateAlignedBlock(size);
		}
		else
		{
			memory = ((size != 0) ? @new(size) : null);
		}
		return (VarTreeItemImpl***)memory;
	}

	internal static unsafe void HandleTestAppCmdUIReason(TestAppCmdUIImpl* cmdUI, StringRef* reason)
	{
	}

	internal static unsafe void SetTestAppCmdUICheck(TestAppCmdUIImpl* cmdUI, int nCheck)
	{
	}

	/// <summary>
	/// The U1 marshalling makes native callers see a one-byte bool. This implementation reports
	/// false whatever `cmdUI` holds.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsTestAppCmdUIEnabled(TestAppCmdUIImpl* cmdUI)
	{
		return false;
	}

	internal static unsafe void SetTestAppCmdUIVisible(TestAppCmdUIImpl* cmdUI, [MarshalAs(UnmanagedType.U1)] bool visible)
	{
	}

	internal static unsafe TEventHandler* GetTestAppCmdUIEventHandler(TestAppCmdUIImpl* cmdUI)
	{
		return null;
	}

	/// <summary>
	/// Returns the same address reinterpreted, so the `CCmdUI` view starts at the first byte of
	/// `cmdUI`.
	/// </summary>
	internal static unsafe CCmdUI* GetTestAppCmdUICmdUI(TestAppCmdUIImpl* cmdUI)
	{
		return (CCmdUI*)cmdUI;
	}

	internal static unsafe void ResetTestAppCmdUI(TestAppCmdUIImpl* cmdUI)
	{
	}

	internal static unsafe long GetTestAppCmdUIState(TestAppCmdUIImpl* cmdUI)
	{
		return 0L;
	}

	internal static unsafe void SetCmdUIText(CmdUIImpl* cmdUI, ushort* lpszText)
	{
	}

	/// <summary>
	/// Same address reinterpretation as `GetTestAppCmdUICmdUI`, here for `CmdUIImpl`.
	/// </summary>
	internal static unsafe CCmdUI* GetCmdUICCmdUI(CmdUIImpl* cmdUI)
	{
		return (CCmdUI*)cmdUI;
	}

	/// <summary>
	/// Decodes the slot's GCHandle and casts its target to the bar events handler.
	/// </summary>
	[SecuritySafeCritical]
	internal static unsafe BarEventsHandler GetBarEventsHandler(BarEventsHandleSlot* slot)
	{
		GCHandle gCHandle = (GCHandle)new IntPtr(*(long*)slot);
		return (BarEventsHandler)gCHandle.Target;
	}

	/// <summary>
	/// Releases the events handler's handle and zeroes the slot.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal static unsafe void FreeBarEventsHandle(BarEventsHandleSlot* slot)
	{
		GCHandle gCHandle = (GCHandle)new IntPtr(*(long*)slot);
		gCHandle.Free();
		*(long*)slot = 0L;
	}

	/// <summary>
	/// Teardown is fully delegated to `TidyNativeStruct01`.
	/// </summary>
	internal static unsafe void DestroyEeContainer(NativeStruct01* container)
	{
		TidyNativeStruct01(container);
	}

	/// <summary>
	/// Casts the handle target to the interface, so any object implementing it is accepted.
	/// </summary>
	[SecuritySafeCritical]
	internal static unsafe GuiElements.Common.IStateAware GetStateAware(StateAwareHandleSlot* slot)
	{
		GCHandle gCHandle = (GCHandle)new IntPtr(*(long*)slot);
		return (GuiElements.Common.IStateAware)gCHandle.Target;
	}

	/// <summary>
	/// Frees the state-aware handle and zeroes the slot.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal static unsafe void FreeStateAwareHandle(StateAwareHandleSlot* slot)
	{
		GCHandle gCHandle = (GCHandle)new IntPtr(*(long*)slot);
		gCHandle.Free();
		*(long*)slot = 0L;
	}

	internal static unsafe void DestroyUnContainer(NativeBlock05* container)
	{
		TidyNativeBlock05(container);
	}

	internal static unsafe void DestroyFbContainer(NativeBlock18* container)
	{
		TidyNativeBlock18(container);
	}

	internal static unsafe void DestroyEaContainer(NativeBlock19* container)
	{
		TidyNativeBlock19(container);
	}

	internal static unsafe void EraseFbRange(NativeBlock18* container, int* _First, int* _Last)
	{
	}

	internal static unsafe void DestroyIsIequalLocale(is_iequal* predicate)
	{
		DestroyLocale((locale*)predicate);
	}

	/// <summary>
	/// Reinterprets the container as `NativeStruct03` before tidying, so both must share the same
	/// leading layout.
	/// </summary>
	internal static unsafe void DestroyUtContainer(NativeStruct02* container)
	{
		TidyNativeStruct03((NativeStruct03*)container);
	}

	internal static unsafe void DestroyHmContainer(NativeStruct04* container)
	{
		// Shares `TidyNativeStruct05` with `DestroyHsContainer` through a pointer
		// reinterpretation.
		TidyNativeStruct05((NativeStruct05*)container);
	}

	internal static unsafe int* AllocateIntArray(IntAllocator* allocator, ulong _Count)
	{
		if (_Count > 4611686018427387903L)
		{
			ThrowBadArrayLength();
		}
		ulong size = _Count * 4;
		void* memory;
		if (size >= 4096)
		{
			memory = AllocateAlignedBlock(size);
		}
		else
		{
			memory = ((size != 0) ? @new(size) : null);
		}
		return (int*)memory;
	}

	internal static unsafe void DestroyHsContainer(NativeStruct06* container)
	{
		TidyNativeStruct05((NativeStruct05*)container);
	}

	internal static unsafe Block48* AllocateFwArray(Block48Allocator* allocator, ulong _Count)
	{
		if (_Count > 384307168202282325L)
		{
			ThrowBadArrayLength();
		}
		ulong size = _Count * 48;
		void* memory;
		if (size >= 4096)
		{
			memory = AllocateAlignedBlock(size);
		}
		else
		{
			memory = ((size != 0) ? @new(size) : null);
		}
		return (Block48*)memory;
	}

	/// <summary>
	/// Each attribute getter ignores its pointer and returns a fixed tag for its type. Callers can
	/// dispatch on the tag without reading the object.
	/// </summary>
	internal static unsafe AttrType GetActivityAttrType(ActivityAttr* attr)
	{
		return AttrType.ACTIVITY;
	}

	internal static unsafe AttrType GetColorAttrType(ColorAttr* attr)
	{
		return AttrType.COLOR;
	}

	internal static unsafe AttrType GetInsertAttrType(InsertAttr* attr)
	{
		return AttrType.INSERT;
	}

	internal static unsafe AttrType GetPrintAttrType(PrintAttr* attr)
	{
		return AttrType.PRINT;
	}

	internal static unsafe AttrType GetVisibilityAttrType(VisibilityAttr* attr)
	{
		return AttrType.VISIBILITY;
	}

	internal static unsafe AttrType GetPageSizeAttrType(PageSizeAttr* attr)
	{
		return AttrType.PAGESIZE;
	}

	internal static unsafe AttrType GetOrientationAttrType(OrientationAttr* attr)
	{
		return AttrType.ORIENTATION;
	}

	internal static unsafe AttrType GetMultipleAttrType(MultipleAttr* attr)
	{
		return AttrType.MULTIPLE;
	}

	internal static unsafe AttrType GetLayerAttrType(LayerAttr* attr)
	{
		return AttrType.LAYER;
	}

	internal static unsafe AttrType GetScaleAttrType(ScaleAttr* attr)
	{
		return AttrType.SCALE;
	}

	internal static unsafe AttrType GetPagesNumberingAttrType(PagesNumberingAttr* attr)
	{
		return AttrType.PAGESNUMBERING;
	}

	internal static unsafe AttrType GetPageCountAttrType(PageCountAttr* attr)
	{
		return AttrType.PAGECOUNT;
	}

	/// <summary>
	/// The holder takes the new pointer before the old one is deleted, so it never refers to freed
	/// memory during the delete. A null old pointer is skipped; a non-null one is freed as 16
	/// bytes.
	/// </summary>
	internal static unsafe void ReplaceTreeItemAttribute(TreeItemAttributePtr* holder, TreeItemAttribute* _Ptr)
	{
		TreeItemAttribute* ptr = (TreeItemAttribute*)(*(long*)holder);
		*(long*)holder = (long)_Ptr;
		if (ptr != null)
		{
			delete(ptr, 16uL);
		}
	}

	/// <summary>
	/// Deletes the 16-byte attribute when present. The holder's value is left as it was.
	/// </summary>
	internal static unsafe void ReleaseTreeItemAttribute(TreeItemAttributePtr* holder)
	{
		ulong address = (ulong)(*(long*)holder);
		if (address != 0L)
		{
			delete((void*)address, 16uL);
		}
	}

	internal static unsafe void DestroyLnContainer(NativeStruct07* container)
	{
		TidyNativeStruct07(container);
	}

	internal static unsafe void ResetRangeDetailVa(RangeDetailItem*** range)
	{
	}

	internal static unsafe BoostBlock02* AllocateEsArray(BoostBlock02Allocator* allocator, ulong _Count)
	{
		if (_Count > 2305843009213693951L)
		{
			ThrowBadArrayLength();
		}
		ulong size = _Count * 8;
		void* memory;
		if (size >= 4096)
		{
			memory = AllocateAlignedBlock(size);
		}
		else
		{
			memory = ((size != 0) ? @new(size) : null);
		}
		return (BoostBlock02*)memory;
	}

	/// <summary>
	/// Fetches the ctype facet from the predicate's locale for each character, passes both through
	/// the facet's `cftx`, and compares the results. Only the two dereferenced characters are read,
	/// not whole strings.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsCharEqualIgnoreCase(is_iequal* predicate, ushort* Arg1, ushort* Arg2)
	{
		CtypeFacet* facet = GetCtypeFacet((locale*)predicate);
		ushort first = cftx(facet, *Arg1);
		CtypeFacet* secondFacet;
		ushort second = cftx(secondFacet = GetCtypeFacet((locale*)predicate), *Arg2);
		return first == second;
	}

	internal static unsafe void DestroyVcContainer(NativeBlock02* container)
	{
		TidyNativeBlock02(container);
	}

	/// <summary>
	/// Uses the same guard as the other 8-byte allocators; a zero count returns null.
	/// </summary>
	internal static unsafe BoostBlock03* AllocateDqArray(BoostBlock03Allocator* allocator, ulong _Count)
	{
		if (_Count > 2305843009213693951L)
		{
			ThrowBadArrayLength();
		}
		ulong size = _Count * 8;
		void* memory;
		if (size >= 4096)
		{
			memory = AllocateAlignedBlock(size);
		}
		else
		{
			memory = ((size != 0) ? @new(size) : null);
		}
		return (BoostBlock03*)memory;
	}

	/// <summary>
	/// The first byte is the engaged flag. The stored value is destroyed only when that byte is
	/// non-zero, so an empty optional is left alone.
	/// </summary>
	internal static unsafe void DisposeOptionalValue(OptionalValue* optional)
	{
		if (*(sbyte*)optional != 0)
		{
			DestroyOptionalStorage((OptionalStorage*)optional);
		}
	}

	/// <summary>
	/// Decodes the slot and returns the context menu that its handle targets.
	/// </summary>
	[SecuritySafeCritical]
	internal static unsafe GuiElements.UIControls.Popups.FreeContextMenu GetFreeContextMenu(FreeContextMenuHandleSlot* slot)
	{
		GCHandle gCHandle = (GCHandle)new IntPtr(*(long*)slot);
		return (GuiElements.UIControls.Popups.FreeContextMenu)gCHandle.Target;
	}

	/// <summary>
	/// Swaps the target of the existing handle in place and returns the same slot. The slot must
	/// already hold an allocated handle.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal static unsafe FreeContextMenuHandleSlot* SetFreeContextMenu(FreeContextMenuHandleSlot* slot, GuiElements.UIControls.Popups.FreeContextMenu value)
	{
		GCHandle gCHandle = (GCHandle)new IntPtr(*(long*)slot);
		gCHandle.Target = value;
		return slot;
	}

	/// <summary>
	/// Frees the context menu's handle and zeroes the slot.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal static unsafe void FreeFreeContextMenuHandle(FreeContextMenuHandleSlot* slot)
	{
		GCHandle gCHandle = (GCHandle)new IntPtr(*(long*)slot);
		gCHandle.Free();
		*(long*)slot = 0L;
	}

	/// <summary>
	/// Starts from `IDCANCEL`, so any button value not matched below maps to cancel.
	/// </summary>
	internal static DialogResultButton Convert(GuiElements.Dialogs.BaseDialogControls.Buttons dlgRes)
	{
		DialogResultButton result = DialogResultButton.IDCANCEL;
		switch (dlgRes)
		{
		case GuiElements.Dialogs.BaseDialogControls.Buttons.No:
			result = DialogResultButton.IDNO;
			break;
		case GuiElements.Dialogs.BaseDialogControls.Buttons.Cancel:
			result = DialogResultButton.IDCANCEL;
			break;
		// The default branch catches `LayerSpecific` as well as every unlisted value. Only
		// `LayerSpecific` changes the result; the rest keep `IDCANCEL`.
		default:
			if (dlgRes == GuiElements.Dialogs.BaseDialogControls.Buttons.LayerSpecific)
			{
				result = DialogResultButton.LayerSpecific;
			}
			break;
		case GuiElements.Dialogs.BaseDialogControls.Buttons.Yes:
			result = DialogResultButton.IDYES;
			break;
		}
		return result;
	}

	/// <summary>
	/// Copies each native null-terminated UTF-16 string into a managed string, then shows the
	/// warning dialog owned by `parent`.
	/// </summary>
	internal static unsafe DialogResultButton ShowWarningDialog(DialogsPresenterImpl* presenter, ushort* caption, ushort* message, ushort* explanation, ushort* positiveButton, ushort* negativeButton, ushort* cancelButton, int helpId, HWND__* parent)
	{
		DialogResultButton result = DialogResultButton.IDCANCEL;
		// The managed strings are copies, so the native buffers are not referenced after this
		// line.
		GuiElements.Dialogs.Messages.MessageDialogWarning messageDialogWarning = new GuiElements.Dialogs.Messages.MessageDialogWarning(new string((char*)caption), new string((char*)message), new string((char*)explanation), new string((char*)positiveButton), new string((char*)negativeButton), new string((char*)cancelButton), helpId);
		if (messageDialogWarning != null)
		{
			// The native window handle is passed as an `IntPtr` to set the dialog's owner.
			IntPtr parent2 = (IntPtr)(void*)parent;
			// Uses the same mapping as `Convert`: Yes, No, Cancel and LayerSpecific map to their
			// codes, and anything else leaves `IDCANCEL`.
			switch (messageDialogWarning.ShowDialog(parent2))
			{
			case GuiElements.Dialogs.BaseDialogControls.Buttons.Yes:
				result = DialogResultButton.IDYES;
				break;
			case GuiElements.Dialogs.BaseDialogControls.Buttons.No:
				result = DialogResultButton.IDNO;
				break;
			case GuiElements.Dialogs.BaseDialogControls.Buttons.Cancel:
				result = DialogResultButton.IDCANCEL;
				break;
			case GuiElements.Dialogs.BaseDialogControls.Buttons.LayerSpecific:
				result = DialogResultButton.LayerSpecific;
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// Works like `ShowWarningDialog` with no explanation text: the same marshalling, owner
	/// handling and result mapping.
	/// </summary>
	internal static unsafe DialogResultButton ShowErrorDialog(DialogsPresenterImpl* presenter, ushort* caption, ushort* message, ushort* positiveButton, ushort* negativeButton, ushort* cancelButton, int helpId, HWND__* parent)
	{
		DialogResultButton result = DialogResultButton.IDCANCEL;
		GuiElements.Dialogs.Messages.MessageDialogError messageDialogError = new GuiElements.Dialogs.Messages.MessageDialogError(new string((char*)caption), new string((char*)message), new string((char*)positiveButton), new string((char*)negativeButton), new string((char*)cancelButton), helpId);
		if (messageDialogError != null)
		{
			IntPtr parent2 = (IntPtr)(void*)parent;
			switch (messageDialogError.ShowDialog(parent2))
			{
			case GuiElements.Dialogs.BaseDialogControls.Buttons.Yes:
				result = DialogResultButton.IDYES;
				break;
			case GuiElements.Dialogs.BaseDialogControls.Buttons.No:
				result = DialogResultButton.IDNO;
				break;
			case GuiElements.Dialogs.BaseDialogControls.Buttons.Cancel:
				result = DialogResultButton.IDCANCEL;
				break;
			case GuiElements.Dialogs.BaseDialogControls.Buttons.LayerSpecific:
				result = DialogResultButton.LayerSpecific;
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// Builds a confirmation dialog from the same five texts and help id, and maps its result as
	/// the other dialogs do.
	/// </summary>
	internal static unsafe DialogResultButton ShowConfirmationDialog(DialogsPresenterImpl* presenter, ushort* caption, ushort* message, ushort* positiveButton, ushort* negativeButton, ushort* cancelButton, int helpId, HWND__* parent)
	{
		DialogResultButton result = DialogResultButton.IDCANCEL;
		GuiElements.Dialogs.Messages.MessageDialogConfirmation messageDialogConfirmation = new GuiElements.Dialogs.Messages.MessageDialogConfirmation(new string((char*)caption), new string((char*)message), new string((char*)positiveButton), new string((char*)negativeButton), new string((char*)cancelButton), helpId);
		if (messageDialogConfirmation != null)
		{
			IntPtr parent2 = (IntPtr)(void*)parent;
			switch (messageDialogConfirmation.ShowDialog(parent2))
			{
			case GuiElements.Dialogs.BaseDialogControls.Buttons.Yes:
				result = DialogResultButton.IDYES;
				break;
			case GuiElements.Dialogs.BaseDialogControls.Buttons.No:
				result = DialogResultButton.IDNO;
				break;
			case GuiElements.Dialogs.BaseDialogControls.Buttons.Cancel:
				result = DialogResultButton.IDCANCEL;
				break;
			case GuiElements.Dialogs.BaseDialogControls.Buttons.LayerSpecific:
				result = DialogResultButton.LayerSpecific;
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// Passes the cancel, read-more button and read-more texts to the dialog. The result is mapped
	/// with the same four-way switch, defaulting to `IDCANCEL`.
	/// </summary>
	internal static unsafe DialogResultButton ShowReadMoreCancelDialog(DialogsPresenterImpl* presenter, ushort* caption, ushort* message, ushort* explanation, ushort* cancelButton, ushort* readMoreButton, ushort* readMoreText, int helpId, HWND__* parent)
	{
		DialogResultButton result = DialogResultButton.IDCANCEL;
		GuiElements.Dialogs.Messages.MessageDialogReadMoreCancel messageDialogReadMoreCancel = new GuiElements.Dialogs.Messages.MessageDialogReadMoreCancel(new string((char*)caption), new string((char*)message), new string((char*)explanation), new string((char*)cancelButton), new string((char*)readMoreButton), new string((char*)readMoreText), helpId);
		if (messageDialogReadMoreCancel != null)
		{
			IntPtr parent2 = (IntPtr)(void*)parent;
			switch (messageDialogReadMoreCancel.ShowDialog(parent2))
			{
			case GuiElements.Dialogs.BaseDialogControls.Buttons.Yes:
				result = DialogResultButton.IDYES;
				break;
			case GuiElements.Dialogs.BaseDialogControls.Buttons.No:
				result = DialogResultButton.IDNO;
				break;
			case GuiElements.Dialogs.BaseDialogControls.Buttons.Cancel:
				result = DialogResultButton.IDCANCEL;
				break;
			case GuiElements.Dialogs.BaseDialogControls.Buttons.LayerSpecific:
				result = DialogResultButton.LayerSpecific;
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// Wraps the missing-document content in a `DialogBuilder`. The caption and button labels come
	/// from `MsgGet` message ids, not from the caller.
	/// </summary>
	internal static unsafe DialogResultButton ShowRecentMissingDialog(DialogsPresenterImpl* presenter, ushort* DocName, int helpId, HWND__* parent)
	{
		DialogResultButton result = DialogResultButton.IDCANCEL;
		GuiElements.Dialogs.CustomDialogs.RecentMissingDlg recentMissingDlg = new GuiElements.Dialogs.CustomDialogs.RecentMissingDlg(new string((char*)DocName));
		if (recentMissingDlg != null)
		{
			GuiElements.Dialogs.DialogBuilder dialogBuilder = new GuiElements.Dialogs.DialogBuilder();
			dialogBuilder.SetContent(recentMissingDlg);
			// The builder must be configured before `ShowDialog`, because the caption, buttons and
			// help id are read from it then.
			dialogBuilder.SetCaption(MsgGet(1202u), true);
			dialogBuilder.SetPositiveButton(MsgGet(1521u), isDefault: false);
			dialogBuilder.SetCancelButton(MsgGet(1503u), false, true);
			dialogBuilder.SetHelpButton(helpId);
			IntPtr parent2 = (IntPtr)(void*)parent;
			// A result outside the four cases leaves `IDCANCEL`, as in the other dialog helpers.
			switch (dialogBuilder.ShowDialog(parent2))
			{
			case GuiElements.Dialogs.BaseDialogControls.Buttons.Yes:
				result = DialogResultButton.IDYES;
				break;
			case GuiElements.Dialogs.BaseDialogControls.Buttons.No:
				result = DialogResultButton.IDNO;
				break;
			case GuiElements.Dialogs.BaseDialogControls.Buttons.Cancel:
				result = DialogResultButton.IDCANCEL;
				break;
			case GuiElements.Dialogs.BaseDialogControls.Buttons.LayerSpecific:
				result = DialogResultButton.LayerSpecific;
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// Frees the builder's handle and zeroes the slot.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal static unsafe void FreeDialogBuilderHandle(DialogBuilderHandleSlot* slot)
	{
		GCHandle gCHandle = (GCHandle)new IntPtr(*(long*)slot);
		gCHandle.Free();
		*(long*)slot = 0L;
	}

	/// <summary>
	/// Allocates a fresh GCHandle to the same target instead of copying the handle value. Each slot
	/// then owns its own handle and can be freed on its own.
	/// </summary>
	[SpecialName]
	internal static unsafe DialogBuilderHandleSlot* CopyDialogBuilderHandle(DialogBuilderHandleSlot* slot, DialogBuilderHandleSlot* source)
	{
		GCHandle gCHandle = (GCHandle)new IntPtr(*(long*)source);
		// Whatever handle `slot` held before is overwritten without being freed.
		IntPtr value = (IntPtr)GCHandle.Alloc(gCHandle.Target);
		*(long*)slot = (long)value.ToPointer();
		return slot;
	}

	/// <summary>
	/// Both `Ng` and `Zd` teardown end in `TidyNativeStruct09`; this one reinterprets its container
	/// first.
	/// </summary>
	internal static unsafe void DestroyNgContainer(NativeStruct08* container)
	{
		TidyNativeStruct09((NativeStruct09*)container);
	}

	internal static unsafe void DestroyZdContainer(NativeStruct09* container)
	{
		TidyNativeStruct09(container);
	}

	/// <summary>
	/// Casts the handle target to the callback handler type.
	/// </summary>
	[SecuritySafeCritical]
	internal static unsafe DialogCallbackHandler GetDialogViTarget(DialogCallbackHandleSlot* slot)
	{
		GCHandle gCHandle = (GCHandle)new IntPtr(*(long*)slot);
		return (DialogCallbackHandler)gCHandle.Target;
	}

	/// <summary>
	/// Frees the callback handle and zeroes the slot.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal static unsafe void FreeDialogViHandle(DialogCallbackHandleSlot* slot)
	{
		GCHandle gCHandle = (GCHandle)new IntPtr(*(long*)slot);
		gCHandle.Free();
		*(long*)slot = 0L;
	}

	/// <summary>
	/// Casts the handle target to the generic events handler type.
	/// </summary>
	[SecuritySafeCritical]
	internal static unsafe GenericDialogEventsHandler GetDialogVjTarget(DialogEventsHandleSlot* slot)
	{
		GCHandle gCHandle = (GCHandle)new IntPtr(*(long*)slot);
		return (GenericDialogEventsHandler)gCHandle.Target;
	}

	/// <summary>
	/// Frees the events handle and zeroes the slot.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal static unsafe void FreeDialogVjHandle(DialogEventsHandleSlot* slot)
	{
		GCHandle gCHandle = (GCHandle)new IntPtr(*(long*)slot);
		gCHandle.Free();
		*(long*)slot = 0L;
	}

	/// <summary>
	/// Same body as `ReadInsertComponentDlgHandle`.
	/// </summary>
	[SecuritySafeCritical]
	internal static unsafe GuiElements.Dialogs.CustomDialogs.InsertComponentDlg GetInsertComponentDlg(InsertComponentDlgHandleSlot* slot)
	{
		GCHandle gCHandle = (GCHandle)new IntPtr(*(long*)slot);
		return (GuiElements.Dialogs.CustomDialogs.InsertComponentDlg)gCHandle.Target;
	}

	/// <summary>
	/// Frees the insert-component handle and zeroes the slot.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal static unsafe void FreeInsertComponentDlgHandle(InsertComponentDlgHandleSlot* slot)
	{
		GCHandle gCHandle = (GCHandle)new IntPtr(*(long*)slot);
		gCHandle.Free();
		*(long*)slot = 0L;
	}

	/// <summary>
	/// Decodes the slot's handle and returns its delegate handler.
	/// </summary>
	[SecuritySafeCritical]
	internal static unsafe Delegates.DelegateHandler GetDelegateHandler(NewHandleSlot* slot)
	{
		GCHandle gCHandle = (GCHandle)new IntPtr(*(long*)slot);
		return (Delegates.DelegateHandler)gCHandle.Target;
	}

	[SecuritySafeCritical]
	internal static unsafe Delegates.DelegateHandler ReadDelegateHandlerHandle(NewHandleSlot* slot)
	{
		GCHandle gCHandle = (GCHandle)new IntPtr(*(long*)slot);
		return (Delegates.DelegateHandler)gCHandle.Target;
	}

	/// <summary>
	/// Frees the delegate handler's handle and zeroes the slot.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal static unsafe void FreeDelegateHandlerHandle(NewHandleSlot* slot)
	{
		GCHandle gCHandle = (GCHandle)new IntPtr(*(long*)slot);
		gCHandle.Free();
		*(long*)slot = 0L;
	}

	/// <summary>
	/// Returns the builder targeted by the slot's handle. A slot filled by
	/// `CopyDialogBuilderHandle` yields the same builder as its source.
	/// </summary>
	[SecuritySafeCritical]
	internal static unsafe GuiElements.Dialogs.DialogBuilder GetDialogBuilder(DialogBuilderHandleSlot* slot)
	{
		GCHandle gCHandle = (GCHandle)new IntPtr(*(long*)slot);
		return (GuiElements.Dialogs.DialogBuilder)gCHandle.Target;
	}

	internal static unsafe void EraseFoRange(NativeBlock22* container, uint* _First, uint* _Last)
	{
	}

	[SecuritySafeCritical]
	internal static unsafe GuiElements.Dialogs.CustomDialogs.InsertComponentDlg ReadInsertComponentDlgHandle(InsertComponentDlgHandleSlot* slot)
	{
		GCHandle gCHandle = (GCHandle)new IntPtr(*(long*)slot);
		return (GuiElements.Dialogs.CustomDialogs.InsertComponentDlg)gCHandle.Target;
	}

	/// <summary>
	/// Same 4-byte limit as `AllocateIntArray`: 1024 elements reach the 4096-byte aligned path.
	/// </summary>
	internal static unsafe uint* AllocateUintArray(UintAllocator* allocator, ulong _Count)
	{
		if (_Count > 4611686018427387903L)
		{
			ThrowBadArrayLength();
		}
		ulong size = _Count * 4;
		void* memory;
		if (size >= 4096)
		{
			memory = AllocateAlignedBlock(size);
		}
		else
		{
			memory = ((size != 0) ? @new(size) : null);
		}
		return (uint*)memory;
	}

	/// <summary>
	/// The storage's first 8 bytes hold a block pointer. The block is tidied only when that pointer
	/// is non-zero, and the storage itself is not freed.
	/// </summary>
	internal static unsafe void ReleaseHlStorage(NativeStruct10* storage)
	{
		ulong address = (ulong)(*(long*)storage);
		if (address != 0L)
		{
			TidyNativeBlock18((NativeBlock18*)address);
		}
	}

	/// <summary>
	/// Frees the 40-byte container only when `_Dealloc` is true; otherwise nothing is released.
	/// </summary>
	internal static unsafe void DestroyAabContainer(NativeStruct11* container, [MarshalAs(UnmanagedType.U1)] bool _Dealloc)
	{
		if (_Dealloc)
		{
			delete(container, 40uL);
		}
	}

	/// <summary>
	/// Same rule as `DestroyAabContainer`: 40 bytes are freed only when `_Dealloc` is set.
	/// </summary>
	internal static unsafe void DestroyAacContainer(NativeStruct12* container, [MarshalAs(UnmanagedType.U1)] bool _Dealloc)
	{
		if (_Dealloc)
		{
			delete(container, 40uL);
		}
	}

	/// <summary>
	/// Same body as `ReadAboutDlgHandle`; both decode the slot and cast the target.
	/// </summary>
	[SecuritySafeCritical]
	internal static unsafe GuiElements.Dialogs.CustomDialogs.AboutDlg GetAboutDlg(AboutDlgHandleSlot* slot)
	{
		GCHandle gCHandle = (GCHandle)new IntPtr(*(long*)slot);
		return (GuiElements.Dialogs.CustomDialogs.AboutDlg)gCHandle.Target;
	}

	[SecuritySafeCritical]
	internal static unsafe GuiElements.Dialogs.CustomDialogs.AboutDlg ReadAboutDlgHandle(AboutDlgHandleSlot* slot)
	{
		GCHandle gCHandle = (GCHandle)new IntPtr(*(long*)slot);
		return (GuiElements.Dialogs.CustomDialogs.AboutDlg)gCHandle.Target;
	}

	/// <summary>
	/// Frees the about dialog's handle and zeroes the slot.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal static unsafe void FreeAboutDlgHandle(AboutDlgHandleSlot* slot)
	{
		GCHandle gCHandle = (GCHandle)new IntPtr(*(long*)slot);
		gCHandle.Free();
		*(long*)slot = 0L;
	}

	/// <summary>
	/// Returns null for any dialog and parent.
	/// </summary>
	internal static unsafe HWND__* GetAddSpecificationDlgParent(AddSpecificationObjectDlgWPF* dialog, HWND__* parent)
	{
		return null;
	}

	/// <summary>
	/// Decodes the generic handle slot and casts its target to the content dialog; another type
	/// throws InvalidCastException.
	/// </summary>
	[SecuritySafeCritical]
	internal static unsafe GuiElements.Dialogs.CustomDialogs.ContentDlg GetContentDlg(GcHandleSlot* slot)
	{
		GCHandle gCHandle = (GCHandle)new IntPtr(*(long*)slot);
		return (GuiElements.Dialogs.CustomDialogs.ContentDlg)gCHandle.Target;
	}

	[SecuritySafeCritical]
	internal static unsafe GuiElements.Dialogs.CustomDialogs.ContentDlg ReadContentDlgHandle(GcHandleSlot* slot)
	{
		GCHandle gCHandle = (GCHandle)new IntPtr(*(long*)slot);
		return (GuiElements.Dialogs.CustomDialogs.ContentDlg)gCHandle.Target;
	}
}
