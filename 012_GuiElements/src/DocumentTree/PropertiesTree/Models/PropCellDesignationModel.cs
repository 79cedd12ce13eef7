/*
 * Holds the bindable state of a properties-tree node's designation cell. That state is the
 * designation text and its parts (base, number, additional number, document key) with captions,
 * three separators, one visibility flag per part, link styling and a key button. Each setter
 * stores a new value and raises a change notification only when the value differs; the popup
 * position is the exception and notifies on every assignment. The owning node is passed in at
 * construction and kept for good. The three Notify methods use it to execute application-wide
 * commands that carry the node and its basis model's ID.
 */
using System;
using GuiElements.Common.Models;
using GuiElements.Panels.ParameterControls;
using GuiElements.UIControls;
using GuiElements.Localization.Provider;
using GuiElements.Properties;
using static GuiResources.ResourcesManager;
using GuiElements.ApplicationCommands;

namespace GuiElements.DocumentTree.PropertiesTree.Models
{
	using Utils = GuiElements.Localization.Provider.Utils;
	public sealed class PropCellDesignationModel : BaseModel
	{
		/// <summary>
		/// Created eagerly for each instance and exposed with a private setter, so callers
		/// configure it through its own SetCommand instead of replacing it.
		/// </summary>
		public PropertyAdditionalButtonModel AdditionalButtonModel { get; private set; } = new PropertyAdditionalButtonModel();

		/// <summary>
		/// Starts with every part and separator visible, the cell enabled and editable, no link
		/// styling and the blue link theme; the designation text and all parts start unset.
		/// </summary>
		public PropCellDesignationModel(PropertiesTreeNodeModel nodeModel)
		{
			_baseVisibility = true;
			_keyVisibility = true;
			_additionalNumberVisibility = true;
			_numberVisibility = true;
			_separatorFVisibility = true;
			_separatorMVisibility = true;
			_separatorLVisibility = true;
			_isEnabled = true;
			_isReadOnlyTreeNode = false;
			_isLinkValue = false;
			_linkTheme = LinkThemeEnum.Blue;
			_nodeModel = nodeModel;
			// The key button gets the localized designation-key string as both its header and its
			// tooltip; its icon is a single glyph built from a code point.
			_buttonModel = new FontButtonModel()
			{
				Header = Utils.LocText(Resources.Designation_DocKey),
				ToolTipDefinition = new Common.ToolTipDefinition(Utils.LocText(Resources.Designation_DocKey)),
				IconSymbol = char.ConvertFromUtf32(0xE709)
			};
		}

		public string DesignationText
		{
			get { return _designationText; }
			set
			{
				if (_designationText != value)
				{
					_designationText = value;
					// A changed text no longer counts as a link value, so link styling is switched
					// off; IsLinkValue raises its own notification before the DesignationText
					// notification follows.
					if (IsLinkValue)
					{
						IsLinkValue = false;
					}
					NotifyPropertyChanged(nameof(DesignationText));
				}
			}
		}
		private string _designationText;

		public string BaseText
		{
			get { return _base; }
			set
			{
				if (_base != value)
				{
					_base = value;
					NotifyPropertyChanged(nameof(BaseText));
				}
			}
		}
		private string _base;

		public string Number
		{
			get { return _number; }
			set
			{
				if (_number != value)
				{
					_number = value;
					NotifyPropertyChanged(nameof(Number));
				}
			}
		}
		private string _number;

		public string AdditionalNumber
		{
			get { return _additionalNumber; }
			set
			{
				if (_additionalNumber != value)
				{
					_additionalNumber = value;
					NotifyPropertyChanged(nameof(AdditionalNumber));
				}
			}
		}
		private string _additionalNumber;

		public string DocumentKey
		{
			get { return _key; }
			set
			{
				if (_key != value)
				{
					_key = value;
					NotifyPropertyChanged(nameof(DocumentKey));
				}
			}
		}
		private string _key;

		public string BaseTextCaption
		{
			get
			{
				return _baseCaption;
			}
			set
			{
				if (_baseCaption != value)
				{
					_baseCaption = value;
					NotifyPropertyChanged(nameof(BaseTextCaption));
				}
			}
		}
		private string _baseCaption;

