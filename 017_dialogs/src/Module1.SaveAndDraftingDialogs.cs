/*
 * Bridges native code and managed WPF and GDI+ objects through handle slots. A slot is a native
 * struct whose first 8 bytes hold the IntPtr of a GCHandle. Allocate methods create an empty
 * handle and store it in a slot, Set methods attach an object, Resolve methods return that object
 * cast to the expected type, and Free methods release the handle and zero the slot. Each slot is
 * expected to go through that order once. The same class also holds native allocation and deletion
 * helpers, a depth-first tree search, a segment crossing test, and several stubs that return null,
 * false or nothing.
 */
using GuiElements.Common.Models;
using GuiElements.Dialogs.CustomDialogs;
using GuiElements.DocumentTree;
using SnapshotComparator;
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Security;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

internal unsafe partial class Module1
{
    /// <summary>
    /// Reads the 64-bit value stored in the slot, turns it back into a GCHandle, and returns its
    /// target as a RereadChangedFilesDlg. The slot is only read, so the handle stays allocated and
    /// later calls see the same object.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe RereadChangedFilesDlg? ResolveRereadChangedFilesDlg(RereadChangedFilesDlgHandle* handle)
    {
        // The slot's first 8 bytes are read as a long. They must hold a value that an Allocate
        // method wrote and no Free method has zeroed yet.
        nint num = new IntPtr(*(long*)handle);
        GCHandle target = (GCHandle)num;
        // A handle with no target gives null. A target of any other type makes the cast throw
        // InvalidCastException.
        return (RereadChangedFilesDlg)target.Target;
    }

    /// <summary>
    /// Same body as ResolveRereadChangedFilesDlg, so both return the same object for the same slot.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe RereadChangedFilesDlg? ResolveRereadChangedFilesDlgCopy(RereadChangedFilesDlgHandle* handle)
    {
        nint num = new IntPtr(*(long*)handle);
        GCHandle target = (GCHandle)num;
        return (RereadChangedFilesDlg)target.Target;
    }

    /// <summary>
    /// Releases the GCHandle so the dialog can be collected once nothing else refers to it, then
    /// writes 0 into the slot.
    /// </summary>
    [SecurityCritical, DebuggerStepThrough]
    internal static unsafe void FreeRereadChangedFilesDlgHandle(RereadChangedFilesDlgHandle* handle)
    {
        nint num = new IntPtr(*(long*)handle);
        GCHandle target = (GCHandle)num;
        // The handle value has already been copied out of the slot before Free runs. Zeroing the
        // slot afterwards means a later call finds 0 there, not the value of a freed handle.
        target.Free();
        *(long*)handle = 0L;
    }

    /// <summary>
    /// Same resolve pattern as above, with the result cast to SaveDocumentDlg.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe SaveDocumentDlg? ResolveSaveDocumentDlg(SaveDocumentDlgHandle* handle)
    {
        nint num = new IntPtr(*(long*)handle);
        GCHandle target = (GCHandle)num;
        return (SaveDocumentDlg)target.Target;
    }

    /// <summary>
    /// Same body as ResolveSaveDocumentDlg.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe SaveDocumentDlg? ResolveSaveDocumentDlgCopy(SaveDocumentDlgHandle* handle)
    {
        nint num = new IntPtr(*(long*)handle);
        GCHandle target = (GCHandle)num;
        return (SaveDocumentDlg)target.Target;
    }

    /// <summary>
    /// Frees the SaveDocumentDlg handle, then zeros the slot. Resolving through this slot
    /// afterwards is not valid.
    /// </summary>
    [SecurityCritical, DebuggerStepThrough]
    internal static unsafe void FreeSaveDocumentDlgHandle(SaveDocumentDlgHandle* handle)
    {
        nint num = new IntPtr(*(long*)handle);
        GCHandle target = (GCHandle)num;
        target.Free();
        *(long*)handle = 0L;
    }

    /// <summary>
    /// Resolves the slot's target as a SaveRefDocDlg. The wrong target type throws at the cast.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe SaveRefDocDlg? ResolveSaveRefDocDlg(SaveRefDocDlgHandle* handle)
    {
        nint num = new IntPtr(*(long*)handle);
        GCHandle target = (GCHandle)num;
        return (SaveRefDocDlg)target.Target;
    }

    /// <summary>
    /// Same body as ResolveSaveRefDocDlg.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe SaveRefDocDlg? ResolveSaveRefDocDlgCopy(SaveRefDocDlgHandle* handle)
    {
        nint num = new IntPtr(*(long*)handle);
        GCHandle target = (GCHandle)num;
        return (SaveRefDocDlg)target.Target;
    }

    /// <summary>
    /// Frees the SaveRefDocDlg handle and zeros the slot.
    /// </summary>
    [SecurityCritical, DebuggerStepThrough]
    internal static unsafe void FreeSaveRefDocDlgHandle(SaveRefDocDlgHandle* handle)
    {
        nint num = new IntPtr(*(long*)handle);
        GCHandle target = (GCHandle)num;
        target.Free();
        *(long*)handle = 0L;
    }

