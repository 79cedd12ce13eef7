/*
 * Connects native parameter-panel control structures to the managed GuiElements panel models, so
 * that native callers can set and read control state. A native pointer reaches its model in one of
 * two ways. Handle structures keep a GCHandle value in their first 8 bytes, with Alloc, Set, Get
 * and Free helpers for that slot. Other pointers are recast to ParameterControlModel* and passed
 * to bpnk. Values cross the boundary through untyped pointers read as int, byte or null-terminated
 * char data. The allocation helpers turn an element count into a byte size and then pick ausa or
 * @new by that size.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Diagnostics;

internal partial class Module1 {
    /// <summary>
    /// Releases the GCHandle stored in the slot and writes zero back, so the slot no longer holds a
    /// handle value; call it once per allocated handle.
    /// </summary>
    [SecurityCritical, DebuggerStepThrough]
    internal static unsafe void FreeGcHandle(GcHandleSlot2* a) {
        // The first 8 bytes are read as the raw handle value; GCHandle's explicit conversion
        // rejects a zero value, so a slot already freed cannot go through this path again.
        var intPtr = new IntPtr(*(long*)a);
        var value = (GCHandle)intPtr;
        value.Free();
        *(long*)a = 0;
    }
    /// <summary>
    /// Forwards the service pointer and style id to bnzn together with the constant 100U, and
    /// returns whatever combo item bnzn produces.
    /// </summary>
    internal static unsafe GuiElements.Panels.Model.ParameterStyleComboItemModel GetStyleComboItem(ControlStyleService* a, int styleId) {
        return Module1.bnzn(a, styleId, 100U);
    }
    internal static unsafe void ResetControl(IParameterControlModel* a) {
    }
    internal static unsafe void RefreshControl(IParameterControlModel* a) {
    }
    internal static unsafe void ClearControlState(IParameterControlModel* a) {
    }
    internal static unsafe void SetControlHelpId(IParameterControlModel* a, ushort* helpId) {
    }
    internal static unsafe void SetControlValidator(IParameterControlModel* a, uiValidation.IValidator* validator) {
    }
    internal static unsafe void SetControlFixButton(IParameterControlModel* a, [MarshalAs(UnmanagedType.U1)] bool isNeedFixButton) {
    }
    internal static unsafe void SetControlDescription(IParameterControlModel* a, ControlDescription* description) {
    }
    internal static unsafe void SetControlComplementaryInfo(IParameterControlModel* a, ComplementaryInfo* info) {
    }
    internal static unsafe void SetModelEnabled(ParameterControlModel* a, [MarshalAs(UnmanagedType.U1)] bool enabled) {
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsModelValid(ParameterControlModel* a) {
        return true;
    }
    internal static unsafe void ResetAdvancedColor(ParamAdvancedColor* a) {
    }
    /// <summary>
    /// Points the live handle in the slot at a new GroupsPanelItemModel and returns the same slot
    /// pointer, so a call can be chained after allocation.
    /// </summary>
    [SecurityCritical, DebuggerStepThrough]
    internal static unsafe GroupsPanelItemHandle* SetGroupsItemTarget(GroupsPanelItemHandle* a, GuiElements.Panels.Model.GroupsPanelItemModel t) {
        // The slot must already hold a handle from GCHandle.Alloc, because conversion of a zero
        // value fails.
        var intPtr = new IntPtr(*(long*)a);
        var value = (GCHandle)intPtr;
        // Replacing Target lets the handle keep the new model reachable in place of whatever it
        // held before, without allocating a new handle.
        value.Target = (object)t;
        return a;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool TryGetItemsValue(IParamItemsControlModel* a, void* value) {
        return false;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool TryGetItemAt(IParamItemsControlModel* a, int index, void* item) {
        return false;
    }
    internal static unsafe void RemoveItemAt(IParamItemsControlModel* a, int index) {
    }
    internal static unsafe void SetItemSelected(IParamItemsControlModel* a, int index, [MarshalAs(UnmanagedType.U1)] bool selected) {
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsItemSelected(IParamItemsControlModel* a, int index) {
        return false;
    }
    internal static unsafe void SetItemsRange(IParamItemsControlModel* a, NativeLayouts.NativeBlock18* range) {
    }
    internal static unsafe void SetItemsSource(IParamItemsControlModel* a, NativeLayouts.NativeBlock18* source) {
    }
    internal static unsafe void SetItemEnabled(IParamItemsControlModel* a, int index, [MarshalAs(UnmanagedType.U1)] bool enabled) {
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsItemEnabled(IParamItemsControlModel* a, int index) {
        return false;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool TryGetItemValue(IParamItemsControlModel* a, int index, void* value) {
        return false;
    }
    internal static unsafe int GetItemsCount(IParamItemsControlModel* a) {
        return 0;
    }
    internal static unsafe void SetItemsReadOnly(IParamItemsControlModel* a, [MarshalAs(UnmanagedType.U1)] bool readOnly) {
    }
    internal static unsafe void SetItemsSelectedIndex(IParamItemsControlModel* a, int index) {
    }
    /// <summary>
    /// Records the command id on the control model and attaches a command that carries the same id
    /// twice, for example id 42 gives Id = 42 and ProcessCommandParams(NEW_VALUE, 42, 42).
    /// </summary>
    internal static unsafe void SetButtonCommand(ParamButton* a, uint id) {
        // Id is set on the base model first, so it is already stored even if the later cast to
        // ParamButtonModel fails for a model of another type.
        Module1.bpnk((ParameterControlModel*)a).Id = id;
        GuiElements.Panels.Model.ParameterControlModel parameterControlModel = Module1.bpnk((ParameterControlModel*)a);
        // The command always uses ProcessMessages.NEW_VALUE, and the id fills both id arguments.
        GuiElements.Commands.ProcessCommandParams processCommandParams = new GuiElements.Commands.ProcessCommandParams(ProcessMessages.NEW_VALUE, id, id);
        ((GuiElements.Panels.Model.ParamButtonModel)parameterControlModel).Command = (GuiElements.Commands.CommandParams)processCommandParams;
    }
    /// <summary>
    /// Copies a native string into a caption model's Value, and does nothing when either the string
    /// pointer is null or the model is not a ParamCaptionModel.
    /// </summary>
    internal static unsafe void SetCaptionText(ParamCaption* a, void* value) {
        // The as cast yields null for any other model type, so a mismatched control is skipped
        // here and does not throw.
        GuiElements.Panels.Model.ParamCaptionModel paramCaptionModel = Module1.bpnk((ParameterControlModel*)a) as GuiElements.Panels.Model.ParamCaptionModel;
        if (value != null && paramCaptionModel != null) {
            // The text is read as UTF-16 characters up to the first null character and copied into
            // a new managed string.
            paramCaptionModel.Value = new string((char*)value);
        }
    }
    internal static unsafe void ResetColorBox(ParamColorBox* a) {
    }
    /// <summary>
    /// Reads the handle stored in the slot and returns its target cast to ParamColorBoxModel; a
    /// handle allocated but never set returns null.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe GuiElements.Panels.Model.ParamColorBoxModel GetColorBoxModel(ParamColorBoxHandle* a) {
        var intPtr = new IntPtr(*(long*)a);
        var gcHandle = (GCHandle)intPtr;
        // A target of another type makes this cast throw InvalidCastException.
        return (GuiElements.Panels.Model.ParamColorBoxModel)gcHandle.Target;
    }
    /// <summary>
    /// Same slot protocol as SetGroupsItemTarget, storing a color box model.
    /// </summary>
    [SecurityCritical, DebuggerStepThrough]
    internal static unsafe ParamColorBoxHandle* SetColorBoxModel(ParamColorBoxHandle* a, GuiElements.Panels.Model.ParamColorBoxModel t) {
        var intPtr = new IntPtr(*(long*)a);
        var value = (GCHandle)intPtr;
        value.Target = (object)t;
        return a;
    }
    /// <summary>
    /// Frees the color box handle and zeroes the slot; pair it with exactly one
    /// AllocColorBoxHandle.
    /// </summary>
    [SecurityCritical, DebuggerStepThrough]
    internal static unsafe void FreeColorBoxHandle(ParamColorBoxHandle* a) {
        var intPtr = new IntPtr(*(long*)a);
        var value = (GCHandle)intPtr;
        value.Free();
        *(long*)a = 0;
    }
    /// <summary>
    /// Creates a handle with no target and stores its value in the slot. A model is attached later
    /// with SetColorBoxModel and released with FreeColorBoxHandle.
    /// </summary>
    [DebuggerStepThrough, SecuritySafeCritical]
    internal static unsafe ParamColorBoxHandle* AllocColorBoxHandle(ParamColorBoxHandle* a) {
        // GCHandle.Alloc(null) gives a valid handle value even though there is no target yet,
        // which is what later Target assignments need.
        IntPtr value = (IntPtr)GCHandle.Alloc(null);
        *(long*)a = (long)value.ToPointer();
        return a;
    }
    internal static unsafe void AssignColorItems(NativeLayouts.ParamColorItemRange* a, ParamColorItem* _First, ParamColorItem* _Last) {
    }
    /// <summary>
    /// Returns storage for _Count items of 24 bytes each, or null when the count is zero.
    /// </summary>
    internal static unsafe ParamColorItem* AllocateColorItems(NativeLayouts.ParamColorItemAllocator* a, ulong _Count) {
        // 768614336404564650 is the largest count whose product with 24 still fits in a ulong, so
        // atwg is called before the multiplication could wrap.
        if (_Count > 768614336404564650uL) {
            Module1.atwg();
        }
        // Example: a count of 170 gives 4080 bytes and a count of 171 gives 4104 bytes.
        ulong num = _Count * 24uL;
        void* result;
        // Requests of 4096 bytes or more go to ausa and smaller nonzero ones to @new, so 4104
        // bytes uses ausa and 4080 bytes uses @new.
        if (num >= 4096uL) {
            result = Module1.ausa(num);
        } else if (num != 0uL) {
            result = Module1.@new(num);
        } else {
            // A zero count allocates nothing and returns null.
            result = null;
        }
        return (ParamColorItem*)result;
    }
    internal static unsafe void ResetColorStorage(NativeLayouts.ParamColorItemStorage* a) {
    }
    [SecuritySafeCritical]
    internal static unsafe GuiElements.Panels.Model.ParamFontComboBoxModel GetFontComboBoxModel(ParamFontComboBoxHandle* a) {
        var intPtr = new IntPtr(*(long*)a);
        var gcHandle = (GCHandle)intPtr;
        return (GuiElements.Panels.Model.ParamFontComboBoxModel)gcHandle.Target;
    }
    [DebuggerStepThrough, SecurityCritical]
    internal static unsafe ParamFontComboBoxHandle* SetFontComboBoxModel(ParamFontComboBoxHandle* a, GuiElements.Panels.Model.ParamFontComboBoxModel t) {
        var intPtr = new IntPtr(*(long*)a);
        var value = (GCHandle)intPtr;
        value.Target = (object)t;
        return a;
    }
    [DebuggerStepThrough, SecurityCritical]
    internal static unsafe void FreeFontComboBoxHandle(ParamFontComboBoxHandle* a) {
        var intPtr = new IntPtr(*(long*)a);
        var value = (GCHandle)intPtr;
        value.Free();
        *(long*)a = 0;
    }
    internal static unsafe void SetGridRowSelected(ParamDataGrid* a, int row, [MarshalAs(UnmanagedType.U1)] bool selected) {
    }
    internal static unsafe GuiElements.Panels.Model.ParamGridModel GetGridModel(ParamDataGrid* a) {
        return (GuiElements.Panels.Model.ParamGridModel)Module1.bpnk((ParameterControlModel*)a);
    }
    internal static unsafe void SetGridColumn(ParamDataGrid* a, int column) {
    }
    internal static unsafe void SetGridRow(ParamDataGrid* a, int row) {
    }
    /// <summary>
    /// Builds a 40-byte buffer from the string reference through bphd, stores the resulting pointer
    /// in the first 8 bytes of the AnyValue and returns the AnyValue pointer.
    /// </summary>
    internal static unsafe AnyValue* CreateAnyValue(AnyValue* a, NativeLayouts.StringRef* value, void* reserved1, void* reserved2) {
        // The raw 40-byte block is owned here until bphd finishes, and only then does its result
        // take over.
        AnyValueBuffer* ptr = (AnyValueBuffer*)Module1.@new(40uL);
        bool flag = false;
        AnyValueBuffer* value2;
        try {
            if (ptr != null) {
                // flag turns true only after bphd returns, so an exception thrown inside bphd
                // leaves flag false for the finally block.
                value2 = Module1.bphd(ptr, value);
                flag = true;
            } else {
                value2 = null;
                flag = true;
            }
        } finally {
            // When bphd throws, the 40-byte block is released with delete, the exception continues
            // outward, and the AnyValue is left unwritten.
            if (!flag) {
                delete((void*)ptr, 40uL);
            }
        }
        *(long*)a = (long)value2;
        // If @new returned null, the AnyValue now holds a zero pointer.
        return a;
    }
    /// <summary>
    /// Sizes an array of 8-byte elements; 2305843009213693951 (2^61 - 1) is the largest count whose
    /// product with 8 fits in a ulong.
    /// </summary>
    internal static unsafe AnyValue* AllocateAnyItems(NativeLayouts.ParamItemAllocator* a, ulong _Count) {
        // For example, 512 elements give 4096 bytes and go to ausa, and 511 give 4088 bytes and go
        // to @new.
        if (_Count > 2305843009213693951uL) {
            Module1.atwg();
        }
        ulong num = _Count * 8uL;
        void* result;
        if (num >= 4096uL) {
            result = Module1.ausa(num);
        } else if (num != 0uL) {
            result = Module1.@new(num);
        } else {
            result = null;
        }
        return (AnyValue*)result;
    }
    /// <summary>
    /// Treats the holder pointer as a ParamAnyStorage pointer and releases it through bpkr, the
    /// same call that ReleaseAnyStorage makes.
    /// </summary>
    internal static unsafe void ReleaseAnyHolder(NativeLayouts.ParamAnyHolder* a) {
        Module1.bpkr((NativeLayouts.ParamAnyStorage*)a);
    }
    internal static unsafe void ReleaseAnyStorage(NativeLayouts.ParamAnyStorage* a) {
        Module1.bpkr(a);
    }
    /// <summary>
    /// Returns the delegate held by the handle in the slot, cast to DesignationDelegateHandler, or
    /// null if no target has been set.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe global::Delegates.DesignationDelegateHandler GetDesignationHandler(DesignationDelegateHandle* a) {
        var intPtr = new IntPtr(*(long*)a);
        var value = (GCHandle)intPtr;
        return (Delegates.DesignationDelegateHandler)value.Target;
    }
    /// <summary>
    /// Reads the slot exactly as GetDesignationHandler does and returns the same delegate instance.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe global::Delegates.DesignationDelegateHandler GetDesignationHandlerCopy(DesignationDelegateHandle* a) {
        var intPtr = new IntPtr(*(long*)a);
        var value = (GCHandle)intPtr;
        return (Delegates.DesignationDelegateHandler)value.Target;
    }
    /// <summary>
    /// Frees the delegate's handle and zeroes the slot, after which both getters above fail on the
    /// zero value.
    /// </summary>
    [SecurityCritical, DebuggerStepThrough]
    internal static unsafe void FreeDesignationHandle(DesignationDelegateHandle* a) {
        var intPtr = new IntPtr(*(long*)a);
        var value = (GCHandle)intPtr;
        value.Free();
        *(long*)a = 0;
    }
    /// <summary>
    /// Suspends the edit field's model through BaseModel.SuspendModel; ResumeEditField is the
    /// matching call.
    /// </summary>
    internal static unsafe void SuspendEditField(ParamEditFieldModel* a) {
        ((GuiElements.Common.Models.BaseModel)Module1.bpnk((ParameterControlModel*)a)).SuspendModel();
    }
    internal static unsafe void ResumeEditField(ParamEditFieldModel* a) {
        ((GuiElements.Common.Models.BaseModel)Module1.bpnk((ParameterControlModel*)a)).ResumeModel();
    }
    /// <summary>
    /// Same slot read as the other getters, returning the edit field model or null if no target has
    /// been set.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe GuiElements.Panels.Model.ParamEditFieldModel GetEditFieldModel(ParamEditFieldHandle* a) {
        var intPtr = new IntPtr(*(long*)a);
        var gcHandle = (GCHandle)intPtr;
        return (GuiElements.Panels.Model.ParamEditFieldModel)gcHandle.Target;
    }
    /// <summary>
    /// Sizes a double array with the same overflow limit and the same 4096-byte split as
    /// AllocateAnyItems, since a double is also 8 bytes.
    /// </summary>
    internal static unsafe double* AllocateDoubles(NativeLayouts.DoubleBufferAllocator* a, ulong _Count) {
        if (_Count > 2305843009213693951uL) {
            Module1.atwg();
        }
        ulong num = _Count * 8uL;
        void* result;
        if (num >= 4096uL) {
            result = Module1.ausa(num);
        } else if (num != 0uL) {
            result = Module1.@new(num);
        } else {
            result = null;
        }
        return (double*)result;
    }
    /// <summary>
    /// Passes the angle control to bply as a ParamNumericFieldModel pointer, the same call that
    /// UpdateSpinField makes.
    /// </summary>
    internal static unsafe void UpdateAngleField(ParameterAngle* a) {
        Module1.bply((ParamNumericFieldModel*)a);
    }
    /// <summary>
    /// Frees the numeric field handle and zeroes its slot; GetNumericFieldModel must not be called
    /// on this slot afterwards.
    /// </summary>
    [SecurityCritical, DebuggerStepThrough]
    internal static unsafe void FreeNumericFieldHandle(ParamNumericFieldHandle* a) {
        var intPtr = new IntPtr(*(long*)a);
        var value = (GCHandle)intPtr;
        value.Free();
        *(long*)a = 0;
    }
    [SecurityCritical, DebuggerStepThrough]
    internal static unsafe void FreeEditFieldHandle(ParamEditFieldHandle* a) {
        var intPtr = new IntPtr(*(long*)a);
        var value = (GCHandle)intPtr;
        value.Free();
        *(long*)a = 0;
    }
    /// <summary>
    /// Translates a native position code into the model's BasePointAnchor flags, and ignores the
    /// call entirely when the value pointer is null.
    /// </summary>
    internal static unsafe void SetBasePointAnchor(ParameterBasePoint* a, void* value) {
        if (value != null) {
            // The anchor stays Undefined for any code outside 0 to 8. It also stays the
            // default for 8 when the model has no ninth apex.
            GuiElements.Panels.Model.ParamBasePointModel.BasePointAnchorEnum basePointAnchor = GuiElements.Panels.Model.ParamBasePointModel.BasePointAnchorEnum.Undefined;
            // The first 4 bytes of value are read as the code: 0 to 2 are the bottom row from left
            // to right, 3 and 4 are the middle left and right, and 5 to 7 are the top row from
            // left to right; for example 5 becomes Top | Left.
            switch (*(int *)value) {
            case 0:
                basePointAnchor = (GuiElements.Panels.Model.ParamBasePointModel.BasePointAnchorEnum.Bottom | GuiElements.Panels.Model.ParamBasePointModel.BasePointAnchorEnum.Left);
                break;
            case 1:
                basePointAnchor = GuiElements.Panels.Model.ParamBasePointModel.BasePointAnchorEnum.Bottom;
                break;
            case 2:
                basePointAnchor = (GuiElements.Panels.Model.ParamBasePointModel.BasePointAnchorEnum.Bottom | GuiElements.Panels.Model.ParamBasePointModel.BasePointAnchorEnum.Right);
                break;
            case 3:
                basePointAnchor = GuiElements.Panels.Model.ParamBasePointModel.BasePointAnchorEnum.Left;
                break;
            case 4:
                basePointAnchor = GuiElements.Panels.Model.ParamBasePointModel.BasePointAnchorEnum.Right;
                break;
            case 5:
                basePointAnchor = (GuiElements.Panels.Model.ParamBasePointModel.BasePointAnchorEnum.Top | GuiElements.Panels.Model.ParamBasePointModel.BasePointAnchorEnum.Left);
                break;
            case 6:
                basePointAnchor = GuiElements.Panels.Model.ParamBasePointModel.BasePointAnchorEnum.Top;
                break;
            case 7:
                basePointAnchor = (GuiElements.Panels.Model.ParamBasePointModel.BasePointAnchorEnum.Top | GuiElements.Panels.Model.ParamBasePointModel.BasePointAnchorEnum.Right);
                break;
            case 8:
                // Only code 8 depends on model state. The model is read here to check NinthApex,
                // and Centre is chosen only when that flag is set.
                basePointAnchor = (((GuiElements.Panels.Model.ParamBasePointModel)Module1.bpnk((ParameterControlModel*)a)).NinthApex ? GuiElements.Panels.Model.ParamBasePointModel.BasePointAnchorEnum.Centre : basePointAnchor);
                break;
            }
            ((GuiElements.Panels.Model.ParamBasePointModel)Module1.bpnk((ParameterControlModel*)a)).BasePointAnchor = basePointAnchor;
        }
    }
    /// <summary>
    /// Writes the native code for the model's current anchor and returns true, or returns false
    /// when the output pointer is null.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool GetBasePointAnchor(ParameterBasePoint* a, void* value) {
        if (value != null) {
            GuiElements.Panels.Model.ParamBasePointModel.BasePointAnchorEnum basePointAnchor = ((GuiElements.Panels.Model.ParamBasePointModel)Module1.bpnk((ParameterControlModel*)a)).BasePointAnchor;
            // This chain is the reverse of the table in SetBasePointAnchor, so Top | Right writes
            // 7 and Centre writes 8 whatever NinthApex says.
            if (basePointAnchor != (GuiElements.Panels.Model.ParamBasePointModel.BasePointAnchorEnum.Bottom | GuiElements.Panels.Model.ParamBasePointModel.BasePointAnchorEnum.Left)) {
                if (basePointAnchor != GuiElements.Panels.Model.ParamBasePointModel.BasePointAnchorEnum.Bottom) {
                    if (basePointAnchor != (GuiElements.Panels.Model.ParamBasePointModel.BasePointAnchorEnum.Bottom | GuiElements.Panels.Model.ParamBasePointModel.BasePointAnchorEnum.Right)) {
                        if (basePointAnchor != GuiElements.Panels.Model.ParamBasePointModel.BasePointAnchorEnum.Left) {
                            if (basePointAnchor != GuiElements.Panels.Model.ParamBasePointModel.BasePointAnchorEnum.Right) {
                                if (basePointAnchor != (GuiElements.Panels.Model.ParamBasePointModel.BasePointAnchorEnum.Top | GuiElements.Panels.Model.ParamBasePointModel.BasePointAnchorEnum.Left)) {
                                    if (basePointAnchor != GuiElements.Panels.Model.ParamBasePointModel.BasePointAnchorEnum.Top) {
                                        if (basePointAnchor != (GuiElements.Panels.Model.ParamBasePointModel.BasePointAnchorEnum.Top | GuiElements.Panels.Model.ParamBasePointModel.BasePointAnchorEnum.Right)) {
                                            if (basePointAnchor == GuiElements.Panels.Model.ParamBasePointModel.BasePointAnchorEnum.Centre) {
                                                *(int *)value = 8;
                                            }
                                        } else {
                                            *(int *)value = 7;
                                        }
                                    } else {
                                        *(int *)value = 6;
                                    }
                                } else {
                                    *(int *)value = 5;
                                }
                            } else {
                                *(int *)value = 4;
                            }
                        } else {
                            *(int *)value = 3;
                        }
                    } else {
                        *(int *)value = 2;
                    }
                } else {
                    *(int *)value = 1;
                }
            } else {
                *(int *)value = 0;
            }
            // For Undefined or any flag combination outside the nine, nothing is written, yet true
            // is still returned, so the caller's int keeps its earlier contents.
            return true;
        }
        return false;
    }
    /// <summary>
    /// The int is cast straight to BoundariesEnum, so any value, named or not, is stored on the
    /// model as it is.
    /// </summary>
    internal static unsafe void SetBoundaries(ParameterBoundaries* a, void* value) {
        if (value != null) {
            ((GuiElements.Panels.Model.ParamBoundariesModel)Module1.bpnk((ParameterControlModel*)a)).Boundaries = (GuiElements.Panels.Model.ParamBoundariesModel.BoundariesEnum)(*(int*)value);
        }
    }
    /// <summary>
    /// Copies the model's Boundaries out as an int and returns true, or leaves the output alone and
    /// returns false when it is null.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool GetBoundaries(ParameterBoundaries* a, void* value) {
        bool result = false;
        if (value != null) {
            GuiElements.Panels.Model.ParamBoundariesModel paramBoundariesModel = (GuiElements.Panels.Model.ParamBoundariesModel)Module1.bpnk((ParameterControlModel*)a);
            *(int*)value = (int)paramBoundariesModel.Boundaries;
            result = true;
        }
        return result;
    }
    internal static unsafe void ResetCheckBox(IParamCheckBoxControlModel* a) {
    }
    internal static unsafe void RefreshCheckBox(IParamCheckBoxControlModel* a) {
    }
    /// <summary>
    /// Reads a single byte, and any nonzero byte sets Value to true.
    /// </summary>
    internal static unsafe void SetCheckBoxValue(ParameterCheckBox* a, void* value) {
        if (value != null) {
            ((GuiElements.Panels.Model.ParameterCheckBoxModel)Module1.bpnk((ParameterControlModel*)a)).Value = (*(byte*)value != 0);
        }
    }
    /// <summary>
    /// Writes a one-byte bool that is true only when Value compares equal to true, then returns
    /// true; a null output pointer returns false.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool GetCheckBoxValue(ParameterCheckBox* a, void* value) {
        if (value != null) {
            GuiElements.Panels.Model.ParameterCheckBoxModel parameterCheckBoxModel = (GuiElements.Panels.Model.ParameterCheckBoxModel)Module1.bpnk((ParameterControlModel*)a);
            *(bool*)value = parameterCheckBoxModel.Value == true;
            return true;
        }
        return false;
    }
    /// <summary>
    /// Encoder handle slot: AllocEncoderHandle creates the handle and SetEncoderModel attaches a
    /// model. Then this getter reads it, and FreeEncoderHandle releases it and zeroes the slot.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe GuiElements.Panels.Model.ParameterEncoderModel GetEncoderModel(ParameterEncoderHandle* a) {
        var intPtr = new IntPtr(*(long*)a);
        var gcHandle = (GCHandle)intPtr;
        return (GuiElements.Panels.Model.ParameterEncoderModel)gcHandle.Target;
    }
    [SecurityCritical, DebuggerStepThrough]
    internal static unsafe ParameterEncoderHandle* SetEncoderModel(ParameterEncoderHandle* a, GuiElements.Panels.Model.ParameterEncoderModel t) {
        var intPtr = new IntPtr(*(long*)a);
        var value = (GCHandle)intPtr;
        value.Target = (object)t;
        return a;
    }
    [SecurityCritical, DebuggerStepThrough]
    internal static unsafe void FreeEncoderHandle(ParameterEncoderHandle* a) {
        var intPtr = new IntPtr(*(long*)a);
        var value = (GCHandle)intPtr;
        value.Free();
        *(long*)a = 0;
    }
    /// <summary>
    /// Creates an encoder handle with no target; until SetEncoderModel runs, GetEncoderModel
    /// returns null.
    /// </summary>
    [DebuggerStepThrough, SecuritySafeCritical]
    internal static unsafe ParameterEncoderHandle* AllocEncoderHandle(ParameterEncoderHandle* a) {
        IntPtr value = (IntPtr)GCHandle.Alloc(null);
        *(long*)a = (long)value.ToPointer();
        return a;
    }
    /// <summary>
    /// Returns the group model held by the handle in the slot, with the same conversion and cast
    /// rules as the other getters.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe GuiElements.Panels.Model.GroupModel GetGroupModel(GroupHandle* a) {
        var intPtr = new IntPtr(*(long*)a);
        var gcHandle = (GCHandle)intPtr;
        return (GuiElements.Panels.Model.GroupModel)gcHandle.Target;
    }
    /// <summary>
    /// A direct cast, so a control whose model is not a ParameterListModel throws
    /// InvalidCastException instead of returning null.
    /// </summary>
    internal static unsafe GuiElements.Panels.Model.ParameterListModel GetListModel(ParameterList* a) {
        return (GuiElements.Panels.Model.ParameterListModel)Module1.bpnk((ParameterControlModel*)a);
    }
    /// <summary>
    /// Suspension is skipped for immutable lists, and ResumeListModel applies the same test.
    /// </summary>
    internal static unsafe void SuspendListModel(ParameterList* a) {
        // IsImmutable is read at each call, so if it changes between a suspend and its resume,
        // only one of the two reaches the model.
        if (!((GuiElements.Panels.Model.ParameterListModel)Module1.bpnk((ParameterControlModel*)a)).IsImmutable) {
            ((GuiElements.Panels.Model.ParameterListModel)Module1.bpnk((ParameterControlModel*)a)).SuspendModel();
        }
    }
    internal static unsafe void ResumeListModel(ParameterList* a) {
        if (!((GuiElements.Panels.Model.ParameterListModel)Module1.bpnk((ParameterControlModel*)a)).IsImmutable) {
            ((GuiElements.Panels.Model.ParameterListModel)Module1.bpnk((ParameterControlModel*)a)).ResumeModel();
        }
    }
    /// <summary>
    /// Immutable lists keep their value, and only mutable ones are cleared.
    /// </summary>
    internal static unsafe void ClearListValue(ParameterList* a) {
        if (!((GuiElements.Panels.Model.ParameterListModel)Module1.bpnk((ParameterControlModel*)a)).IsImmutable) {
            ((GuiElements.Panels.Model.ParameterListModel)Module1.bpnk((ParameterControlModel*)a)).ClearValue();
        }
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool TryGetListItem(ParameterList* a, int index, void* item) {
        return false;
    }
    /// <summary>
    /// Passes the list handle to bprk and does nothing else.
    /// </summary>
    internal static unsafe void ReleaseParameterList(NativeLayouts.ParameterListHandle* a) {
        Module1.bprk(a);
    }
    /// <summary>
    /// Image combo handle: this getter returns the stored model or null, and FreeImageComboHandle
    /// releases the handle and zeroes the slot.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe GuiElements.Panels.Model.ParameterImageComboModel GetImageComboModel(ParameterImageComboHandle* a) {
        var intPtr = new IntPtr(*(long*)a);
        var gcHandle = (GCHandle)intPtr;
        return (GuiElements.Panels.Model.ParameterImageComboModel)gcHandle.Target;
    }
    [SecurityCritical, DebuggerStepThrough]
    internal static unsafe void FreeImageComboHandle(ParameterImageComboHandle* a) {
        var intPtr = new IntPtr(*(long*)a);
        var value = (GCHandle)intPtr;
        value.Free();
        *(long*)a = 0;
    }
    internal static unsafe void SetPointSpinStep(ParameterPoint* a, double spinStep) {
    }
    /// <summary>
    /// Sets the NeedFixButton property on the 2D point model, whereas the 3D variant below calls
    /// SetFixButton.
    /// </summary>
    internal static unsafe void SetPointFixButton(ParameterPoint* a, [MarshalAs(UnmanagedType.U1)] bool isNeedFixButton) {
        ((GuiElements.Panels.Model.ParameterPointModel)Module1.bpnk((ParameterControlModel*)a)).NeedFixButton = isNeedFixButton;
    }
    internal static unsafe uint GetPoint3DCoordinate(ParameterPoint3D* a, uint coordIndex) {
        return 0U;
    }
    /// <summary>
    /// Forwards the flag through the 3D point model's SetFixButton method, not through a property.
    /// </summary>
    internal static unsafe void SetPoint3DFixButton(ParameterPoint3D* a, [MarshalAs(UnmanagedType.U1)] bool isNeedFixButton) {
        ((GuiElements.Panels.Model.ParameterPoint3DModel)Module1.bpnk((ParameterControlModel*)a)).SetFixButton(isNeedFixButton);
    }
    /// <summary>
    /// Unlike the list functions, these selector calls reach the model without any immutability
    /// check.
    /// </summary>
    internal static unsafe void ClearSelectorValue(ParameterSelector* a) {
        ((GuiElements.Panels.Model.ParameterLinkSelectorModel)Module1.bpnk((ParameterControlModel*)a)).ClearValue();
    }
    internal static unsafe void SuspendSelector(ParameterSelector* a) {
        ((GuiElements.Panels.Model.ParameterLinkSelectorModel)Module1.bpnk((ParameterControlModel*)a)).SuspendModel();
    }
    internal static unsafe void ResumeSelector(ParameterSelector* a) {
        ((GuiElements.Panels.Model.ParameterLinkSelectorModel)Module1.bpnk((ParameterControlModel*)a)).ResumeModel();
    }
    /// <summary>
    /// Sends the spin control through bply as a numeric field model, exactly as UpdateAngleField
    /// does for the angle control.
    /// </summary>
    internal static unsafe void UpdateSpinField(ParameterSpin* a) {
        Module1.bply((ParamNumericFieldModel*)a);
    }
    /// <summary>
    /// Text box handle slot; SetTextBoxModel attaches a model and FreeTextBoxHandle releases the
    /// handle and zeroes the slot.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe GuiElements.Panels.Model.ParameterTextBoxModel GetTextBoxModel(ParameterTextBoxHandle* a) {
        var intPtr = new IntPtr(*(long*)a);
        var gcHandle = (GCHandle)intPtr;
        return (GuiElements.Panels.Model.ParameterTextBoxModel)gcHandle.Target;
    }
    [SecurityCritical, DebuggerStepThrough]
    internal static unsafe ParameterTextBoxHandle* SetTextBoxModel(ParameterTextBoxHandle* a, GuiElements.Panels.Model.ParameterTextBoxModel t) {
        var intPtr = new IntPtr(*(long*)a);
        var value = (GCHandle)intPtr;
        value.Target = (object)t;
        return a;
    }
    [SecurityCritical, DebuggerStepThrough]
    internal static unsafe void FreeTextBoxHandle(ParameterTextBoxHandle* a) {
        var intPtr = new IntPtr(*(long*)a);
        var value = (GCHandle)intPtr;
        value.Free();
        *(long*)a = 0;
    }
    /// <summary>
    /// Creates a text box handle with no target, which must exist before SetTextBoxModel can assign
    /// one.
    /// </summary>
    [DebuggerStepThrough, SecuritySafeCritical]
    internal static unsafe ParameterTextBoxHandle* AllocTextBoxHandle(ParameterTextBoxHandle* a) {
        IntPtr value = (IntPtr)GCHandle.Alloc(null);
        *(long*)a = (long)value.ToPointer();
        return a;
    }
    /// <summary>
    /// Shows the tolerance validator message first and then returns the model's IsValidValue.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool ValidateTolerance(ParameterTolerance* a) {
        GuiElements.Panels.Model.ParamTolerance paramTolerance = (GuiElements.Panels.Model.ParamTolerance)Module1.bpnk((ParameterControlModel*)a);
        // This runs on every call, whether the value is valid or not, before validity is read.
        paramTolerance.ShowValidatorMessage();
        return paramTolerance.IsValidValue;
    }
    /// <summary>
    /// Returns the group register item model held in the slot.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe GuiElements.Panels.Model.ParamGroupRegisterItemModel GetGroupRegisterItemModel(ParamGroupRegisterItemHandle* a) {
        var intPtr = new IntPtr(*(long*)a);
        var gcHandle = (GCHandle)intPtr;
        return (GuiElements.Panels.Model.ParamGroupRegisterItemModel)gcHandle.Target;
    }
    /// <summary>
    /// Reads the slot exactly as GetGroupRegisterItemModel does, so both return the same instance.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe GuiElements.Panels.Model.ParamGroupRegisterItemModel GetGroupRegisterItemModelCopy(ParamGroupRegisterItemHandle* a) {
        var intPtr = new IntPtr(*(long*)a);
        var gcHandle = (GCHandle)intPtr;
        return (GuiElements.Panels.Model.ParamGroupRegisterItemModel)gcHandle.Target;
    }
    [SecurityCritical, DebuggerStepThrough]
    internal static unsafe void FreeGroupRegisterItemHandle(ParamGroupRegisterItemHandle* a) {
        var intPtr = new IntPtr(*(long*)a);
        var value = (GCHandle)intPtr;
        value.Free();
        *(long*)a = 0;
    }
    /// <summary>
    /// Group register handle: the getter returns the stored model, and FreeGroupRegisterHandle
    /// releases the handle and zeroes the slot.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe GuiElements.Panels.Model.ParamGroupRegisterModel GetGroupRegisterModel(ParamGroupRegisterHandle* a) {
        var intPtr = new IntPtr(*(long*)a);
        var gcHandle = (GCHandle)intPtr;
        return (GuiElements.Panels.Model.ParamGroupRegisterModel)gcHandle.Target;
    }
    [SecurityCritical, DebuggerStepThrough]
    internal static unsafe void FreeGroupRegisterHandle(ParamGroupRegisterHandle* a) {
        var intPtr = new IntPtr(*(long*)a);
        var value = (GCHandle)intPtr;
        value.Free();
        *(long*)a = 0;
    }
    /// <summary>
    /// Hyperlink handle slot, following the same lifecycle as the text box: Alloc, then Set, then
    /// Get while the handle is live, then Free once.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe GuiElements.Panels.Model.ParamHyperLinkModel GetHyperLinkModel(ParamHyperLinkHandle* a) {
        var intPtr = new IntPtr(*(long*)a);
        var gcHandle = (GCHandle)intPtr;
        return (GuiElements.Panels.Model.ParamHyperLinkModel)gcHandle.Target;
    }
    [SecurityCritical, DebuggerStepThrough]
    internal static unsafe ParamHyperLinkHandle* SetHyperLinkModel(ParamHyperLinkHandle* a, GuiElements.Panels.Model.ParamHyperLinkModel t) {
        var intPtr = new IntPtr(*(long*)a);
        var value = (GCHandle)intPtr;
        value.Target = (object)t;
        return a;
    }
    [SecurityCritical, DebuggerStepThrough]
    internal static unsafe void FreeHyperLinkHandle(ParamHyperLinkHandle* a) {
        var intPtr = new IntPtr(*(long*)a);
        var value = (GCHandle)intPtr;
        value.Free();
        *(long*)a = 0;
    }
    /// <summary>
    /// Allocates the hyperlink handle with no target, so GetHyperLinkModel returns null until
    /// SetHyperLinkModel runs.
    /// </summary>
    [DebuggerStepThrough, SecuritySafeCritical]
    internal static unsafe ParamHyperLinkHandle* AllocHyperLinkHandle(ParamHyperLinkHandle* a) {
        IntPtr value = (IntPtr)GCHandle.Alloc(null);
        *(long*)a = (long)value.ToPointer();
        return a;
    }
    internal static unsafe void SetLinkButtonsType(ParamLinkButtons* a, uint buttonsType) {
    }
    internal static unsafe void SetLinkButtonsSubHeader(ParamLinkButtons* a, [MarshalAs(UnmanagedType.U1)] bool isSubHeaderEnabled) {
    }
    internal static unsafe void SetLinkButtonsCommand(ParamLinkButtons* a, NativeLayouts.StringRef* resId, UI.CommandParams* command) {
    }
    internal static unsafe void SetLinkButtonsResource(ParamLinkButtons* a, NativeLayouts.StringRef* resId, MultiButtonMessageType messageType) {
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool CheckLinkButtonCommand(ParamLinkButtons* a, int cmdId, NativeLayouts.StringRef* appId, MultiButtonMessageType messageType) {
        return false;
    }
    internal static unsafe void SetLinkButtonChecked(ParamLinkButtons* a, ushort* id, [MarshalAs(UnmanagedType.U1)] bool @checked) {
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsLinkButtonChecked(ParamLinkButtons* a, ushort* id) {
        return false;
    }
    /// <summary>
    /// value is read with no null check, so it must point to a readable int. A negative int becomes
    /// a large uint, for example -1 gives 4294967295.
    /// </summary>
    internal static unsafe void SetLinkButtonsValue(ParamLinkButtons* a, void* value) {
        ((GuiElements.Panels.Model.ParamLinkButtonsModel)Module1.bpnk((ParameterControlModel*)a)).SetValue((uint)(*(int*)value));
    }
    internal static unsafe void SetMultiButtonChecked(ParamMultiButton* a, ushort* id, [MarshalAs(UnmanagedType.U1)] bool @checked) {
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsMultiButtonChecked(ParamMultiButton* a, ushort* id) {
        return false;
    }
    /// <summary>
    /// Same int-to-uint conversion as SetLinkButtonsValue, passed to
    /// ParamMultiButtonModel.SetValue, and value likewise must point to a readable int.
    /// </summary>
    internal static unsafe void SetMultiButtonValue(ParamMultiButton* a, void* value) {
        ((GuiElements.Panels.Model.ParamMultiButtonModel)Module1.bpnk((ParameterControlModel*)a)).SetValue((uint)(*(int*)value));
    }
    /// <summary>
    /// Returns the numeric field model held in the slot, or null if no target has been set.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe GuiElements.Panels.Model.ParamNumericFieldModel GetNumericFieldModel(ParamNumericFieldHandle* a) {
        var intPtr = new IntPtr(*(long*)a);
        var gcHandle = (GCHandle)intPtr;
        return (GuiElements.Panels.Model.ParamNumericFieldModel)gcHandle.Target;
    }
    /// <summary>
    /// Returns the numeric interval model held in the slot, with the same conversion and cast rules
    /// as the other getters.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe GuiElements.Panels.Model.ParamNumericIntervalModel GetNumericIntervalModel(ParamNumericIntervalHandle* a) {
        var intPtr = new IntPtr(*(long*)a);
        var gcHandle = (GCHandle)intPtr;
        return (GuiElements.Panels.Model.ParamNumericIntervalModel)gcHandle.Target;
    }
}
