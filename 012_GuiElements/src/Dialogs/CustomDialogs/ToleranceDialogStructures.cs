/*
 * Enumerations for the custom dialogs name formats, tolerance dialog kinds, attribute and table
 * types, calculation ways and connect states, alongside a struct of print measurements. Every enum
 * here uses implicit numbering from 0, so member order fixes the values.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using GuiResources;

namespace GuiElements.Dialogs.CustomDialogs
{
	public enum HorizontalFormatEnum
	{
		FloatRight,
		VarWFactor,
		FormatStr
	}
	public enum NaNValueEnum
	{
		Undefined,
		Unset,
		Mismatched
	}
	public enum ToleranceDialogTypeEnum
	{
		Linear,
		LinearLight,
		Angular,
		AngularLight,
		XYZ,
		RAB,
		RAZ,
		XY,
		RA,
		AB,
		AZ
	}
	public enum AttributeTypeEnum
	{
		Root,
		String,
		Numerical,
		FixTable,
		VarTable
	}

	public enum ToleranceClassEnum
	{
		Prefer,
		Base,
		Additional,
		Other
	}
	public enum TableTitleLocationEnum
	{
		FirstRow,
		FirstColumn,
		NoTitle,
		}

	public enum VerticalFormatEnum
	{
		FloatBottom,
		VarStep
	}

	public enum WayOfCalculationEnum
	{
		None,
		BySourceData,
		ByDensity,
		ByMass,
		ByCopySourceData,
		BySourceEmbodiment,
		BySourceMass,
	}

	public enum ComponentConnectState
	{
		Connect,
		Disconnect
	}

	public enum AppConnectState
	{
		Connect,
		Disconnect,
		Suspend
	}

	/// <summary>
	/// The struct is declared without an access modifier, so it is internal; as a value type it is
	/// copied on assignment, and its default holds zeros in every field.
	/// </summary>
	struct PrintData
	{
		public double defaultPxPerInch;
		public double pageDpiX;
		public double pageDpiY;
		public double fontSize;
		public double columnsInterval;
		public double iconColumnWidth;
		public Thickness pagePadding;
	}
}
