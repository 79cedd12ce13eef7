/*
 * Holds one tolerance's settings as public mutable fields: nominal value, high and low defects,
 * name, and display flags. Clone makes an independent copy through the private copy constructor,
 * so a dialog can edit the copy without touching the source.
 */
using System;

namespace GuiElements.Dialogs.CustomDialogs
{
    public class ToleranceParams : ICloneable
    {
		public double Nominal;
		public double HighDefect;
		public double LowDefect;
		public string ToleranceName;
		public bool ToleranceEnabled;
		public bool ToleranceVisible;
		public bool DefectsVisible;
		public bool NominalInFrame;
		public bool IsHoleTolerance;
		public bool ShowLimits;
		public bool ReadOnly;
		/// <summary>
		/// Defaults are zero values and an empty name, with enabled, visible, defects-visible,
		/// nominal-in-frame and hole-tolerance on, and limits hidden and editing allowed.
		/// </summary>
		public ToleranceParams()
        {
			Nominal							= 0;
			HighDefect						= 0;
			LowDefect						= 0;
			ToleranceName					= string.Empty;
			ToleranceEnabled				= true;
			ToleranceVisible				= true;
			DefectsVisible					= true;
			NominalInFrame					= true;
			IsHoleTolerance					= true;
			ShowLimits						= false;
			ReadOnly						= false;
		}
		/// <summary>
		/// Copies each of the eleven fields; a field added to the class but not copied here would
		/// stay at its type default in clones.
		/// </summary>
		private ToleranceParams(ToleranceParams prototype)
        {
			Nominal							= prototype.Nominal;
		    HighDefect						= prototype.HighDefect;
		    LowDefect						= prototype.LowDefect;
		    ToleranceName					= prototype.ToleranceName;
			ToleranceEnabled				= prototype.ToleranceEnabled;
			ToleranceVisible				= prototype.ToleranceVisible;
			DefectsVisible					= prototype.DefectsVisible;
			NominalInFrame					= prototype.NominalInFrame;
			IsHoleTolerance					= prototype.IsHoleTolerance;
			ShowLimits						= prototype.ShowLimits;
			ReadOnly						= prototype.ReadOnly;
		}
		/// <summary>
		/// Returns object per ICloneable, so callers must cast the result back to ToleranceParams.
		/// </summary>
		public object Clone()
        {
			return new ToleranceParams(this);
		}
	}
}
