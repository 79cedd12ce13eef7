/*
 * Model of a panel toolbar. It holds an ordered list of button models and an optional
 * ProcessAdditionalButtonsModel with create and stop buttons. Its own Visibility is Visible only
 * while there is at least one button or a shown additional button. Buttons can be filled from a
 * command group in the resource data, each command becoming a check-type font button that sends
 * its real command id. The toolbar listens to each added button, refreshing the arrangement when
 * IsOverflowItem changes and raising SignalIsChecked when a button becomes checked; the write-only
 * Signal properties only raise notifications.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using GuiResources;
using GuiElements.ApplicationModels;
using GuiElements.Commands;
using GuiElements.Common;
using GuiElements.Common.Models;
using GuiElements.UIControls;
using GuiElements.Localization.Provider;

namespace GuiElements.Panels.Model
{
    using Utils = GuiElements.Localization.Provider.Utils;
    public sealed class PanelToolBarModel : BaseModel, ISuspendable
    {
        private readonly ObservableCollection<BaseButtonModel> _items;
        private ProcessAdditionalButtonsModel _processAdditionalButtons;
        private bool _isSubProcess;
        private DisplaysDocumentModeEnum _displaysDocumentMode;
        private Visibility _visibility;
        private bool _isEnabled;
        
        /// <summary>
        /// Uses context id 0.
        /// </summary>
        public PanelToolBarModel() : this(0)
        {
        }

        public PanelToolBarModel(int contextId)
        {
            ContextId = contextId;
            // The field defaults to Visible, so this write raises a notification and an empty
            // toolbar starts collapsed; nothing re-evaluates it until CheckVisibility runs.
            Visibility = Visibility.Collapsed;

            _items = new ObservableCollection<BaseButtonModel>();
            _isEnabled = true;
        }

        #region Свойства

        public GroupItemsTypeEnum GroupItemsType { get; set; }

        public ObservableCollection<BaseButtonModel> Items => _items;

        public bool IsSubProcess
        {
            get => _isSubProcess;
            set
            {
                if (value != _isSubProcess)
                {
                    _isSubProcess = value;
                    NotifyPropertyChanged("IsSubProcess");
                }
            }
        }

        public ProcessAdditionalButtonsModel ProcessAdditionalButtons
        {
            get => _processAdditionalButtons;
            set
            {
                // Unhooks the old model and hooks the new one, so only the current
                // additional-buttons model drives visibility; null is allowed and simply detaches
                // it.
                if (!ReferenceEquals(_processAdditionalButtons, value))
                {
                    if (_processAdditionalButtons != null)
                    {
                        _processAdditionalButtons.PropertyChanged -= ProcessAdditionalButtons_PropertyChanged;
                    }

                    _processAdditionalButtons = value;

                    if (_processAdditionalButtons != null)
                    {
                        _processAdditionalButtons.PropertyChanged += ProcessAdditionalButtons_PropertyChanged;
                    }
                    // Visibility is recomputed before ProcessAdditionalButtons is announced, so
                    // listeners of the latter see the updated Visibility.
                    CheckVisibility();
                    NotifyPropertyChanged(nameof(ProcessAdditionalButtons));
                }
            }
        }

        public DisplaysDocumentModeEnum DisplaysDocumentMode
        {
            get => _displaysDocumentMode;
            set
            {
                if (value != _displaysDocumentMode)
                {
                    _displaysDocumentMode = value;
                    NotifyPropertyChanged(nameof(DisplaysDocumentMode));
                }
            }
        }

        public Visibility Visibility
        {
            get => _visibility;
            set
            {
                if (value != _visibility)
                {
                    _visibility = value;
                    NotifyPropertyChanged("Visibility");
                }
            }
        }

        public bool IsEnabled
        {
            get => _isEnabled;
            set
            {
                if (value != _isEnabled)
                {
                    _isEnabled = value;
                    NotifyPropertyChanged("IsEnabled");
                }
            }
        }

        /// <summary>
        /// Write-only: the assigned value is ignored, and every write just raises
        /// SignalForceUpdateButtons for listeners.
        /// </summary>
        public bool SignalForceUpdateButtons
        {
            set
            {
                NotifyPropertyChanged("SignalForceUpdateButtons");
            }
        }
        #endregion
        #region Методы

        public void AddButtonsGroup(string resId)
        {
            var cmdGrp = ResourcesManager.ResourcesData.GetCommandsGroup(resId);
            // An unknown group id is ignored.
            if (cmdGrp == null) return;
            AddButtons(cmdGrp);
        }

        public void AddButtonsGroup(uint commandId)
        {
            foreach (var grp in ResourcesManager.ResourcesData.CommandGroups.Values)
            {
                // Picks the first group in the CommandGroups enumeration that contains the command
                // and is not a NonProcessGroup, adds its buttons and stops; if no group matches,
                // nothing is added.
                if (!grp.ContainsCommand(commandId) || grp.NonProcessGroup) continue;
                AddButtonsGroup(grp.Id);
                return;
            }
        }

        public void Clear()
        {
            // Clearing triggers the arrangement refresh, so the toolbar collapses unless the
            // additional-buttons model shows a button.
            _items.Clear();
            NotifyItemArrangementChanged();
        }

        public void AddButton(BaseButtonModel item)
        {
            // Does not recompute Visibility. AddButtons follows its loop with
            // NotifyPropertiesChanged for that, and other callers need a later refresh.
            _items.Add(item);
            item.PropertyChanged += Item_PropertyChanged;
        }

        public void CreateProcessAdditionalButtons()
        {
            // Replaces any existing additional-buttons model with a fresh one that shares this
            // toolbar's ContextId. Its buttons start hidden, so visibility still depends on Items.
            ProcessAdditionalButtons = new ProcessAdditionalButtonsModel(ContextId);
        }

        #region Свойства для вызова событий

        internal bool SignalIsChecked
        {
            set { NotifyPropertyChanged("SignalIsChecked"); }
        }

        #endregion

        private void AddButtons(CommandsGroup group)
        {
            foreach (string cmdId in group.Items)
            {
                var cmd = ResourcesManager.ResourcesData.GetCommand(cmdId);
                // Commands missing from the resource data or not available are skipped silently.
                if (cmd == null || !cmd.IsAvailable) continue;
                var header = Utils.LocText(cmd.Header, "Braverio");
                // Each command becomes a check-type font button bound to the command's
                // RealCommandId, with a tooltip that repeats the header and appears without delay.
                var fontBtn = new FontButtonModel
                {
                    Header = header,
                    ButtonType = ButtonTypeEnum.Check,
                    IconSymbol = cmd.IconSymbol,
                    Command = new WmCommandParams(cmd.RealCommandId),
                    ToolTipDefinition = new ToolTipDefinition(header, string.Empty, cmd.Id)
                    {
                        ShowDelay = TimeSpan.Zero
                    }
                };
                AddButton(fontBtn);
            }
            // One refresh runs after the whole group rather than one per button.
            NotifyPropertiesChanged();
        }

        private void NotifyItemArrangementChanged()
        {
            NotifyPropertyChanged("Items");
            CheckVisibility();
            // Raised again explicitly because the Visibility setter stays silent when
            // CheckVisibility leaves the value unchanged.
            NotifyPropertyChanged(nameof(Visibility));
        }

        public override void NotifyPropertiesChanged()
        {
            base.NotifyPropertiesChanged();
            NotifyItemArrangementChanged();
        }

        private void Item_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // An overflow change alters which buttons sit on the bar, so the arrangement and
            // visibility are refreshed.
            if (string.CompareOrdinal(e.PropertyName, "IsOverflowItem") == 0)
            {
                NotifyItemArrangementChanged();
            }

            else if (string.CompareOrdinal(e.PropertyName, "IsChecked") == 0 && (sender as StateAwareModel).IsChecked)
            {
                // Only a switch to checked is signalled; unchecking raises nothing.
                NotifyPropertyChanged("SignalIsChecked");
            }
        }

        private void ProcessAdditionalButtons_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Any property change of the additional-buttons model rechecks visibility, because
            // IsAnyButtonVisible is computed and raises no notification of its own.
            CheckVisibility();
        }

        private void CheckVisibility()
        {
            // Example: with no items and only StopButtonVisibility true, the result is Visible;
            // with no items and no shown additional button, or no additional model at all, it is
            // Collapsed. The null-conditional checks let this run without a model.
            if (_items?.Count > 0 || _processAdditionalButtons?.IsAnyButtonVisible == true)
            {
                Visibility = Visibility.Visible;
            }
            else
            {
                Visibility = Visibility.Collapsed;
            }
        }

        #endregion
    }
}