		public string NumberCaption
		{
			get
			{
				return _numberCaption;
			}
			set
			{
				if (_numberCaption != value)
				{
					_numberCaption = value;
					NotifyPropertyChanged(nameof(NumberCaption));
				}
			}
		}
		private string _numberCaption;

		public string AdditionalNumberCaption
		{
			get
			{
				return _additionalNumberCaption;
			}
			set
			{
				if (_additionalNumberCaption != value)
				{
					_additionalNumberCaption = value;
					NotifyPropertyChanged(nameof(AdditionalNumberCaption));
				}
			}
		}
		private string _additionalNumberCaption;

		public string DocumentKeyCaption
		{
			get
			{
				return _keyCaption;
			}
			set
			{
				if (_keyCaption != value)
				{
					_keyCaption = value;
					NotifyPropertyChanged(nameof(DocumentKeyCaption));
				}
			}
		}
		private string _keyCaption;

		public string FirstSeparator
		{
			get { return _separatorF; }
			set
			{
				if (_separatorF != value)
				{
					_separatorF = value;
					NotifyPropertyChanged(nameof(FirstSeparator));
				}
			}
		}
		private string _separatorF;

		public string MidSeparator
		{
			get { return _separatorM; }
			set
			{
				if (_separatorM != value)
				{
					_separatorM = value;
					NotifyPropertyChanged(nameof(MidSeparator));
				}
			}
		}
		private string _separatorM;

		public string LastSeparator
		{
			get { return _separatorL; }
			set
			{
				if (_separatorL != value)
				{
					_separatorL = value;
					NotifyPropertyChanged(nameof(LastSeparator));
				}
			}
		}
		private string _separatorL;

		public bool IsEnabled
		{
			get { return _isEnabled; }
			set
			{
				if (_isEnabled != value)
				{
					_isEnabled = value;
					NotifyPropertyChanged(nameof(IsEnabled));
				}
			}
		}
		private bool _isEnabled;

		/// <summary>
		/// Mirrors the owning node's read-only state; PropertiesTreeNodeModel.IsReadOnly pushes its
		/// value here whenever it changes.
		/// </summary>
		public bool IsReadOnlyTreeNode
		{
			get { return _isReadOnlyTreeNode; }
			set
			{
				if (_isReadOnlyTreeNode != value)
				{
					_isReadOnlyTreeNode = value;
					NotifyPropertyChanged(nameof(IsReadOnlyTreeNode));
				}
			}
		}
		private bool _isReadOnlyTreeNode;

		/// <summary>
		/// Cleared automatically when DesignationText changes, so callers that want link styling
		/// must set this after setting the text.
		/// </summary>
		public bool IsLinkValue
		{
			get { return _isLinkValue; }
			set
			{
				if (value != _isLinkValue)
				{
					_isLinkValue = value;
					NotifyPropertyChanged(nameof(IsLinkValue));
				}
			}
		}
		private bool _isLinkValue;

		public LinkThemeEnum LinkTheme
		{
			get { return _linkTheme; }
			set
			{
				if (value != _linkTheme)
				{
					_linkTheme = value;
					NotifyPropertyChanged(nameof(LinkTheme));
				}
			}
		}
		private LinkThemeEnum _linkTheme;

		public bool BaseVisibility
		{
			get
			{
				return _baseVisibility;
			}
			set
			{
				if (_baseVisibility != value)
				{
					_baseVisibility = value;
					NotifyPropertyChanged(nameof(BaseVisibility));
				}
			}
		}
		private bool _baseVisibility;

		public bool NumberVisibility
		{
			get
			{
				return _numberVisibility;
			}
			set
			{
				if (_numberVisibility != value)
				{
					_numberVisibility = value;
					NotifyPropertyChanged(nameof(NumberVisibility));
				}
			}
		}
		private bool _numberVisibility;

		public bool AdditionalNumberVisibility
		{
			get
			{
				return _additionalNumberVisibility;
			}
			set
			{
				if (_additionalNumberVisibility != value)
				{
					_additionalNumberVisibility = value;
					NotifyPropertyChanged(nameof(AdditionalNumberVisibility));
				}
			}
		}
		private bool _additionalNumberVisibility;