    /// <summary>
    /// Returns null whatever dialog and parent are passed in, so callers get no window from it.
    /// </summary>
    internal static unsafe HWND__* SaveToRasterDlgWindow(dialogs.SaveToRasterDlgWPF* dialog, HWND__* parent) => null;

    /// <summary>
    /// GCHandle.Alloc(null) creates a normal, strong handle with no target yet. Its IntPtr is
    /// written into the slot, and the same slot pointer is returned so the call can be chained.
    /// </summary>
    [SecuritySafeCritical, DebuggerStepThrough]
    internal static unsafe NewHandleSlot* AllocateNewHandleSlot(NewHandleSlot* handle)
    {
        IntPtr num = (IntPtr)GCHandle.Alloc((object?)null);
        *(long*)handle = (long)num.ToPointer();
        return handle;
    }

    /// <summary>
    /// Resolves the slot as a SaveToRasterDialogEventsHandler.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe dialogs.SaveToRasterDialogEventsHandler? ResolveSaveToRasterEvents(SaveToRasterEventsHandle* handle)
    {
        nint num = new IntPtr(*(long*)handle);
        GCHandle target = (GCHandle)num;
        return (dialogs.SaveToRasterDialogEventsHandler)target.Target;
    }

    /// <summary>
    /// Frees the save-to-raster events handle and zeros its slot.
    /// </summary>
    [SecurityCritical, DebuggerStepThrough]
    internal static unsafe void FreeSaveToRasterEventsHandle(SaveToRasterEventsHandle* handle)
    {
        nint num = new IntPtr(*(long*)handle);
        GCHandle target = (GCHandle)num;
        target.Free();
        *(long*)handle = 0L;
    }

    /// <summary>
    /// Resolves the slot as a SaveToRasterDlg.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe SaveToRasterDlg? ResolveSaveToRasterDlg(SaveToRasterDlgHandle* handle)
    {
        nint num = new IntPtr(*(long*)handle);
        GCHandle target = (GCHandle)num;
        return (SaveToRasterDlg)target.Target;
    }

    /// <summary>
    /// Same body as ResolveSaveToRasterDlg.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe SaveToRasterDlg? ResolveSaveToRasterDlgCopy(SaveToRasterDlgHandle* handle)
    {
        nint num = new IntPtr(*(long*)handle);
        GCHandle target = (GCHandle)num;
        return (SaveToRasterDlg)target.Target;
    }

    /// <summary>
    /// Frees the SaveToRasterDlg handle and zeros the slot.
    /// </summary>
    [DebuggerStepThrough, SecurityCritical]
    internal static unsafe void FreeSaveToRasterDlgHandle(SaveToRasterDlgHandle* handle)
    {
        nint num = new IntPtr(*(long*)handle);
        GCHandle target = (GCHandle)num;
        target.Free();
        *(long*)handle = 0L;
    }

    /// <summary>
    /// Passes the block's memory to delete with a size of 40 bytes only when _Dealloc is true. When
    /// _Dealloc is false, nothing happens and the memory stays owned by the caller.
    /// </summary>
    internal static unsafe void DeleteSheetLayoutBlock(NativeLayouts.SheetLayoutBlock* block, [MarshalAs(UnmanagedType.U1)] bool _Dealloc)
    {
        if (_Dealloc)
        {
            delete((void*)block, 40uL);
        }
    }

    /// <summary>
    /// Resolves the slot as a SheetFormatDialogEventsHandler.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe dialogs.SheetFormatDialogEventsHandler? ResolveSheetFormatEvents(SheetFormatEventsHandle* handle)
    {
        nint num = new IntPtr(*(long*)handle);
        GCHandle target = (GCHandle)num;
        return (dialogs.SheetFormatDialogEventsHandler)target.Target;
    }

    /// <summary>
    /// Frees the sheet-format events handle, then zeros the slot.
    /// </summary>
    [SecurityCritical, DebuggerStepThrough]
    internal static unsafe void FreeSheetFormatEventsHandle(SheetFormatEventsHandle* handle)
    {
        nint num = new IntPtr(*(long*)handle);
        GCHandle target = (GCHandle)num;
        target.Free();
        *(long*)handle = 0L;
    }

    /// <summary>
    /// Resolves the slot as a SheetFormatDlg.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe SheetFormatDlg? ResolveSheetFormatDlg(SheetFormatDlgHandle* handle)
    {
        nint num = new IntPtr(*(long*)handle);
        GCHandle target = (GCHandle)num;
        return (SheetFormatDlg)target.Target;
    }

