/*
 * Links native memory to managed objects for a set of dialogs, tree items, models and progress
 * controls. Each handle slot holds a GCHandle, packed into a long, in its first eight bytes. The
 * Get/Peek, Set, Copy, Alloc and Free methods read, retarget, duplicate, create and release that
 * handle, and a slot's life runs Alloc or Copy, then Get/Peek/Set calls, then one Free that also
 * zeroes the slot. The sized allocators check a count against an overflow limit, multiply by a
 * fixed element size, and choose ausa, @new or null by the resulting byte size.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Security;
using System.Runtime.InteropServices;
using GuiElements.Trees;
using NativeLayouts;
using GuiElements.ApplicationModels;
using GuiElements.Dialogs.CustomDialogs;
using dialogs;
using GuiElements.Dialogs.Models;
using GuiElements.Common;

internal partial class Module1
{
    /// <summary>
    /// Reads the long from the slot's first eight bytes, turns it back into a GCHandle and casts
    /// the handle's target. A slot holding zero after a Free is refused by FromIntPtr. A target of
    /// another type fails the cast. An empty handle made by AllocTreeItemHandle yields null.
    /// </summary>
    [SecuritySafeCritical]
    internal unsafe static LicenceTreeItemModel GetTreeItemModel(TreeItemHandleSlot* a)
    {
        var  gch = GCHandle.FromIntPtr(new IntPtr((*((long*)(a)))));
        return (LicenceTreeItemModel)gch.Target;
    }
    
    /// <summary>
    /// Takes the same steps as GetTreeItemModel. Nothing here separates a peek from a get, and
    /// neither changes the handle or its target.
    /// </summary>
    [SecuritySafeCritical]
    internal unsafe static LicenceTreeItemModel PeekTreeItemModel(TreeItemHandleSlot* a)
    {
        var  gch = GCHandle.FromIntPtr(new IntPtr((*((long*)(a)))));
        return (LicenceTreeItemModel)gch.Target;
    }
    
    /// <summary>
    /// Retargets the slot's existing handle rather than allocating a new one, so the slot keeps the
    /// same long value. A slot made from this one by CopyTreeItemHandle has its own handle and
    /// still points at the old model. Returns a so calls can be chained.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal unsafe static TreeItemHandleSlot* SetTreeItemModel(TreeItemHandleSlot* a, LicenceTreeItemModel t)
    {
        var  gch = GCHandle.FromIntPtr(new IntPtr((*((long*)(a)))));
        gch.Target = t;
        return a;
    }
    
    /// <summary>
    /// Frees the handle first, so the model is no longer kept alive through this slot. Then it
    /// writes zero, so the slot no longer carries the freed handle's value for a later Get or Free
    /// to resolve.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal unsafe static void FreeTreeItemHandle(TreeItemHandleSlot* a)
    {
        var  gch = GCHandle.FromIntPtr(new IntPtr((*((long*)(a)))));
        gch.Free();
        *((long*)(a)) = 0;
    }
    
    /// <summary>
    /// Gives a its own new GCHandle to r's target instead of copying r's long. Each slot can then
    /// be freed once without releasing the other's handle. Whatever a held before is overwritten,
    /// so a is expected to hold no live handle yet.
    /// </summary>
    [SpecialName]
    internal unsafe static TreeItemHandleSlot* CopyTreeItemHandle(TreeItemHandleSlot* a, TreeItemHandleSlot* r)
    {
        var  gch = GCHandle.FromIntPtr(new IntPtr((*((long*)(r)))));
        IntPtr 	h;
        // We need to create a new GCHandle
        h = (IntPtr)GCHandle.Alloc(gch.Target);
        *((long*)(a)) = (long)h;
        return a;
    }
    
    [DebuggerStepThrough]
    [SecuritySafeCritical]
    internal unsafe static TreeItemHandleSlot* AllocTreeItemHandle(TreeItemHandleSlot* a)
    {
        // Allocates a normal handle with no target, so the slot is usable before any model exists.
        // For example, Alloc returns a slot whose Get yields null; after Set(a, t), Get yields t.
        IntPtr h = (IntPtr)GCHandle.Alloc(null);
        *((long*)(a)) = (long)h;
        return a;
    }
    
    /// <summary>
    /// This slot type has only Get and Free in this class. The cast needs the handle's target to be
    /// a LicenceConfigDialogEventsHandler or null.
    /// </summary>
    [SecuritySafeCritical]
    internal unsafe static LicenceConfigDialogEventsHandler GetLicenceDialogEventsHandler(LicenceDialogHandleSlot* a)
    {
        var  gch = GCHandle.FromIntPtr(new IntPtr((*((long*)(a)))));
        return (LicenceConfigDialogEventsHandler)gch.Target;
    }
    
    /// <summary>
    /// Keeps the same free-then-zero order as the tree item slot. The zero write comes after Free
    /// so the slot never keeps a value that FromIntPtr would still accept once the handle is gone.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal unsafe static void FreeLicenceDialogHandle(LicenceDialogHandleSlot* a)
    {
        var  gch = GCHandle.FromIntPtr(new IntPtr((*((long*)(a)))));
        gch.Free();
        *((long*)(a)) = 0;
    }
    
    /// <summary>
    /// Reads the vertical tree model through the slot's handle. PeekVerticalTreeModel below does
    /// exactly the same, and neither alters the handle.
    /// </summary>
    [SecuritySafeCritical]
    internal unsafe static VerticalTreeModel GetVerticalTreeModel(VerticalTreeHandleSlot* a)
    {
        var  gch = GCHandle.FromIntPtr(new IntPtr((*((long*)(a)))));
        return (VerticalTreeModel)gch.Target;
    }
    
    [SecuritySafeCritical]
    internal unsafe static VerticalTreeModel PeekVerticalTreeModel(VerticalTreeHandleSlot* a)
    {
        var  gch = GCHandle.FromIntPtr(new IntPtr((*((long*)(a)))));
        return (VerticalTreeModel)gch.Target;
    }
    
    /// <summary>
    /// Ends the vertical tree slot's life. Calling it a second time finds zero in the slot, which
    /// FromIntPtr rejects.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal unsafe static void FreeVerticalTreeHandle(VerticalTreeHandleSlot* a)
    {
        var  gch = GCHandle.FromIntPtr(new IntPtr((*((long*)(a)))));
        gch.Free();
        *((long*)(a)) = 0;
    }
    
    /// <summary>
    /// Follows the Get/Peek/Free pattern for the licence configuration dialog, casting the handle's
    /// target to LicenceConfigDlg.
    /// </summary>
    [SecuritySafeCritical]
    internal unsafe static LicenceConfigDlg GetLicenceConfigDlg(LicenceConfigHandleSlot* a)
    {
        var  gch = GCHandle.FromIntPtr(new IntPtr((*((long*)(a)))));
        return (LicenceConfigDlg)gch.Target;
    }
    
    [SecuritySafeCritical]
    internal unsafe static LicenceConfigDlg PeekLicenceConfigDlg(LicenceConfigHandleSlot* a)
    {
        var  gch = GCHandle.FromIntPtr(new IntPtr((*((long*)(a)))));
        return (LicenceConfigDlg)gch.Target;
    }
    
    [DebuggerStepThrough]
    [SecurityCritical]
    internal unsafe static void FreeLicenceConfigHandle(LicenceConfigHandleSlot* a)
    {
        var  gch = GCHandle.FromIntPtr(new IntPtr((*((long*)(a)))));
        gch.Free();
        *((long*)(a)) = 0;
    }
    
    /// <summary>
    /// Passes a straight to bimm with no null check of its own.
    /// </summary>
    internal unsafe static void ReleaseStdReleasableBlock(StdBaseNode* a)
    {
        bimm(a);
    }
    
    /// <summary>
    /// Writes the _Pnode address into the slot's first eight bytes and returns a, so it can be
    /// nested in an initializing expression.
    /// </summary>
    internal unsafe static StdNodePointerSlot* InitStdNodePointerSlot(StdNodePointerSlot* a, StdNodeArray* _Pnode, StdAgdNode* _Plist)
    {
        *((long*)(a)) = (long)_Pnode;
        return a;
    }
    
    /// <summary>
    /// Calls bimv with the slot itself viewed as a StdGmNode pointer and stores the returned
    /// pointer in the slot's first eight bytes. The head slot's value is therefore derived from its
    /// own address.
    /// </summary>
    internal unsafe static void InitStdMapHeadSlot(StdMapHeadSlot* a)
    {
        *((long*)(a)) = (long)bimv((StdGmNode*)a);
    }
    
    internal unsafe static StdNodeArray* AllocStdNodeArray(StdAgfNode* a, ulong _Count)
    {
        void* _Ptr;
        // Guard for 72-byte elements. The limit times 72 still fits in a ulong, so any count that
        // passes makes the multiplication below exact. Larger counts are handed to atwg first.
        if (_Count > 256204778801521550)
        {
            atwg();
        }
        // Worked sizes: 3 elements give 216 bytes and take @new; 56 give 4032 and take @new; 57
        // give 4104 and take ausa; 0 gives 0 and returns null.
        var _Size = (ulong )_Count * 72;
        // The threshold is inclusive, so a request of exactly 4096 bytes goes to ausa and anything
        // from 1 to 4095 goes to @new.
        if (_Size >= 4096)
        {
            _Ptr = (void*)ausa((ulong )_Size);
        }
        else if (_Size != 0)
        {
            _Ptr = (void*)@new((ulong )_Size);
        }
        else
        {
            // A zero count calls neither allocator, so a null result here means an empty request.
            _Ptr = null;
        }
        return (StdNodeArray*)_Ptr;
    }
    
    internal unsafe static StdMapNodeArray* AllocStdMapNodeArray(StdGmNode* a, ulong _Count)
    {
        void* _Ptr;
        // Guard for 64-byte elements. The limit times 64 is 64 below 2^64, so a count that passes
        // cannot wrap in the multiplication.
        if (_Count > 288230376151711743)
        {
            atwg();
        }
        // Worked sizes: 63 elements give 4032 bytes and take @new; 64 give exactly 4096 and take
        // ausa.
        var _Size = (ulong )_Count * 64;
        if (_Size >= 4096)
        {
            _Ptr = (void*)ausa((ulong )_Size);
        }
        else if (_Size != 0)
        {
            _Ptr = (void*)@new((ulong )_Size);
        }
        else
        {
            _Ptr = null;
        }
        return (StdMapNodeArray*)_Ptr;
    }
    
    /// <summary>
    /// Reinterprets the slot as a StdListBase pointer and forwards it to bini. No null check is
    /// done here.
    /// </summary>
    internal unsafe static void DestroyStdListSlotA(StdListSlotA* a)
    {
        bini((StdListBase*)a);
    }
    
    /// <summary>
    /// Same as DestroyStdListSlotA, but reinterprets the slot as StdListBaseB and calls binr.
    /// </summary>
    internal unsafe static void DestroyStdListSlotB(StdListSlotB* a)
    {
        binr((StdListBaseB*)a);
    }
    
    /// <summary>
    /// Resolves the list parameter dialog's event handler. The slot must still hold a live handle,
    /// because FreeListParamHandle zeroes it.
    /// </summary>
    [SecuritySafeCritical]
    internal unsafe static ListParamDialogEventsHandler GetListParamEventsHandler(ListParamHandleSlot* a)
    {
        var  gch = GCHandle.FromIntPtr(new IntPtr((*((long*)(a)))));
        return (ListParamDialogEventsHandler)gch.Target;
    }
    
    [DebuggerStepThrough]
    [SecurityCritical]
    internal unsafe static void FreeListParamHandle(ListParamHandleSlot* a)
    {
        var  gch = GCHandle.FromIntPtr(new IntPtr((*((long*)(a)))));
        gch.Free();
        *((long*)(a)) = 0;
    }
    
    /// <summary>
    /// Get and Peek for the list parameter dialog are identical reads of the same handle.
    /// </summary>
    [SecuritySafeCritical]
    internal unsafe static ListParamDlg GetListParamDlg(ListParamDlgHandleSlot* a)
    {
        var  gch = GCHandle.FromIntPtr(new IntPtr((*((long*)(a)))));
        return (ListParamDlg)gch.Target;
    }
    
    [SecuritySafeCritical]
    internal unsafe static ListParamDlg PeekListParamDlg(ListParamDlgHandleSlot* a)
    {
        var  gch = GCHandle.FromIntPtr(new IntPtr((*((long*)(a)))));
        return (ListParamDlg)gch.Target;
    }
    
    [DebuggerStepThrough]
    [SecurityCritical]
    internal unsafe static void FreeListParamDlgHandle(ListParamDlgHandleSlot* a)
    {
        var  gch = GCHandle.FromIntPtr(new IntPtr((*((long*)(a)))));
        gch.Free();
        *((long*)(a)) = 0;
    }
    
    /// <summary>
    /// Copies the same way as CopyTreeItemHandle. The new slot receives its own GCHandle to r's
    /// dialog, so freeing either slot leaves the other valid.
    /// </summary>
    [SpecialName]
    internal unsafe static ListParamDlgHandleSlot* CopyListParamDlgHandle(ListParamDlgHandleSlot* a, ListParamDlgHandleSlot* r)
    {
        var  gch = GCHandle.FromIntPtr(new IntPtr((*((long*)(r)))));
        IntPtr 	h;
        // We need to create a new GCHandle
        h = (IntPtr)GCHandle.Alloc(gch.Target);
        *((long*)(a)) = (long)h;
        return a;
    }
    
    internal unsafe static void ResetStdRangeSlot(NativeBlock16* a, double* _First, double* _Last)
    {
    }
    
    internal unsafe static ListLevelParam* AllocListLevelParams(StdLevelAllocator* a, ulong _Count)
    {
        void* _Ptr;
        // Guard for 120-byte elements. The limit times 120 is 18446744073709551600, just under the
        // ulong maximum, so passing counts multiply without wrapping.
        if (_Count > 153722867280912930)
        {
            atwg();
        }
        // Worked sizes: 34 levels give 4080 bytes and take @new; 35 give 4200 and take ausa.
        var _Size = (ulong )_Count * 120;
        if (_Size >= 4096)
        {
            _Ptr = (void*)ausa((ulong )_Size);
        }
        else if (_Size != 0)
        {
            _Ptr = (void*)@new((ulong )_Size);
        }
        else
        {
            _Ptr = null;
        }
        return (ListLevelParam*)_Ptr;
    }
    
    /// <summary>
    /// Resolves the mirror reflection dialog's event handler. Only Get and Free exist for this slot
    /// type.
    /// </summary>
    [SecuritySafeCritical]
    internal unsafe static MirrorReflectionDlgEventsHandler GetMirrorReflectionDlgEventsHandler(MirrorReflectionDlgHandleSlot* a)
    {
        var  gch = GCHandle.FromIntPtr(new IntPtr((*((long*)(a)))));
        return (MirrorReflectionDlgEventsHandler)gch.Target;
    }
    
    [DebuggerStepThrough]
    [SecurityCritical]
    internal unsafe static void FreeMirrorReflectionDlgHandle(MirrorReflectionDlgHandleSlot* a)
    {
        var  gch = GCHandle.FromIntPtr(new IntPtr((*((long*)(a)))));
        gch.Free();
        *((long*)(a)) = 0;
    }
    
    /// <summary>
    /// The mirror reflection window model has the full Get/Peek/Free set. The cast fails if the
    /// handle targets another type.
    /// </summary>
    [SecuritySafeCritical]
    internal unsafe static MirrorReflectionWindowModel GetMirrorReflectionWindowModel(MirrorReflectionWindowHandleSlot* a)
    {
        var  gch = GCHandle.FromIntPtr(new IntPtr((*((long*)(a)))));
        return (MirrorReflectionWindowModel)gch.Target;
    }
    
    [SecuritySafeCritical]
    internal unsafe static MirrorReflectionWindowModel PeekMirrorReflectionWindowModel(MirrorReflectionWindowHandleSlot* a)
    {
        var  gch = GCHandle.FromIntPtr(new IntPtr((*((long*)(a)))));
        return (MirrorReflectionWindowModel)gch.Target;
    }
    
    [DebuggerStepThrough]
    [SecurityCritical]
    internal unsafe static void FreeMirrorReflectionWindowHandle(MirrorReflectionWindowHandleSlot* a)
    {
        var  gch = GCHandle.FromIntPtr(new IntPtr((*((long*)(a)))));
        gch.Free();
        *((long*)(a)) = 0;
    }
    
    /// <summary>
    /// The new document dialog slot follows the same read-only Get/Peek pattern. Neither call
    /// changes the stored long.
    /// </summary>
    [SecuritySafeCritical]
    internal unsafe static NewDocumentDlg GetNewDocumentDlg(NewDocumentHandleSlot* a)
    {
        var  gch = GCHandle.FromIntPtr(new IntPtr((*((long*)(a)))));
        return (NewDocumentDlg)gch.Target;
    }
    
    [SecuritySafeCritical]
    internal unsafe static NewDocumentDlg PeekNewDocumentDlg(NewDocumentHandleSlot* a)
    {
        var  gch = GCHandle.FromIntPtr(new IntPtr((*((long*)(a)))));
        return (NewDocumentDlg)gch.Target;
    }
    
    [DebuggerStepThrough]
    [SecurityCritical]
    internal unsafe static void FreeNewDocumentHandle(NewDocumentHandleSlot* a)
    {
        var  gch = GCHandle.FromIntPtr(new IntPtr((*((long*)(a)))));
        gch.Free();
        *((long*)(a)) = 0;
    }
    
    /// <summary>
    /// Resolves the object properties event handler. Freeing it goes through
    /// FreeObjectPropertiesEventsHandle, which is separate from the dialog's own slot below.
    /// </summary>
    [SecuritySafeCritical]
    internal unsafe static ObjectPropertiesDialogEventsHandler GetObjectPropertiesEventsHandler(ObjectPropertiesDialogHandleSlot* a)
    {
        var  gch = GCHandle.FromIntPtr(new IntPtr((*((long*)(a)))));
        return (ObjectPropertiesDialogEventsHandler)gch.Target;
    }
    
    [DebuggerStepThrough]
    [SecurityCritical]
    internal unsafe static void FreeObjectPropertiesEventsHandle(ObjectPropertiesDialogHandleSlot* a)
    {
        var  gch = GCHandle.FromIntPtr(new IntPtr((*((long*)(a)))));
        gch.Free();
        *((long*)(a)) = 0;
    }
    
    /// <summary>
    /// Each object properties dialog slot and its handler slot hold independent handles, so each
    /// must be freed on its own.
    /// </summary>
    [SecuritySafeCritical]
    internal unsafe static ObjectPropertiesDlg GetObjectPropertiesDlg(ObjectPropertiesDlgHandleSlot* a)
    {
        var  gch = GCHandle.FromIntPtr(new IntPtr((*((long*)(a)))));
        return (ObjectPropertiesDlg)gch.Target;
    }
    
    [SecuritySafeCritical]
    internal unsafe static ObjectPropertiesDlg PeekObjectPropertiesDlg(ObjectPropertiesDlgHandleSlot* a)
    {
        var  gch = GCHandle.FromIntPtr(new IntPtr((*((long*)(a)))));
        return (ObjectPropertiesDlg)gch.Target;
    }
    
    [DebuggerStepThrough]
    [SecurityCritical]
    internal unsafe static void FreeObjectPropertiesDlgHandle(ObjectPropertiesDlgHandleSlot* a)
    {
        var  gch = GCHandle.FromIntPtr(new IntPtr((*((long*)(a)))));
        gch.Free();
        *((long*)(a)) = 0;
    }
    
    /// <summary>
    /// Resolves the paragraph dialog's event handler from its slot.
    /// </summary>
    [SecuritySafeCritical]
    internal unsafe static ParagraphDialogEventsHandler GetParagraphDialogEventsHandler(ParagraphDialogHandleSlot* a)
    {
        var  gch = GCHandle.FromIntPtr(new IntPtr((*((long*)(a)))));
        return (ParagraphDialogEventsHandler)gch.Target;
    }
    
    [DebuggerStepThrough]
    [SecurityCritical]
    internal unsafe static void FreeParagraphDialogHandle(ParagraphDialogHandleSlot* a)
    {
        var  gch = GCHandle.FromIntPtr(new IntPtr((*((long*)(a)))));
        gch.Free();
        *((long*)(a)) = 0;
    }
    
    /// <summary>
    /// Get and Peek for the paragraph dialog read the same handle; FreeParagraphDlgHandle ends it.
    /// </summary>
    [SecuritySafeCritical]
    internal unsafe static ParagraphDlg GetParagraphDlg(ParagraphDlgHandleSlot* a)
    {
        var  gch = GCHandle.FromIntPtr(new IntPtr((*((long*)(a)))));
        return (ParagraphDlg)gch.Target;
    }
    
    [SecuritySafeCritical]
    internal unsafe static ParagraphDlg PeekParagraphDlg(ParagraphDlgHandleSlot* a)
    {
        var  gch = GCHandle.FromIntPtr(new IntPtr((*((long*)(a)))));
        return (ParagraphDlg)gch.Target;
    }
    
    [DebuggerStepThrough]
    [SecurityCritical]
    internal unsafe static void FreeParagraphDlgHandle(ParagraphDlgHandleSlot* a)
    {
        var  gch = GCHandle.FromIntPtr(new IntPtr((*((long*)(a)))));
        gch.Free();
        *((long*)(a)) = 0;
    }
    
    /// <summary>
    /// The read dialog has separate slots for its event handler and for the dialog itself, each
    /// with its own Free.
    /// </summary>
    [SecuritySafeCritical]
    internal unsafe static ReadDwgDialogEventsHandler GetReadDwgDialogEventsHandler(ReadDwgDialogHandleSlot* a)
    {
        var  gch = GCHandle.FromIntPtr(new IntPtr((*((long*)(a)))));
        return (ReadDwgDialogEventsHandler)gch.Target;
    }
    
    [DebuggerStepThrough]
    [SecurityCritical]
    internal unsafe static void FreeReadDwgDialogHandle(ReadDwgDialogHandleSlot* a)
    {
        var  gch = GCHandle.FromIntPtr(new IntPtr((*((long*)(a)))));
        gch.Free();
        *((long*)(a)) = 0;
    }
    
    /// <summary>
    /// Casts the handle target to ReadDwgDlg; a null target gives null rather than failing.
    /// </summary>
    [SecuritySafeCritical]
    internal unsafe static ReadDwgDlg GetReadDwgDlg(ReadDwgDlgHandleSlot* a)
    {
        var  gch = GCHandle.FromIntPtr(new IntPtr((*((long*)(a)))));
        return (ReadDwgDlg)gch.Target;
    }
    
    [SecuritySafeCritical]
    internal unsafe static ReadDwgDlg PeekReadDwgDlg(ReadDwgDlgHandleSlot* a)
    {
        var  gch = GCHandle.FromIntPtr(new IntPtr((*((long*)(a)))));
        return (ReadDwgDlg)gch.Target;
    }
    
    [DebuggerStepThrough]
    [SecurityCritical]
    internal unsafe static void FreeReadDwgDlgHandle(ReadDwgDlgHandleSlot* a)
    {
        var  gch = GCHandle.FromIntPtr(new IntPtr((*((long*)(a)))));
        gch.Free();
        *((long*)(a)) = 0;
    }
    
    /// <summary>
    /// Resolves the progress dialog's event handler. Its slot is freed through
    /// FreeReadDwgProgressDialogHandle.
    /// </summary>
    [SecuritySafeCritical]
    internal unsafe static ReadDwgProgressDialogEventsHandler GetReadDwgProgressDialogEventsHandler(ReadDwgProgressDialogHandleSlot* a)
    {
        var  gch = GCHandle.FromIntPtr(new IntPtr((*((long*)(a)))));
        return (ReadDwgProgressDialogEventsHandler)gch.Target;
    }
    
    [DebuggerStepThrough]
    [SecurityCritical]
    internal unsafe static void FreeReadDwgProgressDialogHandle(ReadDwgProgressDialogHandleSlot* a)
    {
        var  gch = GCHandle.FromIntPtr(new IntPtr((*((long*)(a)))));
        gch.Free();
        *((long*)(a)) = 0;
    }
    
    /// <summary>
    /// Reads the progress control from its slot. Unlike most dialog slots here, this one also has a
    /// Set.
    /// </summary>
    [SecuritySafeCritical]
    internal unsafe static ReadDwgProgressControl GetReadDwgProgressControl(ReadDwgProgressControlHandleSlot* a)
    {
        var  gch = GCHandle.FromIntPtr(new IntPtr((*((long*)(a)))));
        return (ReadDwgProgressControl)gch.Target;
    }
    
    /// <summary>
    /// Replaces the target of the existing handle in place, as SetTreeItemModel does, and returns
    /// a. The slot's long value does not change.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal unsafe static ReadDwgProgressControlHandleSlot* SetReadDwgProgressControl(ReadDwgProgressControlHandleSlot* a, ReadDwgProgressControl t)
    {
        var  gch = GCHandle.FromIntPtr(new IntPtr((*((long*)(a)))));
        gch.Target = t;
        return a;
    }
    
    [DebuggerStepThrough]
    [SecurityCritical]
    internal unsafe static void FreeReadDwgProgressControlHandle(ReadDwgProgressControlHandleSlot* a)
    {
        var  gch = GCHandle.FromIntPtr(new IntPtr((*((long*)(a)))));
        gch.Free();
        *((long*)(a)) = 0;
    }
    
    /// <summary>
    /// The progress model slot has Get, Peek and Free, but no Set, so its target stays fixed for
    /// the handle's life.
    /// </summary>
    [SecuritySafeCritical]
    internal unsafe static ReadDwgProgressModel GetReadDwgProgressModel(ReadDwgProgressModelHandleSlot* a)
    {
        var  gch = GCHandle.FromIntPtr(new IntPtr((*((long*)(a)))));
        return (ReadDwgProgressModel)gch.Target;
    }
    
    [SecuritySafeCritical]
    internal unsafe static ReadDwgProgressModel PeekReadDwgProgressModel(ReadDwgProgressModelHandleSlot* a)
    {
        var  gch = GCHandle.FromIntPtr(new IntPtr((*((long*)(a)))));
        return (ReadDwgProgressModel)gch.Target;
    }
    
    [DebuggerStepThrough]
    [SecurityCritical]
    internal unsafe static void FreeReadDwgProgressModelHandle(ReadDwgProgressModelHandleSlot* a)
    {
        var  gch = GCHandle.FromIntPtr(new IntPtr((*((long*)(a)))));
        gch.Free();
        *((long*)(a)) = 0;
    }
    
    /// <summary>
    /// The change-or-ignore error dialog uses the standard Get/Peek/Free trio.
    /// </summary>
    [SecuritySafeCritical]
    internal unsafe static ReadErrorChangeIgnoreDlg GetReadErrorChangeIgnoreDlg(ReadErrorChangeIgnoreHandleSlot* a)
    {
        var  gch = GCHandle.FromIntPtr(new IntPtr((*((long*)(a)))));
        return (ReadErrorChangeIgnoreDlg)gch.Target;
    }
    
    [SecuritySafeCritical]
    internal unsafe static ReadErrorChangeIgnoreDlg PeekReadErrorChangeIgnoreDlg(ReadErrorChangeIgnoreHandleSlot* a)
    {
        var  gch = GCHandle.FromIntPtr(new IntPtr((*((long*)(a)))));
        return (ReadErrorChangeIgnoreDlg)gch.Target;
    }
    
    [DebuggerStepThrough]
    [SecurityCritical]
    internal unsafe static void FreeReadErrorChangeIgnoreHandle(ReadErrorChangeIgnoreHandleSlot* a)
    {
        var  gch = GCHandle.FromIntPtr(new IntPtr((*((long*)(a)))));
        gch.Free();
        *((long*)(a)) = 0;
    }
    
    /// <summary>
    /// The read error dialog slot is resolved and freed like the other dialog slots.
    /// </summary>
    [SecuritySafeCritical]
    internal unsafe static ReadErrorDlg GetReadErrorDlg(ReadErrorHandleSlot* a)
    {
        var  gch = GCHandle.FromIntPtr(new IntPtr((*((long*)(a)))));
        return (ReadErrorDlg)gch.Target;
    }
    
    [SecuritySafeCritical]
    internal unsafe static ReadErrorDlg PeekReadErrorDlg(ReadErrorHandleSlot* a)
    {
        var  gch = GCHandle.FromIntPtr(new IntPtr((*((long*)(a)))));
        return (ReadErrorDlg)gch.Target;
    }
    
    [DebuggerStepThrough]
    [SecurityCritical]
    internal unsafe static void FreeReadErrorHandle(ReadErrorHandleSlot* a)
    {
        var  gch = GCHandle.FromIntPtr(new IntPtr((*((long*)(a)))));
        gch.Free();
        *((long*)(a)) = 0;
    }
    
    /// <summary>
    /// The ready-for-editing dialog slot is resolved the same way; FreeReadyForEditingHandle zeroes
    /// it after freeing.
    /// </summary>
    [SecuritySafeCritical]
    internal unsafe static ReadyForEditingDlg GetReadyForEditingDlg(ReadyForEditingHandleSlot* a)
    {
        var  gch = GCHandle.FromIntPtr(new IntPtr((*((long*)(a)))));
        return (ReadyForEditingDlg)gch.Target;
    }
    
    [SecuritySafeCritical]
    internal unsafe static ReadyForEditingDlg PeekReadyForEditingDlg(ReadyForEditingHandleSlot* a)
    {
        var  gch = GCHandle.FromIntPtr(new IntPtr((*((long*)(a)))));
        return (ReadyForEditingDlg)gch.Target;
    }
    
    [DebuggerStepThrough]
    [SecurityCritical]
    internal unsafe static void FreeReadyForEditingHandle(ReadyForEditingHandleSlot* a)
    {
        var  gch = GCHandle.FromIntPtr(new IntPtr((*((long*)(a)))));
        gch.Free();
        *((long*)(a)) = 0;
    }
    
    /// <summary>
    /// Resolves the reference dialog's event handler, which is held separately from the
    /// ReferenceDlg slot.
    /// </summary>
    [SecuritySafeCritical]
    internal unsafe static ReferenceDialogEventsHandler GetReferenceDialogEventsHandler(ReferenceDialogHandleSlot* a)
    {
        var  gch = GCHandle.FromIntPtr(new IntPtr((*((long*)(a)))));
        return (ReferenceDialogEventsHandler)gch.Target;
    }
    
    [DebuggerStepThrough]
    [SecurityCritical]
    internal unsafe static void FreeReferenceDialogHandle(ReferenceDialogHandleSlot* a)
    {
        var  gch = GCHandle.FromIntPtr(new IntPtr((*((long*)(a)))));
        gch.Free();
        *((long*)(a)) = 0;
    }
    
    /// <summary>
    /// Get and Peek for the reference dialog are identical reads.
    /// </summary>
    [SecuritySafeCritical]
    internal unsafe static ReferenceDlg GetReferenceDlg(ReferenceDlgHandleSlot* a)
    {
        var  gch = GCHandle.FromIntPtr(new IntPtr((*((long*)(a)))));
        return (ReferenceDlg)gch.Target;
    }
    
    [SecuritySafeCritical]
    internal unsafe static ReferenceDlg PeekReferenceDlg(ReferenceDlgHandleSlot* a)
    {
        var  gch = GCHandle.FromIntPtr(new IntPtr((*((long*)(a)))));
        return (ReferenceDlg)gch.Target;
    }
    
    [DebuggerStepThrough]
    [SecurityCritical]
    internal unsafe static void FreeReferenceDlgHandle(ReferenceDlgHandleSlot* a)
    {
        var  gch = GCHandle.FromIntPtr(new IntPtr((*((long*)(a)))));
        gch.Free();
        *((long*)(a)) = 0;
    }
    
    /// <summary>
    /// Releases the block only when _Dealloc is true, passing 40 as the size to delete. When
    /// _Dealloc is false the memory is left untouched.
    /// </summary>
    internal unsafe static void ReleaseStdBufferSlot(NativeLayouts.ahr* a, [MarshalAs(UnmanagedType.U1)] bool _Dealloc)
    {
        if (_Dealloc)
        {
            delete((void*)a, 40);
        }
    }
    
    /// <summary>
    /// Leaves both the window and the exchange object untouched, so no control values move in
    /// either direction.
    /// </summary>
    internal unsafe static void DoDataExchangeNoOp(CWnd* a, CDataExchange* pDX)
    {
    }
    
    /// <summary>
    /// The report data sort dialog has a handler slot and a dialog slot, each with its own Free.
    /// </summary>
    [SecuritySafeCritical]
    internal unsafe static ReportDataSortDialogEventsHandler GetReportDataSortDialogEventsHandler(ReportDataSortDialogHandleSlot* a)
    {
        var  gch = GCHandle.FromIntPtr(new IntPtr((*((long*)(a)))));
        return (ReportDataSortDialogEventsHandler)gch.Target;
    }
    
    [DebuggerStepThrough]
    [SecurityCritical]
    internal unsafe static void FreeReportDataSortDialogHandle(ReportDataSortDialogHandleSlot* a)
    {
        var  gch = GCHandle.FromIntPtr(new IntPtr((*((long*)(a)))));
        gch.Free();
        *((long*)(a)) = 0;
    }
    
    [SecuritySafeCritical]
    internal unsafe static ReportDataSortDlg GetReportDataSortDlg(ReportDataSortDlgHandleSlot* a)
    {
        var  gch = GCHandle.FromIntPtr(new IntPtr((*((long*)(a)))));
        return (ReportDataSortDlg)gch.Target;
    }
    
    [SecuritySafeCritical]
    internal unsafe static ReportDataSortDlg PeekReportDataSortDlg(ReportDataSortDlgHandleSlot* a)
    {
        var  gch = GCHandle.FromIntPtr(new IntPtr((*((long*)(a)))));
        return (ReportDataSortDlg)gch.Target;
    }
    
    [DebuggerStepThrough]
    [SecurityCritical]
    internal unsafe static void FreeReportDataSortDlgHandle(ReportDataSortDlgHandleSlot* a)
    {
        var  gch = GCHandle.FromIntPtr(new IntPtr((*((long*)(a)))));
        gch.Free();
        *((long*)(a)) = 0;
    }
    
    /// <summary>
    /// The report style dialog follows the same handler-plus-dialog slot layout as the data sort
    /// dialog.
    /// </summary>
    [SecuritySafeCritical]
    internal unsafe static ReportStyleDialogEventsHandler GetReportStyleDialogEventsHandler(ReportStyleDialogHandleSlot* a)
    {
        var  gch = GCHandle.FromIntPtr(new IntPtr((*((long*)(a)))));
        return (ReportStyleDialogEventsHandler)gch.Target;
    }
    
    [DebuggerStepThrough]
    [SecurityCritical]
    internal unsafe static void FreeReportStyleDialogHandle(ReportStyleDialogHandleSlot* a)
    {
        var  gch = GCHandle.FromIntPtr(new IntPtr((*((long*)(a)))));
        gch.Free();
        *((long*)(a)) = 0;
    }
    
    [SecuritySafeCritical]
    internal unsafe static ReportStyleDlg GetReportStyleDlg(ReportStyleDlgHandleSlot* a)
    {
        var  gch = GCHandle.FromIntPtr(new IntPtr((*((long*)(a)))));
        return (ReportStyleDlg)gch.Target;
    }
    
    [SecuritySafeCritical]
    internal unsafe static ReportStyleDlg PeekReportStyleDlg(ReportStyleDlgHandleSlot* a)
    {
        var  gch = GCHandle.FromIntPtr(new IntPtr((*((long*)(a)))));
        return (ReportStyleDlg)gch.Target;
    }
    
    [DebuggerStepThrough]
    [SecurityCritical]
    internal unsafe static void FreeReportStyleDlgHandle(ReportStyleDlgHandleSlot* a)
    {
        var  gch = GCHandle.FromIntPtr(new IntPtr((*((long*)(a)))));
        gch.Free();
        *((long*)(a)) = 0;
    }
    
    /// <summary>
    /// Forwards the holder to blve with no null check of its own.
    /// </summary>
    internal unsafe static void DestroyStdBufferHolder(NativeBlock12* a)
    {
        blve(a);
    }
    
    /// <summary>
    /// Reads the pointer in the slot's first eight bytes. A nonzero value is passed to blvn and the
    /// slot is then zeroed, so a repeated call finds zero and does nothing.
    /// </summary>
    internal unsafe static void FreeBstrSlot(_bstr_t* a)
    {
        var slot = (ulong* )(a);
        ulong _Ptr = (ulong )*((long*)(slot));
        // A zero slot skips blvn entirely, so a slot that was never filled, or was already freed,
        // is left as it is.
        if (_Ptr != 0)
        {
            blvn((ulong )_Ptr);
            *((long*)(slot)) =  unchecked((long )0);
        }
    }
}
