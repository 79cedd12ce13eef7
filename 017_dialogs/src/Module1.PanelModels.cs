/*
 * Bridges managed GUI model objects and native memory by keeping each GCHandle as a 64-bit integer
 * in the first eight bytes of a small native handle struct. The Get… methods turn that integer
 * back into a GCHandle and cast its Target. The Free… methods release the handle and zero the
 * slot, and the Copy… methods put a second, independent handle to the same target into another
 * slot. The Create…Impl methods allocate a fixed-size native block, run the matching Construct…
 * routine on it and delete the block if construction throws, while the Allocate… methods size raw
 * arrays from an element count. A slot may be read by Get… only between the handle's allocation
 * and its Free…, and most Release… methods just forward their pointer, often recast, to a matching
 * Free…, Destroy… or Release… routine.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using GuiElements.ApplicationModels;
using GuiElements.Common.Models;
using GuiElements.DocumentTree.PropertiesTree.Models;
using GuiElements.NumericTable;
using GuiElements.Panels.Model;
using GuiElements.QuickPanel.Model;
using GuiElements.ToolBarElements;
using GuiElements.Utils;

unsafe static partial class Module1
{
    /// <summary>
    /// Returns a constructed LibraryBasementModelImpl wrapping the given managed model, or null
    /// when the raw allocation yields null; construction happens in place on the freshly allocated
    /// block.
    /// </summary>
    internal static LibraryBasementModelImpl*
        CreateLibraryBasementModelImpl( LibraryBasementModel libraryBasementModel )
    {
        // The byte count stands for sizeof(LibraryBasementModelImpl), and the same count is passed
        // to delete in the catch so the release matches the allocation; a size change must be made
        // in both places.
        LibraryBasementModelImpl* model = (LibraryBasementModelImpl*)@new( 40 /* sizeof( LibraryBasementModelImpl ) */ );

        try
        {
            // A null block skips construction and comes back as null. Otherwise the construct
            // routine gets the raw block, the managed model and the flag value 1, and whatever it
            // returns becomes the result.
            return model != null
                 ? ConstructLibraryBasementModelImpl( model, libraryBasementModel, 1 )
                 : null;
        }
        catch { if ( model != null ) { delete( model, 40 /* sizeof( LibraryBasementModelImpl ) */ ); }

            // Rethrowing after the delete passes the original exception on to the caller while the
            // partly built block is returned to the allocator, so a throwing constructor leaves no
            // native block behind.
            throw;
        }
    }

    /// <summary>
    /// Releases the GCHandle kept in the slot and then zeroes the slot, so this slot no longer
    /// keeps the managed LibraryBasementModel reachable.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void FreeLibraryBasementModelHandle( LibraryBasementModelHandle* a )
    {
        // The slot's first eight bytes hold the handle as a 64-bit integer. FromIntPtr rebuilds
        // the GCHandle from it and throws InvalidOperationException when the slot reads zero, so a
        // second free of the same slot fails instead of freeing twice.
        System.Runtime.InteropServices.GCHandle handle = GCHandle.FromIntPtr( new IntPtr( *(long*)a ) );
        // Zeroing the slot right after Free is what turns a repeated free or a later Get on this
        // slot into an exception instead of a use of a stale handle value.
        handle.Free();

        (*(long*)(a))= 0              ;
    }

    /// <summary>
    /// Reads the managed LibraryBasementModel through the slot without changing the handle's
    /// lifetime. A null target comes back as null, and a target of another type makes the cast
    /// throw InvalidCastException.
    /// </summary>
    [SecuritySafeCritical]
    internal static LibraryBasementModel
        GetLibraryBasementModel( LibraryBasementModelHandle* handle )
    {
        return (LibraryBasementModel)GCHandle.FromIntPtr( new IntPtr( *(long*)handle ) ).Target;
    }

    /// <summary>
    /// Reinterprets a NodeEntry pointer as the MasterDetailModelHandle slot and frees it. The cast
    /// checks nothing, so the pointee must start with that handle's 64-bit value.
    /// </summary>
    internal static void ReleaseMasterDetailModelHandle( NodeEntry* handler )
    {
        FreeMasterDetailModelHandle( (MasterDetailModelHandle*)handler );
    }

    /// <summary>
    /// Same allocate, construct, delete-on-throw sequence as CreateLibraryBasementModelImpl, here
    /// for a 40-byte MasterDetailModelImpl built around a MasterDetailModel.
    /// </summary>
    internal static unsafe MasterDetailModelImpl*
        CreateMasterDetailModelImpl( MasterDetailModel model )
    {
        MasterDetailModelImpl* model0 = (MasterDetailModelImpl*)@new( 40 /* sizeof( MasterDetailModelImpl ) */ );

        try
        {
            return model0 != null
                 ? ConstructMasterDetailModelImpl( model0, model, 1 )
                 : null;
        }
        catch { if ( model0 != null ) { delete( model0, 40 /* sizeof( MasterDetailModelImpl ) */ ); }

            throw;
        }
    }

    /// <summary>
    /// Frees the MasterDetailModel handle and clears the slot; afterwards GetMasterDetailModel on
    /// the same slot throws instead of returning the old model.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void FreeMasterDetailModelHandle( MasterDetailModelHandle* handle )
    {
        System.Runtime.InteropServices.GCHandle handle0 = GCHandle.FromIntPtr( new IntPtr( *(long*)handle ) );
        handle0.Free();

        (*(long*)(handle))= 0              ;
    }

    /// <summary>
    /// Valid only while the slot still holds the value written at allocation or by a copy; a zeroed
    /// slot throws in FromIntPtr.
    /// </summary>
    [SecuritySafeCritical]
    internal static MasterDetailModel
        GetMasterDetailModel( MasterDetailModelHandle* handle )
    {
        return (MasterDetailModel)GCHandle.FromIntPtr( new IntPtr( *(long*)handle ) ).Target;
    }

    /// <summary>
    /// Casts the target of the MenuItem handle; callers must not use the slot once
    /// FreeMenuItemHandle has run on it.
    /// </summary>
    [SecuritySafeCritical]
    internal static MenuItem GetMenuItem( MenuItemHandle* a )
    {
        return (MenuItem)GCHandle.FromIntPtr( new IntPtr( *(long*)a ) ).Target;
    }

    /// <summary>
    /// Frees the MenuItem handle, then writes zero so any further free or lookup on this slot
    /// throws.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void FreeMenuItemHandle( MenuItemHandle* a )
    {
        System.Runtime.InteropServices.GCHandle handle = GCHandle.FromIntPtr( new IntPtr( *(long*)a ) );
        handle.Free();

        (*(long*)(a))= 0              ;
    }

    /// <summary>
    /// Frees a MessageFeedModel handle reached through a NodeKey pointer, relying on the handle
    /// value sitting at offset zero of that struct.
    /// </summary>
    internal static void ReleaseMessageFeedModel( NodeKey* action )
    {
        FreeMessageFeedModelHandle( (MessageFeedModelHandle*)action );
    }

    /// <summary>
    /// A StreamWrapperHandle is passed on as a StreamProxyHandle, so wrappers and proxies both end
    /// in DestroyStreamProxy, the same call ReleaseStreamProxy makes.
    /// </summary>
    internal static void ReleaseStreamWrapper( NativeLayouts.StreamWrapperHandle* a )
    {
        DestroyStreamProxy( (NativeLayouts.StreamProxyHandle*)a );
    }

    /// <summary>
    /// Allocates 48 bytes, the largest block among these Create…Impl methods, for a
    /// MessagesFeedModelImpl; the allocation and the delete in the catch must keep the same count.
    /// </summary>
    internal static unsafe MessagesFeedModelImpl*
        CreateMessageFeedModelImpl( MessageFeedModel model )
    {
        MessagesFeedModelImpl* model0 = (MessagesFeedModelImpl*)@new( 48 /* sizeof( MessagesFeedModelImpl ) */ );

        try
        {
            return model0 != null
                 ? ConstructMessagesFeedModelImpl( model0, model, 1 )
                 : null;
        }
        catch { if ( model0 != null ) { delete( model0, 48 /* sizeof( MessagesFeedModelImpl ) */ ); }

            throw;
        }
    }

    /// <summary>
    /// Destroys the proxy directly; the wrapper path above reaches the same routine after a pointer
    /// cast.
    /// </summary>
    internal static void ReleaseStreamProxy( NativeLayouts.StreamProxyHandle* a )
    {
        DestroyStreamProxy( a );
    }

    /// <summary>
    /// GetClickHandler and GetClickDelegateTarget below do the identical lookup, so for a given
    /// slot they return the same delegate object.
    /// </summary>
    [SecuritySafeCritical]
    internal static Delegates.ClickDelegateHandler GetClickHandler( ClickDelegateHandle* action )
    {
        return (Delegates.ClickDelegateHandler)GCHandle.FromIntPtr( new IntPtr( *(long*)action ) ).Target;
    }

    [SecuritySafeCritical]
    internal static Delegates.ClickDelegateHandler GetClickDelegateTarget( ClickDelegateHandle* action )
    {
        return (Delegates.ClickDelegateHandler)GCHandle.FromIntPtr( new IntPtr( *(long*)action ) ).Target;
    }

    /// <summary>
    /// Frees the click delegate's GCHandle; once freed and zeroed, the delegate is no longer kept
    /// reachable through this slot.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static void FreeClickDelegateHandle( ClickDelegateHandle* a )
    {
        System.Runtime.InteropServices.GCHandle handle = GCHandle.FromIntPtr( new IntPtr( *(long*)a ) );
        handle.Free();

        (*(long*)(a))= 0              ;
    }

    /// <summary>
    /// Frees a MessageFeedModel handle; ReleaseMessageFeedModel reaches this method through a
    /// NodeKey pointer cast.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static void FreeMessageFeedModelHandle( MessageFeedModelHandle* handler )
    {
        System.Runtime.InteropServices.GCHandle handle = GCHandle.FromIntPtr( new IntPtr( *(long*)handler ) );
        handle.Free();

        (*(long*)(handler))= 0              ;
    }

    [SecuritySafeCritical]
    internal static MessageFeedModel
        GetMessageFeedModel( MessageFeedModelHandle* handler )
    {
        return (MessageFeedModel)GCHandle.FromIntPtr( new IntPtr( *(long*)handler ) ).Target;
    }

    /// <summary>
    /// Forwards a NumberUnit pointer, taken as a ToolBarComboModelHandle slot, to
    /// FreeToolBarComboModelHandle.
    /// </summary>
    internal static void ReleaseToolBarComboModel( NumberUnit* handler )
    {
        FreeToolBarComboModelHandle( (ToolBarComboModelHandle*)handler );
    }

    /// <summary>
    /// Builds a 32-byte NumericComboImpl around a ToolBarComboModel; a null allocation returns null
    /// without calling ConstructNumericComboImpl.
    /// </summary>
    internal static unsafe NumericComboImpl*
        CreateNumericComboImpl( ToolBarComboModel toolBarScale )
    {
        NumericComboImpl* model = (NumericComboImpl*)@new( 32 /* sizeof( NumericComboImpl ) */ );

        try
        {
            return model != null
                 ? ConstructNumericComboImpl( model, toolBarScale, 1 )
                 : null;
        }
        catch { if ( model != null ) { delete( model, 32 /* sizeof( NumericComboImpl ) */ ); }

            throw;
        }
    }

    /// <summary>
    /// Frees the NumericCombo handle and zeroes its slot, ending the pairing that
    /// CopyNumericComboHandle may have set up for this slot only.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void FreeNumericComboHandle( NumericComboHandle* a )
    {
        System.Runtime.InteropServices.GCHandle handle = GCHandle.FromIntPtr( new IntPtr( *(long*)a ) );
        handle.Free();

        (*(long*)(a))= 0              ;
    }

    /// <summary>
    /// Stores in r a new GCHandle to the object that a1's handle targets and returns r. The two
    /// slots then hold distinct handles to one object, so each needs its own
    /// FreeNumericComboHandle, and freeing one leaves the other valid.
    /// </summary>
    [SpecialName]
    internal static NumericComboHandle* CopyNumericComboHandle( NumericComboHandle* r, NumericComboHandle* a1 )
    {
        // a1 must hold a live handle; a zero slot makes FromIntPtr throw before anything is
        // written to r.
        System.Runtime.InteropServices.GCHandle
        handle = GCHandle.FromIntPtr( new IntPtr( *(long*)a1 ) );

        System.IntPtr target  ;

        // GCHandle.Alloc without a type argument makes a Normal handle, which keeps the target
        // reachable until freed; its IntPtr form is then stored as 64 bits in r.
        target = (IntPtr)GCHandle.Alloc( handle
                      .Target );

        (*(long*)(r)) = target.ToInt64();
        return r      ;
    }

    /// <summary>
    /// Casts the Validator target of the slot; the result is the same object for a slot and any
    /// copy made from it by CopyValidatorHandle.
    /// </summary>
    [SecuritySafeCritical]
    internal static Validator
        GetValidator( ValidatorHandle* a )
    {
        return (Validator)GCHandle.FromIntPtr( new IntPtr( *(long*)a ) ).Target;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void FreeValidatorHandle( ValidatorHandle* a )
    {
        System.Runtime.InteropServices.GCHandle handle = GCHandle.FromIntPtr( new IntPtr( *(long*)a ) );
        handle.Free();

        (*(long*)(a))= 0              ;
    }

    /// <summary>
    /// Same copy as CopyNumericComboHandle, for ValidatorHandle. Whatever r held before is
    /// overwritten without being freed, so r must not own a live handle when this is called.
    /// </summary>
    [SpecialName]
    internal static ValidatorHandle* CopyValidatorHandle( ValidatorHandle* r, ValidatorHandle* a1 )
    {
        System.Runtime.InteropServices.GCHandle
        handle = GCHandle.FromIntPtr( new IntPtr( *(long*)a1 ) );

        System.IntPtr target  ;

        target = (IntPtr)GCHandle.Alloc( handle
                      .Target );

        (*(long*)(r)) = target.ToInt64();
        return r      ;
    }

    /// <summary>
    /// Frees the ToolBarComboModel handle; ReleaseToolBarComboModel reaches it from a NumberUnit
    /// pointer.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static void FreeToolBarComboModelHandle( ToolBarComboModelHandle* a )
    {
        System.Runtime.InteropServices.GCHandle handle = GCHandle.FromIntPtr( new IntPtr( *(long*)a ) );
        handle.Free();

        (*(long*)(a))= 0              ;
    }

    /// <summary>
    /// Returns the ToolBarComboModel that CreateNumericComboImpl takes, looked up through its
    /// handle slot.
    /// </summary>
    [SecuritySafeCritical]
    internal static ToolBarComboModel
        GetToolBarComboModel( ToolBarComboModelHandle* a )
    {
        return (ToolBarComboModel)GCHandle.FromIntPtr( new IntPtr( *(long*)a ) ).Target;
    }

    /// <summary>
    /// Forwards a NoteStyle pointer, taken as a NumericGroupItemModelHandle slot, to
    /// FreeNumericGroupItemModelHandle.
    /// </summary>
    internal static void ReleaseNumericGroupItem( NoteStyle* f )
    {
        FreeNumericGroupItemModelHandle( (NumericGroupItemModelHandle*)f );
    }

    /// <summary>
    /// Allocates 32 bytes for a NumericItemImpl and constructs it from a NumericGroupItemModel,
    /// deleting the block if construction throws.
    /// </summary>
    internal static unsafe NumericItemImpl*
        CreateNumericItemImpl( NumericGroupItemModel numItem )
    {
        NumericItemImpl* model = (NumericItemImpl*)@new( 32 /* sizeof( NumericItemImpl ) */ );

        try
        {
            return model != null
                 ? ConstructNumericItemImpl( model, numItem, 1 )
                 : null;
        }
        catch { if ( model != null ) { delete( model, 32 /* sizeof( NumericItemImpl ) */ ); }

            throw;
        }
    }

    /// <summary>
    /// Frees the NumericGroupModel handle found at the start of a NozzleSpec pointer.
    /// </summary>
    internal static void ReleaseNumericGroup( NozzleSpec* handler )
    {
        FreeNumericGroupModelHandle( (NumericGroupModelHandle*)handler );
    }

    /// <summary>
    /// Allocates and constructs a 32-byte NumericGroupModelImpl for one NumericGroupModel, with the
    /// same null and exception handling as the other Create…Impl methods.
    /// </summary>
    internal static unsafe NumericGroupModelImpl*
        CreateNumericGroupModelImpl( NumericGroupModel numGroup )
    {
        NumericGroupModelImpl* model = (NumericGroupModelImpl*)@new( 32 /* sizeof( NumericGroupModelImpl ) */ );

        try
        {
            return model != null
                 ? ConstructNumericGroupModelImpl( model, numGroup, 1 )
                 : null;
        }
        catch { if ( model != null ) { delete( model, 32 /* sizeof( NumericGroupModelImpl ) */ ); }

            throw;
        }
    }

    /// <summary>
    /// Frees the NumericGroupsModel handle at the start of an ObjectBinding pointer.
    /// </summary>
    internal static void ReleaseNumericGroupsModel( ObjectBinding* handler )
    {
        FreeNumericGroupsModelHandle( (NumericGroupsModelHandle*)handler );
    }

    /// <summary>
    /// Builds a 40-byte NumericPanelModelImpl from a NumericGroupsModel; a null allocation returns
    /// null.
    /// </summary>
    internal static unsafe NumericPanelModelImpl*
        CreateNumericPanelModelImpl( NumericGroupsModel numGroups )
    {
        NumericPanelModelImpl* model = (NumericPanelModelImpl*)@new( 40 /* sizeof( NumericPanelModelImpl ) */ );

        try
        {
            return model != null
                 ? ConstructNumericPanelModelImpl( model, numGroups, 1 )
                 : null;
        }
        catch { if ( model != null ) { delete( model, 40 /* sizeof( NumericPanelModelImpl ) */ ); }

            throw;
        }
    }

    /// <summary>
    /// Frees the handle and zeroes the slot used by GetNumericGroupModel.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void FreeNumericGroupModelHandle( NumericGroupModelHandle* handler )
    {
        System.Runtime.InteropServices.GCHandle handle = GCHandle.FromIntPtr( new IntPtr( *(long*)handler ) );
        handle.Free();

        (*(long*)(handler))= 0              ;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static void FreeNumericGroupItemModelHandle( NumericGroupItemModelHandle* handler )
    {
        System.Runtime.InteropServices.GCHandle handle = GCHandle.FromIntPtr( new IntPtr( *(long*)handler ) );
        handle.Free();

        (*(long*)(handler))= 0              ;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void FreeNumericGroupsModelHandle( NumericGroupsModelHandle* handler )
    {
        System.Runtime.InteropServices.GCHandle handle = GCHandle.FromIntPtr( new IntPtr( *(long*)handler ) );
        handle.Free();

        (*(long*)(handler))= 0              ;
    }

    /// <summary>
    /// The three numeric lookups below differ only in handle type and cast; each throws on a zeroed
    /// slot.
    /// </summary>
    [SecuritySafeCritical]
    internal static NumericGroupModel
        GetNumericGroupModel( NumericGroupModelHandle* handler )
    {
        return (NumericGroupModel)GCHandle.FromIntPtr( new IntPtr( *(long*)handler ) ).Target;
    }

    [SecuritySafeCritical]
    internal static NumericGroupItemModel
        GetNumericGroupItemModel( NumericGroupItemModelHandle* handler )
    {
        return (NumericGroupItemModel)GCHandle.FromIntPtr( new IntPtr( *(long*)handler ) ).Target;
    }

    [SecuritySafeCritical]
    internal static NumericGroupsModel
        GetNumericGroupsModel( NumericGroupsModelHandle* handle )
    {
        return (NumericGroupsModel)GCHandle.FromIntPtr( new IntPtr( *(long*)handle ) ).Target;
    }

    /// <summary>
    /// Frees the OpaqueHandle found at the start of an EditTarget pointer.
    /// </summary>
    internal static void ReleaseOpaqueHandle( EditTarget* handler )
    {
        FreeOpaqueHandle( (OpaqueHandle*)handler );
    }

    /// <summary>
    /// GetPanelToolBarModel reads a PanelToolBarModelHandle while FreePanelToolBarModelHandle below
    /// takes a GroupHandle; both read the handle from the struct's first eight bytes.
    /// </summary>
    [SecuritySafeCritical]
    internal static PanelToolBarModel
        GetPanelToolBarModel( PanelToolBarModelHandle* handle )
    {
        return (PanelToolBarModel)GCHandle.FromIntPtr( new IntPtr( *(long*)handle ) ).Target;
    }

    /// <summary>
    /// Frees the handle kept in a GroupHandle slot and clears it.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static void FreePanelToolBarModelHandle( GroupHandle* handle )
    {
        System.Runtime.InteropServices.GCHandle handle0 = GCHandle.FromIntPtr( new IntPtr( *(long*)handle ) );
        handle0.Free();

        (*(long*)(handle))= 0              ;
    }

    /// <summary>
    /// Returns the ParamExpressionHandler target; valid until FreeParamExpressionHandle clears the
    /// slot.
    /// </summary>
    [SecuritySafeCritical]
    internal static ParamExpressionHandler
        GetParamExpressionHandler( ParamExpressionHandle* param )
    {
        return (ParamExpressionHandler)GCHandle.FromIntPtr( new IntPtr( *(long*)param ) ).Target;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static void FreeParamExpressionHandle( ParamExpressionHandle* handle )
    {
        System.Runtime.InteropServices.GCHandle handle0 = GCHandle.FromIntPtr( new IntPtr( *(long*)handle ) );
        handle0.Free();

        (*(long*)(handle))= 0              ;
    }

    /// <summary>
    /// Frees the handle reached by ReleaseOpaqueHandle and writes zero to the slot.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void FreeOpaqueHandle( OpaqueHandle* handler )
    {
        System.Runtime.InteropServices.GCHandle handle = GCHandle.FromIntPtr( new IntPtr( *(long*)handler ) );
        handle.Free();

        (*(long*)(handler))= 0              ;
    }

    /// <summary>
    /// Frees the PropCellDesignation handle at the start of an OffsetRange pointer.
    /// </summary>
    internal static void ReleasePropCellDesignation( OffsetRange* handler )
    {
        FreePropCellDesignationHandle( (PropCellDesignationHandle*)handler );
    }

    internal static unsafe void SetItemTypeHash( PropertiesTreeItemImpl*        param
                        , System.Int16                      typeHash
                        , System.Int16                      typeMod
                        )
    {
    }

    [return: MarshalAs( UnmanagedType.U1 )]
    internal static unsafe System.Boolean HasCellFlag( PropertiesTreeItemImpl*        param

                    , NativeLayouts.StringRef* cellId
                    )
    {
        System.Boolean               res = default(              System.Boolean)              ;

        return res   ;
    }

    internal static unsafe void SetCellReadOnly( PropertiesTreeItemImpl*        param

                        , NativeLayouts.StringRef* cellId
                        , [MarshalAs( UnmanagedType.U1 )] System.Boolean      isReadOnly
                        )
    {
    }

    internal static unsafe void SetCellValue( PropertiesTreeItemImpl*        param

                        , NativeLayouts.StringRef* cellId
                        , [MarshalAs( UnmanagedType.U1 )] System.Boolean      hasValue
                        , [MarshalAs( UnmanagedType.U1 )] System.Boolean      value
                        )
    {
    }

    internal static unsafe void SetCellOptionalValue( PropertiesTreeItemImpl*        param

                                , NativeLayouts.StringRef* cellId
                                , [MarshalAs( UnmanagedType.U1 )] System.Boolean      hasValue
                                , [MarshalAs( UnmanagedType.U1 )] System.Boolean      value
                                )
    {
    }

    [return: MarshalAs( UnmanagedType.U1 )]
    internal static unsafe System.Boolean TryGetCellValue( PropertiesTreeItemImpl*        param

                    , NativeLayouts.StringRef* cellId
                    , System.Boolean*   value
                    )
    {
        System.Boolean               res = default(              System.Boolean)              ;

        return res   ;
    }

    internal static unsafe void ClearCellValue( PropertiesTreeItemImpl* param

                        , NativeLayouts.StringRef* cellId
                        )
    {
    }

    internal static unsafe void ResetCell( PropertiesTreeItemImpl* param

                        , NativeLayouts.StringRef* cellId
                        )
    {
    }

    /// <summary>
    /// GetPropertiesTreeNodeModel and ReadPropertiesTreeNodeModel perform the same lookup under two
    /// names and return the same object for a slot.
    /// </summary>
    [SecuritySafeCritical]
    internal static PropertiesTreeNodeModel
        GetPropertiesTreeNodeModel( PropertiesTreeNodeHandle* handler )
    {
        return (PropertiesTreeNodeModel)GCHandle.FromIntPtr( new IntPtr( *(long*)handler ) ).Target;
    }

    [SecuritySafeCritical]
    internal static PropertiesTreeNodeModel
        ReadPropertiesTreeNodeModel( PropertiesTreeNodeHandle* handler )
    {
        return (PropertiesTreeNodeModel)GCHandle.FromIntPtr( new IntPtr( *(long*)handler ) ).Target;
    }

    /// <summary>
    /// Frees the PropertiesTreeNode handle; both lookups above throw on the slot afterwards.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static void FreePropertiesTreeNodeHandle( PropertiesTreeNodeHandle* handler )
    {
        System.Runtime.InteropServices.GCHandle handle = GCHandle.FromIntPtr( new IntPtr( *(long*)handler ) );
        handle.Free();

        (*(long*)(handler))= 0              ;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void FreePropCellDesignationHandle( PropCellDesignationHandle* handler )
    {
        System.Runtime.InteropServices.GCHandle handle = GCHandle.FromIntPtr( new IntPtr( *(long*)handler ) );
        handle.Free();

        (*(long*)(handler))= 0              ;
    }

    /// <summary>
    /// Casts to PropCellDesignationModel; the slot is the one FreePropCellDesignationHandle clears.
    /// </summary>
    [SecuritySafeCritical]
    internal static PropCellDesignationModel
        GetPropCellDesignationModel( PropCellDesignationHandle* handler )
    {
        return (PropCellDesignationModel)GCHandle.FromIntPtr( new IntPtr( *(long*)handler ) ).Target;
    }

    /// <summary>
    /// Frees the PropertiesTreeModel handle at the start of a PixelInfo pointer.
    /// </summary>
    internal static void ReleasePropertiesTreeModel( PixelInfo* handler )
    {
        FreePropertiesTreeModelHandle( (PropertiesTreeModelHandle*)handler );
    }

    /// <summary>
    /// Allocates 40 bytes for a PropertiesTreeModelImpl and constructs it around a
    /// PropertiesTreeModel, deleting the block if the constructor throws.
    /// </summary>
    internal static unsafe PropertiesTreeModelImpl*
        CreatePropertiesTreeModelImpl( PropertiesTreeModel param )
    {
        PropertiesTreeModelImpl* this0 = (PropertiesTreeModelImpl*)@new( 40 /* sizeof( PropertiesTreeModelImpl ) */ );

        try
        {
            return this0 != null
                 ? ConstructPropertiesTreeModelImpl( this0, param, 1 )
                 : null;
        }
        catch { if ( this0 != null ) { delete( this0, 40 /* sizeof( PropertiesTreeModelImpl ) */ ); }

            throw;
        }
    }

    /// <summary>
    /// Treats the wrapper as a ContainerProxyHolder and releases it through ReleaseContainerProxy,
    /// so the wrapper's first eight bytes must be the proxy pointer.
    /// </summary>
    internal static void ReleaseContainerWrapper( NativeLayouts.ContainerWrapper* list )
    {
        ReleaseContainerProxy( (NativeLayouts.ContainerProxyHolder*)list );
    }

    /// <summary>
    /// Forwards the iterator proxy block unchanged to DestroyIteratorProxy.
    /// </summary>
    internal static void ReleaseIteratorProxy( NativeLayouts.NativeBlock01* prx )
    {
        DestroyIteratorProxy( prx );
    }

    /// <summary>
    /// Tears down the container proxy held by the holder: its iterators first, then the 16-byte
    /// proxy block itself.
    /// </summary>
    internal static void ReleaseContainerProxy( NativeLayouts.ContainerProxyHolder* me )
    {
        // Runs while the proxy pointer is still in the holder, so iterator release can reach the
        // proxy before its memory is deleted.
        ReleaseContainerIterators( me );

        // The holder's first eight bytes are the proxy pointer. It is copied out and the slot
        // cleared before delete, so the holder never keeps an address of freed memory; a holder
        // already at zero yields a null pointer here.
        NativeLayouts._Container_proxy* ptr = (NativeLayouts._Container_proxy*)(*(long*)(me))

        ;
        (*(long*)(me))= (long)0          ;

        // The 16 bytes match the element size AllocateContainerProxies uses for each proxy.
        delete( (void*)ptr, 16 /* sizeof( std::_Container_proxy ) */ );
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void FreePropertiesTreeModelHandle( PropertiesTreeModelHandle* handle )
    {
        System.Runtime.InteropServices.GCHandle handle0 = GCHandle.FromIntPtr( new IntPtr( *(long*)handle ) );
        handle0.Free();

        (*(long*)(handle))= 0              ;
    }

    [SecuritySafeCritical]
    internal static PropertiesTreeModel
        GetPropertiesTreeModel( PropertiesTreeModelHandle* handle )
    {
        return (PropertiesTreeModel)GCHandle.FromIntPtr( new IntPtr( *(long*)handle ) ).Target;
    }

    /// <summary>
    /// Returns raw storage for _Count container proxies of 16 bytes each, without running any
    /// constructor.
    /// </summary>
    internal static unsafe NativeLayouts._Container_proxy* AllocateContainerProxies( NativeLayouts.ContainerProxyAllocator* __that

                        , System.UInt64                         _Count
                        )
    {
        // 0xFFFFFFFFFFFFFFF is 2^60 - 1, the largest count whose product with 16 still fits in 64
        // bits (2^64 - 16). A larger count goes to ThrowBadArrayLength instead of wrapping to a
        // small size.
        if ( (_Count)> (unchecked((System.UInt64)(1152921504606846975)) /* 0xFFFFFFFFFFFFFFF */) )
        {
            ThrowBadArrayLength();
        }

        // Example: a _Count of 3 gives 48 bytes and a _Count of 256 gives 4096 bytes.
        System.UInt64      _Size      = (_Count)*(16 /* sizeof( std::_Container_proxy ) */)    ;

        // Blocks of 4096 bytes or more go to ausa, smaller non-zero ones to @new, and a zero count
        // yields null without allocating. With 16-byte proxies the switch to ausa comes at 256
        // elements.
        void*         _Ptr       = (_Size)>= (4096) /* 0x1000 */ ? ausa( _Size ):
                               (_Size != 0)
                          ? @new( _Size )
                          : null;

        return (NativeLayouts._Container_proxy*)_Ptr;
    }

    /// <summary>
    /// Same sizing scheme for 8-byte BoostEntry slots; the cap 0x1FFFFFFFFFFFFFFF is 2^61 - 1, the
    /// largest count whose 8-byte product fits in 64 bits.
    /// </summary>
    internal static unsafe boost.BoostEntry* AllocateBoostEntries( NativeLayouts.BoostEntryAllocator* __that

                        , System.UInt64            _Count
                        )
    {
        if ( (_Count)> (unchecked((System.UInt64)(2305843009213693951)) /* 0x1FFFFFFFFFFFFFFF */) )
        {
            ThrowBadArrayLength();
        }

        System.UInt64
        _Size  = (_Count)*(8)  ;

        // With 8-byte entries, 512 or more go through ausa (512 × 8 = 4096), 1 to 511 through
        // @new, and 0 returns null.
        void*        _Ptr   = (_Size)>= (4096) /* 0x1000 */ ? ausa( _Size ):
                                 (_Size != 0)
                          ? @new( _Size )
                          : null;

        return (boost.BoostEntry*)_Ptr;
    }

    /// <summary>
    /// Raw array of PropertiesTreeItemImpl pointers, 8 bytes each, with no element initialised.
    /// </summary>
    internal static unsafe PropertiesTreeItemImpl** AllocatePropertiesTreeItemArray( NativeLayouts.PropertiesTreeItemAllocator* __that

                    , System.UInt64 _Count
                    )
    {
        if ( (_Count)> (unchecked((System.UInt64)(2305843009213693951)) /* 0x1FFFFFFFFFFFFFFF */) )
        {
            ThrowBadArrayLength();
        }

        System.UInt64
        _Size  = (_Count)*(8)  ;

        // Example: 100 items need 800 bytes and use @new, while 1000 items need 8000 bytes and use
        // ausa.
        void* _Ptr  = (_Size)>= (4096) /* 0x1000 */ ? ausa( _Size ):
                                     (_Size != 0)
                          ? @new( _Size )
                          : null;

        return (PropertiesTreeItemImpl**)_Ptr;
    }

    /// <summary>
    /// Array of pointers to pointer arrays, sized the same way because each element is again an
    /// 8-byte pointer.
    /// </summary>
    internal static unsafe PropertiesTreeItemImpl*** AllocatePropertiesTreeItemPointerArray( NativeLayouts.PropertiesTreeItemPointerAllocator*        __that
                        , System.UInt64   _Count
                        )
    {
        if ( (_Count)> (unchecked((System.UInt64)(2305843009213693951)) /* 0x1FFFFFFFFFFFFFFF */) )
        {
            ThrowBadArrayLength();
        }

        System.UInt64
        _Size  = (_Count)*(8)  ;

        void* _Ptr  = (_Size)>= (4096) /* 0x1000 */ ? ausa( _Size ):
                                       (_Size != 0)
                          ? @new( _Size )
                          : null;

        return (PropertiesTreeItemImpl***)_Ptr;
    }

    internal static unsafe void OnFictitiousControlCreated( PropertyFictitiousControlModel* a )
    {
    }

    internal static unsafe void OnFictitiousControlChanged( PropertyFictitiousControlModel* a )
    {
    }

    internal static unsafe void OnFictitiousControlUpdated( PropertyFictitiousControlModel* a )
    {
    }

    internal static unsafe void OnFictitiousControlRemoved( PropertyFictitiousControlModel* a )
    {
    }

    internal static unsafe void OnFictitiousControlReset( PropertyFictitiousControlModel* a )
    {
    }

    /// <summary>
    /// The cast takes a PropertyFictitiousControlModel as a PropertyItemModel at the same address;
    /// no conversion or check is done before InvalidatePropertyItem runs.
    /// </summary>
    internal static unsafe void InvalidateFictitiousControl( PropertyFictitiousControlModel* param )
    {
        InvalidatePropertyItem( (PropertyItemModel*)param );
    }

    /// <summary>
    /// Same forwarding as InvalidateFictitiousControl, for a PropertyControlModel.
    /// </summary>
    internal static unsafe void InvalidatePropertyControl( PropertyControlModel* param )
    {
        InvalidatePropertyItem( (PropertyItemModel*)param );
    }

    /// <summary>
    /// GetGroupsPanelItemModel and ReadGroupsPanelItemModel perform the same lookup and return the
    /// same object.
    /// </summary>
    [SecuritySafeCritical]
    internal static GroupsPanelItemModel
        GetGroupsPanelItemModel( GroupsPanelItemHandle* handle )
    {
        return (GroupsPanelItemModel)GCHandle.FromIntPtr( new IntPtr( *(long*)handle ) ).Target;
    }

    [SecuritySafeCritical]
    internal static GroupsPanelItemModel
        ReadGroupsPanelItemModel( GroupsPanelItemHandle* handle )
    {
        return (GroupsPanelItemModel)GCHandle.FromIntPtr( new IntPtr( *(long*)handle ) ).Target;
    }

    /// <summary>
    /// Frees the GroupsPanelItem handle; both lookups above throw on this slot afterwards.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static void FreeGroupsPanelItemHandle( GroupsPanelItemHandle* handle )
    {
        System.Runtime.InteropServices.GCHandle handle0 = GCHandle.FromIntPtr( new IntPtr( *(long*)handle ) );
        handle0.Free();

        (*(long*)(handle))= 0              ;
    }

    /// <summary>
    /// Passes the sequence pointer unchanged to DestroySequence.
    /// </summary>
    internal static void ReleaseSequenceProxy( NativeLayouts.PropertyItemSequence* a )
    {
        DestroySequence( a );
    }

    internal static unsafe void SetSequenceRange( NativeLayouts.PropertyItemSequence*           param

                        , PropertyItemModel**        first
                        , PropertyItemModel**        last
                        )
    {
    }

    /// <summary>
    /// Allocation of PropertyItemModel pointer arrays, with the same 8-byte elements, 2^61 - 1 cap
    /// and 4096-byte threshold as the other pointer arrays.
    /// </summary>
    internal static unsafe PropertyItemModel** AllocatePropertyItemArray( NativeLayouts.PropertyItemAllocator* __that

                    , System.UInt64               _Count
                    )
    {
        if ( (_Count)> (unchecked((System.UInt64)(2305843009213693951)) /* 0x1FFFFFFFFFFFFFFF */) )
        {
            ThrowBadArrayLength();
        }

        System.UInt64                    _Size      = (_Count)*(8)      ;

        // Example: a _Count of 0 gives a size of 0 and returns null, so callers must accept a null
        // array for an empty request.
        void*        _Ptr       = (_Size)>= (4096) /* 0x1000 */ ? ausa( _Size ):
                                              (_Size != 0)
                          ? @new( _Size )
                          : null;

        return (PropertyItemModel**)_Ptr;
    }

    internal static unsafe void ReleaseRefCountBase( NativeLayouts._Ref_count_base* __that )
    {
    }

    internal static unsafe void* GetRefCountTypeInfo( NativeLayouts._Ref_count_base*       param

                , type_info* param0
                )
    {
        void* res = null;

        return res;
    }

    /// <summary>
    /// Frees the PropertiesTreeBasement handle at the start of a QuerySpec pointer.
    /// </summary>
    internal static void ReleasePropertiesTreeBasement( QuerySpec* handler )
    {
        FreePropertiesTreeBasementHandle( (PropertiesTreeBasementHandle*)handler );
    }

    /// <summary>
    /// Frees the handle that GetPropertiesTreeBasementModel reads and zeroes the slot.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static void FreePropertiesTreeBasementHandle( PropertiesTreeBasementHandle* handle )
    {
        System.Runtime.InteropServices.GCHandle handle0 = GCHandle.FromIntPtr( new IntPtr( *(long*)handle ) );
        handle0.Free();

        (*(long*)(handle))= 0              ;
    }

    [SecuritySafeCritical]
    internal static PropertiesTreeBasementModel
        GetPropertiesTreeBasementModel( PropertiesTreeBasementHandle* handle )
    {
        return (PropertiesTreeBasementModel)GCHandle.FromIntPtr( new IntPtr( *(long*)handle ) ).Target;
    }

    internal static unsafe void ReleaseCallableProxy( NativeLayouts.CallableProxy* __that )
    {
    }

    /// <summary>
    /// Frees the QuickCoordinateSystem handle at the start of a QueryResult pointer.
    /// </summary>
    internal static void ReleaseQuickCoordinateSystem( QueryResult* handler )
    {
        FreeQuickCoordinateSystemHandle( (QuickCoordinateSystemHandle*)handler );
    }

    /// <summary>
    /// Allocates 40 bytes for a QuickCoordinateSystemImpl and constructs it from a
    /// QuiPCoordSysModel, deleting the block if construction throws.
    /// </summary>
    internal static unsafe QuickCoordinateSystemImpl*
        CreateQuickCoordinateSystemImpl( QuiPCoordSysModel quickCoordSysModel )
    {
        QuickCoordinateSystemImpl* coordSys = (QuickCoordinateSystemImpl*)@new( 40 /* sizeof( QuickCoordinateSystemImpl ) */ );

        try
        {
            return coordSys != null
                 ? ConstructQuickCoordinateSystemImpl( coordSys, quickCoordSysModel, 1 )
                 : null;
        }
        catch { if ( coordSys != null ) { delete( coordSys, 40 /* sizeof( QuickCoordinateSystemImpl ) */ ); }

            throw;
        }
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static void FreeQuickCoordinateSystemHandle( QuickCoordinateSystemHandle* handler )
    {
        System.Runtime.InteropServices.GCHandle handle = GCHandle.FromIntPtr( new IntPtr( *(long*)handler ) );
        handle.Free();

        (*(long*)(handler))= 0              ;
    }

    /// <summary>
    /// Returns a QuiPCoordSysModel, the type CreateQuickCoordinateSystemImpl takes, through the
    /// QuickCoordinateSystem slot.
    /// </summary>
    [SecuritySafeCritical]
    internal static QuiPCoordSysModel
        GetCoordinateSystemModel( QuickCoordinateSystemHandle* handler )
    {
        return (QuiPCoordSysModel)GCHandle.FromIntPtr( new IntPtr( *(long*)handler ) ).Target;
    }

    /// <summary>
    /// Frees the QuickCoordModel handle at the start of a RasterArea pointer.
    /// </summary>
    internal static void ReleaseQuickCoordinateModel( RasterArea* handler )
    {
        FreeQuickCoordModelHandle( (QuickCoordModelHandle*)handler );
    }

    /// <summary>
    /// Builds a 32-byte QuickCoordModelImpl around a QuickPanelCoordModel; a null allocation
    /// returns null.
    /// </summary>
    internal static unsafe QuickCoordModelImpl*
        CreateQuickCoordModelImpl( QuickPanelCoordModel model )
    {
        QuickCoordModelImpl* menuModel = (QuickCoordModelImpl*)@new( 32 /* sizeof( QuickCoordModelImpl ) */ );

        try
        {
            return menuModel != null
                 ? ConstructQuickCoordModelImpl( menuModel, model, 1 )
                 : null;
        }
        catch { if ( menuModel != null ) { delete( menuModel, 32 /* sizeof( QuickCoordModelImpl ) */ ); }

            throw;
        }
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static void FreeQuickCoordModelHandle( QuickCoordModelHandle* handler )
    {
        System.Runtime.InteropServices.GCHandle handle = GCHandle.FromIntPtr( new IntPtr( *(long*)handler ) );
        handle.Free();

        (*(long*)(handler))= 0              ;
    }

    /// <summary>
    /// Casts to QuickPanelCoordModel; the slot is only readable until FreeQuickCoordModelHandle
    /// clears it.
    /// </summary>
    [SecuritySafeCritical]
    internal static QuickPanelCoordModel
        GetQuickPanelCoordModel( QuickCoordModelHandle* handler )
    {
        return (QuickPanelCoordModel)GCHandle.FromIntPtr( new IntPtr( *(long*)handler ) ).Target;
    }

    /// <summary>
    /// Frees the QuickMenuButton handle at the start of a RectCoords pointer.
    /// </summary>
    internal static void ReleaseQuickMenuButton( RectCoords* handler )
    {
        FreeQuickMenuButtonHandle( (QuickMenuButtonHandle*)handler );
    }

    /// <summary>
    /// Allocates and constructs a 32-byte QuickMenuButtonImpl from a QuickPanelMenuButtonModel,
    /// deleting the block if the constructor throws.
    /// </summary>
    internal static unsafe QuickMenuButtonImpl*
        CreateQuickMenuButtonImpl( QuickPanelMenuButtonModel model )
    {
        QuickMenuButtonImpl* menuButton = (QuickMenuButtonImpl*)@new( 32 /* sizeof( QuickMenuButtonImpl ) */ );

        try
        {
            return menuButton != null
                 ? ConstructQuickMenuButtonImpl( menuButton, model, 1 )
                 : null;
        }
        catch { if ( menuButton != null ) { delete( menuButton, 32 /* sizeof( QuickMenuButtonImpl ) */ ); }

            throw;
        }
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void FreeQuickMenuButtonHandle( QuickMenuButtonHandle* handler )
    {
        System.Runtime.InteropServices.GCHandle handle = GCHandle.FromIntPtr( new IntPtr( *(long*)handler ) );
        handle.Free();

        (*(long*)(handler))= 0              ;
    }

    [SecuritySafeCritical]
    internal static QuickPanelMenuButtonModel
        GetQuickPanelMenuButtonModel( QuickMenuButtonHandle* handler )
    {
        return (QuickPanelMenuButtonModel)GCHandle.FromIntPtr( new IntPtr( *(long*)handler ) ).Target;
    }

    /// <summary>
    /// Frees the QuickOrientation handle at the start of a RefFrame pointer.
    /// </summary>
    internal static void ReleaseQuickOrientation( RefFrame* handler )
    {
        FreeQuickOrientationHandle( (QuickOrientationHandle*)handler );
    }

    /// <summary>
    /// Builds a 40-byte QuickOrientationModelImpl around a QuickPanelOrientationModel, with the
    /// same null and exception handling as the other Create…Impl methods.
    /// </summary>
    internal static unsafe QuickOrientationModelImpl*
        CreateQuickOrientationModelImpl( QuickPanelOrientationModel quickOrientationButton )
    {
        QuickOrientationModelImpl* orientationButton = (QuickOrientationModelImpl*)@new( 40 /* sizeof( QuickOrientationModelImpl ) */ );

        try
        {
            return orientationButton != null
                 ? ConstructQuickOrientationModelImpl( orientationButton, quickOrientationButton, 1 )
                 : null;
        }
        catch { if ( orientationButton != null ) { delete( orientationButton, 40 /* sizeof( QuickOrientationModelImpl ) */ ); }

            throw;
        }
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void FreeQuickOrientationHandle( QuickOrientationHandle* handler )
    {
        System.Runtime.InteropServices.GCHandle handle = GCHandle.FromIntPtr( new IntPtr( *(long*)handler ) );
        handle.Free();

        (*(long*)(handler))= 0              ;
    }

    /// <summary>
    /// Casts to QuickPanelOrientationModel through the QuickOrientation slot; this throws once
    /// FreeQuickOrientationHandle has zeroed it.
    /// </summary>
    [SecuritySafeCritical]
    internal static QuickPanelOrientationModel
        GetQuickPanelOrientationModel( QuickOrientationHandle* handler )
    {
        return (QuickPanelOrientationModel)GCHandle.FromIntPtr( new IntPtr( *(long*)handler ) ).Target;
    }

    /// <summary>
    /// Forwards a RenderHandle pointer, recast as QuickPanelModelRoot, to FreeQuickPanelHandle.
    /// </summary>
    internal static void ReleaseQuickPanelHandle( RenderHandle* handler )
    {
        FreeQuickPanelHandle( (QuickPanelModelRoot*)handler );
    }
}
