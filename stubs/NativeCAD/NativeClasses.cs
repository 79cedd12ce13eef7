// Stand-in for the native classes of the bridge DLL and of the CAD program that the managed half (017
// dialogs) reaches through a pointer and calls members on: the native App (IApplicationUI) and
// PropertyControlModel, declared in the global namespace so that they win over GuiElements.App and
// GuiElements.Panels.Model.PropertyControlModel; the native dialog wrappers (*DlgWPF), which keep a
// GCHandle of their GuiElements dialog and hand commands to the host's main frame; the host's
// variable-parameter linker; and the host's enums, with the members the code uses.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using NativeCAD;

public unsafe struct App { public IntPtr slot; }
public unsafe struct PropertyControlModel { public IntPtr slot; }

/// <summary>The host's style service of a style combo box; the stand-in host has no style dialog to show.</summary>
public unsafe struct ControlStyleService
{
	public IntPtr slot;
	/// <summary>Returns the chosen style id, or -1 (no style) when the dialog is cancelled.</summary>
	public int ShowStyleDialog(IntPtr parentWndHandle) { NativeHost.Calls.Add(nameof(ShowStyleDialog)); return -1; }
}

/// <summary>A gcroot: the GCHandle of a managed object held in a native object.</summary>
public struct GcRoot<T> where T : class
{
	public IntPtr handle;
	public T Target
	{
		get => handle == IntPtr.Zero ? null : (T)GCHandle.FromIntPtr(handle).Target;
		set
		{
			if (handle != IntPtr.Zero)
				GCHandle.FromIntPtr(handle).Free();
			handle = value == null ? IntPtr.Zero : GCHandle.ToIntPtr(GCHandle.Alloc(value));
		}
	}
}

/// <summary>The wrapper of the application libraries dialog; the library actions are the host's.</summary>
public unsafe struct AppLibrariesDlgWPF
{
	public GcRoot<GuiElements.Dialogs.CustomDialogs.AppLibrariesDlg> frame;
	public GuiElements.Dialogs.CustomDialogs.AppLibrariesDlg AppFrame => frame.Target;
	public void DeleteAppLib() => NativeHost.Calls.Add(nameof(DeleteAppLib));
	public void TurnOnOffAppLib() => NativeHost.Calls.Add(nameof(TurnOnOffAppLib));
	public void ConfigAppLib() => NativeHost.Calls.Add(nameof(ConfigAppLib));
	public void AppLibHelp() => NativeHost.Calls.Add(nameof(AppLibHelp));
}

public unsafe struct DefaultTextStyleDlgWPF
{
	public GcRoot<GuiElements.Dialogs.CustomDialogs.TextAndCellFormatDlg> frame;
	public GuiElements.Dialogs.CustomDialogs.TextAndCellFormatDlg Frame => frame.Target;
	/// <summary>Opens the host's style library for the default text style.</summary>
	public void ShowStyleLibrary() => NativeHost.Calls.Add(nameof(ShowStyleLibrary));
}

public unsafe struct ExpressionDlgWPF
{
	public GcRoot<GuiElements.Dialogs.CustomDialogs.ExpressionDlg> frame;
	public GuiElements.Dialogs.CustomDialogs.ExpressionDlg Frame => frame.Target;
	/// <summary>The text the dialog's expression line receives, as the host builds it.</summary>
	public GcRoot<System.Text.StringBuilder> expression;
	public GcRoot<List<string>> recent;

	public void InsertToExpression(string text, bool replaceSelection, bool setFocus)
	{
		if (expression.Target == null)
			expression.Target = new System.Text.StringBuilder();
		expression.Target.Append(text);
	}

	public void AddToRecent(string text)
	{
		if (recent.Target == null)
			recent.Target = new List<string>();
		recent.Target.Remove(text);
		recent.Target.Insert(0, text);
	}
}

/// <summary>The wrapper of the content dialog hands its commands to the host's main frame (WM_COMMAND).</summary>
public unsafe struct ContentDlgWPF
{
	public GcRoot<GuiElements.Dialogs.ContentDialog> frame;
	public GuiElements.Dialogs.ContentDialog Frame => frame.Target;
	public void DoCommand(uint cmd) => NativeHost.Send(273, cmd, 0);
}

