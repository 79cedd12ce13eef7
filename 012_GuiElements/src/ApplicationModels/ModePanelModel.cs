/*
 * Keeps the list of mode buttons shown in a panel and the single document mode that panel
 * displays, raising property-change notifications through BaseModel whenever either changes.
 * Buttons are added, removed and given an icon state by command number. Document modes build up as
 * flags through SetDocumentModes and are removed through ClearDocumentModes. After either call,
 * one displayed mode is picked by a fixed priority and written to DisplaysDocumentMode. Its setter
 * notifies only on a real change, so ForceUpdateDisplaysMode notifies regardless.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using GuiElements.Common.Models;
using GuiElements.ModePanel;

namespace GuiElements.ApplicationModels
{
    public class ModePanelModel : BaseModel
    {
        /// <summary>
        /// Wraps the private list itself, so callers see later additions and removals in place.
        /// </summary>
        public IEnumerable<ModeButtonDescription> Modes => _modeButtons;

        private List<ModeButtonDescription> _modeButtons = new List<ModeButtonDescription>();
        /// <summary>
        /// The set of all currently active document mode flags, starting as NoFuncLimit and changed
        /// only by SetDocumentModes and ClearDocumentModes.
        /// </summary>
        private DocumentModeEnum _currentModes = DocumentModeEnum.NoFuncLimit;
        private DisplaysDocumentModeEnum _displaysDocumentMode;
        public DisplaysDocumentModeEnum DisplaysDocumentMode
        {
            get => _displaysDocumentMode;
            set
            {
                // Notifies only on a real change, so assigning the same mode again raises nothing.
                if (value != _displaysDocumentMode)
                {
                    _displaysDocumentMode = value;
                    NotifyPropertyChanged(nameof(DisplaysDocumentMode));
                }
            }
        }

        public ModePanelModel()
        {

        }

        public void AddModeButton(int command)
        {
            // The description is built from the command alone, and Contains decides duplicates by
            // ModeButtonDescription equality; a match leaves the list and notifications untouched.
            var button = new ModeButtonDescription(command);
            if (!_modeButtons.Contains(button))
            {
                _modeButtons.Add(button);
                NotifyPropertyChanged(nameof(Modes));
            }
        }
        public void AddModeButton(int command, string icon, FontFamily font, System.IntPtr handler)
        {
            // Same duplicate rule as the overload above; the icon, font and handler are applied
            // only to a newly added button, never to an existing match.
            var button = new ModeButtonDescription(command) { IconSymbol = icon, IconFont = font, BraverioEventHandler = handler };
            if (!_modeButtons.Contains(button))
            {
                _modeButtons.Add(button);
                NotifyPropertyChanged(nameof(Modes));
            }
        }

        /// <summary> Удаляет оболочку со списка </summary>
        public void RemoveModeButton(int command)
        {
            // Removal matches by ModeButtonDescription equality rather than by reference to a
            // stored item.
            var button = new ModeButtonDescription(command);
            if (_modeButtons.Contains(button))
            {
                _modeButtons.Remove(button);
                NotifyPropertyChanged(nameof(Modes));
            }
        }

        public void SetModeState(int command, DocumentModeStateIconEnum state)
        {
            // Only the first button whose Command equals the argument is updated, and an unknown
            // command is ignored without error.
            var mode = _modeButtons.FirstOrDefault(n => n.Command == command);
            if (mode != null)
            {
                mode.State = state;
                // Changing an item leaves the list itself unchanged, so Modes is raised explicitly
                // to make bound views re-read the buttons.
                NotifyPropertyChanged(nameof(Modes));
            }
        }

        public void SetDocumentModes(DocumentModeEnum modes)
        {
            // Flags are OR-ed into the existing set, so earlier modes stay active until cleared.
            _currentModes |= modes;
            // Checks run in fixed priority: Demo, Sketch, DocInDoc, DocTemplate, FuncLimit, then
            // Trial, and the first flag present wins. For example, with Trial and Sketch both set,
            // the panel shows Sketch.
            if ((_currentModes & DocumentModeEnum.Demo) == DocumentModeEnum.Demo)
            {
                DisplaysDocumentMode = DisplaysDocumentModeEnum.Demo;
                return;
            }

            if ((_currentModes & DocumentModeEnum.Sketch) == DocumentModeEnum.Sketch)
            {
                DisplaysDocumentMode = DisplaysDocumentModeEnum.Sketch;
                return;
            }

            if ((_currentModes & DocumentModeEnum.DocInDoc) == DocumentModeEnum.DocInDoc)
            {
                DisplaysDocumentMode = DisplaysDocumentModeEnum.DocInDoc;
                return;
            }

            if ((_currentModes & DocumentModeEnum.DocTemplate) == DocumentModeEnum.DocTemplate)
            {
                DisplaysDocumentMode = DisplaysDocumentModeEnum.DocTemplate;
                return;
            }

            if ((_currentModes & DocumentModeEnum.FuncLimit) == DocumentModeEnum.FuncLimit)
            {
                DisplaysDocumentMode = DisplaysDocumentModeEnum.FuncLimit;
                return;
            }

            if ((_currentModes & DocumentModeEnum.Trial) == DocumentModeEnum.Trial)
            {
                DisplaysDocumentMode = DisplaysDocumentModeEnum.Trial;
                return;
            }
            // Reached only when none of the six checked flags is set.
            DisplaysDocumentMode = DisplaysDocumentModeEnum.NoFuncLimit;

            return;
        }

        public void ClearDocumentModes(DocumentModeEnum modes)
        {
            // Removes just the given flags, then the same priority chain as in SetDocumentModes
            // picks the displayed mode from what remains.
            _currentModes &= ~modes;
            if((_currentModes & DocumentModeEnum.Demo) == DocumentModeEnum.Demo)
            {
                DisplaysDocumentMode = DisplaysDocumentModeEnum.Demo;
                return;
            }

            if((_currentModes & DocumentModeEnum.Sketch) == DocumentModeEnum.Sketch)
            {
                DisplaysDocumentMode = DisplaysDocumentModeEnum.Sketch;
                return;
            }

            if((_currentModes & DocumentModeEnum.DocInDoc) == DocumentModeEnum.DocInDoc)
            {
                DisplaysDocumentMode = DisplaysDocumentModeEnum.DocInDoc;
                return;
            }

            if((_currentModes & DocumentModeEnum.DocTemplate) == DocumentModeEnum.DocTemplate)
            {
                DisplaysDocumentMode = DisplaysDocumentModeEnum.DocTemplate;
                return;
            }

            if((_currentModes & DocumentModeEnum.FuncLimit) == DocumentModeEnum.FuncLimit)
            {
                DisplaysDocumentMode = DisplaysDocumentModeEnum.FuncLimit;
                return;
            }

            if((_currentModes & DocumentModeEnum.Trial) == DocumentModeEnum.Trial)
            {
                DisplaysDocumentMode = DisplaysDocumentModeEnum.Trial;
                return;
            }

            DisplaysDocumentMode = DisplaysDocumentModeEnum.NoFuncLimit;
        }

        public void ForceUpdateDisplaysMode()
        {
            // Raises the change even when the value is unchanged, which the setter's equality
            // check would otherwise suppress.
            NotifyPropertyChanged(nameof(DisplaysDocumentMode));
        }
    }
}