		public bool KeyVisibility
		{
			get
			{
				return _keyVisibility;
			}
			set
			{
				if (_keyVisibility != value)
				{
					_keyVisibility = value;
					NotifyPropertyChanged(nameof(KeyVisibility));
				}
			}
		}
		private bool _keyVisibility;

		public bool SeparatorFVisibility
		{
			get { return _separatorFVisibility; }
			set
			{
				if (_separatorFVisibility != value)
				{
					_separatorFVisibility = value;
					NotifyPropertyChanged(nameof(SeparatorFVisibility));
				}
			}
		}
		private bool _separatorFVisibility;

		public bool SeparatorMVisibility
		{
			get { return _separatorMVisibility; }
			set
			{
				if (_separatorMVisibility != value)
				{
					_separatorMVisibility = value;
					NotifyPropertyChanged(nameof(SeparatorMVisibility));
				}
			}
		}
		private bool _separatorMVisibility;

		public bool SeparatorLVisibility
		{
			get { return _separatorLVisibility; }
			set
			{
				if (_separatorLVisibility != value)
				{
					_separatorLVisibility = value;
					NotifyPropertyChanged(nameof(SeparatorLVisibility));
				}
			}
		}
		private bool _separatorLVisibility;

		/// <summary>
		/// Unlike the other properties, replacing the button model raises no change notification.
		/// </summary>
		public FontButtonModel ButtonModel
		{
			get { return _buttonModel; }
			set
			{
				_buttonModel = value;
			}
		}
		private FontButtonModel _buttonModel;

		/// <summary>
		/// Pairs the designation part with a caret position and has no equality check, so listeners
		/// are told again even when the same pair is assigned.
		/// </summary>
		public Tuple<DesignationField, int> PopupOpenedAt
		{
			get
			{
				return _popupOpenedAt;
			}
			set
			{
				_popupOpenedAt = value;
				NotifyPropertyChanged(nameof(PopupOpenedAt));
			}
		}
		private Tuple<DesignationField, int> _popupOpenedAt;

		/// <summary>
		/// Read-only and fixed at construction, so a designation model stays tied to the node that
		/// created it.
		/// </summary>
		public PropertiesTreeNodeModel NodeModel
		{
			get { return _nodeModel; }
		}

		private PropertiesTreeNodeModel _nodeModel;

		/// <summary>
		/// A plain auto-property, so changing the cell ID raises no notification.
		/// </summary>
		public string CellId { get; set; }

		/// <summary>
		/// Builds a new Tuple on every call, so requesting the popup at the same part and caret
		/// position still reaches PopupOpenedAt listeners.
		/// </summary>
		public void OpenPopup(DesignationField designationField, int caretPos)
		{
			PopupOpenedAt = new Tuple<DesignationField, int>(designationField, caretPos);
		}

		/// <summary>
		/// Executes the activation command with a null sender, the node's basis-model ID, the node
		/// itself and the caret position; it reads _nodeModel.BasisModel.ID, so the node needs its
		/// basis model before this runs.
		/// </summary>
		internal void NotifyCellActivated(int caretPos)
		{
			GuiCommands.PropTreeDesignationActivated.Execute(new PropTreeDesignationActivatedEventArgs(null,
				_nodeModel.BasisModel.ID, _nodeModel, caretPos));
		}

		/// <summary>
		/// Same arguments as the activation notice but without a caret position, sent through the
		/// commit command.
		/// </summary>
		internal void NotifyValueCommited()
		{
			GuiCommands.PropTreeDesignationCommited.Execute(new PropTreeDesignationBaseEventArgs(null,
				_nodeModel.BasisModel.ID, _nodeModel));
		}

		/// <summary>
		/// Sent through the button-click command with the same null sender, ID and node arguments
		/// as the commit notice.
		/// </summary>
		internal void NotifyBtnClicked()
		{
			GuiCommands.PropTreeDesignationBtnClicked.Execute(new PropTreeDesignationBaseEventArgs(null,
				_nodeModel.BasisModel.ID, _nodeModel));
		}
	}
}
