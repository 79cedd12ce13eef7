/*
 * Models a designation editor that shows one text together with its parts: base, number,
 * additional number and document key, joined by three separators. Each part has its own caption
 * and visibility flag, and every setter raises PropertyChanged only when the value changes.
 * Setting the whole text clears the link flag. The side button stays hidden until SetButton finds
 * its command resource. Changing Id rebuilds the command that reports a new value.
 */
using System.Windows;
using GuiElements.Commands;
using GuiElements.Common.Models;
using GuiElements.Utils;
using GuiResources;
using GuiElements.Panels.ParameterControls;
using GuiElements.Localization.Provider;

namespace GuiElements.Panels.Model {
    /// <summary>
    /// The three delegates are stored as given and are not invoked by this class.
    /// </summary>
    public sealed class ParamDesignationModel : ParameterControlModel, IDesignationControlModel {
        private string _designationText;
        private string _base;
        private string _number;
        private string _additionalNumber;
        private string _key;

        private string _baseCaption;
        private string _numberCaption;
        private string _additionalNumberCaption;
        private string _keyCaption;

        /// <summary>
        /// The first, middle and last separators sit between the parts, in the same order that
        /// ClearValue resets them.
        /// </summary>
        private string _separatorF;
        private string _separatorM;
        private string _separatorL;
        private bool _baseVisibility = true;
        private bool _numberVisibility = true;
        private bool _additionalNumberVisibility = true;
        private bool _keyVisibility = true;
        private bool _separatorFVisibility = true;
        private bool _separatorMVisibility = true;
        private bool _separatorLVisibility = true;

        private FontButtonModel _buttonModel;
        private Validator _validator;
        /// <summary>
        /// Starts false and is reset to false by any change to DesignationText.
        /// </summary>
        private bool _isLinkValue = false;
        /// <summary>
        /// Starts true; this class only stores it and raises notifications for it.
        /// </summary>
        private bool _isCleanable = true;

        public ParamDesignationModel() {
            // The button starts collapsed, so it stays hidden unless SetButton finds its resource.
            _buttonModel = new FontButtonModel() { Visibility = Visibility.Collapsed };
        }

        public BtnClickedDelegate BtnClicked { get; set; }
        public TextClickedDelegate TextClicked { get; set; }
        public SetCaretPosDelegate SetCaretPos { get; set; }

        /// <summary>
        /// Each Id assignment builds a new NEW_VALUE command, so that command always carries the
        /// current Id.
        /// </summary>
        public override uint Id {
            get => base.Id;
            set {
                base.Id = value;
                NewValueCommand = new ProcessCommandParams(ProcessMessages.NEW_VALUE, Id, 0L);
            }
        }

        public CommandParams NewValueCommand { get; set; }

        public string DesignationText {
            get { return this._designationText; }
            set {
                if (this._designationText != value)
                {
                    this._designationText = value;
                    // Editing the text ends any link, so set IsLinkValue after DesignationText
                    // when both must hold; the other order loses the link.
                    if (IsLinkValue)
                    {
                        IsLinkValue = false;
                    }
                    NotifyPropertyChanged("DesignationText");
                }
            }
        }

        public string BaseText {
            get { return this._base; }
            set {
                if (this._base != value) {
                    this._base = value;
                    NotifyPropertyChanged("BaseText");
                }
            }
        }

        public string Number {
            get { return this._number; }
            set {
                if (this._number != value) {
                    this._number = value;
                    NotifyPropertyChanged("Number");
                }
            }
        }

        public string AdditionalNumber {
            get { return this._additionalNumber; }
            set {
                if (this._additionalNumber != value) {
                    this._additionalNumber = value;
                    NotifyPropertyChanged("AdditionalNumber");
                }
            }
        }

        public string DocumentKey {
            get { return this._key; }
            set {
                if (this._key != value) {
                    this._key = value;
                    NotifyPropertyChanged("DocumentKey");
                }
            }
        }

        public string BaseTextCaption {
            get { return this._baseCaption; }
            set {
                if (this._baseCaption != value) {
                    this._baseCaption = value;
                    NotifyPropertyChanged("BaseTextCaption");
                }
            }
        }

        public string NumberCaption {
            get { return this._numberCaption; }
            set {
                if (this._numberCaption != value) {
                    this._numberCaption = value;
                    NotifyPropertyChanged("NumberCaption");
                }
            }
        }

        public string AdditionalNumberCaption {
            get { return this._additionalNumberCaption; }
            set {
                if (this._additionalNumberCaption != value) {
                    this._additionalNumberCaption = value;
                    NotifyPropertyChanged("AdditionalNumberCaption");
                }
            }
        }

        public string DocumentKeyCaption {
            get { return this._keyCaption; }
            set {
                if (this._keyCaption != value) {
                    this._keyCaption = value;
                    NotifyPropertyChanged("DocumentKeyCaption");
                }
            }
        }