    /// <summary>
    /// Same body as ResolveSheetFormatDlg.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe SheetFormatDlg? ResolveSheetFormatDlgCopy(SheetFormatDlgHandle* handle)
    {
        nint num = new IntPtr(*(long*)handle);
        GCHandle target = (GCHandle)num;
        return (SheetFormatDlg)target.Target;
    }

    /// <summary>
    /// Frees the SheetFormatDlg handle and zeros the slot.
    /// </summary>
    [DebuggerStepThrough, SecurityCritical]
    internal static unsafe void FreeSheetFormatDlgHandle(SheetFormatDlgHandle* handle)
    {
        nint num = new IntPtr(*(long*)handle);
        GCHandle target = (GCHandle)num;
        target.Free();
        *(long*)handle = 0L;
    }

    /// <summary>
    /// Returns null for every dialog and parent.
    /// </summary>
    internal static unsafe HWND__* SpecificationNameDlgWindow(dialogs.SpecificationNameDlgWPF* dialog, HWND__* parent) => null;

    /// <summary>
    /// Same as DeleteSheetLayoutBlock: it deletes 40 bytes only when _Dealloc is true and does
    /// nothing otherwise.
    /// </summary>
    internal static unsafe void DeleteSymbolBlock(NativeLayouts.SymbolBlock* block, [MarshalAs(UnmanagedType.U1)] bool _Dealloc)
    {
        if (_Dealloc)
        {
            delete((void*)block, 40uL);
        }
    }

    /// <summary>
    /// Resolves the slot as a SymbolDlg.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe SymbolDlg? ResolveSymbolDlg(SymbolDlgHandle* handle)
    {
        nint num = new IntPtr(*(long*)handle);
        GCHandle target = (GCHandle)num;
        return (SymbolDlg)target.Target;
    }

    /// <summary>
    /// Same body as ResolveSymbolDlg.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe SymbolDlg? ResolveSymbolDlgCopy(SymbolDlgHandle* handle)
    {
        nint num = new IntPtr(*(long*)handle);
        GCHandle target = (GCHandle)num;
        return (SymbolDlg)target.Target;
    }

    /// <summary>
    /// Frees the SymbolDlg handle and zeros the slot.
    /// </summary>
    [SecurityCritical, DebuggerStepThrough]
    internal static unsafe void FreeSymbolDlgHandle(SymbolDlgHandle* handle)
    {
        nint num = new IntPtr(*(long*)handle);
        GCHandle target = (GCHandle)num;
        target.Free();
        *(long*)handle = 0L;
    }

    /// <summary>
    /// Resolves the slot as a TableHeaderDialogEventsHandler.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe dialogs.TableHeaderDialogEventsHandler? ResolveTableHeaderEvents(TableHeaderEventsHandle* handle)
    {
        nint num = new IntPtr(*(long*)handle);
        GCHandle target = (GCHandle)num;
        return (dialogs.TableHeaderDialogEventsHandler)target.Target;
    }

    /// <summary>
    /// Same body as ResolveTableHeaderEvents.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe dialogs.TableHeaderDialogEventsHandler? ResolveTableHeaderEventsCopy(TableHeaderEventsHandle* handle)
    {
        nint num = new IntPtr(*(long*)handle);
        GCHandle target = (GCHandle)num;
        return (dialogs.TableHeaderDialogEventsHandler)target.Target;
    }

    /// <summary>
    /// Frees the table-header events handle and zeros the slot.
    /// </summary>
    [DebuggerStepThrough, SecurityCritical]
    internal static unsafe void FreeTableHeaderEventsHandle(TableHeaderEventsHandle* handle)
    {
        nint num = new IntPtr(*(long*)handle);
        GCHandle target = (GCHandle)num;
        target.Free();
        *(long*)handle = 0L;
    }

    /// <summary>
    /// Deletes 40 bytes at block only when _Dealloc is true.
    /// </summary>
    internal static unsafe void DeleteTableHeaderBlock(NativeLayouts.TableHeaderBlock* block, [MarshalAs(UnmanagedType.U1)] bool _Dealloc)
    {
        if (_Dealloc)
        {
            delete((void*)block, 40uL);
        }
    }

    /// <summary>
    /// This hook and the five after it take a document pointer and do nothing with it.
    /// </summary>
    internal static unsafe void EmptyDocumentHookA(CDocument* document) { }

    internal static unsafe void EmptyDocumentHookB(CDocument* document) { }

    internal static unsafe void EmptyDocumentHookC(CDocument* document) { }

    internal static unsafe void EmptyDocumentHookD(CDocument* document) { }

    internal static unsafe void EmptyDocumentHookE(CDocument* document) { }

    internal static unsafe void EmptyDocumentHookF(CDocument* document) { }

    /// <summary>
    /// Resolves the slot as the CustomDialogs TabulationDlg. The nullable cast still throws if the
    /// target has a different type.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe GuiElements.Dialogs.CustomDialogs.TabulationDlg? ResolveTabulationDlg(TabulationDlgHandle* handle)
    {
        nint num = new IntPtr(*(long*)handle);
        GCHandle target = (GCHandle)num;
        return (GuiElements.Dialogs.CustomDialogs.TabulationDlg?)target.Target;
    }

