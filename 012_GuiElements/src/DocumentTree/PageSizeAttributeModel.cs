/*
 * Builds a page-size selector from seven icon-decorated menu items whose commands carry WParam 1
 * to 7; the first six share the sheet-format tooltip and the seventh uses the other-format
 * tooltip. As an IDraftAttribute it identifies itself as the PageSize attribute and reports the
 * active item's WParam as its value, so the order of the Add calls fixes which number each entry
 * yields.
 */
using GuiElements.Common;
using GuiElements.Common.Models;
using GuiElements.Commands;
using GuiElements.ApplicationModels;
using char_conv = System.Char;
using GuiElements.Localization.Provider;
using GuiElements.Properties;

namespace GuiElements.DocumentTree
{
    public class PageSizeAttributeModel : ModeSelectorModel, IDraftAttribute
    {
        public PageSizeAttributeModel()
            : base()
        {
            // Item order fixes the reported number: the nth item added carries WParam n, so
            // choosing the third entry makes Value return 3.
            Add(new MenuItem
                    { IconSymbol = char_conv.ConvertFromUtf32(0xe83b)
                    , CheckStyle = MenuItemStyleEnum.IconDecorated
                    , Command = new WpfCommandParams (1, 0)
                    , ToolTipDefinition = new ToolTipDefinition(Localization.Provider.Utils.LocText(Resources.String_SheetFormat, "Braverio"))
                    } );
            Add(new MenuItem
                    { IconSymbol = char_conv.ConvertFromUtf32(0xe83c)
                    , CheckStyle = MenuItemStyleEnum.IconDecorated
                    , Command = new WpfCommandParams(2, 0)
                    , ToolTipDefinition = new ToolTipDefinition(Localization.Provider.Utils.LocText(Resources.String_SheetFormat, "Braverio"))
                    } ) ;
            Add(new MenuItem
                    { IconSymbol = char_conv.ConvertFromUtf32(0xe83d)
                    , CheckStyle = MenuItemStyleEnum.IconDecorated
                    , Command = new WpfCommandParams(3, 0)
                    , ToolTipDefinition = new ToolTipDefinition(Localization.Provider.Utils.LocText(Resources.String_SheetFormat, "Braverio"))
                    } );
            Add(new MenuItem
                    { IconSymbol = char_conv.ConvertFromUtf32(0xe83e)
                    , CheckStyle = MenuItemStyleEnum.IconDecorated
                    , Command = new WpfCommandParams(4, 0)
                    , ToolTipDefinition = new ToolTipDefinition(Localization.Provider.Utils.LocText(Resources.String_SheetFormat, "Braverio"))
                    } );
            Add(new MenuItem
                    { IconSymbol = char_conv.ConvertFromUtf32(0xe83f)
                    , CheckStyle = MenuItemStyleEnum.IconDecorated
                    , Command = new WpfCommandParams(5, 0)
                    , ToolTipDefinition = new ToolTipDefinition(Localization.Provider.Utils.LocText(Resources.String_SheetFormat, "Braverio"))
                    } );
            Add(new MenuItem
                    { IconSymbol = char_conv.ConvertFromUtf32(0xe840)
                    , CheckStyle = MenuItemStyleEnum.IconDecorated
                    , Command = new WpfCommandParams(6, 0)
                    , ToolTipDefinition = new ToolTipDefinition(Localization.Provider.Utils.LocText(Resources.String_SheetFormat, "Braverio"))
                    } );
            // The last entry differs only in its tooltip text, String_AnotherFormat, and reports
            // 7.
            Add(new MenuItem
                    { IconSymbol = char_conv.ConvertFromUtf32(0xf6c9)
                    , CheckStyle = MenuItemStyleEnum.IconDecorated
                    , Command = new WpfCommandParams(7, 0)
                    , ToolTipDefinition = new ToolTipDefinition(Localization.Provider.Utils.LocText(Resources.String_AnotherFormat, "Braverio"))
                    } );
        }

        /// <summary>
        /// Overrides the base to return false for this selector in every case.
        /// </summary>
        internal override bool RotateEnumValue()
        {
            return false;
        }

        public DraftAttributesEnum Attribute
        {
            get { return DraftAttributesEnum.PageSize; }
        }

        /// <summary>
        /// Reads the WParam of the active item's command; with the items added above it lies
        /// between 1 and 7, for example 5 when the fifth entry is active.
        /// </summary>
        public object Value
        {
            get
            {
                return this.ActiveItem.Command.WParam;
            }
        }
    }
}