public unsafe struct ObjectPropertiesDlgWPF
{
	public GcRoot<GuiElements.Dialogs.CustomDialogs.ObjectPropertiesDlg> frame;
	public GuiElements.Dialogs.CustomDialogs.ObjectPropertiesDlg Frame => frame.Target;
	/// <summary>The host's command ids of the two handbooks that the dialog opens.</summary>
	public uint densityHandbookCmd, misHandbookCmd;
	public void DoDensityHandbook() => NativeHost.Send(273, densityHandbookCmd, 0);
	public void DoMiSHandbook() => NativeHost.Send(273, misHandbookCmd, 0);
}

/// <summary>The wrappers of the MCC parameters and converter import dialogs: their dialog is all the handlers reach.</summary>
public unsafe struct MCCParamsDlgWPF
{
	public GcRoot<GuiElements.Dialogs.CustomDialogs.MCCParamsDlg> frame;
	public GuiElements.Dialogs.CustomDialogs.MCCParamsDlg Frame => frame.Target;
}

public unsafe struct ConverterImportDlgWPF
{
	public GcRoot<GuiElements.Dialogs.CustomDialogs.ConverterImportDlg> frame;
	public GuiElements.Dialogs.CustomDialogs.ConverterImportDlg Frame => frame.Target;
}

/// <summary>
/// The host's link between parameters and document variables: the expression of each edit field of a
/// parameter, and the parser of an expression (a number, or the name of a variable of the document).
/// </summary>
public unsafe struct ItVarParamLinker
{
	public GcRoot<Dictionary<(IntPtr, uint), string>> expressions;
	public GcRoot<Dictionary<string, double>> variables;

	public string GetExpression(IntPtr parameter, uint editFieldIndex)
		=> expressions.Target != null && expressions.Target.TryGetValue((parameter, editFieldIndex), out string s) ? s : null;

	public void SetExpression(IntPtr parameter, uint editFieldIndex, string expression)
	{
		if (expressions.Target == null)
			expressions.Target = new Dictionary<(IntPtr, uint), string>();
		expressions.Target[(parameter, editFieldIndex)] = expression;
	}

	public bool Parse(string expression, ref double value, ref GuiElements.Panels.ExpressionTypeEnum type)
	{
		string text = expression?.Trim();
		if (string.IsNullOrEmpty(text))
			return false;
		if (double.TryParse(text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double number))
		{
			value = number;
			type = GuiElements.Panels.ExpressionTypeEnum.numericValue;
			return true;
		}
		if (variables.Target != null && variables.Target.TryGetValue(text, out double variable))
		{
			value = variable;
			type = GuiElements.Panels.ExpressionTypeEnum.expression;
			return true;
		}
		return false;
	}
}

public enum AttrType { ACTIVITY, COLOR, INSERT, LAYER, MULTIPLE, ORIENTATION, PAGECOUNT, PAGESIZE, PAGESNUMBERING, PRINT, SCALE, VISIBILITY }

/// <summary>
/// The host's document mode bits. MapDocModeToDocumentMode shows each as its own display mode: m3d as
/// Trial, mDetail as Demo, mSpecification as Sketch, mDrawing as DocInDoc, mPart as FuncLimit and
/// mAssembly as DocTemplate; a document with none of them as NoFuncLimit (no limits).
/// </summary>
[Flags]
public enum DocMode { m3d = 1, mDetail = 2, mSpecification = 4, mDrawing = 8, mPart = 16, mAssembly = 32 }

public enum OpeObjectType { Curve, Hatch, Symbol, Text, Curve3D }

/// <summary>Win32 dialog result ids; LayerSpecific is the host's own answer.</summary>
public enum DialogResultButton { IDCANCEL = 2, IDYES = 6, IDNO = 7, LayerSpecific = 100 }

public enum EChFunDlgSection { ifdsNone = -1, ifdsConst, ifdsVar, ifdsGeometricalVariables, ifdsParameters, ifdsMacroCharacteristics, ifdsRecentlyFun, ifdsRecentlyVar }

public enum FeatureTreeType { None }

public enum MultiButtonMessageType { }

public enum DelType { }