    /// <summary>
    /// Same body as ResolveTabulationDlg.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe GuiElements.Dialogs.CustomDialogs.TabulationDlg? ResolveTabulationDlgCopy(TabulationDlgHandle* handle)
    {
        nint num = new IntPtr(*(long*)handle);
        GCHandle target = (GCHandle)num;
        return (GuiElements.Dialogs.CustomDialogs.TabulationDlg?)target.Target;
    }

    /// <summary>
    /// Frees the TabulationDlg handle and zeros the slot.
    /// </summary>
    [DebuggerStepThrough, SecurityCritical]
    internal static unsafe void FreeTabulationDlgHandle(TabulationDlgHandle* handle)
    {
        nint num = new IntPtr(*(long*)handle);
        GCHandle target = (GCHandle)num;
        target.Free();
        *(long*)handle = 0L;
    }

    /// <summary>
    /// Takes a block and an element range and does nothing with either, so no element in the range
    /// is reset or destroyed here.
    /// </summary>
    internal static unsafe void ResetTabElementRange(NativeLayouts.NativeBlock15* block, dialogs.TabElement* _First, dialogs.TabElement* _Last) { }

    /// <summary>
    /// Returns raw storage for _Count elements of 16 bytes each. It returns null for a count of
    /// zero. The allocator argument is not used.
    /// </summary>
    internal static unsafe dialogs.TabElement* AllocateTabElements(NativeLayouts.TabElementAllocator* allocator, ulong _Count)
    {
        // The limit is the largest count whose 16-byte total still fits in a ulong:
        // 1152921504606846975 × 16 = 18446744073709551600. Larger counts are passed to
        // ThrowBadArrayNewLength.
        if (_Count > 1152921504606846975uL)
            ThrowBadArrayNewLength();
        ulong num = _Count * 16uL;
        // A total of 4096 bytes or more goes to AllocateLargeBlock, and a smaller nonzero total
        // goes to @new. For example, _Count 300 gives 4800 bytes and takes the large path, while
        // _Count 3 gives 48 bytes and takes @new.
        void* num2 = num >= 4096 ? AllocateLargeBlock(num) : (num != 0L ? @new(num) : null);
        return (dialogs.TabElement*)num2;
    }

    /// <summary>
    /// Resolves the slot as a ThreadDlg.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe ThreadDlg? ResolveThreadDlg(ThreadDlgHandle* handle)
    {
        nint num = new IntPtr(*(long*)handle);
        GCHandle target = (GCHandle)num;
        return (ThreadDlg)target.Target;
    }

    /// <summary>
    /// Same body as ResolveThreadDlg.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe ThreadDlg? ResolveThreadDlgCopy(ThreadDlgHandle* handle)
    {
        nint num = new IntPtr(*(long*)handle);
        GCHandle target = (GCHandle)num;
        return (ThreadDlg)target.Target;
    }

    /// <summary>
    /// Frees the ThreadDlg handle and zeros the slot.
    /// </summary>
    [DebuggerStepThrough, SecurityCritical]
    internal static unsafe void FreeThreadDlgHandle(ThreadDlgHandle* handle)
    {
        nint num = new IntPtr(*(long*)handle);
        GCHandle target = (GCHandle)num;
        target.Free();
        *(long*)handle = 0L;
    }

    /// <summary>
    /// Resolves the slot as a ToleranceClassDlg.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe ToleranceClassDlg? ResolveToleranceClassDlg(ToleranceClassDlgHandle* handle)
    {
        nint num = new IntPtr(*(long*)handle);
        GCHandle target = (GCHandle)num;
        return (ToleranceClassDlg)target.Target;
    }

    /// <summary>
    /// Same body as ResolveToleranceClassDlg.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe ToleranceClassDlg? ResolveToleranceClassDlgCopy(ToleranceClassDlgHandle* handle)
    {
        nint num = new IntPtr(*(long*)handle);
        GCHandle target = (GCHandle)num;
        return (ToleranceClassDlg)target.Target;
    }

    /// <summary>
    /// Frees the ToleranceClassDlg handle and zeros the slot.
    /// </summary>
    [DebuggerStepThrough, SecurityCritical]
    internal static unsafe void FreeToleranceClassDlgHandle(ToleranceClassDlgHandle* handle)
    {
        nint num = new IntPtr(*(long*)handle);
        GCHandle target = (GCHandle)num;
        target.Free();
        *(long*)handle = 0L;
    }

    /// <summary>
    /// Resolves the slot as a ToleranceDlg.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe ToleranceDlg? ResolveToleranceDlg(ToleranceDlgHandle* handle)
    {
        nint num = new IntPtr(*(long*)handle);
        GCHandle target = (GCHandle)num;
        return (ToleranceDlg)target.Target;
    }

