/*
 * Links native slot structures to managed objects: each slot keeps a GCHandle, stored as a raw
 * IntPtr in its first pointer-sized field, whose target is a WPF dialog, a dialog-events handler,
 * a toolbar split-button model, an information-window model or a variable-tree model. Getter
 * methods turn that IntPtr back into a GCHandle and cast its Target. Free methods release the
 * handle and write zero into the field, so a slot must be read before it is freed, and any read or
 * free after that throws. Only the toolbar slot can also be retargeted in place. The remaining
 * methods pass native nodes to helper routines, delete raw blocks, return fixed null or maximum
 * values, or do nothing at all.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security;
using System.Windows;
using NativeLayouts;


internal unsafe partial class Module1
{

    /// <summary>
    /// Releases the handle held by a DeleteComponentSlot and clears the slot. The slot must hold an
    /// allocated handle, because converting a zero IntPtr to a GCHandle throws
    /// InvalidOperationException. DebuggerStepThrough makes the debugger step over this method
    /// rather than into it, as it does for every Free and Set method in this class.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void FreeHandleSlot(DeleteComponentSlot* a)
    {
        // The handle sits as a raw IntPtr at offset 0 of the slot; the explicit conversion
        // rebuilds the GCHandle value for that runtime handle-table entry without copying the
        // target object.
        GCHandle handle = (GCHandle)(*(IntPtr*)(((IntPtr)(void*)a) + 0));
        // Free returns the handle-table entry, so the target can be collected once nothing else
        // refers to it. Writing zero into the slot afterwards turns a later get or free on the
        // same slot into an InvalidOperationException instead of a use of a released entry.
        handle.Free();
        *(IntPtr*)(((IntPtr)(void*)a) + 0) = (IntPtr)0;
    }

    /// <summary>
    /// Resolves the events handler for a delete-object dialog. A null Target gives null, a Target
    /// of another type throws InvalidCastException, and a slot already freed holds zero and throws
    /// InvalidOperationException during the conversion.
    /// </summary>
    [SecuritySafeCritical]
    internal static dialogs.DeleteObjectDialogEventsHandler GetDeleteObjectDialogEventsHandler(DeleteObjectDialogHandleSlot* a)
    {
        System.Runtime.InteropServices.GCHandle handle = (System.Runtime.InteropServices.GCHandle)(*(IntPtr*)(((IntPtr)(void*)a) + 0));
        return (dialogs.DeleteObjectDialogEventsHandler)handle.Target;
    }

    /// <summary>
    /// Must run only after the last call to GetDeleteObjectDialogEventsHandler for this slot, since
    /// the zero it leaves behind makes that getter throw.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void FreeDeleteObjectDialogHandle(DeleteObjectDialogHandleSlot* a)
    {
        GCHandle handle = (GCHandle)(*(IntPtr*)(((IntPtr)(void*)a) + 0));
        handle.Free();
        *(IntPtr*)(((IntPtr)(void*)a) + 0) = (IntPtr)0;
    }

    /// <summary>
    /// GetDeleteObjectDlg and GetDeleteObjectDlgTarget have identical bodies, so for the same slot
    /// they return the same dialog instance; either can be called as long as the slot has not been
    /// freed.
    /// </summary>
    [SecuritySafeCritical]
    internal static GuiElements.Dialogs.CustomDialogs.DeleteObjectDlg GetDeleteObjectDlg(DeleteObjectDlgHandleSlot* a)
    {
        System.Runtime.InteropServices.GCHandle handle = (System.Runtime.InteropServices.GCHandle)(*(IntPtr*)(((IntPtr)(void*)a) + 0));
        return (GuiElements.Dialogs.CustomDialogs.DeleteObjectDlg)handle.Target;
    }

    [SecuritySafeCritical]
    internal static GuiElements.Dialogs.CustomDialogs.DeleteObjectDlg GetDeleteObjectDlgTarget(DeleteObjectDlgHandleSlot* a)
    {
        System.Runtime.InteropServices.GCHandle handle = (System.Runtime.InteropServices.GCHandle)(*(IntPtr*)(((IntPtr)(void*)a) + 0));
        return (GuiElements.Dialogs.CustomDialogs.DeleteObjectDlg)handle.Target;
    }

    /// <summary>
    /// Pairs with the two DeleteObjectDlg getters: once this runs, the dialog is no longer kept
    /// alive through this slot.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void FreeDeleteObjectDlgHandle(DeleteObjectDlgHandleSlot* a)
    {
        System.Runtime.InteropServices.GCHandle handle = (System.Runtime.InteropServices.GCHandle)(*(IntPtr*)(((IntPtr)(void*)a) + 0));
        handle.Free();
        *(IntPtr*)(((IntPtr)(void*)a) + 0) = (IntPtr)0;
    }

    /// <summary>
    /// Reads the design dialog from its slot. The cast is a reference conversion, so the caller
    /// gets the very object the handle was created for, not a copy.
    /// </summary>
    [SecuritySafeCritical]
    internal static GuiElements.Dialogs.CustomDialogs.DesignDlg GetDesignDlg(DesignDlgHandleSlot* a)
    {
        System.Runtime.InteropServices.GCHandle handle = (System.Runtime.InteropServices.GCHandle)(*(IntPtr*)(((IntPtr)(void*)a) + 0));
        return (GuiElements.Dialogs.CustomDialogs.DesignDlg)handle.Target;
    }

    /// <summary>
    /// Same read as GetDesignDlg; both paths depend on the slot still holding a live handle.
    /// </summary>
    [SecuritySafeCritical]
    internal static GuiElements.Dialogs.CustomDialogs.DesignDlg GetDesignDlgTarget(DesignDlgHandleSlot* a)
    {
        System.Runtime.InteropServices.GCHandle handle = (System.Runtime.InteropServices.GCHandle)(*(IntPtr*)(((IntPtr)(void*)a) + 0));
        return (GuiElements.Dialogs.CustomDialogs.DesignDlg)handle.Target;
    }

    /// <summary>
    /// Ends the slot's hold on the design dialog; the field is zero when this returns.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void FreeDesignDlgHandle(DesignDlgHandleSlot* a)
    {
        GCHandle handle = (GCHandle)(*(IntPtr*)(((IntPtr)(void*)a) + 0));
        handle.Free();
        *(IntPtr*)(((IntPtr)(void*)a) + 0) = (IntPtr)0;
    }

    /// <summary>
    /// Ignores both the DimTextDlgWPF pointer and the given parent and always returns a null window
    /// pointer, so a caller that uses the result as an owner window gets none.
    /// </summary>
    internal static HWND__* ResolveDimTextDlgParent(dialogs.DimTextDlgWPF* a, HWND__* parent)
    {
        return (HWND__*)0;
    }

    /// <summary>
    /// Reads the split-button model. Unlike the dialog slots, this slot can be retargeted by
    /// SetToolBarSplitButtonModel, so two reads separated by a Set can return different models.
    /// </summary>
    [SecuritySafeCritical]
    internal static GuiElements.ToolBarElements.ToolBarSplitButtonModel GetToolBarSplitButtonModel(ToolBarSplitButtonHandleSlot* a)
    {
        GCHandle handle = (GCHandle)(*(IntPtr*)(((IntPtr)(void*)a) + 0));
        return (GuiElements.ToolBarElements.ToolBarSplitButtonModel)handle.Target;
    }

    /// <summary>
    /// Same body as GetToolBarSplitButtonModel; after a Set both return the new model.
    /// </summary>
    [SecuritySafeCritical]
    internal static GuiElements.ToolBarElements.ToolBarSplitButtonModel GetToolBarSplitButtonModelTarget(ToolBarSplitButtonHandleSlot* a)
    {
        GCHandle handle = (GCHandle)(*(IntPtr*)(((IntPtr)(void*)a) + 0));
        return (GuiElements.ToolBarElements.ToolBarSplitButtonModel)handle.Target;
    }

    /// <summary>
    /// Points the slot's existing handle at a new model without allocating a new handle, so the
    /// IntPtr in the slot does not change. Example: after Set(a, m2) on a slot that held m1,
    /// GetToolBarSplitButtonModel(a) returns m2 and m1 is no longer held by this slot. The slot
    /// must already hold an allocated handle.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static ToolBarSplitButtonHandleSlot* SetToolBarSplitButtonModel(ToolBarSplitButtonHandleSlot* a, GuiElements.ToolBarElements.ToolBarSplitButtonModel t)
    {
        // The GCHandle here is a struct copy of the slot's value, but it names the same
        // handle-table entry as the slot.
        System.Runtime.InteropServices.GCHandle handle = (System.Runtime.InteropServices.GCHandle)(*(IntPtr*)(((IntPtr)(void*)a) + 0));
        // Setting Target writes through to the shared handle-table entry, so the change is visible
        // to every holder of the same IntPtr, not only to this local copy.
        handle.Target = t;
        // Returns the same slot pointer it was given, so the call can be chained or used inline.
        return a;
    }

    /// <summary>
    /// Frees the handle even if it was retargeted, releasing whichever model it last pointed at.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void FreeToolBarSplitButtonHandle(ToolBarSplitButtonHandleSlot* a)
    {
        GCHandle handle = (GCHandle)(*(IntPtr*)(((IntPtr)(void*)a) + 0));
        handle.Free();
        *(IntPtr*)(((IntPtr)(void*)a) + 0) = (IntPtr)0;
    }

    /// <summary>
    /// Handler lookup for the dim-text dialog; the slot type keeps it apart from the DimTextDlg
    /// slot read by GetDimTextDlg.
    /// </summary>
    [SecuritySafeCritical]
    internal static dialogs.DimTextDialogEventsHandler GetDimTextDialogEventsHandler(DimTextDialogHandleSlot* a)
    {
        System.Runtime.InteropServices.GCHandle handle = (System.Runtime.InteropServices.GCHandle)(*(IntPtr*)(((IntPtr)(void*)a) + 0));
        return (dialogs.DimTextDialogEventsHandler)handle.Target;
    }

    /// <summary>
    /// Releases the events-handler handle only; the DimTextDlg slot has its own handle and its own
    /// FreeDimTextDlgHandle.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void FreeDimTextDialogHandle(DimTextDialogHandleSlot* a)
    {
        GCHandle handle = (GCHandle)(*(IntPtr*)(((IntPtr)(void*)a) + 0));
        handle.Free();
        *(IntPtr*)(((IntPtr)(void*)a) + 0) = (IntPtr)0;
    }

    /// <summary>
    /// Reads the dim-text dialog; like the other getters it does not check for a zero slot, so a
    /// freed slot throws.
    /// </summary>
    [SecuritySafeCritical]
    internal static GuiElements.Dialogs.CustomDialogs.DimTextDlg GetDimTextDlg(DimTextDlgHandleSlot* a)
    {
        System.Runtime.InteropServices.GCHandle handle = (System.Runtime.InteropServices.GCHandle)(*(IntPtr*)(((IntPtr)(void*)a) + 0));
        return (GuiElements.Dialogs.CustomDialogs.DimTextDlg)handle.Target;
    }

    /// <summary>
    /// Same read as GetDimTextDlg.
    /// </summary>
    [SecuritySafeCritical]
    internal static GuiElements.Dialogs.CustomDialogs.DimTextDlg GetDimTextDlgTarget(DimTextDlgHandleSlot* a)
    {
        System.Runtime.InteropServices.GCHandle handle = (System.Runtime.InteropServices.GCHandle)(*(IntPtr*)(((IntPtr)(void*)a) + 0));
        return (GuiElements.Dialogs.CustomDialogs.DimTextDlg)handle.Target;
    }

    /// <summary>
    /// Releases the dim-text dialog handle and clears the slot.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void FreeDimTextDlgHandle(DimTextDlgHandleSlot* a)
    {
        System.Runtime.InteropServices.GCHandle handle = (System.Runtime.InteropServices.GCHandle)(*(IntPtr*)(((IntPtr)(void*)a) + 0));
        handle.Free();
        *(IntPtr*)(((IntPtr)(void*)a) + 0) = (IntPtr)0;
    }

    /// <summary>
    /// Passes the block and the value 40 to delete only when _Dealloc is true; when it is false the
    /// method does nothing and the memory stays with the caller.
    /// </summary>
    internal static void ReleaseRawBlock(NativeLayouts.RawBlock* a, [MarshalAs(UnmanagedType.U1)] bool _Dealloc)
    {
        // MarshalAs(UnmanagedType.U1) marshals the flag as a single byte, so a native caller
        // passes 0 for false and 1 for true.
        if (_Dealloc)
        {
            delete((void*)a, 40ul);
        }
    }

    /// <summary>
    /// Reads the dim-value dialog's events handler from its slot.
    /// </summary>
    [SecuritySafeCritical]
    internal static dialogs.DimValueDialogEventsHandler GetDimValueDialogEventsHandler(DimValueDialogHandleSlot* a)
    {
        System.Runtime.InteropServices.GCHandle handle = (System.Runtime.InteropServices.GCHandle)(*(IntPtr*)(((IntPtr)(void*)a) + 0));
        return (dialogs.DimValueDialogEventsHandler)handle.Target;
    }

    /// <summary>
    /// Frees the dim-value events-handler handle; later reads through this slot throw.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void FreeDimValueDialogHandle(DimValueDialogHandleSlot* a)
    {
        GCHandle handle = (GCHandle)(*(IntPtr*)(((IntPtr)(void*)a) + 0));
        handle.Free();
        *(IntPtr*)(((IntPtr)(void*)a) + 0) = (IntPtr)0;
    }

    /// <summary>
    /// Reads the dim-value dialog; it matches GetDimValueDlgTarget line for line.
    /// </summary>
    [SecuritySafeCritical]
    internal static GuiElements.Dialogs.CustomDialogs.DimValueDlg GetDimValueDlg(DimValueDlgHandleSlot* a)
    {
        System.Runtime.InteropServices.GCHandle handle = (System.Runtime.InteropServices.GCHandle)(*(IntPtr*)(((IntPtr)(void*)a) + 0));
        return (GuiElements.Dialogs.CustomDialogs.DimValueDlg)handle.Target;
    }

    /// <summary>
    /// Same read as GetDimValueDlg.
    /// </summary>
    [SecuritySafeCritical]
    internal static GuiElements.Dialogs.CustomDialogs.DimValueDlg GetDimValueDlgTarget(DimValueDlgHandleSlot* a)
    {
        System.Runtime.InteropServices.GCHandle handle = (System.Runtime.InteropServices.GCHandle)(*(IntPtr*)(((IntPtr)(void*)a) + 0));
        return (GuiElements.Dialogs.CustomDialogs.DimValueDlg)handle.Target;
    }

    /// <summary>
    /// Releases the dim-value dialog handle and clears the slot.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void FreeDimValueDlgHandle(DimValueDlgHandleSlot* a)
    {
        GCHandle handle = (GCHandle)(*(IntPtr*)(((IntPtr)(void*)a) + 0));
        handle.Free();
        *(IntPtr*)(((IntPtr)(void*)a) + 0) = (IntPtr)0;
    }

    /// <summary>
    /// Has an empty body, so calling it leaves the object unchanged.
    /// </summary>
    internal static void ClearCObjectState(CObject* a)
    {
    }

    /// <summary>
    /// Hands p to delete with no size argument, unlike ReleaseRawBlock, which also passes a fixed
    /// value.
    /// </summary>
    internal static void DeleteBuffer(void* p)
    {
        delete(p);
    }

    /// <summary>
    /// Has an empty body: neither the object nor the archive is read or written.
    /// </summary>
    internal static void SerializeObject(CObject* a, CArchive* ar)
    {
    }

    /// <summary>
    /// Has an empty body, so it performs no check on the object and never fails.
    /// </summary>
    internal static void AssertValidObject(CObject* a)
    {
    }

    /// <summary>
    /// Has an empty body and writes nothing to the dump context.
    /// </summary>
    internal static void DumpObject(CObject* a, CDumpContext* dc)
    {
    }

    /// <summary>
    /// Reads the DimVarDialog events handler; its slot type is named DimVarDialogEventsSlot rather
    /// than following the HandleSlot naming of the other slots.
    /// </summary>
    [SecuritySafeCritical]
    internal static dialogs.DimVarDialogEventsHandler GetDimVarDialogEventsHandler(DimVarDialogEventsSlot* a)
    {
        System.Runtime.InteropServices.GCHandle handle = (System.Runtime.InteropServices.GCHandle)(*(IntPtr*)(((IntPtr)(void*)a) + 0));
        return (dialogs.DimVarDialogEventsHandler)handle.Target;
    }

    /// <summary>
    /// Frees the DimVarDialog events-handler handle and zeroes its slot.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void FreeDimVarDialogEventsHandle(DimVarDialogEventsSlot* a)
    {
        GCHandle handle = (GCHandle)(*(IntPtr*)(((IntPtr)(void*)a) + 0));
        handle.Free();
        *(IntPtr*)(((IntPtr)(void*)a) + 0) = (IntPtr)0;
    }

    /// <summary>
    /// Reads the DimVarDialog from a DimVarDialogRef, which is laid out the same way as the other
    /// slots, with the handle at offset 0.
    /// </summary>
    [SecuritySafeCritical]
    internal static GuiElements.Dialogs.DimVarDialog GetDimVarDialog(DimVarDialogRef* a)
    {
        System.Runtime.InteropServices.GCHandle handle = (System.Runtime.InteropServices.GCHandle)(*(IntPtr*)(((IntPtr)(void*)a) + 0));
        return (GuiElements.Dialogs.DimVarDialog)handle.Target;
    }

    /// <summary>
    /// Same read as GetDimVarDialog.
    /// </summary>
    [SecuritySafeCritical]
    internal static GuiElements.Dialogs.DimVarDialog GetDimVarDialogTarget(DimVarDialogRef* a)
    {
        System.Runtime.InteropServices.GCHandle handle = (System.Runtime.InteropServices.GCHandle)(*(IntPtr*)(((IntPtr)(void*)a) + 0));
        return (GuiElements.Dialogs.DimVarDialog)handle.Target;
    }

    /// <summary>
    /// Releases the DimVarDialogRef handle; after this, both DimVarDialog getters throw for this
    /// ref.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void FreeDimVarDialogRef(DimVarDialogRef* a)
    {
        GCHandle handle = (GCHandle)(*(IntPtr*)(((IntPtr)(void*)a) + 0));
        handle.Free();
        *(IntPtr*)(((IntPtr)(void*)a) + 0) = (IntPtr)0;
    }

    /// <summary>
    /// Reads the doc-refers-to-file dialog from its slot.
    /// </summary>
    [SecuritySafeCritical]
    internal static GuiElements.Dialogs.CustomDialogs.DocRefersToFileDlg GetDocRefersToFileDlg(DocRefersToFileDlgHandleSlot* a)
    {
        GCHandle handle = (GCHandle)(*(IntPtr*)(((IntPtr)(void*)a) + 0));
        return (GuiElements.Dialogs.CustomDialogs.DocRefersToFileDlg)handle.Target;
    }

    /// <summary>
    /// Same read as GetDocRefersToFileDlg.
    /// </summary>
    [SecuritySafeCritical]
    internal static GuiElements.Dialogs.CustomDialogs.DocRefersToFileDlg GetDocRefersToFileDlgTarget(DocRefersToFileDlgHandleSlot* a)
    {
        System.Runtime.InteropServices.GCHandle handle = (System.Runtime.InteropServices.GCHandle)(*(IntPtr*)(((IntPtr)(void*)a) + 0));
        return (GuiElements.Dialogs.CustomDialogs.DocRefersToFileDlg)handle.Target;
    }

    /// <summary>
    /// Frees the doc-refers-to-file dialog handle and zeroes the slot.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void FreeDocRefersToFileHandle(DocRefersToFileDlgHandleSlot* a)
    {
        GCHandle handle = (GCHandle)(*(IntPtr*)(((IntPtr)(void*)a) + 0));
        handle.Free();
        *(IntPtr*)(((IntPtr)(void*)a) + 0) = (IntPtr)0;
    }

    /// <summary>
    /// Reads the document-info dialog; it returns null only if the handle's Target is null.
    /// </summary>
    [SecuritySafeCritical]
    internal static GuiElements.Dialogs.CustomDialogs.DocumentInfoDlg GetDocumentInfoDlg(DocumentInfoDlgHandleSlot* a)
    {
        GCHandle handle = (GCHandle)(*(IntPtr*)(((IntPtr)(void*)a) + 0));
        return (GuiElements.Dialogs.CustomDialogs.DocumentInfoDlg)handle.Target;
    }

    /// <summary>
    /// Same read as GetDocumentInfoDlg.
    /// </summary>
    [SecuritySafeCritical]
    internal static GuiElements.Dialogs.CustomDialogs.DocumentInfoDlg GetDocumentInfoDlgTarget(DocumentInfoDlgHandleSlot* a)
    {
        System.Runtime.InteropServices.GCHandle handle = (System.Runtime.InteropServices.GCHandle)(*(IntPtr*)(((IntPtr)(void*)a) + 0));
        return (GuiElements.Dialogs.CustomDialogs.DocumentInfoDlg)handle.Target;
    }

    /// <summary>
    /// Releases the document-info dialog handle and clears the slot.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void FreeDocumentInfoDlgHandle(DocumentInfoDlgHandleSlot* a)
    {
        System.Runtime.InteropServices.GCHandle handle = (System.Runtime.InteropServices.GCHandle)(*(IntPtr*)(((IntPtr)(void*)a) + 0));
        handle.Free();
        *(IntPtr*)(((IntPtr)(void*)a) + 0) = (IntPtr)0;
    }

    /// <summary>
    /// Reinterprets the pointer as BaseTreeItemData and passes it to cfwa, the same routine used
    /// for licence and util tree items, so all three share one release path.
    /// </summary>
    internal static void ReleaseExtSelObject(ExtSelObjPtr* a)
    {
        cfwa((BaseTreeItemData*)a);
    }

    /// <summary>
    /// Forwards the node unchanged to bhta.
    /// </summary>
    internal static void ReleaseStdPa(NativeLayouts.StdPaNode* a)
    {
        bhta(a);
    }

    /// <summary>
    /// Ignores the DelType argument and forwards only the pointer and delIndex to bhte, returning
    /// its result unchanged.
    /// </summary>
    internal static ObjPropBase* GetObjectPropertyAt(ScaleFactor* a, ulong delIndex, DelType __unnamed001)
    {
        return bhte(a, delIndex);
    }

    /// <summary>
    /// Reads the extended-selection dialog's events handler from its slot.
    /// </summary>
    [SecuritySafeCritical]
    internal static dialogs.ExtendedSelectionDialogEventsHandler GetExtendedSelectionDialogEventsHandler(ExtendedSelectionDialogHandleSlot* a)
    {
        GCHandle handle = (GCHandle)(*(IntPtr*)(((IntPtr)(void*)a) + 0));
        return (dialogs.ExtendedSelectionDialogEventsHandler)handle.Target;
    }

    /// <summary>
    /// Frees the extended-selection events-handler handle and zeroes its slot.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void FreeExtendedSelectionDialogHandle(ExtendedSelectionDialogHandleSlot* a)
    {
        GCHandle handle = (GCHandle)(*(IntPtr*)(((IntPtr)(void*)a) + 0));
        handle.Free();
        *(IntPtr*)(((IntPtr)(void*)a) + 0) = (IntPtr)0;
    }

    /// <summary>
    /// Reads the extended-selection dialog from its own slot type, separate from the events-handler
    /// slot.
    /// </summary>
    [SecuritySafeCritical]
    internal static GuiElements.Dialogs.CustomDialogs.ExtendedSelectionDlg GetExtendedSelectionDlg(ExtendedSelectionDlgHandleSlot* a)
    {
        GCHandle handle = (GCHandle)(*(IntPtr*)(((IntPtr)(void*)a) + 0));
        return (GuiElements.Dialogs.CustomDialogs.ExtendedSelectionDlg)handle.Target;
    }

    /// <summary>
    /// Same read as GetExtendedSelectionDlg.
    /// </summary>
    [SecuritySafeCritical]
    internal static GuiElements.Dialogs.CustomDialogs.ExtendedSelectionDlg GetExtendedSelectionDlgTarget(ExtendedSelectionDlgHandleSlot* a)
    {
        GCHandle handle = (GCHandle)(*(IntPtr*)(((IntPtr)(void*)a) + 0));
        return (GuiElements.Dialogs.CustomDialogs.ExtendedSelectionDlg)handle.Target;
    }

    /// <summary>
    /// Releases the extended-selection dialog handle and clears the slot.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void FreeExtendedSelectionDlgHandle(ExtendedSelectionDlgHandleSlot* a)
    {
        GCHandle handle = (GCHandle)(*(IntPtr*)(((IntPtr)(void*)a) + 0));
        handle.Free();
        *(IntPtr*)(((IntPtr)(void*)a) + 0) = (IntPtr)0;
    }

    /// <summary>
    /// Reads the generate-table dialog from its slot.
    /// </summary>
    [SecuritySafeCritical]
    internal static GuiElements.Dialogs.CustomDialogs.GenerateTableDlg GetGenerateTableDlg(GenerateTableDlgHandleSlot* a)
    {
        GCHandle handle = (GCHandle)(*(IntPtr*)(((IntPtr)(void*)a) + 0));
        return (GuiElements.Dialogs.CustomDialogs.GenerateTableDlg)handle.Target;
    }

    /// <summary>
    /// Same read as GetGenerateTableDlg.
    /// </summary>
    [SecuritySafeCritical]
    internal static GuiElements.Dialogs.CustomDialogs.GenerateTableDlg GetGenerateTableDlgTarget(GenerateTableDlgHandleSlot* a)
    {
        GCHandle handle = (GCHandle)(*(IntPtr*)(((IntPtr)(void*)a) + 0));
        return (GuiElements.Dialogs.CustomDialogs.GenerateTableDlg)handle.Target;
    }

    /// <summary>
    /// Frees the generate-table dialog handle and zeroes the slot.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void FreeGenerateTableDlgHandle(GenerateTableDlgHandleSlot* a)
    {
        System.Runtime.InteropServices.GCHandle handle = (System.Runtime.InteropServices.GCHandle)(*(IntPtr*)(((IntPtr)(void*)a) + 0));
        handle.Free();
        *(IntPtr*)(((IntPtr)(void*)a) + 0) = (IntPtr)0;
    }

    /// <summary>
    /// Reads the groups dialog's events handler from its slot.
    /// </summary>
    [SecuritySafeCritical]
    internal static dialogs.GroupsDialogEventsHandler GetGroupsDialogEventsHandler(GroupsDialogHandleSlot* a)
    {
        System.Runtime.InteropServices.GCHandle handle = (System.Runtime.InteropServices.GCHandle)(*(IntPtr*)(((IntPtr)(void*)a) + 0));
        return (dialogs.GroupsDialogEventsHandler)handle.Target;
    }

    /// <summary>
    /// Frees the groups events-handler handle; the GroupsDlg slot is untouched.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void FreeGroupsDialogHandle(GroupsDialogHandleSlot* a)
    {
        GCHandle handle = (GCHandle)(*(IntPtr*)(((IntPtr)(void*)a) + 0));
        handle.Free();
        *(IntPtr*)(((IntPtr)(void*)a) + 0) = (IntPtr)0;
    }

    /// <summary>
    /// Reads the groups dialog from its slot.
    /// </summary>
    [SecuritySafeCritical]
    internal static GuiElements.Dialogs.CustomDialogs.GroupsDlg GetGroupsDlg(GroupsDlgHandleSlot* a)
    {
        GCHandle handle = (GCHandle)(*(IntPtr*)(((IntPtr)(void*)a) + 0));
        return (GuiElements.Dialogs.CustomDialogs.GroupsDlg)handle.Target;
    }

    /// <summary>
    /// Same read as GetGroupsDlg.
    /// </summary>
    [SecuritySafeCritical]
    internal static GuiElements.Dialogs.CustomDialogs.GroupsDlg GetGroupsDlgTarget(GroupsDlgHandleSlot* a)
    {
        System.Runtime.InteropServices.GCHandle handle = (System.Runtime.InteropServices.GCHandle)(*(IntPtr*)(((IntPtr)(void*)a) + 0));
        return (GuiElements.Dialogs.CustomDialogs.GroupsDlg)handle.Target;
    }

    /// <summary>
    /// Releases the groups dialog handle and clears the slot.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void FreeGroupsDlgHandle(GroupsDlgHandleSlot* a)
    {
        GCHandle handle = (GCHandle)(*(IntPtr*)(((IntPtr)(void*)a) + 0));
        handle.Free();
        *(IntPtr*)(((IntPtr)(void*)a) + 0) = (IntPtr)0;
    }

    /// <summary>
    /// Reads the handbook dialog from its slot.
    /// </summary>
    [SecuritySafeCritical]
    internal static GuiElements.Dialogs.CustomDialogs.HandbookDlg GetHandbookDlg(HandbookDlgHandleSlot* a)
    {
        System.Runtime.InteropServices.GCHandle handle = (System.Runtime.InteropServices.GCHandle)(*(IntPtr*)(((IntPtr)(void*)a) + 0));
        return (GuiElements.Dialogs.CustomDialogs.HandbookDlg)handle.Target;
    }

    /// <summary>
    /// Same read as GetHandbookDlg.
    /// </summary>
    [SecuritySafeCritical]
    internal static GuiElements.Dialogs.CustomDialogs.HandbookDlg GetHandbookDlgTarget(HandbookDlgHandleSlot* a)
    {
        System.Runtime.InteropServices.GCHandle handle = (System.Runtime.InteropServices.GCHandle)(*(IntPtr*)(((IntPtr)(void*)a) + 0));
        return (GuiElements.Dialogs.CustomDialogs.HandbookDlg)handle.Target;
    }

    /// <summary>
    /// Frees the handbook dialog handle and zeroes the slot.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void FreeHandbookDlgHandle(HandbookDlgHandleSlot* a)
    {
        GCHandle handle = (GCHandle)(*(IntPtr*)(((IntPtr)(void*)a) + 0));
        handle.Free();
        *(IntPtr*)(((IntPtr)(void*)a) + 0) = (IntPtr)0;
    }

    /// <summary>
    /// Reinterprets the parameter block as its BaseDialogParam form and passes it to bbbo, so the
    /// release goes through the base-parameter routine.
    /// </summary>
    internal static void ReleaseInformationDlgParam(dialogs.InformationDlgParam* a)
    {
        bbbo((dialogs.BaseDialogParam*)a);
    }

    /// <summary>
    /// Reads the information dialog's events handler.
    /// </summary>
    [SecuritySafeCritical]
    internal static dialogs.InformationDlgEventsHandler GetInformationDialogEventsHandler(InformationDialogHandleSlot* a)
    {
        GCHandle handle = (GCHandle)(*(IntPtr*)(((IntPtr)(void*)a) + 0));
        return (dialogs.InformationDlgEventsHandler)handle.Target;
    }

    /// <summary>
    /// Frees the information dialog's events-handler handle and clears its slot.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void FreeInformationDialogHandle(InformationDialogHandleSlot* a)
    {
        GCHandle handle = (GCHandle)(*(IntPtr*)(((IntPtr)(void*)a) + 0));
        handle.Free();
        *(IntPtr*)(((IntPtr)(void*)a) + 0) = (IntPtr)0;
    }

    /// <summary>
    /// Reads the information-window model, which lives in GuiElements.Common rather than among the
    /// custom dialogs.
    /// </summary>
    [SecuritySafeCritical]
    internal static GuiElements.Common.InformationWindowModel GetInformationWindowModel(InformationWindowHandleSlot* a)
    {
        System.Runtime.InteropServices.GCHandle handle = (System.Runtime.InteropServices.GCHandle)(*(IntPtr*)(((IntPtr)(void*)a) + 0));
        return (GuiElements.Common.InformationWindowModel)handle.Target;
    }

    /// <summary>
    /// Same read as GetInformationWindowModel.
    /// </summary>
    [SecuritySafeCritical]
    internal static GuiElements.Common.InformationWindowModel GetInformationWindowModelTarget(InformationWindowHandleSlot* a)
    {
        System.Runtime.InteropServices.GCHandle handle = (System.Runtime.InteropServices.GCHandle)(*(IntPtr*)(((IntPtr)(void*)a) + 0));
        return (GuiElements.Common.InformationWindowModel)handle.Target;
    }

    /// <summary>
    /// Releases the information-window model handle and zeroes the slot.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void FreeInformationWindowHandle(InformationWindowHandleSlot* a)
    {
        GCHandle handle = (GCHandle)(*(IntPtr*)(((IntPtr)(void*)a) + 0));
        handle.Free();
        *(IntPtr*)(((IntPtr)(void*)a) + 0) = (IntPtr)0;
    }

    /// <summary>
    /// Reads the insert-variable-reference dialog's events handler.
    /// </summary>
    [SecuritySafeCritical]
    internal static dialogs.InsertVarRefDialogEventsHandler GetInsertVarRefDialogEventsHandler(InsertVarRefDialogHandleSlot* a)
    {
        GCHandle handle = (GCHandle)(*(IntPtr*)(((IntPtr)(void*)a) + 0));
        return (dialogs.InsertVarRefDialogEventsHandler)handle.Target;
    }

    /// <summary>
    /// Frees that events-handler handle and zeroes the slot.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void FreeInsertVarRefDialogHandle(InsertVarRefDialogHandleSlot* a)
    {
        System.Runtime.InteropServices.GCHandle handle = (System.Runtime.InteropServices.GCHandle)(*(IntPtr*)(((IntPtr)(void*)a) + 0));
        handle.Free();
        *(IntPtr*)(((IntPtr)(void*)a) + 0) = (IntPtr)0;
    }

    /// <summary>
    /// Reads the variable-tree model. No free or set method for VarTreeHandleSlot appears in this
    /// class, so its handle is released elsewhere.
    /// </summary>
    [SecuritySafeCritical]
    internal static GuiElements.ApplicationModels.VarTreeModel GetVarTreeModel(VarTreeHandleSlot* a)
    {
        GCHandle handle = (GCHandle)(*(IntPtr*)(((IntPtr)(void*)a) + 0));
        return (GuiElements.ApplicationModels.VarTreeModel)handle.Target;
    }

    /// <summary>
    /// Reads the insert-variable-reference dialog from its slot.
    /// </summary>
    [SecuritySafeCritical]
    internal static GuiElements.Dialogs.CustomDialogs.InsertVarRefDlg GetInsertVarRefDlg(InsertVarRefDlgHandleSlot* a)
    {
        GCHandle handle = (GCHandle)(*(IntPtr*)(((IntPtr)(void*)a) + 0));
        return (GuiElements.Dialogs.CustomDialogs.InsertVarRefDlg)handle.Target;
    }

    /// <summary>
    /// Same read as GetInsertVarRefDlg.
    /// </summary>
    [SecuritySafeCritical]
    internal static GuiElements.Dialogs.CustomDialogs.InsertVarRefDlg GetInsertVarRefDlgTarget(InsertVarRefDlgHandleSlot* a)
    {
        System.Runtime.InteropServices.GCHandle handle = (System.Runtime.InteropServices.GCHandle)(*(IntPtr*)(((IntPtr)(void*)a) + 0));
        return (GuiElements.Dialogs.CustomDialogs.InsertVarRefDlg)handle.Target;
    }

    /// <summary>
    /// Releases the insert-variable-reference dialog handle and clears the slot.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void FreeInsertVarRefDlgHandle(InsertVarRefDlgHandleSlot* a)
    {
        System.Runtime.InteropServices.GCHandle handle = (System.Runtime.InteropServices.GCHandle)(*(IntPtr*)(((IntPtr)(void*)a) + 0));
        handle.Free();
        *(IntPtr*)(((IntPtr)(void*)a) + 0) = (IntPtr)0;
    }

    /// <summary>
    /// Reads the keyboard-shortcuts dialog from its slot.
    /// </summary>
    [SecuritySafeCritical]
    internal static GuiElements.Dialogs.CustomDialogs.KeyboardShortcutsDlg GetKeyboardShortcutsDlg(KeyboardShortcutsDlgHandleSlot* a)
    {
        GCHandle handle = (GCHandle)(*(IntPtr*)(((IntPtr)(void*)a) + 0));
        return (GuiElements.Dialogs.CustomDialogs.KeyboardShortcutsDlg)handle.Target;
    }

    /// <summary>
    /// Same read as GetKeyboardShortcutsDlg.
    /// </summary>
    [SecuritySafeCritical]
    internal static GuiElements.Dialogs.CustomDialogs.KeyboardShortcutsDlg GetKeyboardShortcutsDlgTarget(KeyboardShortcutsDlgHandleSlot* a)
    {
        GCHandle handle = (GCHandle)(*(IntPtr*)(((IntPtr)(void*)a) + 0));
        return (GuiElements.Dialogs.CustomDialogs.KeyboardShortcutsDlg)handle.Target;
    }

    /// <summary>
    /// Frees the keyboard-shortcuts dialog handle and zeroes the slot.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void FreeKeyboardShortcutsDlgHandle(KeyboardShortcutsDlgHandleSlot* a)
    {
        System.Runtime.InteropServices.GCHandle handle = (System.Runtime.InteropServices.GCHandle)(*(IntPtr*)(((IntPtr)(void*)a) + 0));
        handle.Free();
        *(IntPtr*)(((IntPtr)(void*)a) + 0) = (IntPtr)0;
    }

    /// <summary>
    /// Reads the layers-filter dialog's events handler.
    /// </summary>
    [SecuritySafeCritical]
    internal static dialogs.LayersFilterDialogEventsHandler GetLayersFilterDialogEventsHandler(LayersFilterDialogHandleSlot* a)
    {
        GCHandle handle = (GCHandle)(*(IntPtr*)(((IntPtr)(void*)a) + 0));
        return (dialogs.LayersFilterDialogEventsHandler)handle.Target;
    }

    /// <summary>
    /// Frees the layers-filter events-handler handle and zeroes the slot.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void FreeLayersFilterDialogHandle(LayersFilterDialogHandleSlot* a)
    {
        GCHandle handle = (GCHandle)(*(IntPtr*)(((IntPtr)(void*)a) + 0));
        handle.Free();
        *(IntPtr*)(((IntPtr)(void*)a) + 0) = (IntPtr)0;
    }

    /// <summary>
    /// Reads the layers-filter dialog from its slot.
    /// </summary>
    [SecuritySafeCritical]
    internal static GuiElements.Dialogs.CustomDialogs.LayersFilterDlg GetLayersFilterDlg(LayersFilterDlgHandleSlot* a)
    {
        GCHandle handle = (GCHandle)(*(IntPtr*)(((IntPtr)(void*)a) + 0));
        return (GuiElements.Dialogs.CustomDialogs.LayersFilterDlg)handle.Target;
    }

    /// <summary>
    /// Same read as GetLayersFilterDlg.
    /// </summary>
    [SecuritySafeCritical]
    internal static GuiElements.Dialogs.CustomDialogs.LayersFilterDlg GetLayersFilterDlgTarget(LayersFilterDlgHandleSlot* a)
    {
        GCHandle handle = (GCHandle)(*(IntPtr*)(((IntPtr)(void*)a) + 0));
        return (GuiElements.Dialogs.CustomDialogs.LayersFilterDlg)handle.Target;
    }

    /// <summary>
    /// Releases the layers-filter dialog handle and clears the slot.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void FreeLayersFilterDlgHandle(LayersFilterDlgHandleSlot* a)
    {
        System.Runtime.InteropServices.GCHandle handle = (System.Runtime.InteropServices.GCHandle)(*(IntPtr*)(((IntPtr)(void*)a) + 0));
        handle.Free();
        *(IntPtr*)(((IntPtr)(void*)a) + 0) = (IntPtr)0;
    }

    /// <summary>
    /// Reads the library-object insert dialog's events handler, typed as
    /// LibObjInsertDlgEventsHandler.
    /// </summary>
    [SecuritySafeCritical]
    internal static dialogs.LibObjInsertDlgEventsHandler GetLibObjInsertDialogEventsHandler(LibObjInsertDialogHandleSlot* a)
    {
        GCHandle handle = (GCHandle)(*(IntPtr*)(((IntPtr)(void*)a) + 0));
        return (dialogs.LibObjInsertDlgEventsHandler)handle.Target;
    }

    /// <summary>
    /// Frees that events-handler handle and zeroes the slot.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void FreeLibObjInsertDialogHandle(LibObjInsertDialogHandleSlot* a)
    {
        GCHandle handle = (GCHandle)(*(IntPtr*)(((IntPtr)(void*)a) + 0));
        handle.Free();
        *(IntPtr*)(((IntPtr)(void*)a) + 0) = (IntPtr)0;
    }

    /// <summary>
    /// Reads the library-object insert dialog from its slot.
    /// </summary>
    [SecuritySafeCritical]
    internal static GuiElements.Dialogs.CustomDialogs.LibObjInsertDlg GetLibObjInsertDlg(LibObjInsertDlgHandleSlot* a)
    {
        System.Runtime.InteropServices.GCHandle handle = (System.Runtime.InteropServices.GCHandle)(*(IntPtr*)(((IntPtr)(void*)a) + 0));
        return (GuiElements.Dialogs.CustomDialogs.LibObjInsertDlg)handle.Target;
    }

    /// <summary>
    /// Same read as GetLibObjInsertDlg.
    /// </summary>
    [SecuritySafeCritical]
    internal static GuiElements.Dialogs.CustomDialogs.LibObjInsertDlg GetLibObjInsertDlgTarget(LibObjInsertDlgHandleSlot* a)
    {
        GCHandle handle = (GCHandle)(*(IntPtr*)(((IntPtr)(void*)a) + 0));
        return (GuiElements.Dialogs.CustomDialogs.LibObjInsertDlg)handle.Target;
    }

    /// <summary>
    /// Releases the library-object insert dialog handle and clears the slot.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void FreeLibObjInsertDlgHandle(LibObjInsertDlgHandleSlot* a)
    {
        GCHandle handle = (GCHandle)(*(IntPtr*)(((IntPtr)(void*)a) + 0));
        handle.Free();
        *(IntPtr*)(((IntPtr)(void*)a) + 0) = (IntPtr)0;
    }

    /// <summary>
    /// Reinterprets the 64-byte-layout block as a StdBaseNode and passes it to bimm.
    /// </summary>
    internal static void ReleaseStdNode(NativeLayouts.NativeBlock64* a)
    {
        bimm((NativeLayouts.StdBaseNode*)a);
    }

    /// <summary>
    /// Passes the same address to bimt twice, once typed as StdGlNode and once as StdGmNode, so
    /// both arguments refer to one node.
    /// </summary>
    internal static void ReleaseStdDb(NativeLayouts.StdDbNode* a)
    {
        bimt((NativeLayouts.StdGlNode*)a, (NativeLayouts.StdGmNode*)a);
    }

    /// <summary>
    /// Ignores its argument and always returns a null component pointer.
    /// </summary>
    internal static AppComponent* GetLibItemComponent(LibItemData* a)
    {
        return (AppComponent*)0;
    }

    /// <summary>
    /// Ignores its argument and always returns ulong.MaxValue, which is 18446744073709551615, the
    /// same bits as -1 in a signed long.
    /// </summary>
    internal static ulong GetLibItemInvalidIndex(LibItemData* a)
    {
        return ulong.MaxValue;
    }

    /// <summary>
    /// Releases a licence tree item through cfwa, by way of its BaseTreeItemData view.
    /// </summary>
    internal static void ReleaseLicenceTreeItem(LicenceTreeItemData* a)
    {
        cfwa((BaseTreeItemData*)a);
    }

    /// <summary>
    /// Always returns a null library pointer, whatever item is passed.
    /// </summary>
    internal static LtLibrary* GetUtilItemLibrary(UtilItemData* a)
    {
        return (LtLibrary*)0;
    }

    /// <summary>
    /// Always returns a null component pointer for any util item.
    /// </summary>
    internal static AppComponent* GetUtilItemComponent(UtilItemData* a)
    {
        return (AppComponent*)0;
    }

    /// <summary>
    /// Releases a util item through cfwa, the same path as licence and extended-selection items.
    /// </summary>
    internal static void ReleaseUtilItem(UtilItemData* a)
    {
        cfwa((BaseTreeItemData*)a);
    }

    /// <summary>
    /// Always returns a null library pointer for any app item.
    /// </summary>
    internal static LtLibrary* GetAppItemLibrary(AppItemData* a)
    {
        return (LtLibrary*)0;
    }

    /// <summary>
    /// Always returns ulong.MaxValue, the same value as GetLibItemInvalidIndex and
    /// GetGroupInvalidIndex.
    /// </summary>
    internal static ulong GetAppItemInvalidIndex(AppItemData* a)
    {
        return ulong.MaxValue;
    }

    /// <summary>
    /// Always returns a null library pointer for any group.
    /// </summary>
    internal static LtLibrary* GetGroupLibrary(GroupData* a)
    {
        return (LtLibrary*)0;
    }

    /// <summary>
    /// Always returns a null component pointer for any group.
    /// </summary>
    internal static AppComponent* GetGroupComponent(GroupData* a)
    {
        return (AppComponent*)0;
    }

    /// <summary>
    /// Always returns ulong.MaxValue regardless of the group passed.
    /// </summary>
    internal static ulong GetGroupInvalidIndex(GroupData* a)
    {
        return ulong.MaxValue;
    }

    /// <summary>
    /// Reinterprets the node as an OptionalDetailNode and passes it to biml.
    /// </summary>
    internal static void ReleaseBoostAfl(boost.BoostAflNode* a)
    {
        biml((boost.optional_detail.OptionalDetailNode*)a);
    }

    /// <summary>
    /// Like ReleaseStdDb, passes one address to bimr under two pointer types.
    /// </summary>
    internal static void ReleaseStdAfm(NativeLayouts.StdAfmNode* a)
    {
        bimr((NativeLayouts.StdAgdNode*)a, (NativeLayouts.StdAgfNode*)a);
    }

    /// <summary>
    /// Calls bimh only when the node's first 8 bytes are nonzero. Example: if that field holds 0,
    /// nothing happens; if it holds 4096, bimh receives the node and 4096.
    /// </summary>
    internal static void ReleaseStdAft(NativeLayouts.StdAftNode* a)
    {
        // Reads the first field as a signed long and reinterprets it as ulong, so a negative value
        // becomes a large nonzero number and still reaches bimh.
        ulong buffer = (ulong)(*(long*)a);
        if (buffer != 0ul)
        {
            bimh((NativeLayouts.StdAgeNode*)a, buffer);
        }
    }

    /// <summary>
    /// Forwards the node unchanged to bimi.
    /// </summary>
    internal static void ReleaseStdAfr(NativeLayouts.StdAfrNode* a)
    {
        bimi(a);
    }
}
