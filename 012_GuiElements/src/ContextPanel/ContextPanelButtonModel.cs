/*
 * A view model for one command button in the context panel. CreateFromDescription looks up the
 * command for a description id. When that command exists and is available, it builds a model with
 * a localized header, icon glyph, tooltip and command parameters; otherwise it returns null. A
 * command without a glyph gets a one- or two-letter icon made from the header's words, drawn in
 * the AutoIconFont resource. The search methods match a query against the header or description in
 * the current dictionary culture, ignoring case and nonspacing marks, and Uid and GetHint expose
 * identifiers for test tooling.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using GuiElements.Commands;
using GuiElements.Common;
using GuiElements.Localization.Provider;
using GuiElements.Utils;
using GuiResources;
using GuiUtils.Test;

namespace GuiElements.ContextPanel
{
    public class ContextPanelButtonModel : ContextPanelItemModel, ITestHintable
    {
        private string _header;
        private string _iconSymbol;
        /// <summary>
        /// Starts as the GlyphDefaultFont application resource, so Application.Current must exist
        /// when a model is built.
        /// </summary>
        private FontFamily _iconFont = (FontFamily)Application.Current.Resources["GlyphDefaultFont"];
        private string _selection = string.Empty;

        /// <summary>
        /// Command starts as a plain CommandParams, and CreateFromDescription replaces it with a
        /// command-specific type.
        /// </summary>
        public ContextPanelButtonModel(GuiResources.ContextPanelItemDescription itemDescription)
        {
            Command = new CommandParams();
            ItemDescription = itemDescription;
        }

        public string Header
        {
            get { return _header; }

            set
            {
                if (_header != value)
                {
                    _header = value;
                    NotifyPropertyChanged("Header");
                }
            }
        }

        public string Description
        {
            // Read from DescReader on every access, using the description's id; with no
            // description, a null id is passed.
            get { return DescReader.Instance.GetDescription(ItemDescription?.Id); }
        }

        public string IconSymbol
        {
            get { return _iconSymbol; }

            set
            {
                if (value == _iconSymbol)
                    return;

                _iconSymbol = value;
                NotifyPropertyChanged("IconSymbol");
            }
        }

        public FontFamily IconFont
        {
            get
            {
                // Falls back to a new default FontFamily when the stored font's path fails the
                // validity check, so bindings always receive a font object.
                if (AppFontsFamilyUtil.IsValidFontFamilyPath(_iconFont))
                    return _iconFont;
                return new FontFamily();
            }
            set
            {
                // Null fonts, fonts without a Source and fonts equal to the current one are all
                // ignored, and the previous font stays in place.
                if (value != null && !value.Equals(_iconFont) && !string.IsNullOrEmpty(value.Source))
                {
                    _iconFont = value;
                    NotifyPropertyChanged("IconFont");
                }
            }
        }

        public string Selection
        {
            get { return _selection; }

            set
            {
                if (_selection != value)
                {
                    _selection = value;
                    NotifyPropertyChanged("Selection");
                }
            }
        }

        public string Uid
        {
            // Built from Command.ToString(), so the Uid changes whenever Command is replaced.
            get { return "|ContextPanelCommand" + Command.ToString() + "|"; }
        }

        public bool HeaderSearchQuery(string searchQuery)
        {
            CompareInfo compare = DictionaryProvider.Instance.CurrentCultureInfo.CompareInfo;
            // This is a culture-aware substring test. With IgnoreCase and IgnoreNonSpace, the
            // query "cafe" matches a header that contains "Café".
            return compare.IndexOf(Header, searchQuery, CompareOptions.IgnoreCase | CompareOptions.IgnoreNonSpace) >= 0;
        }

        public bool DescrSearchQuery(string searchQuery)
        {
            string description = Description;
            // An empty or missing description never matches, so the culture comparison only runs
            // on real text.
            if (string.IsNullOrEmpty(description))
                return false;

            CompareInfo compare = DictionaryProvider.Instance.CurrentCultureInfo.CompareInfo;
            return compare.IndexOf(description, searchQuery, CompareOptions.IgnoreCase | CompareOptions.IgnoreNonSpace) >= 0;
        }

        public static ContextPanelButtonModel CreateFromDescription(
            GuiResources.ContextPanelItemDescription description
            )
        {
            ContextPanelButtonModel result = null;
            // A null description passes a null id to the lookup. A missing or unavailable command
            // makes the method return null.
            var command = ResourcesManager.ResourcesData.GetCommand(description?.Id);
            if (command != null && command.IsAvailable)
            {
                // The header is localized under the command's own AppId, while the tooltip text is
                // localized under the fixed AppId literal and is given the command id.
                result = new ContextPanelButtonModel(description)
                {
                    Header = Localization.Provider.Utils.LocText(command.Header, command.AppId),
                    IconSymbol = command.IconSymbol,
                    ToolTipDefinition = new Common.ToolTipDefinition(Localization.Provider.Utils.LocText(command.Header, "Braverio"), String.Empty, command.Id)
                };
                if (string.IsNullOrEmpty(command.IconSymbol) && !string.IsNullOrEmpty(command.Header))
                {
                    // Splits the localized header, while the check above tests the raw one. Empty
                    // words from leading or repeated spaces are skipped.
                    var splittedHeader = result.Header.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    // One word, such as "Rotate", gives the icon "R". Two or more words, such as
                    // "move copy", give the first letter of the first word plus the upper-cased
                    // first letter of the second, "mC". A header with no words keeps the empty
                    // glyph.
                    if (splittedHeader.Length == 1)
                    {
                        result.IconSymbol = splittedHeader[0].Substring(0, 1);
                        result.IconFont = (FontFamily)Application.Current.Resources["AutoIconFont"];
                    }
                    if (splittedHeader.Length > 1)
                    {
                        result.IconSymbol = splittedHeader[0].Substring(0, 1);
                        result.IconSymbol += splittedHeader[1].Substring(0, 1).ToUpper();
                        result.IconFont = (FontFamily)Application.Current.Resources["AutoIconFont"];
                    }
                }

                // A command from another application that brings its own font and glyph gets a
                // monochrome font built from the command, replacing the default font.
                if (command.AppId != "Braverio" && !string.IsNullOrEmpty(command.IconFont) && !string.IsNullOrEmpty(command.IconSymbol))
                {
                    result.IconFont = AppFontsFamilyUtil.CreateMonochrome(command);
                }

                // Commands with the fixed AppId literal become WmCommandParams; all others carry
                // their AppId in AppCommandParams.
                if (command.AppId == "Braverio")
                {
                    result.Command = new WmCommandParams(command.RealCommandId);
                }
                else
                {
                    result.Command = new AppCommandParams(command.RealCommandId, command.AppId);
                }
            }

            return result;
        }

        public string GetHint()
        {
            return Header;
        }
    }
}