    /// <summary>
    /// Same body as ResolveToleranceDlg.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe ToleranceDlg? ResolveToleranceDlgCopy(ToleranceDlgHandle* handle)
    {
        nint num = new IntPtr(*(long*)handle);
        GCHandle target = (GCHandle)num;
        return (ToleranceDlg)target.Target;
    }

    /// <summary>
    /// Frees the ToleranceDlg handle and zeros the slot.
    /// </summary>
    [DebuggerStepThrough, SecurityCritical]
    internal static unsafe void FreeToleranceDlgHandle(ToleranceDlgHandle* handle)
    {
        nint num = new IntPtr(*(long*)handle);
        GCHandle target = (GCHandle)num;
        target.Free();
        *(long*)handle = 0L;
    }

    /// <summary>
    /// Resolves the slot as a TransferToTheLayerDialogEventsHandler.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe dialogs.TransferToTheLayerDialogEventsHandler? ResolveTransferLayerEvents(TransferLayerEventsHandle* handle)
    {
        nint num = new IntPtr(*(long*)handle);
        GCHandle target = (GCHandle)num;
        return (dialogs.TransferToTheLayerDialogEventsHandler)target.Target;
    }

    /// <summary>
    /// Frees the transfer-layer events handle and zeros the slot.
    /// </summary>
    [DebuggerStepThrough, SecurityCritical]
    internal static unsafe void FreeTransferLayerEventsHandle(TransferLayerEventsHandle* handle)
    {
        nint num = new IntPtr(*(long*)handle);
        GCHandle target = (GCHandle)num;
        target.Free();
        *(long*)handle = 0L;
    }

    /// <summary>
    /// Resolves the slot as a TransferToTheLayerDlg.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe TransferToTheLayerDlg? ResolveTransferLayerDlg(TransferLayerDlgHandle* handle)
    {
        nint num = new IntPtr(*(long*)handle);
        GCHandle target = (GCHandle)num;
        return (TransferToTheLayerDlg)target.Target;
    }

    /// <summary>
    /// Same body as ResolveTransferLayerDlg.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe TransferToTheLayerDlg? ResolveTransferLayerDlgCopy(TransferLayerDlgHandle* handle)
    {
        nint num = new IntPtr(*(long*)handle);
        GCHandle target = (GCHandle)num;
        return (TransferToTheLayerDlg)target.Target;
    }

    /// <summary>
    /// Frees the TransferToTheLayerDlg handle and zeros the slot.
    /// </summary>
    [DebuggerStepThrough, SecurityCritical]
    internal static unsafe void FreeTransferLayerDlgHandle(TransferLayerDlgHandle* handle)
    {
        nint num = new IntPtr(*(long*)handle);
        GCHandle target = (GCHandle)num;
        target.Free();
        *(long*)handle = 0L;
    }

    /// <summary>
    /// Returns raw storage for _Count records of 120 bytes each, using the same size thresholds as
    /// AllocateTabElements.
    /// </summary>
    internal static unsafe NativeLayouts.TableHeaderStorage* AllocateTableHeaderRecords(NativeLayouts.TableHeaderAllocator* allocator, ulong _Count)
    {
        // 153722867280912930 is the floor of the ulong maximum divided by 120, so every accepted
        // count passes the checked multiply below without overflow.
        if (_Count > 153722867280912930uL)
            ThrowBadArrayNewLength();
        ulong num1 = checked(_Count * 120uL);
        // Zero records give null. For example, 34 records give 4080 bytes and go to @new, while 35
        // records give 4200 bytes and go to AllocateLargeBlock.
        void* num2 = num1 >= 4096 ? AllocateLargeBlock(num1) : (num1 != 0L ? @new(num1) : null);
        return (NativeLayouts.TableHeaderStorage*)num2;
    }

    /// <summary>
    /// Forwards the same address, reinterpreted as a BaseBlockCore pointer, to
    /// DisposeBaseBlockCore.
    /// </summary>
    internal static unsafe void DisposeBaseBlock(NativeLayouts.BaseBlock* block) => DisposeBaseBlockCore((NativeLayouts.BaseBlockCore*)block);

    /// <summary>
    /// Ignores the exception pointer, so calling it has no effect.
    /// </summary>
    internal static unsafe void OnExceptionRaised(NativeLayouts.exception* exception) { }

    /// <summary>
    /// Resolves the slot as a VariableTableDialogEventsHandler.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe dialogs.VariableTableDialogEventsHandler? ResolveVariableTableEvents(VariableTableEventsHandle* handle)
    {
        nint num = new IntPtr(*(long*)handle);
        GCHandle target = (GCHandle)num;
        return (dialogs.VariableTableDialogEventsHandler)target.Target;
    }

