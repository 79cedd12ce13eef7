/*
 * A context panel button that cycles through a list of commands, one per state. Its description
 * holds the command ids. SetNextState advances an index that wraps back to the start and loads the
 * command at that index, updating the command parameters, header, tooltip, glyph and font. The
 * constructor calls it once, so a new model shows the first command. Unlike the base rule, its
 * visibility does not depend on IsEnabled.
 */
using System;
using System.Windows;
using System.Windows.Media;
using GuiElements.Commands;
using GuiElements.Common;
using GuiElements.Utils;
using GuiResources;
using GuiUtils.Test;

namespace GuiElements.ContextPanel
{
    public class ContextPanelComboStateButtonModel : ContextPanelItemModel, ITestHintable
    {
        private string _header;
        private string _iconSymbol;
        private FontFamily _iconFont = (FontFamily)Application.Current.Resources["GlyphDefaultFont"];
        /// <summary>
        /// This is -1 before the first state, so the constructor's first SetNextState lands on
        /// index 0.
        /// </summary>
        private int _currentCommandIndex = -1;

        public ContextPanelComboStateButtonModel(ContextPanelComboStateButtonDescription description)
        {
            if (description != null)
            {
                // Without a description, the model has no command, header or icon.
                ItemDescription = description;
                SetNextState();
            }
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
                if (AppFontsFamilyUtil.IsValidFontFamilyPath(_iconFont))
                    return _iconFont;
                return new FontFamily();
            }
            set
            {
                if (value != null && !value.Equals(_iconFont) && !string.IsNullOrEmpty(value.Source))
                {
                    _iconFont = value;
                    NotifyPropertyChanged("IconFont");
                }
            }
        }
        public override bool IsVisible
        {
            get
            {
                // Depends only on Visibility, so a disabled button still counts as visible.
                return Visibility == Visibility.Visible;
            }
        }

        public void SetNextState()
        {
            var description = ItemDescription as ContextPanelComboStateButtonDescription;
            if (description != null)
            {
                _currentCommandIndex++;
                // Wraps around: with three items the index runs 0, 1, 2, 0.
                if (_currentCommandIndex >= description.Items.Count)
                {
                    _currentCommandIndex = 0;
                }
                var commandId = description.Items[_currentCommandIndex];
                var command = ResourcesManager.ResourcesData.GetCommand(commandId);
                // A missing or unavailable command still advances the index, but leaves the
                // previous header, icon and command in place.
                if (command != null && command.IsAvailable)
                {
                    if (command.AppId == "Braverio")
                    {
                        Command = new WmCommandParams(command.RealCommandId);
                    }
                    else
                    {
                        Command = new AppCommandParams(command.RealCommandId, command.AppId);
                    }
                    Header = Localization.Provider.Utils.LocText(command.Header, command.AppId);
                    // The tooltip is always localized against "Braverio", while the header uses the
                    // command's own AppId.
                    ToolTipDefinition = new Common.ToolTipDefinition(Localization.Provider.Utils.LocText(command.Header, "Braverio"));
                    IconSymbol = command.IconSymbol;
                    // Only a command from another application with its own font and glyph swaps
                    // the font. Otherwise the last font set stays, even if it came from an earlier
                    // state.
                    if (command.AppId != "Braverio" && !string.IsNullOrEmpty(command.IconFont) && !string.IsNullOrEmpty(command.IconSymbol))
                    {
                        IconFont = AppFontsFamilyUtil.CreateMonochrome(command);
                    }
                }
            }
        }

        public string GetHint()
        {
            return Header;
        }
    }
}
