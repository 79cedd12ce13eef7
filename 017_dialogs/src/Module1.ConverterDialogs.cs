/*
 * Connects native dialog structures to managed WPF dialog objects, and adds small helpers for
 * native memory and colors. Each slot type keeps a GCHandle as a raw integer in its first eight
 * bytes. GetTarget and ConvertToTarget turn that integer back into a GCHandle and cast its Target
 * to the dialog, window model or events handler paired with the slot. FreeHandle releases the
 * handle and writes zero into the slot, so a slot may be resolved only after a handle was stored
 * and before it is freed, and freed once. The other methods size and allocate native arrays,
 * forward teardown to native routines, and convert colors between packed integers and Color.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security;
using System.Windows.Media;
using GuiElements.Common;
using GuiElements.Dialogs.CustomDialogs;
using NativeLayouts;

internal partial class Module1
{
    /// <summary>
    /// Reads the handle before freeing it, then zeroes the slot so it no longer holds a released
    /// value. Converting that zero later throws InvalidOperationException, so a second FreeHandle,
    /// or any GetTarget on the same slot, fails instead of using a freed handle.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal unsafe static void FreeHandle(GcHandleSlot* a)
    {
        // The first eight bytes of the slot hold the handle as an integer, and the conversion on
        // the next line rebuilds the GCHandle from it.
        IntPtr intPtr = new IntPtr(*(long*)a);
        GCHandle val = (GCHandle)intPtr;
        val.Free();
        *(long*)a = 0L;
    }

    /// <summary>
    /// Frees the 40-byte block only when _Dealloc is true. With false, the call returns without
    /// touching a.
    /// </summary>
    internal unsafe static void ScalarDeletingDestructor(NativeLayouts.aaw* a, [MarshalAs(UnmanagedType.U1)] bool _Dealloc)
    {
        if (_Dealloc)
        {
            // The size passed here must equal the size of an aaw block. The same 40 appears for
            // aci, acj and adh.
            delete(a, 40uL);
        }
    }

    /// <summary>
    /// The slot must hold a live handle. A zero value throws InvalidOperationException in the
    /// conversion, and a target that is not an AssmRebuildRequestDlg throws InvalidCastException. A
    /// handle whose target is null returns null.
    /// </summary>
    [SecuritySafeCritical]
    internal unsafe static AssmRebuildRequestDlg GetTarget(AssmRebuildHandleSlot* a)
    {
        IntPtr intPtr = new IntPtr(*(long*)a);
        GCHandle val = (GCHandle)intPtr;
        return (AssmRebuildRequestDlg)val.Target;
    }

    /// <summary>
    /// Takes the same steps as GetTarget for this slot type and gives the same result, so either
    /// can be used on a live slot.
    /// </summary>
    [SecuritySafeCritical]
    internal unsafe static AssmRebuildRequestDlg ConvertToTarget(AssmRebuildHandleSlot* a)
    {
        IntPtr intPtr = new IntPtr(*(long*)a);
        GCHandle val = (GCHandle)intPtr;
        return (AssmRebuildRequestDlg)val.Target;
    }

    /// <summary>
    /// After this call, GetTarget or ConvertToTarget on the same AssmRebuildHandleSlot throws,
    /// because the slot now reads zero.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal unsafe static void FreeHandle(AssmRebuildHandleSlot* a)
    {
        IntPtr intPtr = new IntPtr(*(long*)a);
        GCHandle val = (GCHandle)intPtr;
        val.Free();
        *(long*)a = 0L;
    }

    /// <summary>
    /// Resolves the ButtonsDlg with the same conversion and cast rules as the AssmRebuildRequestDlg
    /// overload: a zero slot throws, and a wrong target type throws InvalidCastException.
    /// </summary>
    [SecuritySafeCritical]
    internal unsafe static ButtonsDlg GetTarget(ButtonsHandleSlot* a)
    {
        IntPtr intPtr = new IntPtr(*(long*)a);
        GCHandle val = (GCHandle)intPtr;
        return (ButtonsDlg)val.Target;
    }

    [SecuritySafeCritical]
    internal unsafe static ButtonsDlg ConvertToTarget(ButtonsHandleSlot* a)
    {
        IntPtr intPtr = new IntPtr(*(long*)a);
        GCHandle val = (GCHandle)intPtr;
        return (ButtonsDlg)val.Target;
    }

    /// <summary>
    /// Releases the ButtonsDlg handle. The read must come before Free, and the zero write after it.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal unsafe static void FreeHandle(ButtonsHandleSlot* a)
    {
        IntPtr intPtr = new IntPtr(*(long*)a);
        GCHandle val = (GCHandle)intPtr;
        val.Free();
        *(long*)a = 0L;
    }

    /// <summary>
    /// Passes the address unchanged as a BaseDialogParam pointer, so bbbo works on the start of the
    /// ChangingVarsTableDialogParam. DestroyDocumentViewDlgParam follows the same pattern.
    /// </summary>
    internal unsafe static void DestroyChangingVarsTableDialogParam(dialogs.ChangingVarsTableDialogParam* a)
    {
        bbbo((dialogs.BaseDialogParam*)a);
    }

    /// <summary>
    /// Returns true for NaN and for positive or negative infinity, and false for every finite
    /// value. For example, 1e308 gives false and double.PositiveInfinity gives true.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsInvalidNumber(double value)
    {
        return double.IsNaN(value) || double.IsNegativeInfinity(value) || double.IsInfinity(value);
    }

    /// <summary>
    /// Hands the same address to bdnv as both an abo and an abq pointer, so both parameters refer
    /// to one abf object.
    /// </summary>
    internal unsafe static void DestroyList(NativeLayouts.abf* a)
    {
        bdnv((NativeLayouts.abo*)a, (NativeLayouts.abq*)a);
    }

    /// <summary>
    /// Recovers the ChangingVarsTableDlgEventsHandler kept in the slot. The cast throws
    /// InvalidCastException if the handle targets another type.
    /// </summary>
    [SecuritySafeCritical]
    internal unsafe static dialogs.ChangingVarsTableDlgEventsHandler GetTarget(ChangingVarsEventsSlot* a)
    {
        IntPtr intPtr = new IntPtr(*(long*)a);
        GCHandle val = (GCHandle)intPtr;
        return (dialogs.ChangingVarsTableDlgEventsHandler)val.Target;
    }

    /// <summary>
    /// Frees the events-handler handle and zeroes its slot. The ChangingVarsModelSlot for the same
    /// dialog is separate and must be freed on its own.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal unsafe static void FreeHandle(ChangingVarsEventsSlot* a)
    {
        IntPtr intPtr = new IntPtr(*(long*)a);
        GCHandle val = (GCHandle)intPtr;
        val.Free();
        *(long*)a = 0L;
    }

    /// <summary>
    /// Returns the ChangingVarsTableWindowModel held by the slot. A zero slot throws in the
    /// conversion rather than returning null.
    /// </summary>
    [SecuritySafeCritical]
    internal unsafe static ChangingVarsTableWindowModel GetTarget(ChangingVarsModelSlot* a)
    {
        IntPtr intPtr = new IntPtr(*(long*)a);
        GCHandle val = (GCHandle)intPtr;
        return (ChangingVarsTableWindowModel)val.Target;
    }

    [SecuritySafeCritical]
    internal unsafe static ChangingVarsTableWindowModel ConvertToTarget(ChangingVarsModelSlot* a)
    {
        IntPtr intPtr = new IntPtr(*(long*)a);
        GCHandle val = (GCHandle)intPtr;
        return (ChangingVarsTableWindowModel)val.Target;
    }

    /// <summary>
    /// Reading, freeing and then zeroing, in that order, keeps the slot from holding a handle that
    /// has already been released.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal unsafe static void FreeHandle(ChangingVarsModelSlot* a)
    {
        IntPtr intPtr = new IntPtr(*(long*)a);
        GCHandle val = (GCHandle)intPtr;
        val.Free();
        *(long*)a = 0L;
    }

    /// <summary>
    /// Stores the node address in the first eight bytes of a and returns a itself, so the call can
    /// be used as an expression. Nothing else in a changes.
    /// </summary>
    internal unsafe static NativeLayouts.abp* SetNode(NativeLayouts.abp* a, NativeLayouts.abn* _Pnode, NativeLayouts.abo* _Plist)
    {
        *(long*)a = (long)_Pnode;
        return a;
    }

    /// <summary>
    /// Two iterators differ exactly when their first 64-bit words differ. Nothing beyond those
    /// eight bytes is compared.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool IteratorsDiffer(boost.iterators.abt* lhs, boost.iterators.abt* rhs)
    {
        return *(long*)lhs != *(long*)rhs;
    }

    /// <summary>
    /// Allocates room for _Count 40-byte nodes. The limit 461168601842738790 × 40 =
    /// 18446744073709551600 is the largest such product that fits in 64 bits, so counts above it go
    /// to atwg before the multiplication.
    /// </summary>
    internal unsafe static NativeLayouts.abn* AllocateNodes(NativeLayouts.abq* a, ulong _Count)
    {
        if (_Count > 461168601842738790uL)
        {
            atwg();
        }
        ulong num = _Count * 40;
        void* ptr;
        // Requests of 4096 bytes or more go to ausa, and smaller nonzero ones go to @new. For
        // example, 100 nodes need 4000 bytes and use @new, while 103 nodes need 4120 bytes and use
        // ausa.
        if (num >= 4096)
        {
            ptr = ausa(num);
        }
        else if (num != 0)
        {
            ptr = @new(num);
        }
        else
        {
            // A zero count allocates nothing and returns null, so callers receive null for an
            // empty request.
            ptr = null;
        }
        return (NativeLayouts.abn*)ptr;
    }

    /// <summary>
    /// Both DestroyTree overloads reinterpret their argument as an abx at the same address and pass
    /// it to bdog.
    /// </summary>
    internal unsafe static void DestroyTree(NativeLayouts.abw* a)
    {
        bdog((NativeLayouts.abx*)a);
    }

    internal unsafe static void DestroyTree(NativeLayouts.aby* a)
    {
        bdog((NativeLayouts.abx*)a);
    }

    /// <summary>
    /// Takes red from bits 0–7, green from bits 8–15 and blue from bits 16–23. Bits 24–31 are
    /// ignored, and Color.FromRgb sets alpha to 255. For example, 0x00FF8040 gives R 0x40, G 0x80
    /// and B 0xFF.
    /// </summary>
    internal static Color ColorFromUInt(uint color)
    {
        return Color.FromRgb((byte)color, (byte)((ushort)color >> 8), (byte)(color >> 16));
    }

    /// <summary>
    /// Packs a color in the reverse layout of ColorFromUInt: red in the low byte, blue in bits
    /// 16–23, top byte zero and alpha dropped. R 0x40, G 0x80, B 0xFF packs to 0x00FF8040.
    /// ColorToUInt(ColorFromUInt(x)) equals x with its top byte cleared.
    /// </summary>
    internal static uint ColorToUInt(Color color)
    {
        byte red = color.R;
        byte green = color.G;
        return (uint)color.B << 16 | (uint)green << 8 | red;
    }

    /// <summary>
    /// Returns the ColorSelectDlg behind the slot. The slot must still hold the handle that
    /// FreeHandle has not yet cleared.
    /// </summary>
    [SecuritySafeCritical]
    internal unsafe static ColorSelectDlg GetTarget(ColorSelectSlot* a)
    {
        IntPtr intPtr = new IntPtr(*(long*)a);
        GCHandle val = (GCHandle)intPtr;
        return (ColorSelectDlg)val.Target;
    }

    [SecuritySafeCritical]
    internal unsafe static ColorSelectDlg ConvertToTarget(ColorSelectSlot* a)
    {
        IntPtr intPtr = new IntPtr(*(long*)a);
        GCHandle val = (GCHandle)intPtr;
        return (ColorSelectDlg)val.Target;
    }

    /// <summary>
    /// Frees the ColorSelectDlg handle and leaves zero in the slot.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal unsafe static void FreeHandle(ColorSelectSlot* a)
    {
        IntPtr intPtr = new IntPtr(*(long*)a);
        GCHandle val = (GCHandle)intPtr;
        val.Free();
        *(long*)a = 0L;
    }

    /// <summary>
    /// Both DestroyContent overloads end in bdpz on the same address. This overload only changes
    /// the pointer type from nh to acf.
    /// </summary>
    internal unsafe static void DestroyContent(NativeLayouts.nh* a)
    {
        bdpz((NativeLayouts.acf*)a);
    }

    internal unsafe static void DestroyContent(NativeLayouts.acf* a)
    {
        bdpz(a);
    }

    /// <summary>
    /// Casts the handle target to ContentDialogEventsHandler. A null target comes back as null, and
    /// a target of another type throws InvalidCastException.
    /// </summary>
    [SecuritySafeCritical]
    internal unsafe static dialogs.ContentDialogEventsHandler GetTarget(ContentDialogEventsSlot* a)
    {
        IntPtr intPtr = new IntPtr(*(long*)a);
        GCHandle val = (GCHandle)intPtr;
        return (dialogs.ContentDialogEventsHandler)val.Target;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal unsafe static void FreeHandle(ContentDialogEventsSlot* a)
    {
        IntPtr intPtr = new IntPtr(*(long*)a);
        GCHandle val = (GCHandle)intPtr;
        val.Free();
        *(long*)a = 0L;
    }

    /// <summary>
    /// Like the aaw overload, frees 40 bytes at a only when _Dealloc is true. The acj overload
    /// below behaves the same way.
    /// </summary>
    internal unsafe static void ScalarDeletingDestructor(NativeLayouts.aci* a, [MarshalAs(UnmanagedType.U1)] bool _Dealloc)
    {
        if (_Dealloc)
        {
            delete(a, 40uL);
        }
    }

    internal unsafe static void ScalarDeletingDestructor(NativeLayouts.acj* a, [MarshalAs(UnmanagedType.U1)] bool _Dealloc)
    {
        if (_Dealloc)
        {
            delete(a, 40uL);
        }
    }

    /// <summary>
    /// Resolves the DWG/DXF export events handler. It shares the conversion rules of every
    /// GetTarget here.
    /// </summary>
    [SecuritySafeCritical]
    internal unsafe static dialogs.ConverterDwgDxfExportDialogEventsHandler GetTarget(DwgDxfExportEventsSlot* a)
    {
        IntPtr intPtr = new IntPtr(*(long*)a);
        GCHandle val = (GCHandle)intPtr;
        return (dialogs.ConverterDwgDxfExportDialogEventsHandler)val.Target;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal unsafe static void FreeHandle(DwgDxfExportEventsSlot* a)
    {
        IntPtr intPtr = new IntPtr(*(long*)a);
        GCHandle val = (GCHandle)intPtr;
        val.Free();
        *(long*)a = 0L;
    }

    /// <summary>
    /// Returns the ConverterDwgDxfExportDlg. This slot is distinct from DwgDxfExportEventsSlot, and
    /// each is freed through its own FreeHandle.
    /// </summary>
    [SecuritySafeCritical]
    internal unsafe static ConverterDwgDxfExportDlg GetTarget(DwgDxfExportSlot* a)
    {
        IntPtr intPtr = new IntPtr(*(long*)a);
        GCHandle val = (GCHandle)intPtr;
        return (ConverterDwgDxfExportDlg)val.Target;
    }

    [SecuritySafeCritical]
    internal unsafe static ConverterDwgDxfExportDlg ConvertToTarget(DwgDxfExportSlot* a)
    {
        IntPtr intPtr = new IntPtr(*(long*)a);
        GCHandle val = (GCHandle)intPtr;
        return (ConverterDwgDxfExportDlg)val.Target;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal unsafe static void FreeHandle(DwgDxfExportSlot* a)
    {
        IntPtr intPtr = new IntPtr(*(long*)a);
        GCHandle val = (GCHandle)intPtr;
        val.Free();
        *(long*)a = 0L;
    }

    /// <summary>
    /// Forwards to begt, the same routine that ReleaseOwnedPointer(acx*) calls with a stored
    /// address.
    /// </summary>
    internal unsafe static void DestroyStyleRange(NativeLayouts.mi* a)
    {
        begt(a);
    }

    /// <summary>
    /// Forwards to begv, which ReleaseOwnedPointer(acw*) also calls.
    /// </summary>
    internal unsafe static void DestroyBlock(NativeBlock08* a)
    {
        begv(a);
    }

    /// <summary>
    /// Recovers the DWG/DXF import events handler from its slot.
    /// </summary>
    [SecuritySafeCritical]
    internal unsafe static dialogs.ConverterDwgDxfImportDialogEventsHandler GetTarget(DwgDxfImportEventsSlot* a)
    {
        IntPtr intPtr = new IntPtr(*(long*)a);
        GCHandle val = (GCHandle)intPtr;
        return (dialogs.ConverterDwgDxfImportDialogEventsHandler)val.Target;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal unsafe static void FreeHandle(DwgDxfImportEventsSlot* a)
    {
        IntPtr intPtr = new IntPtr(*(long*)a);
        GCHandle val = (GCHandle)intPtr;
        val.Free();
        *(long*)a = 0L;
    }

    /// <summary>
    /// Returns the ConverterDwgDxfImportDlg. Calling this after FreeHandle on the same slot throws
    /// InvalidOperationException.
    /// </summary>
    [SecuritySafeCritical]
    internal unsafe static ConverterDwgDxfImportDlg GetTarget(DwgDxfImportSlot* a)
    {
        IntPtr intPtr = new IntPtr(*(long*)a);
        GCHandle val = (GCHandle)intPtr;
        return (ConverterDwgDxfImportDlg)val.Target;
    }

    [SecuritySafeCritical]
    internal unsafe static ConverterDwgDxfImportDlg ConvertToTarget(DwgDxfImportSlot* a)
    {
        IntPtr intPtr = new IntPtr(*(long*)a);
        GCHandle val = (GCHandle)intPtr;
        return (ConverterDwgDxfImportDlg)val.Target;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal unsafe static void FreeHandle(DwgDxfImportSlot* a)
    {
        IntPtr intPtr = new IntPtr(*(long*)a);
        GCHandle val = (GCHandle)intPtr;
        val.Free();
        *(long*)a = 0L;
    }

    /// <summary>
    /// Treats the first eight bytes of a as an owned address. Zero means nothing is owned, so bbds
    /// is skipped; otherwise bbds receives the address as an integer. The stored value in a is left
    /// as it was.
    /// </summary>
    internal unsafe static void ReleaseOwnedPointer(NativeLayouts.acv* a)
    {
        ulong num = (ulong)(*(long*)a);
        if (num != 0)
        {
            bbds(num);
        }
    }

    /// <summary>
    /// Uses the same zero check as the acv overload, but sends a nonzero address to begv.
    /// </summary>
    internal unsafe static void ReleaseOwnedPointer(NativeLayouts.acw* a)
    {
        ulong num = (ulong)(*(long*)a);
        if (num != 0)
        {
            begv(num);
        }
    }

    /// <summary>
    /// Uses the same zero check again, this time handing a nonzero address to begt.
    /// </summary>
    internal unsafe static void ReleaseOwnedPointer(NativeLayouts.acx* a)
    {
        ulong num = (ulong)(*(long*)a);
        if (num != 0)
        {
            begt(num);
        }
    }

    internal unsafe static void DestroyStyleIdRange(NativeLayouts.mi* a, WsStyleId* _First, WsStyleId* _Last)
    {
    }

    internal unsafe static WsStyleId* AllocateStyleIds(NativeLayouts.mp* a, ulong _Count)
    {
        if (_Count > 9223372036854775807uL)
        {
            atwg();
        }
        ulong num = _Count * 2;
        void* ptr;
        if (num >= 4096)
        {
            ptr = ausa(num);
        }
        else if (num != 0)
        {
            ptr = @new(num);
        }
        else
        {
            ptr = null;
        }
        return (WsStyleId*)ptr;
    }

    /// <summary>
    /// Each BraverioObj takes 152 bytes. The limit is 121360158379668102 × 152 =
    /// 18446744073709551504, the largest product below 2^64.
    /// </summary>
    internal unsafe static dialogs.BraverioObj* AllocateBraverioObjs(NativeLayouts.aae* a, ulong _Count)
    {
        if (_Count > 121360158379668102uL)
        {
            atwg();
        }
        // The switch to ausa starts at 27 objects: 26 × 152 = 3952 bytes stays on @new, and 27 ×
        // 152 = 4104 reaches the 4096 threshold.
        ulong num = _Count * 152;
        void* ptr;
        if (num >= 4096)
        {
            ptr = ausa(num);
        }
        else if (num != 0)
        {
            ptr = @new(num);
        }
        else
        {
            ptr = null;
        }
        return (dialogs.BraverioObj*)ptr;
    }

    internal unsafe static void DestroyEntries(NativeLayouts.acy* a)
    {
    }

    /// <summary>
    /// Returns the ConverterImportDlg behind the slot, under the same zero and cast rules as the
    /// other dialog slots.
    /// </summary>
    [SecuritySafeCritical]
    internal unsafe static ConverterImportDlg GetTarget(ConverterImportSlot* a)
    {
        IntPtr intPtr = new IntPtr(*(long*)a);
        GCHandle val = (GCHandle)intPtr;
        return (ConverterImportDlg)val.Target;
    }

    [SecuritySafeCritical]
    internal unsafe static ConverterImportDlg ConvertToTarget(ConverterImportSlot* a)
    {
        IntPtr intPtr = new IntPtr(*(long*)a);
        GCHandle val = (GCHandle)intPtr;
        return (ConverterImportDlg)val.Target;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal unsafe static void FreeHandle(ConverterImportSlot* a)
    {
        IntPtr intPtr = new IntPtr(*(long*)a);
        GCHandle val = (GCHandle)intPtr;
        val.Free();
        *(long*)a = 0L;
    }

    /// <summary>
    /// Recovers the ConverterExportDialogEventsHandler. A wrong target type throws
    /// InvalidCastException.
    /// </summary>
    [SecuritySafeCritical]
    internal unsafe static dialogs.ConverterExportDialogEventsHandler GetTarget(ConverterExportEventsSlot* a)
    {
        IntPtr intPtr = new IntPtr(*(long*)a);
        GCHandle val = (GCHandle)intPtr;
        return (dialogs.ConverterExportDialogEventsHandler)val.Target;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal unsafe static void FreeHandle(ConverterExportEventsSlot* a)
    {
        IntPtr intPtr = new IntPtr(*(long*)a);
        GCHandle val = (GCHandle)intPtr;
        val.Free();
        *(long*)a = 0L;
    }

    /// <summary>
    /// Returns the ConverterExportDlg. ConvertToTarget below gives the same object for the same
    /// slot.
    /// </summary>
    [SecuritySafeCritical]
    internal unsafe static ConverterExportDlg GetTarget(ConverterExportSlot* a)
    {
        IntPtr intPtr = new IntPtr(*(long*)a);
        GCHandle val = (GCHandle)intPtr;
        return (ConverterExportDlg)val.Target;
    }

    [SecuritySafeCritical]
    internal unsafe static ConverterExportDlg ConvertToTarget(ConverterExportSlot* a)
    {
        IntPtr intPtr = new IntPtr(*(long*)a);
        GCHandle val = (GCHandle)intPtr;
        return (ConverterExportDlg)val.Target;
    }

    /// <summary>
    /// Frees the export dialog handle and zeroes the slot, so the slot cannot be resolved again.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal unsafe static void FreeHandle(ConverterExportSlot* a)
    {
        IntPtr intPtr = new IntPtr(*(long*)a);
        GCHandle val = (GCHandle)intPtr;
        val.Free();
        *(long*)a = 0L;
    }

    /// <summary>
    /// Frees the 40-byte adh block only when _Dealloc is true, matching the aaw, aci and acj
    /// overloads.
    /// </summary>
    internal unsafe static void ScalarDeletingDestructor(NativeLayouts.adh* a, [MarshalAs(UnmanagedType.U1)] bool _Dealloc)
    {
        if (_Dealloc)
        {
            delete(a, 40uL);
        }
    }

    /// <summary>
    /// Uses the same base-param forwarding as DestroyChangingVarsTableDialogParam, applied to a
    /// DocumentViewDlgParam.
    /// </summary>
    internal unsafe static void DestroyDocumentViewDlgParam(dialogs.DocumentViewDlgParam* a)
    {
        bbbo((dialogs.BaseDialogParam*)a);
    }

    /// <summary>
    /// Resolves the DocumentViewDlgEventsHandler. The slot must still hold a nonzero handle.
    /// </summary>
    [SecuritySafeCritical]
    internal unsafe static dialogs.DocumentViewDlgEventsHandler GetTarget(DocumentViewEventsSlot* a)
    {
        IntPtr intPtr = new IntPtr(*(long*)a);
        GCHandle val = (GCHandle)intPtr;
        return (dialogs.DocumentViewDlgEventsHandler)val.Target;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal unsafe static void FreeHandle(DocumentViewEventsSlot* a)
    {
        IntPtr intPtr = new IntPtr(*(long*)a);
        GCHandle val = (GCHandle)intPtr;
        val.Free();
        *(long*)a = 0L;
    }

    /// <summary>
    /// Returns the DocumentViewWindowModel. This slot is separate from DocumentViewEventsSlot and
    /// is freed separately.
    /// </summary>
    [SecuritySafeCritical]
    internal unsafe static DocumentViewWindowModel GetTarget(DocumentViewModelSlot* a)
    {
        IntPtr intPtr = new IntPtr(*(long*)a);
        GCHandle val = (GCHandle)intPtr;
        return (DocumentViewWindowModel)val.Target;
    }

    [SecuritySafeCritical]
    internal unsafe static DocumentViewWindowModel ConvertToTarget(DocumentViewModelSlot* a)
    {
        IntPtr intPtr = new IntPtr(*(long*)a);
        GCHandle val = (GCHandle)intPtr;
        return (DocumentViewWindowModel)val.Target;
    }

    /// <summary>
    /// Releases the window model handle and then writes zero, in the same order as every FreeHandle
    /// here.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal unsafe static void FreeHandle(DocumentViewModelSlot* a)
    {
        IntPtr intPtr = new IntPtr(*(long*)a);
        GCHandle val = (GCHandle)intPtr;
        val.Free();
        *(long*)a = 0L;
    }

    /// <summary>
    /// Recovers the IGES import events handler from its slot.
    /// </summary>
    [SecuritySafeCritical]
    internal unsafe static dialogs.IgesImportDialogEventsHandler GetTarget(IgesImportEventsSlot* a)
    {
        IntPtr intPtr = new IntPtr(*(long*)a);
        GCHandle val = (GCHandle)intPtr;
        return (dialogs.IgesImportDialogEventsHandler)val.Target;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal unsafe static void FreeHandle(IgesImportEventsSlot* a)
    {
        IntPtr intPtr = new IntPtr(*(long*)a);
        GCHandle val = (GCHandle)intPtr;
        val.Free();
        *(long*)a = 0L;
    }

    /// <summary>
    /// Returns the IgesImportDlg. A zero slot throws rather than returning null.
    /// </summary>
    [SecuritySafeCritical]
    internal unsafe static IgesImportDlg GetTarget(IgesImportSlot* a)
    {
        IntPtr intPtr = new IntPtr(*(long*)a);
        GCHandle val = (GCHandle)intPtr;
        return (IgesImportDlg)val.Target;
    }

    [SecuritySafeCritical]
    internal unsafe static IgesImportDlg ConvertToTarget(IgesImportSlot* a)
    {
        IntPtr intPtr = new IntPtr(*(long*)a);
        GCHandle val = (GCHandle)intPtr;
        return (IgesImportDlg)val.Target;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal unsafe static void FreeHandle(IgesImportSlot* a)
    {
        IntPtr intPtr = new IntPtr(*(long*)a);
        GCHandle val = (GCHandle)intPtr;
        val.Free();
        *(long*)a = 0L;
    }

    /// <summary>
    /// Recovers the IGES export events handler. A null target comes back as null.
    /// </summary>
    [SecuritySafeCritical]
    internal unsafe static dialogs.IgesExportDialogEventsHandler GetTarget(IgesExportEventsSlot* a)
    {
        IntPtr intPtr = new IntPtr(*(long*)a);
        GCHandle val = (GCHandle)intPtr;
        return (dialogs.IgesExportDialogEventsHandler)val.Target;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal unsafe static void FreeHandle(IgesExportEventsSlot* a)
    {
        IntPtr intPtr = new IntPtr(*(long*)a);
        GCHandle val = (GCHandle)intPtr;
        val.Free();
        *(long*)a = 0L;
    }

    /// <summary>
    /// Returns the IgesExportDlg under the same rules as the import overload.
    /// </summary>
    [SecuritySafeCritical]
    internal unsafe static IgesExportDlg GetTarget(IgesExportSlot* a)
    {
        IntPtr intPtr = new IntPtr(*(long*)a);
        GCHandle val = (GCHandle)intPtr;
        return (IgesExportDlg)val.Target;
    }

    [SecuritySafeCritical]
    internal unsafe static IgesExportDlg ConvertToTarget(IgesExportSlot* a)
    {
        IntPtr intPtr = new IntPtr(*(long*)a);
        GCHandle val = (GCHandle)intPtr;
        return (IgesExportDlg)val.Target;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal unsafe static void FreeHandle(IgesExportSlot* a)
    {
        IntPtr intPtr = new IntPtr(*(long*)a);
        GCHandle val = (GCHandle)intPtr;
        val.Free();
        *(long*)a = 0L;
    }

    /// <summary>
    /// Casts the handle target to MCCParamsDlgEventsHandler.
    /// </summary>
    [SecuritySafeCritical]
    internal unsafe static dialogs.MCCParamsDlgEventsHandler GetTarget(MccParamsEventsSlot* a)
    {
        IntPtr intPtr = new IntPtr(*(long*)a);
        GCHandle val = (GCHandle)intPtr;
        return (dialogs.MCCParamsDlgEventsHandler)val.Target;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal unsafe static void FreeHandle(MccParamsEventsSlot* a)
    {
        IntPtr intPtr = new IntPtr(*(long*)a);
        GCHandle val = (GCHandle)intPtr;
        val.Free();
        *(long*)a = 0L;
    }

    /// <summary>
    /// Returns the MCCParamsDlg. Freeing MccParamsEventsSlot leaves this slot untouched.
    /// </summary>
    [SecuritySafeCritical]
    internal unsafe static MCCParamsDlg GetTarget(MccParamsSlot* a)
    {
        IntPtr intPtr = new IntPtr(*(long*)a);
        GCHandle val = (GCHandle)intPtr;
        return (MCCParamsDlg)val.Target;
    }

    [SecuritySafeCritical]
    internal unsafe static MCCParamsDlg ConvertToTarget(MccParamsSlot* a)
    {
        IntPtr intPtr = new IntPtr(*(long*)a);
        GCHandle val = (GCHandle)intPtr;
        return (MCCParamsDlg)val.Target;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal unsafe static void FreeHandle(MccParamsSlot* a)
    {
        IntPtr intPtr = new IntPtr(*(long*)a);
        GCHandle val = (GCHandle)intPtr;
        val.Free();
        *(long*)a = 0L;
    }

    /// <summary>
    /// Recovers the PropertiesManagementDialogEventsHandler from its slot.
    /// </summary>
    [SecuritySafeCritical]
    internal unsafe static dialogs.PropertiesManagementDialogEventsHandler GetTarget(PropertiesEventsSlot* a)
    {
        IntPtr intPtr = new IntPtr(*(long*)a);
        GCHandle val = (GCHandle)intPtr;
        return (dialogs.PropertiesManagementDialogEventsHandler)val.Target;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal unsafe static void FreeHandle(PropertiesEventsSlot* a)
    {
        IntPtr intPtr = new IntPtr(*(long*)a);
        GCHandle val = (GCHandle)intPtr;
        val.Free();
        *(long*)a = 0L;
    }

    /// <summary>
    /// Returns the PropertiesManagementDlg. The slot must be resolved before FreeHandle zeroes it.
    /// </summary>
    [SecuritySafeCritical]
    internal unsafe static PropertiesManagementDlg GetTarget(PropertiesSlot* a)
    {
        IntPtr intPtr = new IntPtr(*(long*)a);
        GCHandle val = (GCHandle)intPtr;
        return (PropertiesManagementDlg)val.Target;
    }

    [SecuritySafeCritical]
    internal unsafe static PropertiesManagementDlg ConvertToTarget(PropertiesSlot* a)
    {
        IntPtr intPtr = new IntPtr(*(long*)a);
        GCHandle val = (GCHandle)intPtr;
        return (PropertiesManagementDlg)val.Target;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal unsafe static void FreeHandle(PropertiesSlot* a)
    {
        IntPtr intPtr = new IntPtr(*(long*)a);
        GCHandle val = (GCHandle)intPtr;
        val.Free();
        *(long*)a = 0L;
    }

    /// <summary>
    /// Casts the handle target to TextAndCellFormatDialogEventsHandler.
    /// </summary>
    [SecuritySafeCritical]
    internal unsafe static dialogs.TextAndCellFormatDialogEventsHandler GetTarget(TextFormatEventsSlot* a)
    {
        IntPtr intPtr = new IntPtr(*(long*)a);
        GCHandle val = (GCHandle)intPtr;
        return (dialogs.TextAndCellFormatDialogEventsHandler)val.Target;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal unsafe static void FreeHandle(TextFormatEventsSlot* a)
    {
        IntPtr intPtr = new IntPtr(*(long*)a);
        GCHandle val = (GCHandle)intPtr;
        val.Free();
        *(long*)a = 0L;
    }

    /// <summary>
    /// Returns the TextAndCellFormatDlg. A target of another type throws InvalidCastException.
    /// </summary>
    [SecuritySafeCritical]
    internal unsafe static TextAndCellFormatDlg GetTarget(TextFormatSlot* a)
    {
        IntPtr intPtr = new IntPtr(*(long*)a);
        GCHandle val = (GCHandle)intPtr;
        return (TextAndCellFormatDlg)val.Target;
    }

    [SecuritySafeCritical]
    internal unsafe static TextAndCellFormatDlg ConvertToTarget(TextFormatSlot* a)
    {
        IntPtr intPtr = new IntPtr(*(long*)a);
        GCHandle val = (GCHandle)intPtr;
        return (TextAndCellFormatDlg)val.Target;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal unsafe static void FreeHandle(TextFormatSlot* a)
    {
        IntPtr intPtr = new IntPtr(*(long*)a);
        GCHandle val = (GCHandle)intPtr;
        val.Free();
        *(long*)a = 0L;
    }

    /// <summary>
    /// Resolves the DeleteComponentDlg with the same checks as the other dialog slots: a zero slot
    /// throws InvalidOperationException, and a wrong target type throws InvalidCastException.
    /// </summary>
    [SecuritySafeCritical]
    internal unsafe static DeleteComponentDlg GetTarget(DeleteComponentSlot* a)
    {
        IntPtr intPtr = new IntPtr(*(long*)a);
        GCHandle val = (GCHandle)intPtr;
        return (DeleteComponentDlg)val.Target;
    }

    /// <summary>
    /// Takes the same steps as GetTarget for DeleteComponentSlot and returns the same dialog.
    /// </summary>
    [SecuritySafeCritical]
    internal unsafe static DeleteComponentDlg ConvertToTarget(DeleteComponentSlot* a)
    {
        IntPtr intPtr = new IntPtr(*(long*)a);
        GCHandle val = (GCHandle)intPtr;
        return (DeleteComponentDlg)val.Target;
    }
}