    /// <summary>
    /// Frees the variable-table events handle and zeros the slot.
    /// </summary>
    [DebuggerStepThrough, SecurityCritical]
    internal static unsafe void FreeVariableTableEventsHandle(VariableTableEventsHandle* handle)
    {
        nint num = new IntPtr(*(long*)handle);
        GCHandle target = (GCHandle)num;
        target.Free();
        *(long*)handle = 0L;
    }

    /// <summary>
    /// Resolves the slot as a VariableTableDlg.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe VariableTableDlg? ResolveVariableTableDlg(VariableTableDlgHandle* handle)
    {
        nint num = new IntPtr(*(long*)handle);
        GCHandle target = (GCHandle)num;
        return (VariableTableDlg)target.Target;
    }

    /// <summary>
    /// Same body as ResolveVariableTableDlg.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe VariableTableDlg? ResolveVariableTableDlgCopy(VariableTableDlgHandle* handle)
    {
        nint num = new IntPtr(*(long*)handle);
        GCHandle target = (GCHandle)num;
        return (VariableTableDlg)target.Target;
    }

    /// <summary>
    /// Frees the VariableTableDlg handle and zeros the slot.
    /// </summary>
    [DebuggerStepThrough, SecurityCritical]
    internal static unsafe void FreeVariableTableDlgHandle(VariableTableDlgHandle* handle)
    {
        nint num = new IntPtr(*(long*)handle);
        GCHandle target = (GCHandle)num;
        target.Free();
        *(long*)handle = 0L;
    }

    /// <summary>
    /// Returns false for every call.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsUnsupportedFeature() => false;

    /// <summary>
    /// Returns a null pointer, so callers must not dereference the result.
    /// </summary>
    internal static unsafe NativeLayouts.StringRef* GetEmptyValueBuffer() => null;

    /// <summary>
    /// Returns a null pointer, not a buffer.
    /// </summary>
    internal static unsafe double* GetEmptyDoublePointer() => null;

    /// <summary>
    /// Does a depth-first, pre-order search and returns the first item whose DataBaseId is nonzero,
    /// or null if there is none. Example: a root with id 0 has children A (id 0, with child B id 7)
    /// and C (id 3). The search returns B, because A's whole subtree is searched before C. The
    /// dialog argument is only passed down the recursion.
    /// </summary>
    internal static unsafe BaseTreeItem? FindWhatsWrongItem(dialogs.WhatsWrongDlgWPF* dialog, BaseTreeItem? treeItem)
    {
        if ((object?)treeItem == null)
            return null;
        // Every item reached, children included, is cast to WhatsWrongTreeItem. An item of another
        // BaseTreeItem type makes the cast throw InvalidCastException.
        if (((WhatsWrongTreeItem)treeItem).DataBaseId != 0)
            return treeItem;
        // Items and Count are read again on each pass, so the loop follows the collection as it is
        // at that moment.
        for (int index = 0; index < treeItem.Items.Count; ++index)
        {
            ObservableCollection<BaseTreeItem> items = treeItem.Items;
            BaseTreeItem? found = FindWhatsWrongItem(dialog, items[index]);
            // The first non-null result from a subtree ends the search, so later siblings are
            // never visited.
            if ((object?)found != null)
                return found;
        }
        return null;
    }

    /// <summary>
    /// Resolves the slot as a WhatsWrongDialogEventsHandler.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe dialogs.WhatsWrongDialogEventsHandler? ResolveWhatsWrongEvents(WhatsWrongEventsHandle* handle)
    {
        nint num = new IntPtr(*(long*)handle);
        GCHandle target = (GCHandle)num;
        return (dialogs.WhatsWrongDialogEventsHandler)target.Target;
    }

    /// <summary>
    /// Frees the whats-wrong events handle and zeros the slot.
    /// </summary>
    [SecurityCritical, DebuggerStepThrough]
    internal static unsafe void FreeWhatsWrongEventsHandle(WhatsWrongEventsHandle* handle)
    {
        nint num = new IntPtr(*(long*)handle);
        GCHandle target = (GCHandle)num;
        target.Free();
        *(long*)handle = 0L;
    }

    /// <summary>
    /// Resolves the slot as a WhatsWrongDlg.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe WhatsWrongDlg? ResolveWhatsWrongDlg(WhatsWrongDlgHandle* handle)
    {
        nint num = new IntPtr(*(long*)handle);
        GCHandle target = (GCHandle)num;
        return (WhatsWrongDlg)target.Target;
    }

    /// <summary>
    /// Same body as ResolveWhatsWrongDlg.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe WhatsWrongDlg? ResolveWhatsWrongDlgCopy(WhatsWrongDlgHandle* handle)
    {
        nint num = new IntPtr(*(long*)handle);
        GCHandle target = (GCHandle)num;
        return (WhatsWrongDlg)target.Target;
    }

