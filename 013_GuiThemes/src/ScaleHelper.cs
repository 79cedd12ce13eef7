/*
 * Rescales the application's resource dictionary between size modes. It always scales from the
 * value each key held the first time it was touched, so switching modes repeatedly never
 * compounds. SetScale writes the fixed font sizes from the mode, multiplies a long list of double,
 * Thickness, GridLength, DataGridLength and Size resources by the mode's multiplier, applies the
 * mode's explicit overrides, and then stores the multiplier in _currentMultiplier. ScaleTransform
 * instead publishes a ratio under "ScaleFactor". The value helpers combine that ratio with
 * _currentMultiplier to convert plain numbers to and from the active scale.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using GuiThemes.Commands;

namespace GuiThemes
{
	/// <summary>
	/// Holds all scaling state in static fields, so every caller shares one current multiplier and
	/// one set of cached base values for the whole application.
	/// </summary>
	public static class ScaleHelper
	{
		/// <summary>
		/// Each cache maps a resource key to its value as first read, before any scaling; the Lazy
		/// wrappers create a dictionary only when a scaler of that type first reads .Value.
		/// </summary>
		private static Lazy<Dictionary<string, double>> _baseSizes;
		private static Lazy<Dictionary<string, GridLength>> _baseGridLengths;
		private static Lazy<Dictionary<string, DataGridLength>> _baseDataGridLengths;
		private static Lazy<Dictionary<string, Thickness>> _baseThickness;
		private static Lazy<Dictionary<string, Size>> _baseSizeSizes;

		/// <summary>
		/// Starts at 1 so the conversion helpers return their input unchanged until SetScale has
		/// run once.
		/// </summary>
		private static double _currentMultiplier = 1;

		/// <summary>
		/// Only builds the Lazy wrappers; no dictionary exists and no resource is read until a
		/// scale call needs it.
		/// </summary>
		static ScaleHelper()
		{
			_baseSizes = new Lazy<Dictionary<string, double>>();
			_baseSizeSizes = new Lazy<Dictionary<string, Size>>();
			_baseGridLengths = new Lazy<Dictionary<string, GridLength>>();
			_baseDataGridLengths = new Lazy<Dictionary<string, DataGridLength>>();
			_baseThickness = new Lazy<Dictionary<string, Thickness>>();
		}

		/// <summary>
		/// Writes every scaled resource before updating _currentMultiplier and running
		/// ChangeScaleCommand. The new sizes are therefore in Application.Current.Resources before
		/// that command executes.
		/// </summary>
		public static void SetScale(ScaleMode mode)
		{
			// Icon and general font sizes are taken as-is from the mode rather than multiplied,
			// and they bypass the base caches, so the mode alone decides them.
			Application.Current.Resources["GlyphFontDefaultSize"] = mode.IconSize;
			Application.Current.Resources["ToolButtonIconSymbolFontDefaultSize"] = mode.IconSize;
			Application.Current.Resources["QuickPanelIconSymbolFontSize"] = mode.IconSize;
			Application.Current.Resources["DocumentTabIconFontSize"] = mode.IconSize;

			Application.Current.Resources["GeneralFontSize"] = mode.GeneralFontSize;
			Application.Current.Resources["ToolButtonFontDefaultSize"] = mode.GeneralFontSize;
			Application.Current.Resources["MenuFontSize"] = mode.GeneralFontSize; //-V112
			Application.Current.Resources["ToolTipFontSize"] = mode.GeneralFontSize; //-V112
			Application.Current.Resources["DocumentTabFontSize"] = mode.GeneralFontSize;
			Application.Current.Resources["CompactTrayButtonFontSize"] = mode.GeneralFontSize;
			Application.Current.Resources["DialogButtonFontSize"] = mode.GeneralFontSize;
			Application.Current.Resources["MessageDialogExplanationFontSize"] = mode.GeneralFontSize;
			Application.Current.Resources["RecentItemDocInfoFontSize"] = mode.GeneralFontSize;

			// Each of these keys is multiplied from its cached base; a key missing from the
			// application resources is skipped silently.
			ScaleDoubleSize("GeneralHeaderFontSize", mode.Multiplier);
			ScaleDoubleSize("SegmentExpanderButtonFontSize", mode.Multiplier);
			ScaleDoubleSize("SegmentRoamingHeaderButtonFontSize", mode.Multiplier);
			ScaleDoubleSize("CompactTrayButtonIconFontSize", mode.Multiplier);
			ScaleDoubleSize("GroupExpanderButtonFontSize", mode.Multiplier);
			ScaleDoubleSize("ComboBoxSearchIconFontSize", mode.Multiplier);
			ScaleDoubleSize("ControlBoxButtonFontSize", mode.Multiplier);
			ScaleDoubleSize("DocumentNewFontSize", mode.Multiplier);
			ScaleDoubleSize("LateralPanelHeaderFontSize", mode.Multiplier);
			ScaleDoubleSize("ToolTipHeaderFontSize", mode.Multiplier);
			ScaleDoubleSize("ToolTipReasonFontSize", mode.Multiplier);
			ScaleDoubleSize("SwitcherFontSize", mode.Multiplier);
			ScaleDoubleSize("MessageDialogIcoFontSize", mode.Multiplier);
			ScaleDoubleSize("MessageDialogTitleFontSize", mode.Multiplier);
			ScaleDoubleSize("MessageDialogMessageFontSize", mode.Multiplier);
			ScaleDoubleSize("ToleranceDlgIconSymbolFontSize", mode.Multiplier);
			ScaleDoubleSize("ToleranceGridFontSize", mode.Multiplier);
			ScaleDoubleSize("ToleranceGridCellSize", mode.Multiplier);
			ScaleDoubleSize("ToleranceClassDlgTBWidth", mode.Multiplier);
			ScaleDoubleSize("ToleranceClassDlgMinWidth", mode.Multiplier);
			ScaleDoubleSize("ToleranceClassDlgMinHeight", mode.Multiplier);
			ScaleDoubleSize("LengthMeasureComboWidth", mode.Multiplier);
			ScaleDoubleSize("MaxDeviationSpinWidth", mode.Multiplier);
			ScaleDoubleSize("MaxDeviationPreviewSize", mode.Multiplier);
			ScaleDoubleSize("RecentItemDocNameFontSize", mode.Multiplier);
			ScaleDoubleSize("RecentItemImageFontSize", mode.Multiplier);
			ScaleDoubleSize("ViewerRecentItemImageFontSize", mode.Multiplier);
			ScaleDoubleSize("StartPageColHeaderFontSize", mode.Multiplier);
			ScaleDoubleSize("StartPageGridMinWidth", mode.Multiplier);
			ScaleDoubleSize("HelpSectionFontSize", mode.Multiplier);
			ScaleDoubleSize("HelpSectionLinkFontSize", mode.Multiplier);
			ScaleDoubleSize("LinkableSignFontSize", mode.Multiplier);
			ScaleDoubleSize("NewDocDlgIconSize", mode.Multiplier);
			ScaleDoubleSize("HelpSectionIconFontSize", mode.Multiplier);
			// This key was already scaled above; because the result is computed from the cached
			// base, repeating the call writes the same value again instead of multiplying twice.
			ScaleDoubleSize("SegmentRoamingHeaderButtonFontSize", mode.Multiplier);
			ScaleDoubleSize("ToleranceButtonFontSize", mode.Multiplier);
			ScaleDoubleSize("ShrinkableSegDragWidgetFontSize", mode.Multiplier);
			ScaleDoubleSize("StatesDisplayFontSize", mode.Multiplier);
			ScaleDoubleSize("UIChangesVersionTitleFontSize", mode.Multiplier);
			ScaleDoubleSize("ArrowDownFontSize", mode.Multiplier);
			ScaleDoubleSize("OverflowDocumentItemModeIconSize", mode.Multiplier);
			ScaleDoubleSize("OverflowDocumentItemIconSize", mode.Multiplier);
			ScaleDoubleSize("ShortcutGlyphFontSize", mode.Multiplier); //-V112
			ScaleDoubleSize("NewDocDlgItemHeight", mode.Multiplier);
			ScaleDoubleSize("NewDocDlgTabControlHeight", mode.Multiplier);

			// This height gets a larger factor than the rest: with multiplier 1.5 and a base of
			// 20, it becomes 20 × 1.75 = 35 rather than 30.
			ScaleDoubleSize("DocTabRectHeight", mode.Multiplier + 0.25);
			ScaleDoubleSize("TextBlockLineHeight", mode.Multiplier);
			ScaleDoubleSize("LinkButtonCellTextBlockLineHeight", mode.Multiplier);
			ScaleDoubleSize("LateralPanelMinWidth", mode.Multiplier);                             
			ScaleDoubleSize("TextViewHeight", mode.Multiplier);
			ScaleDoubleSize("TwinRadioButtonHeight", mode.Multiplier);
			ScaleDoubleSize("TwinRadioButtonWidth", mode.Multiplier);
			ScaleDoubleSize("ParamBasePointSize", mode.Multiplier);
			ScaleDoubleSize("ParamBoundariesHeight", mode.Multiplier);                            
			ScaleDoubleSize("ParamBoundariesHighlightSize", mode.Multiplier);                     
			ScaleDoubleSize("ParamBoundariesRectSize", mode.Multiplier);
			ScaleDoubleSize("QuickPanelComboWidth", mode.Multiplier);
			ScaleDoubleSize("RCTRowHeight", mode.Multiplier);
			ScaleDoubleSize("RCTColumnWidth", mode.Multiplier);
			ScaleDoubleSize("TitleBarSearchComboWidth", mode.Multiplier);
			ScaleDoubleSize("LargeVarTreeColumnWidth", mode.Multiplier);
			ScaleDoubleSize("VarTreeColumnWidth", mode.Multiplier);
			ScaleDoubleSize("LateralPanelRoamingHeight", mode.Multiplier);
			ScaleDoubleSize("LateralPanelRoamingMinWidth", mode.Multiplier);
			ScaleDoubleSize("DemoMode_IconFontSize", mode.Multiplier);
			ScaleDoubleSize("DemoMode_NoLicenseFontSize", mode.Multiplier);
			ScaleDoubleSize("DemoMode_EditUnavailableFontSize", mode.Multiplier);
			ScaleDoubleSize("DimVarDialogWidth", mode.Multiplier);
			ScaleDoubleSize("SingleComboDlgWarningHeight", mode.Multiplier);
			ScaleDoubleSize("SliderThumbWidth", mode.Multiplier);
			ScaleDoubleSize("TipsControlWidth", mode.Multiplier);
			ScaleDoubleSize("KeyboardShortcutRowHeight", mode.Multiplier);
			ScaleDoubleSize("RecentItemImageHeight", mode.Multiplier);
			ScaleDoubleSize("RecentItemImageWidth", mode.Multiplier);
			ScaleDoubleSize("RecentItemDocPathMaxHeight", mode.Multiplier);
			ScaleDoubleSize("ExtSelDlgObjectColumnMinWidth", mode.Multiplier);
			ScaleDoubleSize("ExtSelDlgObjectColumnMaxWidth", mode.Multiplier);
			ScaleDoubleSize("CDWTreeComboWithLinkIconWidth", mode.Multiplier);
			ScaleDoubleSize("CoordinatesMarkTextWidth", mode.Multiplier);
			ScaleDoubleSize("ScrollBarDefaultSize", mode.Multiplier);
			ScaleDoubleSize("EnumeratingObjectsPanelHeight", mode.Multiplier);
			ScaleDoubleSize("DocumentTabWidth", mode.Multiplier);
			ScaleDoubleSize("SetSelectorWidth", mode.Multiplier);
			ScaleDoubleSize("CustomizingSetSelectorWidth", mode.Multiplier);
			ScaleDoubleSize("ShrinkableToolBarElementWidth", mode.Multiplier);
			ScaleDoubleSize("SingleComboDlgWidth", mode.Multiplier);
			ScaleDoubleSize("LateralPanelHeaderColumnMaxWidth", mode.Multiplier);
			ScaleDoubleSize("ShrinkableToolBarScaleControlWidth", mode.Multiplier);
			ScaleDoubleSize("ShrinkableToolBarPageControlWidth", mode.Multiplier);
			ScaleDoubleSize("ShrinkableToolBarTextBoxWidth", mode.Multiplier);
			ScaleDoubleSize("UIChangesToolTipSize", mode.Multiplier);
			ScaleDoubleSize("UIChangesToolTipScrollBarWidth", mode.Multiplier);
			ScaleDoubleSize("ComboBoxPopupItemHeight", mode.Multiplier);
			ScaleDoubleSize("ComboBoxPopupMaxHeight", mode.Multiplier);
			ScaleDoubleSize("UltraComboPopupWidth", mode.Multiplier);
			ScaleDoubleSize("UltraComboPopupMaxHeight", mode.Multiplier);
			ScaleDoubleSize("DWgDxfMidShortColumnDblWidth", mode.Multiplier);
			ScaleDoubleSize("DWgDxfMidColumnDblWidth", mode.Multiplier);
			ScaleDoubleSize("DWgDxfMidWideColumnDblWidth", mode.Multiplier);
			ScaleDoubleSize("DWgDxfWideColumnDblWidth", mode.Multiplier);
			ScaleDoubleSize("VariableTableRowHeight", mode.Multiplier);
			ScaleDoubleSize("VariableTableColumnWidth", mode.Multiplier);
			ScaleDoubleSize("VariableTableColumnMinWidth", mode.Multiplier);
			ScaleDoubleSize("VariableTableColumnMaxWidth", mode.Multiplier);
			ScaleDoubleSize("ContextPanelImageComboWidth", mode.Multiplier);
			ScaleDoubleSize("ContextPanelCustomizingDlgYOffset", mode.Multiplier);
			ScaleDoubleSize("ContextPanelCustomizingDlgRigthOffset", mode.Multiplier);
			ScaleDoubleSize("ContextPanelCustomizingDlgLeftOffset", mode.Multiplier);
			ScaleDoubleSize("ColorMultiSliderHeight", mode.Multiplier);
			ScaleDoubleSize("ReadMoreTextBoxHeight", mode.Multiplier);
			ScaleDoubleSize("NewDocDlgHeight", mode.Multiplier);
			ScaleDoubleSize("RoamingSegmentContentMaxHeight", mode.Multiplier);
			ScaleDoubleSize("LayersDlgTableColumnHeaderDblHalfHeight", mode.Multiplier);
			ScaleDoubleSize("LayersDlgTableNumberColumnMinWidth", mode.Multiplier);
			ScaleDoubleSize("LayersDlgTableColumnMinWidth", mode.Multiplier);
			ScaleDoubleSize("LateralPanelGridWBMinHeight", mode.Multiplier);
			ScaleDoubleSize("KeyboardContextComboWidth", mode.Multiplier);
			ScaleDoubleSize("SCTextBoxPopupMaxWidth", mode.Multiplier);
			ScaleDoubleSize("ProgressBarHeight", mode.Multiplier);
			ScaleDoubleSize("ProgressBarPlaceholderHeight", mode.Multiplier);
			ScaleDoubleSize("PropertiesTreeNodeHeight", mode.Multiplier);
			ScaleDoubleSize("PropertiesTreeCustomMenuButtonWidth", mode.Multiplier);
			ScaleDoubleSize("PropertyHeaderCellMinWidth", mode.Multiplier);
			ScaleDoubleSize("DataGridMinColumnWidth", mode.Multiplier);
			ScaleDoubleSize("ScrollBarExCompactSize", mode.Multiplier);
			ScaleDoubleSize("ScrollBarExExpandSize", mode.Multiplier);
			ScaleDoubleSize("MirrorReflectionTreeHeaderMinHeight", mode.Multiplier);
			ScaleDoubleSize("MasterDetailMinDetailWidth", mode.Multiplier);
			ScaleDoubleSize("ExpressionTextBoxMaxHeight", mode.Multiplier);
			ScaleDoubleSize("ExpressionRowMinHeight", mode.Multiplier);
			ScaleDoubleSize("ExpressionRowMaxHeight", mode.Multiplier);
			ScaleDoubleSize("ExpressionVarCompareListMaxHeight", mode.Multiplier);
			ScaleDoubleSize("PropertiesTreeBasementDataGridHeight", mode.Multiplier);
			ScaleDoubleSize("PropertiesTreeBasementDataGridMinHeight", mode.Multiplier);
			// This key also appears earlier in the list; the repeat is harmless for the same
			// reason, since the base is cached on first use.
			ScaleDoubleSize("NewDocDlgItemHeight", mode.Multiplier);
			ScaleDoubleSize("NewDocDlgItemWidth", mode.Multiplier);
			ScaleDoubleSize("NewDocDlgItemsSpaceWidth", mode.Multiplier);
			ScaleDoubleSize("NewDocDlgTabDocByTemplateHeight", mode.Multiplier);
			ScaleDoubleSize("NewDocDlgTabDocByTemplateMinWidth", mode.Multiplier);
			ScaleDoubleSize("NewDocDlgWidth", mode.Multiplier);
			ScaleDoubleSize("CounterPopupWidth", mode.Multiplier);
			ScaleDoubleSize("DrawingByTemplateDlgLeftColumnMinWidth", mode.Multiplier);
			ScaleDoubleSize("DrawingByTemplateDlgLeftColumnMaxWidth", mode.Multiplier);
			ScaleDoubleSize("PropertiesTreeColumnMinWidth", mode.Multiplier);
			ScaleDoubleSize("PropertiesTreeMainColumnMinWidth", mode.Multiplier);
			ScaleDoubleSize("PropertiesTreeMainColumnMaxWidth", mode.Multiplier);
			ScaleDoubleSize("PropertiesTreeFillerWidth", mode.Multiplier);
			ScaleDoubleSize("InertiaMomentsColumnWidth", mode.Multiplier);
			ScaleDoubleSize("InertiaMomentsColumnDblWidth", mode.Multiplier);
			ScaleDoubleSize("MainMenuMaxHeight", mode.Multiplier);
			ScaleDoubleSize("MainMenuMaxItemHeight", mode.Multiplier);
			ScaleDoubleSize("LayersCopyingColorRectWidth", mode.Multiplier);

			// Each key here must already exist as a Thickness resource, because ScaleThickness
			// reads and casts it without first checking Contains.
			ScaleThickness("ParamBasePointRectangleMargin", mode.Multiplier);
			ScaleThickness("TabItemBorderMargin", mode.Multiplier);
			ScaleThickness("NewDocDlgCustomItemMargin", mode.Multiplier);
			ScaleThickness("VarTreeItemsPresenterMargin", mode.Multiplier);
			ScaleThickness("PropertiesTreeVerticalScrollSpace", mode.Multiplier);
			ScaleThickness("PropertiesTreeHorizontalScrollSpace", mode.Multiplier);
			ScaleThickness("ScrollBarExpandThickness", mode.Multiplier);
			ScaleThickness("ScrollBarExExpandThickness", mode.Multiplier);
			ScaleThickness("ExpressionTextBoxErrorIndicatorIdent", mode.Multiplier);
			ScaleThickness("ExpressionTextBoxDefaultPadding", mode.Multiplier);
			ScaleThickness("ExpressionTextBoxErrorPadding", mode.Multiplier);

			// Every result is a pixel GridLength built from the base's numeric Value, so the
			// scaled resource is always in pixel units, whatever unit the original used.
			ScaleGridLength("ExtSelDlgObjectColumnWidth", mode.Multiplier);
			ScaleGridLength("HelpSectionFirstColumnWidth", mode.Multiplier);

			ScaleGridLength("DWgDxfShortColumnWidth", mode.Multiplier);
			ScaleGridLength("DWgDxfMidColumnWidth", mode.Multiplier);
			ScaleGridLength("DWgDxfWideColumnWidth", mode.Multiplier);
			ScaleGridLength("DWgDxfDoubleMidWideColumnWidth", mode.Multiplier);
			ScaleGridLength("LayersDlgTableColumnHeaderHalfHeight", mode.Multiplier);
			ScaleGridLength("ShortcutColumnWidthGridLength", mode.Multiplier);
			ScaleGridLength("KeyboardShortcutGridRowHeight", mode.Multiplier);
			ScaleGridLength("SaveToRasterLabelColumnWidth", mode.Multiplier);
			ScaleGridLength("SaveToRasterControlsColumnWidth", mode.Multiplier);
			ScaleGridLength("ReadDwgComboBoxesWidthGridLength", mode.Multiplier);
			ScaleGridLength("GroupsPanelScrollSizeReservation", mode.Multiplier);
			ScaleGridLength("SearchTextParamsHeight", mode.Multiplier);
			ScaleGridLength("ParamBoundariesGridCellSize", mode.Multiplier);

			// These also become pixel-unit DataGridLength values built from the base's Value.
			ScaleDataGridLength("LayersDlgTableNumberColumnWidth", mode.Multiplier);
			ScaleDataGridLength("LayersDlgTableNameColumnWidth", mode.Multiplier);
			ScaleDataGridLength("VariableTableColumnDefaultWidth", mode.Multiplier);

			ScaleSize("ExtendedPropertiesTreeMinSize", mode.Multiplier);

			ScaleDoubleSize("Size16", mode.Multiplier);

			// The explicit entries are written after all the multiplied ones, so a key present in
			// both ends up with the mode's explicit value.
			foreach (var keyValuePair in mode.ExplicitSizes)
			{
				Application.Current.Resources[keyValuePair.Key] = keyValuePair.Value;
			}
			foreach (var keyValuePair in mode.ExplicitThickness)
			{
				Application.Current.Resources[keyValuePair.Key] = keyValuePair.Value;
			}

			// This is updated only after all scaling is done. The conversion helpers and
			// ScaleTransform's ratio then refer to the mode just applied.
			_currentMultiplier = mode.Multiplier;

			// Receives the mode's EnumRepresentation once every resource and the stored multiplier
			// already reflect the new mode.
			new ChangeScaleCommand().Execute(mode.EnumRepresentation);
		}

		/// <summary>
		/// Changes no cached resource and leaves _currentMultiplier unchanged; it only publishes
		/// the ratio between the requested mode and the mode last applied by SetScale.
		/// </summary>
		public static void ScaleTransform(ScaleMode mode)
		{
			// Worked example: with _currentMultiplier 1.25 and a mode multiplier of 1.5,
			// ScaleFactor becomes 1.2. If _currentMultiplier were 0, the double division would
			// give infinity instead of throwing.
			Application.Current.Resources["ScaleFactor"] = mode.Multiplier/_currentMultiplier;
			new ChangeScaleCommand().Execute(mode.EnumRepresentation);
		}

		/// <summary>
		/// Combines both levels. With _currentMultiplier 1.25 and ScaleFactor 1.2, the value 10
		/// becomes 10 × 1.25 × 1.2 = 15, which equals 10 × 1.5. "ScaleFactor" must hold a boxed
		/// double, or the unboxing cast throws.
		/// </summary>
		public static double ScaleDefaultValue(double value)
		{
			return value * _currentMultiplier*(double) Application.Current.Resources["ScaleFactor"];
		}

		/// <summary>
		/// Exact inverse of ScaleDefaultValue: 15 / 1.25 / 1.2 returns 10. It relies on the same
		/// "ScaleFactor" double being present.
		/// </summary>
		public static double UnscaleDefaultValue(double value)
		{
			return value / _currentMultiplier / (double)Application.Current.Resources["ScaleFactor"];
		}

		/// <summary>
		/// Uses only the multiplier stored by SetScale and ignores any ScaleFactor set by
		/// ScaleTransform.
		/// </summary>
		public static double ScaleValue(double value)
		{
			return value * _currentMultiplier;
		}

		/// <summary>
		/// Inverse of ScaleValue. With a stored multiplier of 0, the double division yields
		/// infinity or NaN rather than throwing.
		/// </summary>
		public static double DescaleValue(double value)
		{
			return value / _currentMultiplier;
		}

		/// <summary>
		/// The resource must be a boxed double for the cast to succeed; for example, an int-typed
		/// resource under one of these keys would make the unboxing cast throw.
		/// </summary>
		private static void ScaleDoubleSize(string doubleSize, double multiplier)
		{
			if (Application.Current.Resources.Contains(doubleSize)) //-V112
			{
				// Only the first value ever seen is cached. Later external writes to the resource
				// are ignored as a base, and so are this method's own writes.
				if (!_baseSizes.Value.ContainsKey(doubleSize))
				{
					_baseSizes.Value.Add(doubleSize, (double)Application.Current.Resources[doubleSize]); //-V112
				}
				// The result is computed from the base, not the current value. With a base of 12,
				// SetScale at 1.5 gives 18; a later call at 2 gives 24, not 36.
				Application.Current.Resources[doubleSize] = _baseSizes.Value[doubleSize]*multiplier; //-V112
			}
		}

		/// <summary>
		/// Unlike the other scalers, this one has no Contains guard, so a missing key reaches the
		/// Thickness cast directly and fails there.
		/// </summary>
		private static void ScaleThickness(string thickness, double multiplier)
		{
			// Caching the first Thickness seen keeps repeated mode switches from compounding, as
			// with the double sizes.
			if (!_baseThickness.Value.ContainsKey(thickness))
			{
				_baseThickness.Value.Add(thickness, (Thickness)Application.Current.Resources[thickness]);
			}
			var oldThickness = _baseThickness.Value[thickness];
			// All four sides scale uniformly: a base of (2,4,2,4) at multiplier 1.5 becomes
			// (3,6,3,6).
			var newThickness = new Thickness(
					oldThickness.Left*multiplier,
					oldThickness.Top*multiplier,
					oldThickness.Right*multiplier,
					oldThickness.Bottom*multiplier);
			Application.Current.Resources[thickness] = newThickness;
		}

		/// <summary>
		/// Skips keys missing from the resources; a present key must hold a GridLength for the cast
		/// to succeed.
		/// </summary>
		private static void ScaleGridLength(string gridLengthSize, double multiplier)
		{
			if (Application.Current.Resources.Contains(gridLengthSize)) //-V112
			{
				if (!_baseGridLengths.Value.ContainsKey(gridLengthSize))
				{
					_baseGridLengths.Value.Add(gridLengthSize, (GridLength)Application.Current.Resources[gridLengthSize]); //-V112
				}
				// Only the numeric Value of the base is multiplied. The single-argument
				// constructor yields a pixel length, so a star or auto base does not keep its unit
				// type.
				var newGridLength = new GridLength(_baseGridLengths.Value[gridLengthSize].Value * multiplier);
				Application.Current.Resources[gridLengthSize] = newGridLength;
			}
		}

		/// <summary>
		/// Mirrors ScaleGridLength for DataGrid column widths, with its own base cache.
		/// </summary>
		private static void ScaleDataGridLength(string dataGridLengthSize, double multiplier)
		{
			if (Application.Current.Resources.Contains(dataGridLengthSize)) //-V112
			{
				if (!_baseDataGridLengths.Value.ContainsKey(dataGridLengthSize))
				{
					_baseDataGridLengths.Value.Add(dataGridLengthSize, (DataGridLength)Application.Current.Resources[dataGridLengthSize]); //-V112
				}
				// The single-argument DataGridLength constructor produces a pixel width from the
				// scaled base Value, regardless of the cached unit type.
				var newGridLength = new DataGridLength(_baseDataGridLengths.Value[dataGridLengthSize].Value*multiplier);
				Application.Current.Resources[dataGridLengthSize] = newGridLength;
			}
		}

		/// <summary>
		/// Width and height scale by the same factor from the cached base. A base of 200×100 at
		/// multiplier 1.25 becomes 250×125.
		/// </summary>
		private static void ScaleSize(string size, double multiplier)
		{
			if (Application.Current.Resources.Contains(size))
			{
				if (!_baseSizeSizes.Value.ContainsKey(size))
				{
					_baseSizeSizes.Value.Add(size, (Size)Application.Current.Resources[size]);
				}
				Size oldSize = _baseSizeSizes.Value[size];
				Application.Current.Resources[size] = new Size(oldSize.Width * multiplier, oldSize.Height * multiplier);
			}
		}
	}
}
