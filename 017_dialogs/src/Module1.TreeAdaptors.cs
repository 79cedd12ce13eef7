/*
 * Bridges native structs and managed GUI models through static adaptors. Factory functions
 * allocate fixed-size native blocks and build each Impl around a managed model, freeing the block
 * again if construction throws. Root structs keep a GCHandle in their first 8 bytes: the Get
 * functions turn it back into the managed model, and the Free functions release it and zero the
 * slot, so a model must be read before its root is freed. Typed array allocators check the element
 * count for overflow and then choose between @new and AllocateLargeBlock by byte size. Many
 * per-type tree item, tree model and context calls just cast the pointer to a base type and
 * forward. Smaller helpers tear down containers, mix integers into a hash seed, map document mode
 * bits to interface flags, and replace or clear an owned panel-keeper pointer.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security;
using GuiElements.ApplicationModels;
using GuiElements.Common;
using GuiElements.DocumentTree;
using GuiElements.ToolBarTray.Model;
using NativeLayouts;

internal partial class Module1
{
    internal static unsafe QuickPanelModelImpl* NewQuickPanelModelImpl(QuickPanelModel quickPanel)
    {
        QuickPanelModelImpl* ptr = (QuickPanelModelImpl*)@new(32uL);
        QuickPanelModelImpl* result;
        bool flag = false;
        try
        {
            if (ptr != null)
            {
                result = ConstructQuickPanelModelImpl(ptr, quickPanel, 1);
                flag = true;
            }
            else
            {
                result = null;
                flag = true;
            }
        }
        finally
        {
            if (!flag)
            {
                // Runs only when construction threw. The block is returned with the size it was
                // allocated with, and the exception keeps propagating after the finally block.
                delete(ptr, 32uL);
            }
        }
        return result;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void FreeQuickPanelHandle(QuickPanelModelRoot* _This_)
    {
        // The root's first 8 bytes hold the IntPtr form of a GCHandle. Reading them as a long and
        // converting back rebuilds the handle that owns the managed model.
        GCHandle gCHandle = (GCHandle)new IntPtr(*(long*)_This_);
        // Once the handle is freed the model is no longer kept alive through this root. The slot
        // is zeroed next, so a later Get or Free on the same root converts IntPtr.Zero to a
        // GCHandle, and that conversion throws InvalidOperationException.
        gCHandle.Free();
        *(long*)_This_ = 0L;
    }

    [SecuritySafeCritical]
    internal static unsafe QuickPanelModel GetQuickPanelModel(QuickPanelModelRoot* _This_)
    {
        // Reads the same slot that FreeQuickPanelHandle clears, so it is only meaningful before
        // that free. The cast throws InvalidCastException if the handle's target is not a
        // QuickPanelModel.
        GCHandle gCHandle = (GCHandle)new IntPtr(*(long*)_This_);
        return (QuickPanelModel)gCHandle.Target;
    }

    /// <summary>
    /// Reinterprets the RenderNode pointer as a RecentListModelRoot and frees the handle in its
    /// first 8 bytes. The caller's object must therefore begin with that handle slot.
    /// </summary>
    internal static unsafe void ReleaseRecentListModelRef(RenderNode* _This_)
    {
        FreeRecentListHandle((RecentListModelRoot*)_This_);
    }

    internal static unsafe RecentListModelImpl* NewRecentListModelImpl(RecentListModel model)
    {
        RecentListModelImpl* ptr = (RecentListModelImpl*)@new(40uL);
        RecentListModelImpl* result;
        bool flag = false;
        try
        {
            if (ptr != null)
            {
                result = ConstructRecentListModelImpl(ptr, model, 1);
                flag = true;
            }
            else
            {
                result = null;
                flag = true;
            }
        }
        finally
        {
            if (!flag)
            {
                delete(ptr, 40uL);
            }
        }
        return result;
    }

    /// <summary>
    /// Releases the recent-list model's GCHandle and zeroes the slot. After this,
    /// GetRecentListModel on the same root can no longer reach the model.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void FreeRecentListHandle(RecentListModelRoot* _This_)
    {
        GCHandle gCHandle = (GCHandle)new IntPtr(*(long*)_This_);
        gCHandle.Free();
        *(long*)_This_ = 0L;
    }

    [SecuritySafeCritical]
    internal static unsafe RecentListModel GetRecentListModel(RecentListModelRoot* _This_)
    {
        // Resolves the handle stored at the start of the root and casts its target to
        // RecentListModel.
        GCHandle gCHandle = (GCHandle)new IntPtr(*(long*)_This_);
        return (RecentListModel)gCHandle.Target;
    }

    /// <summary>
    /// Treats the ReportPart pointer as an EnumeratingObjectsModelRoot, so its first 8 bytes must
    /// be that root's handle slot.
    /// </summary>
    internal static unsafe void ReleaseEnumeratingObjectsModelRef(ReportPart* _This_)
    {
        FreeEnumeratingObjectsHandle((EnumeratingObjectsModelRoot*)_This_);
    }

    internal static unsafe void SetEnumeratingObjectsActive(EnumeratingObjectsPanelModelImpl* _This_, [MarshalAs(UnmanagedType.U1)] bool active)
    {
    }

    /// <summary>
    /// Reports availability as true for every panel, whatever _This_ points to.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsEnumeratingObjectsAvailable(EnumeratingObjectsPanelModelImpl* _This_)
    {
        return true;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void FreeEnumeratingObjectsHandle(EnumeratingObjectsModelRoot* _This_)
    {
        GCHandle gCHandle = (GCHandle)new IntPtr(*(long*)_This_);
        gCHandle.Free();
        *(long*)_This_ = 0L;
    }

    [SecuritySafeCritical]
    internal static unsafe EnumeratingObjectsModel GetEnumeratingObjectsModel(EnumeratingObjectsModelRoot* _This_)
    {
        GCHandle gCHandle = (GCHandle)new IntPtr(*(long*)_This_);
        return (EnumeratingObjectsModel)gCHandle.Target;
    }

    /// <summary>
    /// Treats the ResultSet pointer as a ToolBarPageModelRoot and frees the handle kept in its
    /// first 8 bytes.
    /// </summary>
    internal static unsafe void ReleaseToolBarPageModelRef(ResultSet* _This_)
    {
        FreeToolBarPageHandle((ToolBarPageModelRoot*)_This_);
    }

    internal static unsafe ToolBarPageModelImpl* NewToolBarPageModelImpl(ToolBarPageModel toolBarPage)
    {
        ToolBarPageModelImpl* ptr = (ToolBarPageModelImpl*)@new(40uL);
        ToolBarPageModelImpl* result;
        bool flag = false;
        try
        {
            if (ptr != null)
            {
                result = ConstructToolBarPageModelImpl(ptr, toolBarPage, 1);
                flag = true;
            }
            else
            {
                result = null;
                flag = true;
            }
        }
        finally
        {
            if (!flag)
            {
                delete(ptr, 40uL);
            }
        }
        return result;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void FreeToolBarPageHandle(ToolBarPageModelRoot* _This_)
    {
        // Frees the tool bar page handle. The slot is zeroed right after, so the root keeps no
        // stale handle value.
        GCHandle gCHandle = (GCHandle)new IntPtr(*(long*)_This_);
        gCHandle.Free();
        *(long*)_This_ = 0L;
    }

    [SecuritySafeCritical]
    internal static unsafe ToolBarPageModel GetToolBarPageModel(ToolBarPageModelRoot* _This_)
    {
        GCHandle gCHandle = (GCHandle)new IntPtr(*(long*)_This_);
        return (ToolBarPageModel)gCHandle.Target;
    }

    /// <summary>
    /// Treats the RuleUnit pointer as a ToolBarScaleModelRoot when releasing its handle.
    /// </summary>
    internal static unsafe void ReleaseToolBarScaleModelRef(RuleUnit* _This_)
    {
        FreeToolBarScaleHandle((ToolBarScaleModelRoot*)_This_);
    }

    /// <summary>
    /// Same construction pattern with a 40-byte block for the scale model. On success the block is
    /// owned by the returned pointer.
    /// </summary>
    internal static unsafe ToolBarScaleModelImpl* NewToolBarScaleModelImpl(ToolBarScaleModel toolBarScale)
    {
        ToolBarScaleModelImpl* ptr = (ToolBarScaleModelImpl*)@new(40uL);
        ToolBarScaleModelImpl* result;
        bool flag = false;
        try
        {
            if (ptr != null)
            {
                result = ConstructToolBarScaleModelImpl(ptr, toolBarScale, 1);
                flag = true;
            }
            else
            {
                result = null;
                flag = true;
            }
        }
        finally
        {
            if (!flag)
            {
                delete(ptr, 40uL);
            }
        }
        return result;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void FreeToolBarScaleHandle(ToolBarScaleModelRoot* _This_)
    {
        GCHandle gCHandle = (GCHandle)new IntPtr(*(long*)_This_);
        gCHandle.Free();
        *(long*)_This_ = 0L;
    }

    [SecuritySafeCritical]
    internal static unsafe ToolBarScaleModel GetToolBarScaleModel(ToolBarScaleModelRoot* _This_)
    {
        GCHandle gCHandle = (GCHandle)new IntPtr(*(long*)_This_);
        return (ToolBarScaleModel)gCHandle.Target;
    }

    /// <summary>
    /// Treats the RowWindow pointer as a ToolBarTrayModelRoot and frees the tray model handle
    /// through it.
    /// </summary>
    internal static unsafe void ReleaseToolBarTrayModelRef(RowWindow* _This_)
    {
        FreeToolBarTrayHandle((ToolBarTrayModelRoot*)_This_);
    }

    /// <summary>
    /// Ignores _This_ and asks the global resource data whether command1 and command2 interact. The
    /// answer depends only on the pair of command ids, not on which tray asks.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool AreCommandsInteracting(ToolBarTrayModelImpl* _This_, uint command1, uint command2)
    {
        return GuiResources.ResourcesManager.ResourcesData.IsCommandsInteraction(command1, command2);
    }

    /// <summary>
    /// Tidies the vector through TidySetKitVector first. It then takes the 16-byte container proxy
    /// stored in the vector's first 8 bytes and zeroes that slot before deleting the proxy, so the
    /// vector never holds a pointer to freed memory.
    /// </summary>
    internal static unsafe void DestroyStdVectorBuffer(SetKitVector* _This_)
    {
        TidySetKitVector(_This_);
        _Container_proxy* ptr = (_Container_proxy*)(*(long*)_This_);
        *(long*)_This_ = 0L;
        delete(ptr, 16uL);
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void FreeToolBarTrayHandle(ToolBarTrayModelRoot* _This_)
    {
        GCHandle gCHandle = (GCHandle)new IntPtr(*(long*)_This_);
        gCHandle.Free();
        *(long*)_This_ = 0L;
    }

    [SecuritySafeCritical]
    internal static unsafe ToolBarTrayModel GetToolBarTrayModel(ToolBarTrayModelRoot* _This_)
    {
        GCHandle gCHandle = (GCHandle)new IntPtr(*(long*)_This_);
        return (ToolBarTrayModel)gCHandle.Target;
    }

    /// <summary>
    /// Allocates raw storage for _Count SetKit elements of 64 bytes each. No constructors run; the
    /// memory is uninitialised.
    /// </summary>
    internal static unsafe ToolBarTrayModelImpl.SetKit* AllocateSetKitArray(SetKitAllocator* _This_, ulong _Count)
    {
        // 288230376151711743 is the largest count whose product with 64 still fits in a ulong. The
        // check runs before the multiply below, so that multiply never wraps.
        if (_Count > 288230376151711743L)
        {
            ThrowBadArrayNewLength();
        }
        ulong num = _Count * 64;
        ToolBarTrayModelImpl.SetKit* result;
        // Requests under 4096 bytes go to @new and larger ones to AllocateLargeBlock; a zero count
        // gives null without allocating. For example, 10 elements need 640 bytes and use @new,
        // while 100 elements need 6400 bytes and use AllocateLargeBlock.
        result = ((num < 4096) ? ((num != 0) ? ((ToolBarTrayModelImpl.SetKit*)@new(num)) : ((ToolBarTrayModelImpl.SetKit*)null)) : ((ToolBarTrayModelImpl.SetKit*)AllocateLargeBlock(num)));
        return result;
    }

    internal static unsafe ToolBarTrayModelImpl.SetKit** AllocateSetKitPointerArray(SetKitPointerAllocator* _This_, ulong _Count)
    {
        if (_Count > 2305843009213693951L)
        {
            ThrowBadArrayNewLength();
        }
        ulong num = _Count * 8;
        ToolBarTrayModelImpl.SetKit** result;
        result = ((num < 4096) ? ((num != 0) ? (((ToolBarTrayModelImpl.SetKit**)@new(num))) : ((ToolBarTrayModelImpl.SetKit**)null)) : ((ToolBarTrayModelImpl.SetKit**)AllocateLargeBlock(num)));
        return result;
    }

    /// <summary>
    /// The feature item forwarders cast to BaseTreeItemImpl* without any offset. They therefore
    /// rely on the base part sitting at the very start of the feature item's layout.
    /// </summary>
    internal static unsafe int GetFeatureTreeItemIndex(FeatureTreeItemImpl* _This_)
    {
        return GetBaseTreeItemIndex((BaseTreeItemImpl*)_This_);
    }

    internal static unsafe void DisposeFeatureTreeItem(FeatureTreeItemImpl* _This_)
    {
        DisposeBaseTreeItem((BaseTreeItemImpl*)_This_);
    }

    internal static unsafe void SetFeatureTreeItemIconAndFont(FeatureTreeItemImpl* _This_, ushort icon, StringRef* font)
    {
        SetBaseTreeItemIconAndFont((BaseTreeItemImpl*)_This_, icon, font);
    }

    internal static unsafe void SetFeatureTreeItemText(FeatureTreeItemImpl* _This_, StringRef* text)
    {
        SetBaseTreeItemText((BaseTreeItemImpl*)_This_, text);
    }

    internal static unsafe void SetFeatureTreeItemType(FeatureTreeItemImpl* _This_, short typeHash, short typeMod)
    {
        SetBaseTreeItemType((BaseTreeItemImpl*)_This_, typeHash, typeMod);
    }

    internal static unsafe void SetFeatureTreeItemAttribute(FeatureTreeItemImpl* _This_, TreeItemAttribute* attr)
    {
    }

    internal static unsafe void SetFeatureTreeItemFlag(FeatureTreeItemImpl* _This_, [MarshalAs(UnmanagedType.U1)] bool flag)
    {
    }

    /// <summary>
    /// Doc library items share index, dispose, text, type and close handling with the base tree
    /// item through the same zero-offset cast.
    /// </summary>
    internal static unsafe int GetDocLibraryTreeItemIndex(DocLibraryTreeItemImpl* _This_)
    {
        return GetBaseTreeItemIndex((BaseTreeItemImpl*)_This_);
    }

    internal static unsafe void DisposeDocLibraryTreeItem(DocLibraryTreeItemImpl* _This_)
    {
        DisposeBaseTreeItem((BaseTreeItemImpl*)_This_);
    }

    internal static unsafe void SetDocLibraryTreeItemText(DocLibraryTreeItemImpl* _This_, StringRef* text)
    {
        SetBaseTreeItemText((BaseTreeItemImpl*)_This_, text);
    }

    internal static unsafe void SetDocLibraryTreeItemType(DocLibraryTreeItemImpl* _This_, short typeHash, short typeMod)
    {
        SetBaseTreeItemType((BaseTreeItemImpl*)_This_, typeHash, typeMod);
    }

    internal static unsafe void SetDocLibraryTreeItemAttribute(DocLibraryTreeItemImpl* _This_, TreeItemAttribute* attr)
    {
    }

    internal static unsafe void SetDocLibraryTreeItemFlag(DocLibraryTreeItemImpl* _This_, [MarshalAs(UnmanagedType.U1)] bool flag)
    {
    }

    internal static unsafe void SetDocLibraryTreeItemChosen(DocLibraryTreeItemImpl* _This_, [MarshalAs(UnmanagedType.U1)] bool choosen)
    {
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsDocLibraryTreeItemChosen(DocLibraryTreeItemImpl* _This_)
    {
        // Always false, whatever was passed earlier to SetDocLibraryTreeItemChosen.
        return false;
    }

    /// <summary>
    /// Closing is delegated to CloseBaseTreeItem, which receives the same address cast to the base
    /// type.
    /// </summary>
    internal static unsafe void CloseDocLibraryTreeItem(DocLibraryTreeItemImpl* _This_)
    {
        CloseBaseTreeItem((BaseTreeItemImpl*)_This_);
    }

    /// <summary>
    /// Draft item index, icon, dispose, text, type and close all route to the base tree item
    /// functions. Their behaviour matches the feature and doc library items for those calls.
    /// </summary>
    internal static unsafe int GetBaseDraftItemIndex(BaseDraftItemImpl* _This_)
    {
        return GetBaseTreeItemIndex((BaseTreeItemImpl*)_This_);
    }

    internal static unsafe void SetBaseDraftItemIconAndFont(BaseDraftItemImpl* _This_, ushort icon, StringRef* font)
    {
        SetBaseTreeItemIconAndFont((BaseTreeItemImpl*)_This_, icon, font);
    }

    internal static unsafe void DisposeBaseDraftItem(BaseDraftItemImpl* _This_)
    {
        DisposeBaseTreeItem((BaseTreeItemImpl*)_This_);
    }

    internal static unsafe void SetBaseDraftItemChosen(BaseDraftItemImpl* _This_, [MarshalAs(UnmanagedType.U1)] bool choosen)
    {
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsBaseDraftItemChosen(BaseDraftItemImpl* _This_)
    {
        // Always false, independent of SetBaseDraftItemChosen.
        return false;
    }

    internal static unsafe void SetBaseDraftItemText(BaseDraftItemImpl* _This_, StringRef* txt)
    {
        SetBaseTreeItemText((BaseTreeItemImpl*)_This_, txt);
    }

    internal static unsafe void SetBaseDraftItemType(BaseDraftItemImpl* _This_, short typeHash, short typeMod)
    {
        SetBaseTreeItemType((BaseTreeItemImpl*)_This_, typeHash, typeMod);
    }

    internal static unsafe void SetBaseDraftItemAttribute(BaseDraftItemImpl* _This_, TreeItemAttribute* attr)
    {
    }

    internal static unsafe void SetBaseDraftItemFlag(BaseDraftItemImpl* _This_, [MarshalAs(UnmanagedType.U1)] bool flag)
    {
    }

    internal static unsafe void CloseBaseDraftItem(BaseDraftItemImpl* _This_)
    {
        CloseBaseTreeItem((BaseTreeItemImpl*)_This_);
    }

    /// <summary>
    /// Each IconAndFont setter from here on passes icon and font unchanged to
    /// SetBaseTreeItemIconAndFont. That gives every listed item type one shared icon and font
    /// implementation, as long as each layout starts with the base item.
    /// </summary>
    internal static unsafe void SetDraftItemIconAndFont(DraftItemImpl* _This_, ushort icon, StringRef* font)
    {
        SetBaseTreeItemIconAndFont((BaseTreeItemImpl*)_This_, icon, font);
    }

    internal static unsafe void SetDraftLayerIconAndFont(DraftLayerImpl* _This_, ushort icon, StringRef* font)
    {
        SetBaseTreeItemIconAndFont((BaseTreeItemImpl*)_This_, icon, font);
    }

    internal static unsafe void SetSheetItemIconAndFont(SheetItemImpl* _This_, ushort icon, StringRef* font)
    {
        SetBaseTreeItemIconAndFont((BaseTreeItemImpl*)_This_, icon, font);
    }

    internal static unsafe void SetRootDraftItemIconAndFont(RootDraftItemImpl* _This_, ushort icon, StringRef* font)
    {
        SetBaseTreeItemIconAndFont((BaseTreeItemImpl*)_This_, icon, font);
    }

    internal static unsafe void SetExternFrgItemIconAndFont(ExternFrgItemImpl* _This_, ushort icon, StringRef* font)
    {
        SetBaseTreeItemIconAndFont((BaseTreeItemImpl*)_This_, icon, font);
    }

    internal static unsafe void SetImportedViewItemIconAndFont(ImportedViewItemImpl* _This_, ushort icon, StringRef* font)
    {
        SetBaseTreeItemIconAndFont((BaseTreeItemImpl*)_This_, icon, font);
    }

    internal static unsafe void SetImportedImageItemIconAndFont(ImportedImageItemImpl* _This_, ushort icon, StringRef* font)
    {
        SetBaseTreeItemIconAndFont((BaseTreeItemImpl*)_This_, icon, font);
    }

    internal static unsafe void SetLocalFrgItemIconAndFont(LocalFrgItemImpl* _This_, ushort icon, StringRef* font)
    {
        SetBaseTreeItemIconAndFont((BaseTreeItemImpl*)_This_, icon, font);
    }

    internal static unsafe void SetGroupDraftItemIconAndFont(GroupDraftItemImpl* _This_, ushort icon, StringRef* font)
    {
        SetBaseTreeItemIconAndFont((BaseTreeItemImpl*)_This_, icon, font);
    }

    internal static unsafe void SetMacroItemIconAndFont(MacroItemImpl* _This_, ushort icon, StringRef* font)
    {
        SetBaseTreeItemIconAndFont((BaseTreeItemImpl*)_This_, icon, font);
    }

    internal static unsafe void SetLocalSectionItemIconAndFont(LocalSectionItemImpl* _This_, ushort icon, StringRef* font)
    {
        SetBaseTreeItemIconAndFont((BaseTreeItemImpl*)_This_, icon, font);
    }

    internal static unsafe void SetCheckBoxTreeItemFlag(CheckBoxTreeItemImpl* _This_, [MarshalAs(UnmanagedType.U1)] bool flag)
    {
    }

    /// <summary>
    /// The check box item forwards only its icon and font; its flag and attribute setters take no
    /// action.
    /// </summary>
    internal static unsafe void SetCheckBoxTreeItemIconAndFont(CheckBoxTreeItemImpl* _This_, ushort icon, StringRef* font)
    {
        SetBaseTreeItemIconAndFont((BaseTreeItemImpl*)_This_, icon, font);
    }

    internal static unsafe void SetTextDocumentNodeFlag(TextDocumentNodeImpl* _This_, [MarshalAs(UnmanagedType.U1)] bool flag)
    {
    }

    /// <summary>
    /// The text document node uses the base icon and font handling, while SetTextDocumentNodeFlag
    /// leaves the node unchanged.
    /// </summary>
    internal static unsafe void SetTextDocumentNodeIconAndFont(TextDocumentNodeImpl* _This_, ushort icon, StringRef* font)
    {
        SetBaseTreeItemIconAndFont((BaseTreeItemImpl*)_This_, icon, font);
    }

    internal static unsafe void SetHandbookTreeItemAttribute(HandbookTreeItemImpl* _This_, TreeItemAttribute* attr)
    {
    }

    internal static unsafe void SetHandbookTreeItemFlag(HandbookTreeItemImpl* _This_, [MarshalAs(UnmanagedType.U1)] bool flag)
    {
    }

    /// <summary>
    /// The handbook item likewise reuses only the base icon and font setter.
    /// </summary>
    internal static unsafe void SetHandbookTreeItemIconAndFont(HandbookTreeItemImpl* _This_, ushort icon, StringRef* font)
    {
        SetBaseTreeItemIconAndFont((BaseTreeItemImpl*)_This_, icon, font);
    }

    internal static unsafe void SetBaseTreeItemChosen(BaseTreeItemImpl* _This_, [MarshalAs(UnmanagedType.U1)] bool choosen)
    {
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsBaseTreeItemChosen(BaseTreeItemImpl* _This_)
    {
        // Always false for every base tree item; the chosen state passed to SetBaseTreeItemChosen
        // is not kept.
        return false;
    }

    internal static unsafe void SetBaseTreeItemAttribute(BaseTreeItemImpl* _This_, TreeItemAttribute* attr)
    {
    }

    internal static unsafe void SetBaseTreeItemFlag(BaseTreeItemImpl* _This_, [MarshalAs(UnmanagedType.U1)] bool flag)
    {
    }

    internal static unsafe void SetBaseTreeItemState(BaseTreeItemImpl* _This_, [MarshalAs(UnmanagedType.U1)] bool state)
    {
    }

    internal static unsafe void SetRootDraftItemAttribute(RootDraftItemImpl* _This_, TreeItemAttribute* attr)
    {
    }

    internal static unsafe void SetGroupDraftItemAttribute(GroupDraftItemImpl* _This_, TreeItemAttribute* attr)
    {
    }

    internal static unsafe void SetCheckBoxTreeItemAttribute(CheckBoxTreeItemImpl* _This_, TreeItemAttribute* attr)
    {
    }

    /// <summary>
    /// Returns the ExplorerTreeItemModel owned by the handle at the start of the root. It must be
    /// called before FreeExplorerTreeItemHandle zeroes that slot.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe ExplorerTreeItemModel GetExplorerTreeItemModel(ExplorerTreeItemModelRoot* _This_)
    {
        GCHandle gCHandle = (GCHandle)new IntPtr(*(long*)_This_);
        return (ExplorerTreeItemModel)gCHandle.Target;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe void FreeExplorerTreeItemHandle(ExplorerTreeItemModelRoot* _This_)
    {
        // Frees the explorer item handle, then zeroes the slot, mirroring the other Free
        // functions.
        GCHandle gCHandle = (GCHandle)new IntPtr(*(long*)_This_);
        gCHandle.Free();
        *(long*)_This_ = 0L;
    }

    /// <summary>
    /// Folds the integer at v into the 64-bit value at seed in place. Because each call starts from
    /// the current seed, a sequence of calls combines the values one after another. The arithmetic
    /// relies on unchecked 64-bit math, where every product wraps modulo 2^64.
    /// </summary>
    internal static unsafe void MixHashSeed(ulong* seed, int* v)
    {
        // The int is widened by sign extension, so v = -1 becomes ulong.MaxValue before the
        // multiply. The product is then xored with itself shifted right by 47 bits and multiplied
        // again before being xored into the seed. Finally the seed itself is multiplied and
        // offset.
        ulong num = (ulong)(*v) * 14313749767032793493uL;
        *(long*)seed = ((long)(num >> 47) ^ (long)num) * -4132994306676758123L ^ *(long*)seed;
        *(long*)seed = *(long*)seed * -4132994306676758123L + 3864292196L;
    }

    /// <summary>
    /// Count, clear and header calls for feature, shell, draft and relation models all cast to
    /// TreeModelImpl*. They share one implementation on the assumption that each model begins with
    /// the base tree model.
    /// </summary>
    internal static unsafe int GetFeatureTreeModelCount(FeatureTreeModelImpl* _This_)
    {
        return GetTreeModelCount((TreeModelImpl*)_This_);
    }

    internal static unsafe void ClearFeatureTreeModel(FeatureTreeModelImpl* _This_)
    {
        ClearTreeModel((TreeModelImpl*)_This_);
    }

    internal static unsafe void SetFeatureTreeModelHeader(FeatureTreeModelImpl* _This_, ushort* header)
    {
        SetTreeModelHeader((TreeModelImpl*)_This_, header);
    }

    internal static unsafe int GetShellTreeModelCount(ShellTreeModelImpl* _This_)
    {
        return GetTreeModelCount((TreeModelImpl*)_This_);
    }

    internal static unsafe void ClearShellTreeModel(ShellTreeModelImpl* _This_)
    {
        ClearTreeModel((TreeModelImpl*)_This_);
    }

    internal static unsafe void SetShellTreeModelHeader(ShellTreeModelImpl* _This_, ushort* header)
    {
        SetTreeModelHeader((TreeModelImpl*)_This_, header);
    }

    /// <summary>
    /// Shell models forward their legit flag, types, resources, state and text to the feature model
    /// functions. This relies on the shell model's layout beginning with a feature model's layout.
    /// </summary>
    internal static unsafe void SetShellTreeModelLegit(ShellTreeModelImpl* _This_, [MarshalAs(UnmanagedType.U1)] bool isFinLegit)
    {
        SetFeatureTreeModelLegit((FeatureTreeModelImpl*)_This_, isFinLegit);
    }

    internal static unsafe void SetShellTreeModelTypes(ShellTreeModelImpl* _This_, FilteringTypeVector* types)
    {
        SetFeatureTreeModelTypes((FeatureTreeModelImpl*)_This_, types);
    }

    internal static unsafe void ResetShellTreeModelTypes(ShellTreeModelImpl* _This_, FilteringTypeVector* types)
    {
        ResetFeatureTreeModelTypes((FeatureTreeModelImpl*)_This_, types);
    }

    internal static unsafe void SetShellTreeModelResources(ShellTreeModelImpl* _This_, ResourceVector* res)
    {
        SetFeatureTreeModelResources((FeatureTreeModelImpl*)_This_, res);
    }

    internal static unsafe void ResetShellTreeModelState(ShellTreeModelImpl* _This_)
    {
        ResetFeatureTreeModelState((FeatureTreeModelImpl*)_This_);
    }

    internal static unsafe void SetShellTreeModelText(ShellTreeModelImpl* _This_, StringRef* str)
    {
        SetFeatureTreeModelText((FeatureTreeModelImpl*)_This_, str);
    }

    internal static unsafe int GetDraftTreeModelCount(DraftTreeModelImpl* _This_)
    {
        return GetTreeModelCount((TreeModelImpl*)_This_);
    }

    internal static unsafe void ClearDraftTreeModel(DraftTreeModelImpl* _This_)
    {
        ClearTreeModel((TreeModelImpl*)_This_);
    }

    internal static unsafe void SetDraftTreeModelHeader(DraftTreeModelImpl* _This_, ushort* header)
    {
        SetTreeModelHeader((TreeModelImpl*)_This_, header);
    }

    internal static unsafe int GetRelationTreeModelCount(RelationTreeModelImpl* _This_)
    {
        return GetTreeModelCount((TreeModelImpl*)_This_);
    }

    internal static unsafe void ClearRelationTreeModel(RelationTreeModelImpl* _This_)
    {
        ClearTreeModel((TreeModelImpl*)_This_);
    }

    internal static unsafe void SetRelationTreeModelHeader(RelationTreeModelImpl* _This_, ushort* header)
    {
        SetTreeModelHeader((TreeModelImpl*)_This_, header);
    }

    /// <summary>
    /// Forwards to DisposeStdTreeModelProxy, treating the container as its base so that the tidy
    /// and proxy release happen in that function.
    /// </summary>
    internal static unsafe void DisposeStdTreeModelBuffer(TreeItemContainer* _This_)
    {
        DisposeStdTreeModelProxy((TreeItemContainerBase*)_This_);
    }

    internal static unsafe TreeModelImpl* NewTreeModelImpl(BaseTreeModel model)
    {
        TreeModelImpl* ptr = (TreeModelImpl*)@new(40uL);
        TreeModelImpl* result;
        bool flag = false;
        try
        {
            if (ptr != null)
            {
                result = ConstructTreeModelImpl(ptr, model, 1);
                flag = true;
            }
            else
            {
                result = null;
                flag = true;
            }
        }
        finally
        {
            if (!flag)
            {
                delete(ptr, 40uL);
            }
        }
        return result;
    }

    internal static unsafe TreeModelImpl* NewFeatureTreeModelImpl(BaseTreeModel model)
    {
        FeatureTreeModelImpl* ptr = (FeatureTreeModelImpl*)null;
        bool flag = false;
        FeatureTreeModelImpl* result;
        try
        {
            ptr = (FeatureTreeModelImpl*)@new(56uL);
            if (ptr != null)
            {
                result = ConstructFeatureTreeModelImpl(ptr, model, 1);
                flag = true;
            }
            else
            {
                result = null;
                flag = true;
            }
        }
        finally
        {
            if (!flag)
            {
                delete(ptr, 56uL);
            }
        }
        return (TreeModelImpl*)result;
    }

    /// <summary>
    /// Same as the feature factory but with a 64-byte block for the shell model, also returned
    /// through the base TreeModelImpl* type.
    /// </summary>
    internal static unsafe TreeModelImpl* NewShellTreeModelImpl(BaseTreeModel model)
    {
        ShellTreeModelImpl* ptr = (ShellTreeModelImpl*)null;
        bool flag = false;
        ShellTreeModelImpl* result;
        try
        {
            ptr = (ShellTreeModelImpl*)@new(64uL);
            if (ptr != null)
            {
                result = ConstructShellTreeModelImpl(ptr, model, 1);
                flag = true;
            }
            else
            {
                result = null;
                flag = true;
            }
        }
        finally
        {
            if (!flag)
            {
                delete(ptr, 64uL);
            }
        }
        return (TreeModelImpl*)result;
    }

    /// <summary>
    /// Treats the SceneJoint pointer as a DraftAttrComboModelRoot and frees the handle in its first
    /// 8 bytes through FreeShellTreeModelHandle.
    /// </summary>
    internal static unsafe void ReleaseShellTreeModelRef(SceneJoint* _This_)
    {
        FreeShellTreeModelHandle((DraftAttrComboModelRoot*)_This_);
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void FreeShellTreeModelHandle(DraftAttrComboModelRoot* _This_)
    {
        // Frees the handle and zeroes the slot. GetDraftAttrComboModel reads this same slot, so it
        // cannot be used on the root afterwards.
        GCHandle gCHandle = (GCHandle)new IntPtr(*(long*)_This_);
        gCHandle.Free();
        *(long*)_This_ = 0L;
    }

    /// <summary>
    /// TidyTreeItemContainer runs while the container proxy is still attached. The 16-byte proxy
    /// pointer in the first 8 bytes is then cleared before the proxy is deleted.
    /// </summary>
    internal static unsafe void DisposeStdTreeModelProxy(TreeItemContainerBase* _This_)
    {
        TidyTreeItemContainer(_This_);
        _Container_proxy* ptr = (_Container_proxy*)(*(long*)_This_);
        *(long*)_This_ = 0L;
        delete(ptr, 16uL);
    }

    [SecuritySafeCritical]
    internal static unsafe DraftAttrComboModel GetDraftAttrComboModel(DraftAttrComboModelRoot* _This_)
    {
        GCHandle gCHandle = (GCHandle)new IntPtr(*(long*)_This_);
        return (DraftAttrComboModel)gCHandle.Target;
    }

    internal static unsafe FilteringType* AllocateFilteringTypeArray(FilteringTypeAllocator* _This_, ulong _Count)
    {
        if (_Count > 461168601842738790L)
        {
            ThrowBadArrayNewLength();
        }
        ulong num = _Count * 40;
        FilteringType* result;
        result = ((num < 4096) ? ((num != 0) ? ((FilteringType*)@new(num)) : ((FilteringType*)null)) : ((FilteringType*)AllocateLargeBlock(num)));
        return result;
    }

    /// <summary>
    /// Pointer-sized elements of 8 bytes, with the same overflow limit and 4096-byte split as
    /// AllocateSetKitPointerArray.
    /// </summary>
    internal static unsafe BaseTreeItemImpl** AllocateBaseTreeItemPointerArray(BaseTreeItemPointerAllocator* _This_, ulong _Count)
    {
        if (_Count > 2305843009213693951L)
        {
            ThrowBadArrayNewLength();
        }
        ulong num = _Count * 8;
        BaseTreeItemImpl** result;
        result = ((num < 4096) ? ((num != 0) ? (((BaseTreeItemImpl**)@new(num))) : ((BaseTreeItemImpl**)null)) : ((BaseTreeItemImpl**)AllocateLargeBlock(num)));
        return result;
    }

    /// <summary>
    /// Also 8 bytes per element, since each element is again a pointer. Zero elements give null and
    /// counts of 512 or more use AllocateLargeBlock.
    /// </summary>
    internal static unsafe BaseTreeItemImpl*** AllocateBaseTreeItemDoublePointerArray(BaseTreeItemDoublePointerAllocator* _This_, ulong _Count)
    {
        if (_Count > 2305843009213693951L)
        {
            ThrowBadArrayNewLength();
        }
        ulong num = _Count * 8;
        BaseTreeItemImpl*** result;
        result = ((num < 4096) ? ((num != 0) ? (((BaseTreeItemImpl***)@new(num))) : ((BaseTreeItemImpl***)null)) : ((BaseTreeItemImpl***)AllocateLargeBlock(num)));
        return result;
    }

    /// <summary>
    /// Treats the SurfaceUnit pointer as a TutorialsModelRoot when freeing its handle.
    /// </summary>
    internal static unsafe void ReleaseTutorialsModelRef(SurfaceUnit* _This_)
    {
        FreeTutorialsModelHandle((TutorialsModelRoot*)_This_);
    }

    /// <summary>
    /// Builds a TutorialsModelImpl in a 40-byte block around model. The block is deleted only if
    /// the constructor throws.
    /// </summary>
    internal static unsafe TutorialsModelImpl* NewTutorialsModelImpl(TutorialsModel model)
    {
        TutorialsModelImpl* ptr = (TutorialsModelImpl*)@new(40uL);
        TutorialsModelImpl* result;
        bool flag = false;
        try
        {
            if (ptr != null)
            {
                result = ConstructTutorialsModelImpl(ptr, model, 1);
                flag = true;
            }
            else
            {
                result = null;
                flag = true;
            }
        }
        finally
        {
            if (!flag)
            {
                delete(ptr, 40uL);
            }
        }
        return result;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void FreeTutorialsModelHandle(TutorialsModelRoot* _This_)
    {
        // Releases the tutorials model handle, and the next statement zeroes the slot.
        GCHandle gCHandle = (GCHandle)new IntPtr(*(long*)_This_);
        gCHandle.Free();
        *(long*)_This_ = 0L;
    }

    [SecuritySafeCritical]
    internal static unsafe TutorialsModel GetTutorialsModel(TutorialsModelRoot* _This_)
    {
        // Casts the handle target to TutorialsModel. An empty slot fails when converted to a
        // GCHandle, and a target of another type fails at the cast.
        GCHandle gCHandle = (GCHandle)new IntPtr(*(long*)_This_);
        return (TutorialsModel)gCHandle.Target;
    }

    /// <summary>
    /// Treats the DockState pointer as an ExRoot and frees the handle stored at its start.
    /// </summary>
    internal static unsafe void ReleaseExReference(DockState* _This_)
    {
        FreeExHandle((ExRoot*)_This_);
    }

    internal static unsafe IDocTypes* GetPreviewDocTypes(PreviewContextImpl* _This_)
    {
        // Returns null for every preview context, unlike GetUIContextDocTypes, which supplies the
        // default document types.
        return null;
    }

    internal static unsafe void OnPreviewPanelDocking(PreviewContextImpl* _This_, uint id, ParamPanelsDockingMode dockingMode)
    {
    }

    internal static unsafe void ApplyPreviewPanelDocking(PreviewContextImpl* _This_, uint id, ParamPanelsDockingMode dockingMode)
    {
    }

    internal static unsafe void SetPreviewPanelId(PreviewContextImpl* _This_, uint id)
    {
    }

    internal static unsafe void SetPreviewName(PreviewContextImpl* _This_, StringRef* id)
    {
    }

    internal static unsafe void SetPreviewTitle(PreviewContextImpl* _This_, StringRef* title)
    {
    }

    internal static unsafe void SetPreviewCaption(PreviewContextImpl* _This_, StringRef* caption)
    {
    }

    internal static unsafe void SetPreviewDescription(PreviewContextImpl* _This_, StringRef* description)
    {
    }

    /// <summary>
    /// Forwards to DisposeStdPanelList through the base list type.
    /// </summary>
    internal static unsafe void DisposeStdPreviewList(PanelList* _This_)
    {
        DisposeStdPanelList((PanelListBase*)_This_);
    }

    internal static unsafe void OnStartPageDocking(StartPageContextImpl* _This_, uint id, ParamPanelsDockingMode dockingMode)
    {
    }

    internal static unsafe void SetStartPageDocking(StartPageContextImpl* _This_, uint id, ParamPanelsDockingMode dockingMode)
    {
        // Start page docking is the one docking setter here that acts. It forwards id and
        // dockingMode to SetUIContextDocking through a zero-offset cast to UIContextImpl*.
        SetUIContextDocking((UIContextImpl*)_This_, id, dockingMode);
    }

    internal static unsafe void SetStartPageName(StartPageContextImpl* _This_, StringRef* id)
    {
    }

    internal static unsafe void SetStartPageTitle(StartPageContextImpl* _This_, StringRef* title)
    {
    }

    internal static unsafe void SetStartPageCaption(StartPageContextImpl* _This_, StringRef* caption)
    {
    }

    internal static unsafe void SetStartPageDescription(StartPageContextImpl* _This_, StringRef* description)
    {
    }

    internal static unsafe void OnUICustomizingDocking(UICustomizingContextImpl* _This_, uint id, ParamPanelsDockingMode dockingMode)
    {
    }

    internal static unsafe void SetUICustomizingDocking(UICustomizingContextImpl* _This_, uint id, ParamPanelsDockingMode dockingMode)
    {
    }

    internal static unsafe void SetUICustomizingId(UICustomizingContextImpl* _This_, uint id)
    {
    }

    internal static unsafe void SetUICustomizingTitle(UICustomizingContextImpl* _This_, StringRef* title)
    {
    }

    internal static unsafe void SetUICustomizingCaption(UICustomizingContextImpl* _This_, StringRef* caption)
    {
    }

    internal static unsafe void SetUICustomizingDescription(UICustomizingContextImpl* _This_, StringRef* description)
    {
    }

    /// <summary>
    /// This builds a combined set of interface-mode flags from the document mode bits. Each bit
    /// that is set ORs in its own mode flag, and an input of zero yields just the starting value.
    /// </summary>
    internal static DocumentModeEnum MapDocModeToDocumentMode(DocMode mode)
    {
        DocumentModeEnum documentModeEnum = DocumentModeEnum.NoFuncLimit;
        DocumentModeEnum num;
        // When the 3D bit is clear, the result starts as the plain starting value. When it is set,
        // Trial is added as well.
        if ((mode & DocMode.m3d) == 0)
        {
            num = documentModeEnum;
        }
        else
        {
            DocumentModeEnum documentModeEnum2 = DocumentModeEnum.Trial;
            num = documentModeEnum | documentModeEnum2;
        }
        documentModeEnum = num;
        // The six checks are independent, so each set bit adds its flag whatever the others are,
        // and bits outside these six have no effect. For example, m3d together with mPart gives
        // NoFuncLimit | Trial | FuncLimit.
        if ((mode & DocMode.mDetail) != 0)
        {
            documentModeEnum |= DocumentModeEnum.Demo;
        }
        if ((mode & DocMode.mSpecification) != 0)
        {
            documentModeEnum |= DocumentModeEnum.Sketch;
        }
        if ((mode & DocMode.mDrawing) != 0)
        {
            documentModeEnum |= DocumentModeEnum.DocInDoc;
        }
        if ((mode & DocMode.mPart) != 0)
        {
            documentModeEnum |= DocumentModeEnum.FuncLimit;
        }
        if ((mode & DocMode.mAssembly) != 0)
        {
            documentModeEnum |= DocumentModeEnum.DocTemplate;
        }
        return documentModeEnum;
    }

    internal static unsafe IDocTypes* GetUIContextDocTypes(UIContextImpl* _This_)
    {
        // Every UI context gets the same default document types, whatever _This_ points to.
        return (IDocTypes*)GetDefaultDocTypes();
    }

    internal static unsafe void DisposeStdPanelList(PanelListBase* _This_)
    {
        // Tidies the list before the proxy is detached. The proxy pointer is then taken from the
        // first 8 bytes, the slot is zeroed, and the 16-byte proxy is deleted.
        TidyPanelList(_This_);
        _Container_proxy* ptr = (_Container_proxy*)(*(long*)_This_);
        *(long*)_This_ = 0L;
        delete(ptr, 16uL);
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe void FreeExHandle(ExRoot* _This_)
    {
        // Frees the handle for an ExRoot in the same way as the other Free functions, zeroing the
        // slot afterwards.
        GCHandle gCHandle = (GCHandle)new IntPtr(*(long*)_This_);
        gCHandle.Free();
        *(long*)_This_ = 0L;
    }

    internal static unsafe void ReplaceActivePanelKeeper(ActivePanelKeeperPtr* _This_, ActivePanelKeeper* _Ptr)
    {
        // Keeps the old keeper so it can be destroyed after the new pointer is stored. This way
        // the holder already points at _Ptr while the old keeper is torn down.
        ActivePanelKeeper* ptr = (ActivePanelKeeper*)(*(long*)_This_);
        *(long*)_This_ = (long)_Ptr;
        // A null old pointer means nothing was owned, so only the store happens. Otherwise the old
        // keeper is destroyed and its 48-byte block deleted.
        if (ptr != null)
        {
            DestroyActivePanelKeeper(ptr);
            delete(ptr, 48uL);
        }
    }

    internal static unsafe void ClearActivePanelKeeper(ActivePanelKeeperPtr* _This_)
    {
        // A zero slot means no keeper is owned, and the call does nothing.
        ulong num = (ulong)(*(long*)_This_);
        if (num != 0)
        {
            ActivePanelKeeper* ptr = (ActivePanelKeeper*)num;
            // Runs the keeper's destruction before returning its 48-byte block, the same size used
            // in ReplaceActivePanelKeeper.
            DestroyActivePanelKeeper(ptr);
            delete(ptr, 48uL);
        }
    }
}