    /// <summary>
    /// Frees the WhatsWrongDlg handle and zeros the slot.
    /// </summary>
    [DebuggerStepThrough, SecurityCritical]
    internal static unsafe void FreeWhatsWrongDlgHandle(WhatsWrongDlgHandle* handle)
    {
        nint num = new IntPtr(*(long*)handle);
        GCHandle target = (GCHandle)num;
        target.Free();
        *(long*)handle = 0L;
    }

    /// <summary>
    /// Returns pnt1 minus pnt2 as a WPF Vector, so argument order sets the direction. For example,
    /// (2,2) and (0,0) give (2,2), and swapping them gives (−2,−2).
    /// </summary>
    internal static System.Windows.Vector MakeVectorFromPoints(ref System.Drawing.Point pnt1, ref System.Drawing.Point pnt2) => new System.Windows.Vector(pnt1.X - pnt2.X, pnt1.Y - pnt2.Y);

    /// <summary>
    /// Tests whether segment line1 (start to end) and segment line2 cross. It solves line1_start +
    /// t·(line1_end − line1_start) = line2_start + u·(line2_end − line2_start) for t and u using 2D
    /// cross products. The segments cross only when both t and u lie in [0, 1]; touching at an
    /// endpoint counts as crossing. Example: line1 (0,0)-(2,2) and line2 (0,2)-(2,0) give denominator = 8,
    /// t = 4/8 = 0.5 and u = 4/8 = 0.5, so the result is true.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool SegmentsIntersect(
      ref System.Drawing.Point line1_start,
      ref System.Drawing.Point line1_end,
      ref System.Drawing.Point line2_start,
      ref System.Drawing.Point line2_end)
    {
        // vector1 is line2_start minus line2_end, which is line2's direction reversed. vector2 is
        // line1's direction.
        System.Windows.Vector vector1 = MakeVectorFromPoints(ref line2_start, ref line2_end);
        System.Windows.Vector vector2 = MakeVectorFromPoints(ref line1_end, ref line1_start);
        // denominator is the cross product of line1's direction and line2's reversed direction, the
        // shared denominator for both parameters. For parallel or collinear segments it is 0. The
        // divisions below then give NaN or ±Infinity, one of the range comparisons fails, and the
        // result is false even when collinear segments overlap.
        double denominator = vector2.X * vector1.Y - vector2.Y * vector1.X;
        // vector3 recomputes the same value as vector1. vector4 is line2_start minus line1_start,
        // the offset between the two start points.
        System.Windows.Vector vector3 = MakeVectorFromPoints(ref line2_start, ref line2_end);
        System.Windows.Vector vector4 = MakeVectorFromPoints(ref line2_start, ref line1_start);
        // t is the parameter along line1. The operand order of each cross product matters:
        // swapping any pair flips the sign and moves valid hits outside [0, 1].
        double t = (vector4.X * vector3.Y - vector4.Y * vector3.X) / denominator;
        // vector5 equals vector4 and vector6 equals vector2, so u reuses the same two differences
        // in the other cross-product pairing.
        System.Windows.Vector vector5 = MakeVectorFromPoints(ref line2_start, ref line1_start);
        System.Windows.Vector vector6 = MakeVectorFromPoints(ref line1_end, ref line1_start);
        // u is the parameter along line2, computed with the same denominator as t so
        // both keep a consistent sign.
        double u = (vector6.X * vector5.Y - vector6.Y * vector5.X) / denominator;
        // All four bounds are inclusive. For example, line1 (0,0)-(1,1) and line2 (0,2)-(2,0) give
        // denominator 4, t = 4/4 = 1 and u = 2/4 = 0.5. Line1 ends exactly on line2, and the
        // result is true.
        return t >= 0.0 && u >= 0.0 && t <= 1.0 && u <= 1.0;
    }

    /// <summary>
    /// Resolves the slot as a System.Drawing.Graphics.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe System.Drawing.Graphics? ResolveGraphics(GraphicsHandle* handle)
    {
        nint num = new IntPtr(*(long*)handle);
        GCHandle target = (GCHandle)num;
        return (System.Drawing.Graphics)target.Target;
    }

    /// <summary>
    /// Replaces the target of the existing handle in place. The slot's value does not change, so
    /// any copy of that slot value now resolves to t. Returns _this for chaining.
    /// </summary>
    [DebuggerStepThrough, SecurityCritical]
    internal static unsafe GraphicsHandle* SetGraphicsTarget(GraphicsHandle* _this, System.Drawing.Graphics t)
    {
        nint num = new IntPtr(*(long*)_this);
        GCHandle target = (GCHandle)num;
        target.Target = t;
        return _this;
    }

    /// <summary>
    /// Frees the Graphics handle and zeros the slot. This does not dispose the Graphics object
    /// itself.
    /// </summary>
    [SecurityCritical, DebuggerStepThrough]
    internal static unsafe void FreeGraphicsHandle(GraphicsHandle* handle)
    {
        nint num = new IntPtr(*(long*)handle);
        GCHandle target = (GCHandle)num;
        target.Free();
        *(long*)handle = 0L;
    }

    /// <summary>
    /// Same as AllocateNewHandleSlot: an empty strong handle is stored in the slot.
    /// SetGraphicsTarget is then needed before ResolveGraphics returns anything other than null.
    /// </summary>
    [SecuritySafeCritical, DebuggerStepThrough]
    internal static unsafe GraphicsHandle* AllocateGraphicsHandle(GraphicsHandle* handle)
    {
        IntPtr num = (IntPtr)GCHandle.Alloc((object?)null);
        *(long*)handle = (long)num.ToPointer();
        return handle;
    }

    /// <summary>
    /// Resolves the slot as a WriteableBitmap.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe WriteableBitmap? ResolveWriteableBitmap(WriteableBitmapHandle* handle)
    {
        nint num = new IntPtr(*(long*)handle);
        GCHandle target = (GCHandle)num;
        return (WriteableBitmap)target.Target;
    }

    /// <summary>
    /// Same body as ResolveWriteableBitmap.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe WriteableBitmap? ResolveWriteableBitmapCopy(WriteableBitmapHandle* handle)
    {
        nint num = new IntPtr(*(long*)handle);
        GCHandle target = (GCHandle)num;
        return (WriteableBitmap)target.Target;
    }

    /// <summary>
    /// Points the existing handle at t without changing the slot value, then returns _this.
    /// </summary>
    [SecurityCritical, DebuggerStepThrough]
    internal static unsafe WriteableBitmapHandle* SetWriteableBitmapTarget(WriteableBitmapHandle* _this, WriteableBitmap t)
    {
        nint num = new IntPtr(*(long*)_this);
        GCHandle target = (GCHandle)num;
        target.Target = t;
        return _this;
    }

    /// <summary>
    /// Frees the WriteableBitmap handle and zeros the slot.
    /// </summary>
    [SecurityCritical, DebuggerStepThrough]
    internal static unsafe void FreeWriteableBitmapHandle(WriteableBitmapHandle* handle)
    {
        nint num = new IntPtr(*(long*)handle);
        GCHandle target = (GCHandle)num;
        target.Free();
        *(long*)handle = 0L;
    }

    /// <summary>
    /// Stores a new, empty strong handle in the slot. SetWriteableBitmapTarget fills it later.
    /// </summary>
    [DebuggerStepThrough, SecuritySafeCritical]
    internal static unsafe WriteableBitmapHandle* AllocateWriteableBitmapHandle(WriteableBitmapHandle* handle)
    {
        IntPtr num = (IntPtr)GCHandle.Alloc((object?)null);
        *(long*)handle = (long)num.ToPointer();
        return handle;
    }

    /// <summary>
    /// Resolves the slot as a WPF Image control.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe System.Windows.Controls.Image? ResolveImage(ImageHandle* handle)
    {
        nint num = new IntPtr(*(long*)handle);
        GCHandle target = (GCHandle)num;
        return (System.Windows.Controls.Image)target.Target;
    }

    /// <summary>
    /// Same body as ResolveImage.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe System.Windows.Controls.Image? ResolveImageCopy(ImageHandle* handle)
    {
        nint num = new IntPtr(*(long*)handle);
        GCHandle target = (GCHandle)num;
        return (System.Windows.Controls.Image)target.Target;
    }

    /// <summary>
    /// Accepts null, which clears the handle's target while keeping the handle allocated. Resolving
    /// afterwards returns null.
    /// </summary>
    [DebuggerStepThrough, SecurityCritical]
    internal static unsafe ImageHandle* SetImageTarget(ImageHandle* _this, System.Windows.Controls.Image? t)
    {
        nint num = new IntPtr(*(long*)_this);
        GCHandle target = (GCHandle)num;
        target.Target = (object?)t;
        return _this;
    }

    /// <summary>
    /// Frees the Image handle and zeros the slot.
    /// </summary>
    [DebuggerStepThrough, SecurityCritical]
    internal static unsafe void FreeImageHandle(ImageHandle* handle)
    {
        nint num = new IntPtr(*(long*)handle);
        GCHandle target = (GCHandle)num;
        target.Free();
        *(long*)handle = 0L;
    }

    /// <summary>
    /// Resolves a GcHandleSlot2 slot as a System.Drawing.Pen. A target of any other type throws at
    /// the cast.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe System.Drawing.Pen? ResolvePen(GcHandleSlot2* handle)
    {
        nint num = new IntPtr(*(long*)handle);
        GCHandle target = (GCHandle)num;
        return (System.Drawing.Pen)target.Target;
    }

    /// <summary>
    /// Same body as ResolvePen.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe System.Drawing.Pen? ResolvePenCopy(GcHandleSlot2* handle)
    {
        nint num = new IntPtr(*(long*)handle);
        GCHandle target = (GCHandle)num;
        return (System.Drawing.Pen)target.Target;
    }
}
