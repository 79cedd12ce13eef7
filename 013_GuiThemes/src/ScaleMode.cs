/*
 * Provides three fixed UI scale presets. Each bundles an icon size, a base font size, a font
 * multiplier relative to the application's GeneralFontSize resource, and per-mode tables of named
 * sizes and thicknesses. The static constructor reads the base font size once. Each preset is
 * built lazily, and its tables are filled on the first read of the matching static property. The
 * explicit conversion maps a ScaleModeEnum to that same shared instance. Both the constructor and
 * the Default tables read Application.Current.Resources, so those resources must already be loaded
 * when the type is first touched.
 */
using System;
using System.Windows;

namespace GuiThemes
{
    public class ScaleMode
    {
        /// <summary>
        /// This is the application's base font size, and every preset's Multiplier divides by it,
        /// so a zero resource value would make each Multiplier positive infinity.
        /// </summary>
        static double _generalDefaultFontSize=0;
        /// <summary>
        /// There is one lazy per preset. The lambdas only run the private constructor and set
        /// EnumRepresentation; the size tables are added by the static properties below.
        /// </summary>
        static Lazy<ScaleMode> _default, _middle, _large;

        static ScaleMode()
        {
            // The cast to double? yields null when the resource is missing or holds another type,
            // and .Value then throws InvalidOperationException. An exception in a static
            // constructor surfaces as TypeInitializationException and leaves the type unusable for
            // the rest of the process.
            _generalDefaultFontSize = (Application.Current.Resources["GeneralFontSize"] as double?).Value;

            // Constructor arguments are icon size, then font size: Default gets 16 and 12, Middle
            // gets 20 and 14, and Large gets 24 and 15.
            _default = new Lazy<ScaleMode>(() => new ScaleMode(16.0, 12.0) { EnumRepresentation = ScaleModeEnum.Default });
            _middle = new Lazy<ScaleMode>(() => new ScaleMode(20.0, 14.0) { EnumRepresentation = ScaleModeEnum.Middle });
            _large = new Lazy<ScaleMode>(() => new ScaleMode(24.0, 15.0) { EnumRepresentation = ScaleModeEnum.Large });
        }
        /// <summary>
        /// The constructor is private, so within this class only the three lazies create instances,
        /// and each mode exists as a single object.
        /// </summary>
        private ScaleMode(double iconSize, double fontSize)
        {
            // Worked example: if the GeneralFontSize resource held 12, Default gets 12/12 = 1.0,
            // Middle gets 14/12 ≈ 1.167 and Large gets 15/12 = 1.25.
            this.Multiplier = fontSize / _generalDefaultFontSize;
            this.GeneralFontSize = fontSize;
            this.IconSize = iconSize;
        }

