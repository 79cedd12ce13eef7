/*
 * Turns an item's ItemStateFlags into a list of icon button models for the tree, one for each
 * recognised flag that is set, and turns such a list back into flags. Convert runs a fixed
 * sequence of flag tests, and each test that passes builds a FontButtonModel with a localized
 * header, a glyph and a command whose first argument is the flag value. ConvertBack relies on that
 * argument: it ORs the command values of the buttons it receives to restore the flags. The order
 * of the list follows the order of the tests in Convert, not the bit order of the flags.
 */
using GuiElements.Commands;
using GuiElements.Common;
using GuiElements.Common.Models;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;

namespace GuiElements.DocumentTree
{
    /// <summary>
    /// The attribute only declares the source and target types for tools and designers; the runtime
    /// does not enforce it.
    /// </summary>
    [ValueConversion(typeof(ItemStateFlags), typeof(IEnumerable<FontButtonModel>))]
    class ItemStateToGlyphConverter : IValueConverter
    {
        /// <summary>
        /// A value that is not a boxed ItemStateFlags, including null, skips every test and yields
        /// an empty list rather than null, so a bound items control shows no icons.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            List<FontButtonModel> icons = new List<FontButtonModel>();
            if (value is ItemStateFlags)
            {
                ItemStateFlags flags = (ItemStateFlags)value;
                // The mask test (flags & X) == X needs every bit of X, so a member made of several
                // bits adds its icon only when all of them are set; Current is tested first and so
                // leads the list whenever it is set.
                if ((flags & ItemStateFlags.Current) == ItemStateFlags.Current)
                {
                    icons.Add(new FontButtonModel()
                    {
                        Header = Localization.Provider.Utils.LocText(Properties.Resources.String_Current_He, "Braverio"),
                        IconSymbol = Char.ConvertFromUtf32(0xE567),
                        IsEnabled = true,
                        Command = new WpfCommandParams((uint)ItemStateFlags.Current, 0, ApplicationCommands.UILayerCommands.CMUN_TREE_HEADER)
                    });
                }
                // Each command carries the flag's own numeric value as its first argument, zero as
                // the second and the tree-header command id; ConvertBack reads that first argument
                // to rebuild the flags.
                if ((flags & ItemStateFlags.Locked) == ItemStateFlags.Locked)
                {
                    icons.Add(new FontButtonModel()
                    {
                        Header = Localization.Provider.Utils.LocText(Properties.Resources.State_Locked, "Braverio"),
                        IconSymbol = Char.ConvertFromUtf32(0xE56C),
                        IsEnabled = true,
                        Command = new WpfCommandParams((uint)ItemStateFlags.Locked, 0, ApplicationCommands.UILayerCommands.CMUN_TREE_HEADER)
                    });
                }
                // Every header is looked up through LocText with the same second argument, so a
                // change to that argument has to be made in every block.
                if ((flags & ItemStateFlags.RevealComposition) == ItemStateFlags.RevealComposition)
                {
                    icons.Add(new FontButtonModel()
                    {
                        Header = Localization.Provider.Utils.LocText(Properties.Resources.State_RevealComposition, "Braverio"),
                        IconSymbol = Char.ConvertFromUtf32(0xEDE0),
                        IsEnabled = true,
                        Command = new WpfCommandParams((uint)ItemStateFlags.RevealComposition, 0, ApplicationCommands.UILayerCommands.CMUN_TREE_HEADER)
                    });
                }
                // Every button model is created with IsEnabled set to true; this converter never
                // produces a disabled entry.
                if ((flags & ItemStateFlags.Deformations) == ItemStateFlags.Deformations)
                {
                    icons.Add(new FontButtonModel()
                    {
                        Header = Localization.Provider.Utils.LocText(Properties.Resources.State_Deformations, "Braverio"),
                        IconSymbol = Char.ConvertFromUtf32(0xEF55),
                        IsEnabled = true,
                        Command = new WpfCommandParams((uint)ItemStateFlags.Deformations, 0, ApplicationCommands.UILayerCommands.CMUN_TREE_HEADER)
                    });
                }
                // Flags are tested independently, so several icons can appear together:
                // Deformations | FlexSubassambly gives two entries, Deformations first.
                if ((flags & ItemStateFlags.FlexSubassambly) == ItemStateFlags.FlexSubassambly)
                {
                    icons.Add(new FontButtonModel()
                    {
                        Header = Localization.Provider.Utils.LocText(Properties.Resources.State_FlexSubassambly, "Braverio"),
                        IconSymbol = Char.ConvertFromUtf32(0xEE3C),
                        IsEnabled = true,
                        Command = new WpfCommandParams((uint)ItemStateFlags.FlexSubassambly, 0, ApplicationCommands.UILayerCommands.CMUN_TREE_HEADER)
                    });
                }
                // Code that runs this entry's command receives (uint)ItemStateFlags.Rebuild as its
                // first argument and can tell from it which state icon was used.
                if ((flags & ItemStateFlags.Rebuild) == ItemStateFlags.Rebuild)
                {
                    icons.Add(new FontButtonModel()
                    {
                        Header = Localization.Provider.Utils.LocText(Properties.Resources.State_NeedRebuild, "Braverio"),
                        IconSymbol = Char.ConvertFromUtf32(0xE56B),
                        IsEnabled = true,
                        Command = new WpfCommandParams((uint)ItemStateFlags.Rebuild, 0, ApplicationCommands.UILayerCommands.CMUN_TREE_HEADER)
                    });
                }
                // Each glyph is built from a code point below 0x10000, so Char.ConvertFromUtf32
                // returns a one-character string.
                if ((flags & ItemStateFlags.Inside3dmacro) == ItemStateFlags.Inside3dmacro)
                {
                    icons.Add(new FontButtonModel()
                    {
                        Header = Localization.Provider.Utils.LocText(Properties.Resources.State_Inside3dmacro, "Braverio"),
                        IconSymbol = Char.ConvertFromUtf32(0xE56A),
                        IsEnabled = true,
                        Command = new WpfCommandParams((uint)ItemStateFlags.Inside3dmacro, 0, ApplicationCommands.UILayerCommands.CMUN_TREE_HEADER)
                    });
                }
                // New FontButtonModel objects are built on every conversion, so each re-evaluation
                // of the binding replaces all button objects instead of updating the existing
                // ones.
                if ((flags & ItemStateFlags.LCSdependent) == ItemStateFlags.LCSdependent)
                {
                    icons.Add(new FontButtonModel()
                    {
                        Header = Localization.Provider.Utils.LocText(Properties.Resources.State_LCSdependent, "Braverio"),
                        IconSymbol = Char.ConvertFromUtf32(0xE569),
                        IsEnabled = true,
                        Command = new WpfCommandParams((uint)ItemStateFlags.LCSdependent, 0, ApplicationCommands.UILayerCommands.CMUN_TREE_HEADER)
                    });
                }
                // A new state needs another block of this form, placed where its icon should
                // appear, because its position in this method decides its position in the list.
                if ((flags & ItemStateFlags.ComprisedOfParts) == ItemStateFlags.ComprisedOfParts)
                {
                    icons.Add(new FontButtonModel()
                    {
                        Header = Localization.Provider.Utils.LocText(Properties.Resources.State_ComprisedOfParts, "Braverio"),
                        IconSymbol = Char.ConvertFromUtf32(0xE568),
                        IsEnabled = true,
                        Command = new WpfCommandParams((uint)ItemStateFlags.ComprisedOfParts, 0, ApplicationCommands.UILayerCommands.CMUN_TREE_HEADER)
                    });
                }
                // The glyph is a fixed literal for each state; nothing ties it to the flag's
                // numeric value, so changing a flag value leaves its icon unchanged.
                if ((flags & ItemStateFlags.RdOnlyAccessM3d) == ItemStateFlags.RdOnlyAccessM3d)
                {
                    icons.Add(new FontButtonModel()
                    {
                        Header = Localization.Provider.Utils.LocText(Properties.Resources.State_RdOnlyAccessM3d, "Braverio"),
                        IconSymbol = Char.ConvertFromUtf32(0xEA51),
                        IsEnabled = true,
                        Command = new WpfCommandParams((uint)ItemStateFlags.RdOnlyAccessM3d, 0, ApplicationCommands.UILayerCommands.CMUN_TREE_HEADER)
                    });
                }
                // Worked example: DetailedFold | InheritMate gives a two-item list, DetailedFold
                // first, and ConvertBack on that list returns DetailedFold | InheritMate.
                if ((flags & ItemStateFlags.DetailedFold) == ItemStateFlags.DetailedFold)
                {
                    icons.Add(new FontButtonModel()
                    {
                        Header = Localization.Provider.Utils.LocText(Properties.Resources.State_DetailedFold, "Braverio"),
                        IconSymbol = Char.ConvertFromUtf32(0xE566),
                        IsEnabled = true,
                        Command = new WpfCommandParams((uint)ItemStateFlags.DetailedFold, 0, ApplicationCommands.UILayerCommands.CMUN_TREE_HEADER)
                    });
                }
                // Appears after DetailedFold and before the three sketch states in the output.
                if ((flags & ItemStateFlags.InheritMate) == ItemStateFlags.InheritMate)
                {
                    icons.Add(new FontButtonModel()
                    {
                        Header = Localization.Provider.Utils.LocText(Properties.Resources.State_InheritMate, "Braverio"),
                        IconSymbol = Char.ConvertFromUtf32(0xEE61),
                        IsEnabled = true,
                        Command = new WpfCommandParams((uint)ItemStateFlags.InheritMate, 0, ApplicationCommands.UILayerCommands.CMUN_TREE_HEADER)
                    });
                }
                // The three sketch states are tested separately, so a value that carries more than
                // one of them gets an icon for each.
                if ((flags & ItemStateFlags.SketchUndefined) == ItemStateFlags.SketchUndefined)
                {
                    icons.Add(new FontButtonModel()
                    {
                        Header = Localization.Provider.Utils.LocText(Properties.Resources.State_SketchUndefined, "Braverio"),
                        IconSymbol = Char.ConvertFromUtf32(0xE564),
                        IsEnabled = true,
                        Command = new WpfCommandParams((uint)ItemStateFlags.SketchUndefined, 0, ApplicationCommands.UILayerCommands.CMUN_TREE_HEADER)
                    });
                }
                // Second sketch state; like the others it is added only when its whole mask is
                // present.
                if ((flags & ItemStateFlags.SketchDefined) == ItemStateFlags.SketchDefined)
                {
                    icons.Add(new FontButtonModel()
                    {
                        Header = Localization.Provider.Utils.LocText(Properties.Resources.State_SketchDefined, "Braverio"),
                        IconSymbol = Char.ConvertFromUtf32(0xE565),
                        IsEnabled = true,
                        Command = new WpfCommandParams((uint)ItemStateFlags.SketchDefined, 0, ApplicationCommands.UILayerCommands.CMUN_TREE_HEADER)
                    });
                }
                // Third sketch state, which comes last of the three in the list.
                if ((flags & ItemStateFlags.SketchRedefined) == ItemStateFlags.SketchRedefined)
                {
                    icons.Add(new FontButtonModel()
                    {
                        Header = Localization.Provider.Utils.LocText(Properties.Resources.State_SketchRedefined, "Braverio"),
                        IconSymbol = Char.ConvertFromUtf32(0xE563),
                        IsEnabled = true,
                        Command = new WpfCommandParams((uint)ItemStateFlags.SketchRedefined, 0, ApplicationCommands.UILayerCommands.CMUN_TREE_HEADER)
                    });
                }
                // ExternalRef adds its own entry whatever other flags are set.
                if ((flags & ItemStateFlags.ExternalRef) == ItemStateFlags.ExternalRef)
                {
                    icons.Add(new FontButtonModel()
                    {
                        Header = Localization.Provider.Utils.LocText(Properties.Resources.State_ExternalRef, "Braverio"),
                        IconSymbol = Char.ConvertFromUtf32(0xEECC),
                        IsEnabled = true,
                        Command = new WpfCommandParams((uint)ItemStateFlags.ExternalRef, 0, ApplicationCommands.UILayerCommands.CMUN_TREE_HEADER)
                    });
                }
                // Nothing here makes the two edit states exclusive; if both are set, both icons
                // are listed, EditRestricted first.
                if ((flags & ItemStateFlags.EditRestricted) == ItemStateFlags.EditRestricted)
                {
                    icons.Add(new FontButtonModel()
                    {
                        Header = Localization.Provider.Utils.LocText(Properties.Resources.State_EditRestricted, "Braverio"),
                        IconSymbol = Char.ConvertFromUtf32(0xE562),
                        IsEnabled = true,
                        Command = new WpfCommandParams((uint)ItemStateFlags.EditRestricted, 0, ApplicationCommands.UILayerCommands.CMUN_TREE_HEADER)
                    });
                }
                // Follows EditRestricted and precedes FixedComponent in the output.
                if ((flags & ItemStateFlags.EditImpossible) == ItemStateFlags.EditImpossible)
                {
                    icons.Add(new FontButtonModel()
                    {
                        Header = Localization.Provider.Utils.LocText(Properties.Resources.State_EditImpossible, "Braverio"),
                        IconSymbol = Char.ConvertFromUtf32(0xE561),
                        IsEnabled = true,
                        Command = new WpfCommandParams((uint)ItemStateFlags.EditImpossible, 0, ApplicationCommands.UILayerCommands.CMUN_TREE_HEADER)
                    });
                }
                // Like every block, the command carries this flag's value so the list can be
                // converted back.
                if ((flags & ItemStateFlags.FixedComponent) == ItemStateFlags.FixedComponent)
                {
                    icons.Add(new FontButtonModel()
                    {
                        Header = Localization.Provider.Utils.LocText(Properties.Resources.State_FixedComponent, "Braverio"),
                        IconSymbol = Char.ConvertFromUtf32(0xE560),
                        IsEnabled = true,
                        Command = new WpfCommandParams((uint)ItemStateFlags.FixedComponent, 0, ApplicationCommands.UILayerCommands.CMUN_TREE_HEADER)
                    });
                }
                // Tested after FixedComponent; the glyph literal is kept as written.
                if ((flags & ItemStateFlags.PutInRecalcState) == ItemStateFlags.PutInRecalcState)
                {
                    icons.Add(new FontButtonModel()
                    {
                        Header = Localization.Provider.Utils.LocText(Properties.Resources.State_PutInRecalcState, "Braverio"),
                        IconSymbol = Char.ConvertFromUtf32(0xE913),
                        IsEnabled = true,
                        Command = new WpfCommandParams((uint)ItemStateFlags.PutInRecalcState, 0, ApplicationCommands.UILayerCommands.CMUN_TREE_HEADER)
                    });
                }
                // Uses the same code point as Locked, so when both flags are set two identical
                // glyphs appear and only the header text and the command value tell them apart.
                if ((flags & ItemStateFlags.RdOnlyAccessA3d) == ItemStateFlags.RdOnlyAccessA3d)
                {
                    icons.Add(new FontButtonModel()
                    {
                        Header = Localization.Provider.Utils.LocText(Properties.Resources.State_RdOnlyAccessA3d, "Braverio"),
                        IconSymbol = Char.ConvertFromUtf32(0xE56C),
                        IsEnabled = true,
                        Command = new WpfCommandParams((uint)ItemStateFlags.RdOnlyAccessA3d, 0, ApplicationCommands.UILayerCommands.CMUN_TREE_HEADER)
                    });
                }
                // Uncuttable adds one entry carrying its own flag value.
                if ((flags & ItemStateFlags.Uncuttable) == ItemStateFlags.Uncuttable)
                {
                    icons.Add(new FontButtonModel()
                    {
                        Header = Localization.Provider.Utils.LocText(Properties.Resources.State_Uncuttable, "Braverio"),
                        IconSymbol = Char.ConvertFromUtf32(0xEA52),
                        IsEnabled = true,
                        Command = new WpfCommandParams((uint)ItemStateFlags.Uncuttable, 0, ApplicationCommands.UILayerCommands.CMUN_TREE_HEADER)
                    });
                }
                // UpdateNeeded is tested after Uncuttable and before BrokenLink.
                if ((flags & ItemStateFlags.UpdateNeeded) == ItemStateFlags.UpdateNeeded)
                {
                    icons.Add(new FontButtonModel()
                    {
                        Header = Localization.Provider.Utils.LocText(Properties.Resources.State_UpdateNeeded, "Braverio"),
                        IconSymbol = Char.ConvertFromUtf32(0xEA4A),
                        IsEnabled = true,
                        Command = new WpfCommandParams((uint)ItemStateFlags.UpdateNeeded, 0, ApplicationCommands.UILayerCommands.CMUN_TREE_HEADER)
                    });
                }
                // BrokenLink adds one entry carrying its own flag value.
                if ((flags & ItemStateFlags.BrokenLink) == ItemStateFlags.BrokenLink)
                {
                    icons.Add(new FontButtonModel()
                    {
                        Header = Localization.Provider.Utils.LocText(Properties.Resources.State_BrokenLink, "Braverio"),
                        IconSymbol = Char.ConvertFromUtf32(0xE852),
                        IsEnabled = true,
                        Command = new WpfCommandParams((uint)ItemStateFlags.BrokenLink, 0, ApplicationCommands.UILayerCommands.CMUN_TREE_HEADER)
                    });
                }
                // ViewBreak and LocalView are tested independently and can both appear.
                if ((flags & ItemStateFlags.ViewBreak) == ItemStateFlags.ViewBreak)
                {
                    icons.Add(new FontButtonModel()
                    {
                        Header = Localization.Provider.Utils.LocText(Properties.Resources.State_ViewBreak, "Braverio"),
                        IconSymbol = Char.ConvertFromUtf32(0xEB5D),
                        IsEnabled = true,
                        Command = new WpfCommandParams((uint)ItemStateFlags.ViewBreak, 0, ApplicationCommands.UILayerCommands.CMUN_TREE_HEADER)
                    });
                }
                // LocalView adds one entry carrying its own flag value.
                if ((flags & ItemStateFlags.LocalView) == ItemStateFlags.LocalView)
                {
                    icons.Add(new FontButtonModel()
                    {
                        Header = Localization.Provider.Utils.LocText(Properties.Resources.State_LocalView, "Braverio"),
                        IconSymbol = Char.ConvertFromUtf32(0xEB61),
                        IsEnabled = true,
                        Command = new WpfCommandParams((uint)ItemStateFlags.LocalView, 0, ApplicationCommands.UILayerCommands.CMUN_TREE_HEADER)
                    });
                }
                // NotCalculated adds one entry carrying its own flag value.
                if ((flags & ItemStateFlags.NotCalculated) == ItemStateFlags.NotCalculated)
                {
                    icons.Add(new FontButtonModel()
                    {
                        Header = Localization.Provider.Utils.LocText(Properties.Resources.State_NotCalculated, "Braverio"),
                        IconSymbol = Char.ConvertFromUtf32(0xE580),
                        IsEnabled = true,
                        Command = new WpfCommandParams((uint)ItemStateFlags.NotCalculated, 0, ApplicationCommands.UILayerCommands.CMUN_TREE_HEADER)
                    });
                }
                // ModelDataLoaded is tested last, so its icon ends the list whenever it is set.
                if ((flags & ItemStateFlags.ModelDataLoaded) == ItemStateFlags.ModelDataLoaded)
                {
                    icons.Add(new FontButtonModel()
                    {
                        Header = Localization.Provider.Utils.LocText(Properties.Resources.State_ModelDataLoaded, "Braverio"),
                        IconSymbol = Char.ConvertFromUtf32(0xEDBE),
                        IsEnabled = true,
                        Command = new WpfCommandParams((uint)ItemStateFlags.ModelDataLoaded, 0, ApplicationCommands.UILayerCommands.CMUN_TREE_HEADER)
                    });
                }
            }

            // The list is empty when no tested flag is set, as for ItemStateFlags.None. Bits that
            // no block tests are dropped here, so ConvertBack(Convert(x)) can return fewer bits
            // than x.
            return icons;
        }

        /// <summary>
        /// Rebuilds the flags by ORing each button's command WParam, starting from None; null input
        /// or input that is not IEnumerable&lt;FontButtonModel&gt; returns None. Duplicate buttons
        /// do no harm because OR is idempotent; each button must have a non-null Command.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            ItemStateFlags flags = ItemStateFlags.None;
            var iconCollection = value as IEnumerable<FontButtonModel>;
            if (iconCollection != null)
            {
                foreach (var icon in iconCollection)
                {
                    flags |= (ItemStateFlags)icon.Command.WParam;
                }
            }
            return flags;
        }
    }
}
