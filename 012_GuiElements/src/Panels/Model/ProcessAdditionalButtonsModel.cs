/*
 * Holds the state of two extra process buttons, create and stop: their visibility flags, the
 * commands they send and the create button's icon. Every setter notifies even when the value is
 * unchanged, and IsAnyButtonVisible is derived from the two flags.
 */
using GuiElements.Common.Models;
using GuiElements.Commands;

namespace GuiElements.Panels.Model
{
    public sealed class ProcessAdditionalButtonsModel : BaseModel
    {
        private bool _createButtonVisibility;
        private bool _stopButtonVisibility;
        private CommandParams _createButtonCommand;
        private CommandParams _stopButtonCommand;
        private ProcPanelButtons _createButtonIcon;

        public ProcessAdditionalButtonsModel(int contextId)
        {
            // Both buttons start hidden; the create button starts with the check icon, and each
            // button starts with its own main-window command.
            ContextId = contextId;
            CreateButtonIcon = ProcPanelButtons.checkIcon;
            CreateButtonCommand = new WmCommandParams(MainWindowCommands.CREATE_BUTTON);
            StopButtonCommand = new WmCommandParams(MainWindowCommands.STOP_BUTTON);
        }

        public bool CreateButtonVisibility
        {
            get => _createButtonVisibility;
            set
            {
                _createButtonVisibility = value;
                NotifyPropertyChanged(nameof(CreateButtonVisibility));
            }
        }

        public bool StopButtonVisibility
        {
            get => _stopButtonVisibility;
            set
            {
                _stopButtonVisibility = value;
                NotifyPropertyChanged(nameof(StopButtonVisibility));
            }
        }

        public CommandParams CreateButtonCommand
        {
            get => _createButtonCommand;
            set
            {
                _createButtonCommand = value;
                NotifyPropertyChanged(nameof(CreateButtonCommand));
            }
        }

        public CommandParams StopButtonCommand
        {
            get => _stopButtonCommand;
            set
            {
                _stopButtonCommand = value;
                NotifyPropertyChanged(nameof(StopButtonCommand));
            }
        }

        public ProcPanelButtons CreateButtonIcon
        {
            get => _createButtonIcon;
            set
            {
                _createButtonIcon = value;
                NotifyPropertyChanged(nameof(CreateButtonIcon));
            }
        }

        /// <summary>
        /// Computed only, so a listener must re-read it whenever a visibility flag changes, as
        /// PanelToolBarModel does on every PropertyChanged of this model.
        /// </summary>
        public bool IsAnyButtonVisible => CreateButtonVisibility || StopButtonVisibility;

        public void SetStopButton()
        {
            StopButtonVisibility = true;
        }

        public void SetEscapeButton()
        {
            // Shows the stop button and swaps its command to ESCAPE_BUTTON. The button keeps
            // sending the escape command until StopButtonCommand is assigned again; SetStopButton
            // alone does not restore it.
            StopButtonVisibility = true;
            StopButtonCommand = new WmCommandParams(MainWindowCommands.ESCAPE_BUTTON);
        }
    }
}