        public string FirstSeparator {
            get { return this._separatorF; }
            set {
                if (this._separatorF != value) {
                    this._separatorF = value;
                    NotifyPropertyChanged("FirstSeparator");
                }
            }
        }

        public string MidSeparator {
            get { return this._separatorM; }
            set {
                if (this._separatorM != value) {
                    this._separatorM = value;
                    NotifyPropertyChanged("MidSeparator");
                }
            }
        }

        public string LastSeparator {
            get { return this._separatorL; }
            set {
                if (this._separatorL != value) {
                    this._separatorL = value;
                    NotifyPropertyChanged("LastSeparator");
                }
            }
        }

        public bool IsCleanable {
            get => this._isCleanable;
            set {
                if (this._isCleanable != value) {
                    this._isCleanable = value;
                    NotifyPropertyChanged("IsCleanable");
                }
            }
        }

        public bool BaseVisibility {
            get { return this._baseVisibility; }
            set {
                if (this._baseVisibility != value) {
                    this._baseVisibility = value;
                    NotifyPropertyChanged("BaseVisibility");
                }
            }
        }

        public bool NumberVisibility {
            get { return this._numberVisibility; }
            set {
                if (this._numberVisibility != value) {
                    this._numberVisibility = value;
                    NotifyPropertyChanged("NumberVisibility");
                }
            }
        }

        public bool AdditionalNumberVisibility {
            get { return this._additionalNumberVisibility; }
            set {
                if (this._additionalNumberVisibility != value) {
                    this._additionalNumberVisibility = value;
                    NotifyPropertyChanged("AdditionalNumberVisibility");
                }
            }
        }

        public bool KeyVisibility {
            get { return this._keyVisibility; }
            set {
                if (this._keyVisibility != value) {
                    this._keyVisibility = value;
                    NotifyPropertyChanged("KeyVisibility");
                }
            }
        }

        public bool SeparatorFVisibility {
            get { return this._separatorFVisibility; }
            set {
                if (this._separatorFVisibility != value) {
                    this._separatorFVisibility = value;
                    NotifyPropertyChanged("SeparatorFVisibility");
                }
            }
        }

        public bool SeparatorMVisibility {
            get { return this._separatorMVisibility; }
            set {
                if (this._separatorMVisibility != value) {
                    this._separatorMVisibility = value;
                    NotifyPropertyChanged("SeparatorMVisibility");
                }
            }
        }

        public bool SeparatorLVisibility {
            get { return this._separatorLVisibility; }
            set {
                if (this._separatorLVisibility != value) {
                    this._separatorLVisibility = value;
                    NotifyPropertyChanged("SeparatorLVisibility");
                }
            }
        }

        public FontButtonModel ButtonModel {
            get { return this._buttonModel; }
            set {
                if (this._buttonModel != value) {
                    this._buttonModel = value;
                    NotifyPropertyChanged("ButtonModel");
                }
            }
        }

        /// <summary>
        /// Compared by reference, so assigning a different but equal validator still notifies.
        /// </summary>
        public Validator Validator {
            get => this._validator;
            set {
                if (value != this._validator) {
                    this._validator = value;
                    NotifyPropertyChanged("Validator");
                }
            }
        }

        public bool IsLinkValue {
            get => this._isLinkValue;
            set {
                if (value != this._isLinkValue) {
                    this._isLinkValue = value;
                    NotifyPropertyChanged("IsLinkValue");
                }
            }
        }

        public override void ClearValue() {
            // All seven parts are reset between DisableEvent and EnableEvent. DesignationText, the
            // captions and the visibility flags are left unchanged.
            DisableEvent();
            BaseText = null;
            FirstSeparator = null;
            Number = null;
            MidSeparator = null;
            AdditionalNumber = null;
            LastSeparator = null;
            DocumentKey = null;
            EnableEvent();
        }

        /// <summary>
        /// Shows the side button using the icon and localized tooltip of the named command
        /// resource.
        /// </summary>
        public void SetButton(uint commandId, string resId) {
            var item = ResourcesManager.ResourcesData.GetCommand(resId);
            if (item != null) {
                ButtonModel.IconSymbol = item.IconSymbol;
                // The command takes the given commandId, not the resource's own id, and the Id
                // that this model has right now. A later Id change does not update it, so call
                // SetButton after Id is set.
                this.ButtonModel.Command = new ProcessCommandParams(ProcessMessages.EXTRA_BUTTON_CLICK, Id, (int) commandId);
                var localizedText = Localization.Provider.Utils.LocText(item.Header, "Braverio");
                this.ButtonModel.ToolTipDefinition = new Common.ToolTipDefinition(localizedText);
                this.ButtonModel.Visibility = Visibility.Visible;
            }
            else {
                // An unknown resource hides the button but leaves its earlier icon, command and
                // tooltip in place.
                this.ButtonModel.Visibility = Visibility.Collapsed;
            }
        }
    }
}
