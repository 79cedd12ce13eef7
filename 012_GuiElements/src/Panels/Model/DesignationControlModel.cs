/*
 * Declares a readiness scale, callbacks for the style dialog, style combo items and caret
 * placement, and the contract a designation control model satisfies.
 */
using System;
using GuiElements.Commands;
using GuiElements.Panels.ParameterControls;

namespace GuiElements.Panels.Model
{
	public enum ReadinessState
	{
		NotRequired,
		Required,
		AlmostDone,
		Done
	}
	public delegate int ShowStyleDialogDelegate(IntPtr parentWndHandle);
	public delegate ParameterStyleComboItemModel CreateStyleItemDelegate(int styleId);
	public delegate void DesignationCellInitializerDelegate(int caretPosition);

	/// <summary>
	/// PropertyChanged has the INotifyPropertyChanged signature, so an implementing class can
	/// satisfy both with one event.
	/// </summary>
	public interface IDesignationControlModel
	{
		bool IsEnableEvent();
		BtnClickedDelegate BtnClicked { get; set; }
		TextClickedDelegate TextClicked { get; set; }
		SetCaretPosDelegate SetCaretPos { get; set; }
		event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
		uint Id { get; set; }
		CommandParams NewValueCommand { get; set; }
	}
}
