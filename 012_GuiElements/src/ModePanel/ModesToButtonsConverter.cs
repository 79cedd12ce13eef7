/*
 * Turns a sequence of ModeButtonDescription items into the colored font-button models shown for
 * the active document modes. Each description is compared with a fixed set of command ids, and a
 * match adds an enabled, checked button with a fixed glyph and one of four colors. A description
 * that carries its own IconSymbol adds a button drawn with its own glyph and font. The colors are
 * read from application resources once, by the static constructor, and shared by every instance;
 * buttons keep the input's order, and conversion runs one way only.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

using GuiElements.ApplicationModels;
using GuiElements.Commands;
using GuiElements.Common.Models;
using GuiElements.Common.Models.Buttons;

namespace GuiElements.ModePanel
{
    [ValueConversion(typeof(DocumentModeEnum), typeof(IEnumerable<FontButtonModel>))]
    internal class ModesToButtonsConverter : IValueConverter
    {
        /// <summary>
        /// The colors are read once, on first use of the type, so Application.Current and its
        /// resources must exist by then, and a resource changed later is not seen here.
        /// </summary>
        static ModesToButtonsConverter()
        {
            FindResources();
        }

        /// <summary>
        /// The result is a new List&lt;FontButtonModel&gt; on every call; a null value or one of
        /// another type gives an empty list rather than null, so a bound items control shows no
        /// buttons.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var modes = value as IEnumerable<ModeButtonDescription>;

            var buttons = new List<FontButtonModel>();
            if (modes == null)
            {
                return buttons;
            }

            #region Режимы
            // The checks are separate if statements rather than else-if, so each one runs for
            // every description; the fixed ids are all distinct, so at most one fixed check
            // matches.
            foreach (var mode in modes)
            {
                // Sketch is the only mode whose glyph depends on State and the only one drawn with
                // the sketch color.
                if (mode.Command == (long)Buttons.Sketch) // ЭСКИЗ
                {
                    var fontButton = new ColorFontButtonModel
                    {
                        ModeBrush = new SolidColorBrush(_displaysDocumentModeSketchColor),
                        IsEnabled = true,
                        IsChecked = true,
                        Command = new WmCommandParams((uint)mode.Command)
                    };
                    // Any State other than the three sketch states listed falls to the default
                    // glyph.
                    switch (mode.State)
                    {
                        case DocumentModeStateIconEnum.SketchDefined:
                            fontButton.IconSymbol = char.ConvertFromUtf32(0xEEA1);
                            break;
                        case DocumentModeStateIconEnum.SketchNotFullyDefined:
                            fontButton.IconSymbol = char.ConvertFromUtf32(0xEEA2);
                            break;
                        case DocumentModeStateIconEnum.SketchRedefned:
                            fontButton.IconSymbol = char.ConvertFromUtf32(0xEEA3);
                            break;
                        default:
                            fontButton.IconSymbol = char.ConvertFromUtf32(0xE89C);
                            break;
                    }
                    buttons.Add(fontButton);
                }

                // Distribute, Unfold and the ids 10882 and 10709 share the function-limit color;
                // each button gets its own new brush, and its command is built from the
                // description's own id.
                if (mode.Command == (long)Buttons.Distribute)
                {
                    buttons.Add(new ColorFontButtonModel
                    {
                        IconSymbol = char.ConvertFromUtf32(0xeb1c),
                        ModeBrush = new SolidColorBrush(_displaysDocumentModeFuncLimitColor),
                        IsEnabled = true,
                        IsChecked = true,
                        Command = new WmCommandParams((uint)mode.Command)
                    });
                }

                // EditInPlace, like most modes below, uses the doc-in-doc color.
                if (mode.Command == (long)Buttons.EditInPlace) // Редактирование на месте
                {
                    buttons.Add(new ColorFontButtonModel
                    {
                        IconSymbol = char.ConvertFromUtf32(0xe91f),
                        ModeBrush = new SolidColorBrush(_displaysDocumentModeDocInDocColor),
                        IsEnabled = true,
                        IsChecked = true,
                        Command = new WmCommandParams((uint)mode.Command)
                    });
                }

                if (mode.Command == (long)Buttons.Unfold) // Развертка листового тела
                {
                    buttons.Add(new ColorFontButtonModel
                    {
                        IconSymbol = char.ConvertFromUtf32(0xe36d),
                        ModeBrush = new SolidColorBrush(_displaysDocumentModeFuncLimitColor),
                        IsEnabled = true,
                        IsChecked = true,
                        Command = new WmCommandParams((uint)mode.Command)
                    });
                }

                // EditMacro follows the same pattern: a fixed glyph, the doc-in-doc color and the
                // description's own command id.
                if (mode.Command == (long)Buttons.EditMacro)
                {
                    buttons.Add(new ColorFontButtonModel
                    {
                        IconSymbol = char.ConvertFromUtf32(0xe465),
                        ModeBrush = new SolidColorBrush(_displaysDocumentModeDocInDocColor),
                        IsEnabled = true,
                        IsChecked = true,
                        Command = new WmCommandParams((uint)mode.Command)
                    });
                }

                // FrgClose uses the doc-in-doc color.
                if (mode.Command == (long)Buttons.FrgClose)
                {
                    buttons.Add(new ColorFontButtonModel
                    {
                        IconSymbol = char.ConvertFromUtf32(0xebb9),
                        ModeBrush = new SolidColorBrush(_displaysDocumentModeDocInDocColor),
                        IsEnabled = true,
                        IsChecked = true,
                        Command = new WmCommandParams((uint)mode.Command)
                    });
                }

                // EditSpc and TechDemands have neighbouring ids but distinct glyphs and share the
                // doc-in-doc color.
                if (mode.Command == (long)Buttons.EditSpc) // Спецификация
                {
                    buttons.Add(new ColorFontButtonModel
                    {
                        IconSymbol = char.ConvertFromUtf32(0xe4ed),
                        ModeBrush = new SolidColorBrush(_displaysDocumentModeDocInDocColor),
                        IsEnabled = true,
                        IsChecked = true,
                        Command = new WmCommandParams((uint)mode.Command)
                    });
                }

                if (mode.Command == (long)Buttons.TechDemands)
                {
                    buttons.Add(new ColorFontButtonModel
                    {
                        IconSymbol = char.ConvertFromUtf32(0xeb42),
                        ModeBrush = new SolidColorBrush(_displaysDocumentModeDocInDocColor),
                        IsEnabled = true,
                        IsChecked = true,
                        Command = new WmCommandParams((uint)mode.Command)
                    });
                }

                // Preview and EditStamp both use the doc-in-doc color.
                if (mode.Command == (long)Buttons.Preview) //  ПРЕДВАРАЕТЛЬНО
                {
                    buttons.Add(new ColorFontButtonModel
                    {
                        IconSymbol = char.ConvertFromUtf32(0xeb44),
                        ModeBrush = new SolidColorBrush(_displaysDocumentModeDocInDocColor),
                        IsEnabled = true,
                        IsChecked = true,
                        Command = new WmCommandParams((uint)mode.Command)
                    });
                }

                if (mode.Command == (long)Buttons.EditStamp) //  ШТАМП
                {
                    buttons.Add(new ColorFontButtonModel
                    {
                        IconSymbol = char.ConvertFromUtf32(0xeb41),
                        ModeBrush = new SolidColorBrush(_displaysDocumentModeDocInDocColor),
                        IsEnabled = true,
                        IsChecked = true,
                        Command = new WmCommandParams((uint)mode.Command)
                    });
                }

                // 10882 is the value of Buttons.LoadToleranceType.
                if (mode.Command == 10882)
                {
                    buttons.Add(new ColorFontButtonModel
                    {
                        IconSymbol = char.ConvertFromUtf32(0xe892),
                        ModeBrush = new SolidColorBrush(_displaysDocumentModeFuncLimitColor),
                        IsEnabled = true,
                        IsChecked = true,
                        Command = new WmCommandParams((uint)mode.Command)
                    });
                }

                // 10709 is the value of Buttons.Binding.
                if (mode.Command == 10709) // Связка
                {
                    buttons.Add(new ColorFontButtonModel
                    {
                        IconSymbol = char.ConvertFromUtf32(0xe1ef),
                        ModeBrush = new SolidColorBrush(_displaysDocumentModeFuncLimitColor),
                        IsEnabled = true,
                        IsChecked = true,
                        Command = new WmCommandParams((uint)mode.Command)
                    });
                }

                // 15047 is the value of Buttons.SlaveReport.
                if (mode.Command == 15047) // SlaveReport, 0x3AC7
                {
                    buttons.Add(new ColorFontButtonModel
                    {
                        IconSymbol = char.ConvertFromUtf32(0xeb43),
                        ModeBrush = new SolidColorBrush(_displaysDocumentModeDocInDocColor),
                        IsEnabled = true,
                        IsChecked = true,
                        Command = new WmCommandParams((uint)mode.Command)
                    });
                }

                // 15068 is the value of Buttons.CancelFilter.
                if (mode.Command == 15068) // Выйти из фильтра по Запросу
                {
                    buttons.Add(new ColorFontButtonModel
                    {
                        IconSymbol = char.ConvertFromUtf32(0xebba),
                        ModeBrush = new SolidColorBrush(_displaysDocumentModeDocInDocColor),
                        IsEnabled = true,
                        IsChecked = true,
                        Command = new WmCommandParams((uint)mode.Command)
                    });
                }

                // 10347 is the value of Buttons.Insulation, and this is the only mode drawn with
                // the no-limits color.
                if (mode.Command == 10347) // Изоляция
                {
                    buttons.Add(new ColorFontButtonModel
                    {
                        IconSymbol = char.ConvertFromUtf32(0xedda),
                        ModeBrush = new SolidColorBrush(_displaysDocumentModeNoFuncLimitColor),
                        IsEnabled = true,
                        IsChecked = true,
                        Command = new WmCommandParams((uint)mode.Command)
                    });
                }

                // 62387 is the value of Buttons.Deformation.
                if (mode.Command == 62387) // ДополнениеДеформации
                {
                    buttons.Add(new ColorFontButtonModel
                    {
                        IconSymbol = char.ConvertFromUtf32(0xef53),
                        ModeBrush = new SolidColorBrush(_displaysDocumentModeDocInDocColor),
                        IsEnabled = true,
                        IsChecked = true,
                        Command = new WmCommandParams((uint)mode.Command)
                    });
                }

                // 62385 is the value of Buttons.SlaveEditComponent.
                if (mode.Command == 62385) // SlaveEditComponent
                {
                    buttons.Add(new ColorFontButtonModel
                    {
                        IconSymbol = char.ConvertFromUtf32(0xe5a3),
                        ModeBrush = new SolidColorBrush(_displaysDocumentModeDocInDocColor),
                        IsEnabled = true,
                        IsChecked = true,
                        Command = new WmCommandParams((uint)mode.Command)
                    });
                }
                
                // This check runs whatever the command id, so a description matched above that
                // also carries an IconSymbol adds two buttons. Example: id 5751 with an IconSymbol
                // gives the fixed TechDemands button followed by a custom one.
                if (!string.IsNullOrEmpty(mode.IconSymbol))
                {

                    // Only this button takes the description's IconFont and BraverioEventHandler;
                    // the fixed buttons above set neither.
                    buttons.Add(new ColorFontButtonModel
                    {
                        IconSymbol = mode.IconSymbol,
                        IconFont = mode.IconFont,
                        ModeBrush = new SolidColorBrush(_displaysDocumentModeDocInDocColor),
                        IsEnabled = true,
                        IsChecked = true,
                        Command = new WmCommandParams((uint)mode.Command) { BraverioEventHandler = mode.BraverioEventHandler }
                    });
                }
            } 
            #endregion
            
            return buttons;
        }

        /// <summary>
        /// Conversion is one way; nothing is converted back.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }


        /// <summary>
        /// TryFindResource returns null for a missing key, and the unboxing cast to Color then
        /// throws, so each of the four keys must resolve to a Color.
        /// </summary>
        private static void FindResources()
        {
            _displaysDocumentModeNoFuncLimitColor = (Color)Application.Current.TryFindResource("DocModeNoLimitsColor");
            _displaysDocumentModeFuncLimitColor = (Color)Application.Current.TryFindResource("DisplaysDocumentModeFuncLimitColor");
            _displaysDocumentModeDocInDocColor = (Color)Application.Current.TryFindResource("DisplaysDocumentModeDocInDocColor");
            _displaysDocumentModeSketchColor = (Color)Application.Current.TryFindResource("DisplaysDocumentModeSketchColor");
        }



        /// <summary>
        /// Command ids compared against ModeButtonDescription.Command after casting to long; the
        /// later checks in Convert use the same numbers written as literals.
        /// </summary>
        private enum Buttons
        {
            Sketch = 8965,
            Unfold = 10794,
            Distribute = 10372,
            EditInPlace = 10350,
            EditMacro = 7177,
            TechDemands = 5751,
            EditSpc = 5753,
            Preview = 58112,
            EditStamp = 7987,
            FrgClose = 9439,
            Insulation = 10347,
            LoadToleranceType = 10882,
            Binding = 10709,
            SlaveReport = 15047,
            CancelFilter = 15068,
            Deformation = 62387,
            SlaveEditComponent = 62385
        }
        
        /// <summary>
        /// Filled once by FindResources and shared by all instances; a new SolidColorBrush is built
        /// from them for each button.
        /// </summary>
        private static Color _displaysDocumentModeNoFuncLimitColor;
        private static Color _displaysDocumentModeFuncLimitColor;
        private static Color _displaysDocumentModeDocInDocColor;
        private static Color _displaysDocumentModeSketchColor;
    }
}