        /// <summary>
        /// Set in each lazy factory, so an instance can be mapped back to the enum value that the
        /// explicit conversion accepts.
        /// </summary>
        public ScaleModeEnum EnumRepresentation { get; private set; }
        /// <summary>
        /// Ratio of this preset's font size to the GeneralFontSize resource read at type load; see
        /// the example in the constructor.
        /// </summary>
        public double Multiplier { get; private set; }
        /// <summary>
        /// This is the preset's own font size, as opposed to the static field, which holds the
        /// application resource value.
        /// </summary>
        public double GeneralFontSize { get; private set; }
        public double IconSize { get; private set; }
        public static ScaleMode Default
        {
            get
            {
                // Reading .Value inside the block creates the instance and sets IsValueCreated, so
                // this fill runs on the first read of Default and is skipped on every later read.
                if (!_default.IsValueCreated)
                {
                    // All three presets define the same 26 size keys and 5 thickness keys, so a
                    // lookup by key succeeds whichever mode is active. A key added to one preset
                    // has to be added to the other two.
                    _default.Value.ExplicitSizes = new System.Collections.Generic.Dictionary<string, double>();
                    _default.Value.ExplicitSizes.Add("LateralTabPanelWidth", 26.0);
                    _default.Value.ExplicitSizes.Add("LateralPanelTabFontSize", 11.0);
                    _default.Value.ExplicitSizes.Add("LateralPanelUtilityButtonFontSize", 12.0);
                    _default.Value.ExplicitSizes.Add("LateralPanelListMinHeight", 112.0);
                    _default.Value.ExplicitSizes.Add("CoordRegExWidth", 45.0);
                    _default.Value.ExplicitSizes.Add("ParamBasePointSinglePointSize", 9.0);
                    _default.Value.ExplicitSizes.Add("NewDocDlgItemWidth", 100.0);
                    _default.Value.ExplicitSizes.Add("MessageDialogLineHeight", 15.0);
                    _default.Value.ExplicitSizes.Add("MasterDetailTreeSearchHeight", 24.0);
                    _default.Value.ExplicitSizes.Add("ScrollBarCompactSize", 2.0);
                    _default.Value.ExplicitSizes.Add("PointStyleWidth", 45.0);
                    _default.Value.ExplicitSizes.Add("LineStyleWidth", 130.0);
                    _default.Value.ExplicitSizes.Add("ParamControlHeight", 24.0);
                    _default.Value.ExplicitSizes.Add("TextBoxHeight", 24.0);
                    _default.Value.ExplicitSizes.Add("TextBoxContentHeight", 22.0);
                    _default.Value.ExplicitSizes.Add("GlobalSearchHeight", 22.0);
                    // From here on, several Default values are copied from application resources
                    // at the moment Default is first read rather than hard-coded. Later edits to
                    // those resources do not reach this table, and a missing or non-double
                    // resource throws InvalidOperationException from .Value.
                    _default.Value.ExplicitSizes.Add("MainColorPaletteHeight", (Application.Current.Resources["MainColorPaletteHeight"] as double?).Value);
                    _default.Value.ExplicitSizes.Add("MainColorPaletteWidth", (Application.Current.Resources["MainColorPaletteWidth"] as double?).Value);
                    _default.Value.ExplicitSizes.Add("AdvancedColorPaletteHeight", (Application.Current.Resources["AdvancedColorPaletteHeight"] as double?).Value);
                    _default.Value.ExplicitSizes.Add("AdvancedColorPaletteWidth", (Application.Current.Resources["AdvancedColorPaletteWidth"] as double?).Value);
                    _default.Value.ExplicitSizes.Add("ColorPaletteCellSize", (Application.Current.Resources["ColorPaletteCellSize"] as double?).Value);
                    _default.Value.ExplicitSizes.Add("PropertyComboBoxImageMinHeigth", (Application.Current.Resources["PropertyComboBoxImageMinHeigth"] as double?).Value);
                    _default.Value.ExplicitSizes.Add("PropertyBraverioTextHeight", (Application.Current.Resources["PropertyBraverioTextHeight"] as double?).Value);
                    _default.Value.ExplicitSizes.Add("RibbonBasementButtonHeight", (Application.Current.Resources["RibbonBasementButtonHeight"] as double?).Value);
                    _default.Value.ExplicitSizes.Add("TreeNodeHeight", (Application.Current.Resources["TreeNodeHeight"] as double?).Value);
                    _default.Value.ExplicitSizes.Add("ContextPanelButtonListWidth", 52.0);

                    // Thicknesses go into a separate dictionary because they are Thickness values,
                    // not single doubles. Default takes two of its five thicknesses from resources
                    // in the same way as the sizes above.
                    _default.Value.ExplicitThickness = new System.Collections.Generic.Dictionary<string, Thickness>();
                    _default.Value.ExplicitThickness.Add("TrackBackgroundRectangleMargin", new Thickness(-2, 0, 0, 0));
                    _default.Value.ExplicitThickness.Add("StatesDisplayMargin", new Thickness(0, 0.2, 0, 0));
                    // The margin is zero here, while Middle and Large add a right margin of 5 and
                    // 7.
                    _default.Value.ExplicitThickness.Add("ParamColorSliderMargin", new Thickness(0, 0, 0, 0));
                    _default.Value.ExplicitThickness.Add("ComboBoxStyleControlItemTextMargin", (Application.Current.Resources["ComboBoxStyleControlItemTextMargin"] as Thickness?).Value);
                    _default.Value.ExplicitThickness.Add("PropertyPreviewPadding", (Application.Current.Resources["PropertyPreviewPadding"] as Thickness?).Value);
                }

                // The same instance is returned on every read, so its dictionaries are shared:
                // changing an entry through one caller changes it for every user of this mode.
                return _default.Value;
            }
        }
        public static ScaleMode Middle
        {
            get
            {
                // This is the same one-time fill as Default, but every Middle value is a literal,
                // so this preset depends on application resources only through GeneralFontSize in
                // the constructor.
                if (!_middle.IsValueCreated)
                {
                    // Every size that Default also hard-codes grows from Default to Middle to
                    // Large; for example, LateralTabPanelWidth is 26, 31 and 36.
                    _middle.Value.ExplicitSizes = new System.Collections.Generic.Dictionary<string, double>();
                    _middle.Value.ExplicitSizes.Add("LateralTabPanelWidth", 31.0);
                    _middle.Value.ExplicitSizes.Add("LateralPanelTabFontSize", 14.0);
                    _middle.Value.ExplicitSizes.Add("LateralPanelUtilityButtonFontSize", 15.0);
                    _middle.Value.ExplicitSizes.Add("LateralPanelListMinHeight", 132.0);
                    _middle.Value.ExplicitSizes.Add("CoordRegExWidth", 55.0);
                    _middle.Value.ExplicitSizes.Add("ParamBasePointSinglePointSize", 10.0);
                    _middle.Value.ExplicitSizes.Add("NewDocDlgItemWidth", 119.0);
                    _middle.Value.ExplicitSizes.Add("MessageDialogLineHeight", 17.5);
                    _middle.Value.ExplicitSizes.Add("MasterDetailTreeSearchHeight", 29.0);
                    _middle.Value.ExplicitSizes.Add("ScrollBarCompactSize", 3.0);
                    _middle.Value.ExplicitSizes.Add("PointStyleWidth", 52.5);
                    _middle.Value.ExplicitSizes.Add("LineStyleWidth", 155.0);
                    _middle.Value.ExplicitSizes.Add("ParamControlHeight", 28.0);
                    _middle.Value.ExplicitSizes.Add("TextBoxHeight", 28.0);
                    _middle.Value.ExplicitSizes.Add("TextBoxContentHeight", 26.0);
                    _middle.Value.ExplicitSizes.Add("GlobalSearchHeight", 26.0);
                    // Middle and Large hard-code the palette, property, ribbon and tree-node sizes
                    // that Default reads from resources.
                    _middle.Value.ExplicitSizes.Add("MainColorPaletteHeight", 198.0);
                    _middle.Value.ExplicitSizes.Add("MainColorPaletteWidth", 176.0);
                    _middle.Value.ExplicitSizes.Add("AdvancedColorPaletteHeight", 22.0);
                    _middle.Value.ExplicitSizes.Add("AdvancedColorPaletteWidth", 176.0);
                    _middle.Value.ExplicitSizes.Add("ColorPaletteCellSize", 22.0);
                    _middle.Value.ExplicitSizes.Add("PropertyComboBoxImageMinHeigth", 29.0);
                    _middle.Value.ExplicitSizes.Add("PropertyBraverioTextHeight", 29.0);
                    _middle.Value.ExplicitSizes.Add("RibbonBasementButtonHeight", 20.0);
                    _middle.Value.ExplicitSizes.Add("TreeNodeHeight", 31.0);
                    _middle.Value.ExplicitSizes.Add("ContextPanelButtonListWidth", 62.0);

                    // PropertyPreviewPadding is (3, 2, 3, 3) in both Middle and Large, while the
                    // top of StatesDisplayMargin goes 0.2, 1 and 2.2 across the three presets.
                    _middle.Value.ExplicitThickness = new System.Collections.Generic.Dictionary<string, Thickness>();
                    _middle.Value.ExplicitThickness.Add("TrackBackgroundRectangleMargin", new Thickness(-3, 0, 0, 0));
                    _middle.Value.ExplicitThickness.Add("StatesDisplayMargin", new Thickness(0, 1, 0, 0));
                    _middle.Value.ExplicitThickness.Add("ParamColorSliderMargin", new Thickness(0, 0, 5, 0));
                    _middle.Value.ExplicitThickness.Add("ComboBoxStyleControlItemTextMargin", new Thickness(4, 0, 0, 0));
                    _middle.Value.ExplicitThickness.Add("PropertyPreviewPadding", new Thickness(3, 2, 3, 3));
                }

                return _middle.Value;
            }
        }
        public static ScaleMode Large
        {
            get
            {
                // This is the third one-time fill, with the same pattern and the same key set as
                // Middle.
                if (!_large.IsValueCreated)
                {
                    // GlobalSearchHeight grows by only 2 here (26 to 28), while TextBoxHeight
                    // grows by 4 (28 to 32).
                    _large.Value.ExplicitSizes = new System.Collections.Generic.Dictionary<string, double>();
                    _large.Value.ExplicitSizes.Add("LateralTabPanelWidth", 36.0);
                    _large.Value.ExplicitSizes.Add("LateralPanelTabFontSize", 16.0);
                    _large.Value.ExplicitSizes.Add("LateralPanelUtilityButtonFontSize", 18.0);
                    _large.Value.ExplicitSizes.Add("LateralPanelListMinHeight", 156.0);
                    _large.Value.ExplicitSizes.Add("CoordRegExWidth", 65.0);
                    _large.Value.ExplicitSizes.Add("ParamBasePointSinglePointSize", 12.0);
                    _large.Value.ExplicitSizes.Add("NewDocDlgItemWidth", 132.0);
                    _large.Value.ExplicitSizes.Add("MessageDialogLineHeight", 20.0);
                    _large.Value.ExplicitSizes.Add("MasterDetailTreeSearchHeight", 34.0);
                    _large.Value.ExplicitSizes.Add("ScrollBarCompactSize", 4.0);
                    _large.Value.ExplicitSizes.Add("PointStyleWidth", 60.0);
                    _large.Value.ExplicitSizes.Add("LineStyleWidth", 177.5);
                    _large.Value.ExplicitSizes.Add("ParamControlHeight", 32.0);
                    _large.Value.ExplicitSizes.Add("TextBoxHeight", 32.0);
                    _large.Value.ExplicitSizes.Add("TextBoxContentHeight", 30.0);
                    _large.Value.ExplicitSizes.Add("GlobalSearchHeight", 28.0);
                    _large.Value.ExplicitSizes.Add("MainColorPaletteHeight", 216.0);
                    _large.Value.ExplicitSizes.Add("MainColorPaletteWidth", 192.0);
                    _large.Value.ExplicitSizes.Add("AdvancedColorPaletteHeight", 24.0);
                    _large.Value.ExplicitSizes.Add("AdvancedColorPaletteWidth", 192.0);
                    _large.Value.ExplicitSizes.Add("ColorPaletteCellSize", 24.0);
                    _large.Value.ExplicitSizes.Add("PropertyComboBoxImageMinHeigth", 34.0);
                    _large.Value.ExplicitSizes.Add("PropertyBraverioTextHeight", 34.0);
                    _large.Value.ExplicitSizes.Add("RibbonBasementButtonHeight", 22.0);
                    _large.Value.ExplicitSizes.Add("TreeNodeHeight", 36.0);
                    _large.Value.ExplicitSizes.Add("ContextPanelButtonListWidth", 72.0);

                    // TrackBackgroundRectangleMargin keeps Middle's left offset of -3, while the
                    // other margins grow.
                    _large.Value.ExplicitThickness = new System.Collections.Generic.Dictionary<string, Thickness>();
                    _large.Value.ExplicitThickness.Add("TrackBackgroundRectangleMargin", new Thickness(-3, 0, 0, 0));
                    _large.Value.ExplicitThickness.Add("StatesDisplayMargin", new Thickness(0, 2.2, 0, 0));
                    _large.Value.ExplicitThickness.Add("ParamColorSliderMargin", new Thickness(0, 0, 7, 0));
                    _large.Value.ExplicitThickness.Add("ComboBoxStyleControlItemTextMargin", new Thickness(5, 0, 0, 0));
                    _large.Value.ExplicitThickness.Add("PropertyPreviewPadding", new Thickness(3, 2, 3, 3));
                }

                return _large.Value;
            }
        }

        /// <summary>
        /// The conversion is explicit because it can fail: any value other than the three handled
        /// members yields null instead of throwing, so callers need to check the result.
        /// </summary>
        public static explicit operator ScaleMode(ScaleModeEnum enumForm)
        {
            switch (enumForm)
            {
                // The conversion goes through the static properties rather than the lazies.
                // Reading _default.Value directly first would mark the lazy as created, the
                // property would then skip its fill, and ExplicitSizes would stay null.
                case ScaleModeEnum.Default: return ScaleMode.Default;
                case ScaleModeEnum.Middle:  return ScaleMode.Middle;
                case ScaleModeEnum.Large:   return ScaleMode.Large;
                default:                    return null;
            }
        }

        /// <summary>
        /// Null until the owning static property has run its fill. Keys are looked up by string, so
        /// an unknown key makes the indexer throw KeyNotFoundException.
        /// </summary>
        public System.Collections.Generic.Dictionary<string, double> ExplicitSizes { get; private set; }

        /// <summary>
        /// Parallel table of margins and paddings, filled in the same step as ExplicitSizes.
        /// </summary>
        public System.Collections.Generic.Dictionary<string, Thickness> ExplicitThickness { get; private set; }
    }
}
