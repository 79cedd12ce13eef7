/*
 * Models one row of the properties tree: a node that owns a list of property cells and one
 * designation cell and keeps them in line with its own state. Once SetBasisModelAndAddSearchToken
 * attaches the node to a PropertiesTreeModel, the node reports its left indentation to that tree.
 * It then listens for the tree's MaxIndentation changes, recomputing a right padding and a dotted
 * level mark so every row pads out to the same total width. The read-only and accent flags are
 * pushed from the node to its cells, and read-only also to child nodes. Moving a property and
 * resynchronizing column headers recurse through the whole subtree.
 */
using System.Windows;
using System.Linq;
using GuiElements.Common;
using GuiElements.Common.Models;
using GuiElements.ApplicationModels;
using GuiElements.UIControls;
using GuiElements.Panels.ParameterControls;
using GuiElements.GuiSettings;

namespace GuiElements.DocumentTree.PropertiesTree.Models
{
	public class PropertiesTreeNodeModel : ExplorerTreeItemModel
	{
		/// <summary>
		/// Defaults: expanded, header enabled and not in edit mode, not a section, blue header link
		/// theme, and zeroed subject and visibility codes. The designation model receives this node
		/// as its owner, which its command notifications rely on.
		/// </summary>
		public PropertiesTreeNodeModel()
		{
			IsExpanded = true;
			this._propertyModels = new ObservableItemsCollection<PropertyCellBaseModel>();
			_isHeaderEditMode = false;
			_isHeaderEnabled = true;
			_isSection = false;
			_isLinkHeader = false;
			_headerLinkTheme = LinkThemeEnum.Blue;
			_subject2calculations = new Subject2CalculationsModel();
			_subject2composition = 0;
			_subject2specdescr = 0;
			_visibilityMode = 0;
			NameColumnID = "Header";
			DesignationColumnID = "Designation";
			_designation = new PropCellDesignationModel(this);
		}

		public PropertyAdditionalButtonModel AdditionalButtonModel { get; private set; } = new PropertyAdditionalButtonModel();

		/// <summary>
		/// Assigned only in SetBasisModelAndAddSearchToken. It stays null until then, or when the
		/// basis model is not a PropertiesTreeModel, which is why the indentation steps check it.
		/// </summary>
		private PropertiesTreeModel _treeModel;

		public override bool IsAccented
		{
			get
			{
				return base.IsAccented;
			}
			set
			{
				// Accent reaches this node's own cells only; child nodes are not visited.
				foreach (PropertyCellBaseModel pcbm in _propertyModels)
				{
					pcbm.IsAccented = value;
				}
				base.IsAccented = value;
			}
		}

		public override string ToString()
		{
			// Falls back to the base text when Header is null or empty.
			if (!string.IsNullOrEmpty(Header))
			{
				return Header;
			}
			return base.ToString();
		}

		public override Common.Types.TreeItemType Type()
		{
			return Common.Types.TreeItemType.propertiesTreeNode;
		}

		public override FrameworkElement ProvideRoamingControl()
		{
			return null;
		}

		public override void SetBasisModelAndAddSearchToken(BaseTreeModel basisModel)
		{
			// Reporting comes first so the tree can include this node's left indentation in its
			// maximum; the padding is then computed against that maximum.
			base.SetBasisModelAndAddSearchToken(basisModel);
			_treeModel = BasisModel as PropertiesTreeModel;
			ReportIndentation();
			AdjustIndentation();
			if (ProductInfo.IsTestMode)
			{
				// With no tree model the null-conditional yields null and string.Format leaves the
				// slot empty, so the Uid is just the prefix and the bar.
				Uid = string.Format("PropertiesTreeNode{0}|", _treeModel?.GetNextUid());
			}
		}

		/// <summary>
		/// Truncates the list so only positions below index remain. For example, Count 5 and index
		/// 2 removes positions 4, 3 and 2 and keeps 0 and 1. Removing from the end keeps the
		/// remaining indices valid, and suspending notifications makes listeners see one
		/// collection-changed notice instead of one per removal. An index outside 0..Count-1 does
		/// nothing.
		/// </summary>
		public void RemovePropertiesFrom(int index)
		{
			if (index >= 0 && index < PropertyModels.Count)
			{
				PropertyModels.SuspendNotifications();
				for (int i = PropertyModels.Count - 1; i >= index; --i)
				{
					PropertyModels.RemoveAt(i);
				}
				PropertyModels.ResumeNotifications();
				PropertyModels.NotifyCollectionChanged();
			}
		}

		private void TreeModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			// Only the tree's MaxIndentation change matters here; every other tree property change
			// is ignored.
			if (string.CompareOrdinal(e.PropertyName, "MaxIndentation") == 0)
			{
				AdjustIndentation();
			}
		}

		private void AdjustIndentation()
		{
			if (_treeModel != null)
			{
				// The right padding is the tree maximum minus this node's left indentation, so
				// left plus right equals the same maximum on every node; a maximum of 60 and a
				// left of 20 give a right padding of 40.
				IndentationAdjustment = new Thickness(0, 0, _treeModel.MaxIndentation - Indentation.Left, 0);
				// The mark length is driven by the value CalculateMaxIndentation returns for this
				// node's left indentation.
				MakeIndentationLevelMark(_treeModel.CalculateMaxIndentation(Indentation.Left));
			}
		}

		private void MakeIndentationLevelMark(double maxIndentation)
		{
			string res = string.Empty;
			// Adds one " . " per whole indentation step between this node and the maximum. With a
			// maximum of 60, a left of 20 and an increment of 20 the count is 2, giving " .  . ";
			// a zero or negative difference gives an empty mark.
			for (int i = 0; i < (int)((maxIndentation - Indentation.Left) / indentationIncrement); ++i)
			{
				res += " . ";
			}
			IndentationLevelMark = res;
		}

		private void ReportIndentation()
		{
			if (_treeModel != null)
			{
				// Removing the handler before the call keeps any MaxIndentation notification the
				// call raises from reaching this node. Doing -= before += leaves exactly one
				// subscription however often this runs.
				_treeModel.PropertyChanged -= TreeModel_PropertyChanged;
				_treeModel.CalculateMaxIndentation(Indentation.Left);
				_treeModel.PropertyChanged += TreeModel_PropertyChanged;
			}
		}

		public void MoveProperty(int oldIndex, int newIndex)
		{
			// An out-of-range index skips the move here, yet every child is still visited so each
			// applies the same move to its own cells.
			if (oldIndex >= 0 && oldIndex < PropertyModels.Count &&
				newIndex >= 0 && newIndex < PropertyModels.Count)
			{
				PropertyModels.Move(oldIndex, newIndex);
			}
			foreach (var item in Items)
			{
				((PropertiesTreeNodeModel)item)?.MoveProperty(oldIndex, newIndex);
			}
		}

		internal void SynchronizeColumns()
		{
			// Re-reads each cell's header from the tree by its cell ID, then repeats for every
			// child; it uses _treeModel directly, so it needs the tree model whenever the node has
			// cells.
			foreach (var pm in PropertyModels)
			{
				pm.HeaderModel = _treeModel.GetHeaderByID(pm.CellId);
			}
			foreach (var item in Items)
			{
				((PropertiesTreeNodeModel)item).SynchronizeColumns();
			}
		}

		public ObservableItemsCollection<PropertyCellBaseModel> PropertyModels
		{
			get { return _propertyModels; }
		}

		private ObservableItemsCollection<PropertyCellBaseModel> _propertyModels;

		public string Uid
		{
			get
			{
				return _uid;
			}
			set
			{
				if (_uid != value)
				{
					_uid = value;
					NotifyPropertyChanged(nameof(Uid));
				}
			}
		}

		public override Thickness Indentation
		{
			get
			{
				return base.Indentation;
			}
			set
			{
				// Every indentation change is reported to the tree, and then the padding and level
				// mark are recomputed, in the same order as on attachment.
				base.Indentation = value;
				ReportIndentation();
				AdjustIndentation();
			}
		}

		public string IndentationLevelMark
		{
			get { return _indentationLevelMark; }
			set
			{
				if (string.CompareOrdinal(_indentationLevelMark, value) != 0)
				{
					_indentationLevelMark = value;
					NotifyPropertyChanged(nameof(IndentationLevelMark));
				}
			}
		}

		public Thickness IndentationAdjustment
		{
			get { return _indentationAdjustment; }
			set
			{
				if (_indentationAdjustment != value)
				{
					_indentationAdjustment = value;
					NotifyPropertyChanged(nameof(IndentationAdjustment));
				}
			}
		}

		private Thickness _indentationAdjustment;
		private string _indentationLevelMark;
		private string _unformattedHeader;
		private bool _isHeaderEditMode;
		private bool _isSection;
		private bool _isReadOnly;
		private bool _isHeaderEnabled;
		private bool _isHeaderReadOnly;
		private string _uid;

		public LinkThemeEnum HeaderLinkTheme
		{
			get { return _headerLinkTheme; }
			set
			{
				if (value != _headerLinkTheme)
				{
					_headerLinkTheme = value;
					NotifyPropertyChanged(nameof(HeaderLinkTheme));
				}
			}
		}

		private LinkThemeEnum _headerLinkTheme;

		public bool IsLinkHeader
		{
			get { return _isLinkHeader; }
			set
			{
				if (value != _isLinkHeader)
				{
					_isLinkHeader = value;
					NotifyPropertyChanged(nameof(IsLinkHeader));
				}
			}
		}
		private bool _isLinkHeader;

		#region для сечения и графы

		public Subject2CalculationsModel Subject2Calculations
		{
			get
			{
				return _subject2calculations;
			}
		}
		private Subject2CalculationsModel _subject2calculations;

		public uint Subject2Composition
		{
			get
			{
				return _subject2composition;
			}
			set
			{
				if (value != _subject2composition)
				{
					_subject2composition = value;
					NotifyPropertyChanged(nameof(Subject2Composition));
				}
			}
		}
		private uint _subject2composition;

		public uint Subject2SpecDescr
		{
			get
			{
				return _subject2specdescr;
			}
			set
			{
				if (value != _subject2specdescr)
				{
					_subject2specdescr = value;
					NotifyPropertyChanged(nameof(Subject2SpecDescr));
				}
			}
		}
		private uint _subject2specdescr;

		public uint VisibilityMode
		{
			get { return _visibilityMode; }
			set
			{
				if (value != _visibilityMode)
				{
					_visibilityMode = value;
					NotifyPropertyChanged(nameof(VisibilityMode));
				}
			}
		}
		private uint _visibilityMode;

		public double AttributesWidth
		{
			get
			{
				return _attributesWidth;
			}
			set
			{
				if (_attributesWidth != value)
				{
					_attributesWidth = value;
					NotifyPropertyChanged(nameof(AttributesWidth));
				}
				// Runs on every assignment, even an unchanged width, and passes the width to the
				// tree whenever the tree's header indentation differs from it.
				if (_treeModel != null && _treeModel.HeadersIndentation != _attributesWidth)
				{
					_treeModel.UpdateHeadersIndentation(_attributesWidth);
				}
			}
		}
		/// <summary>
		/// Static, so every node reads and writes one shared width; only the node whose setter ran
		/// raises the notification.
		/// </summary>
		private static double _attributesWidth;

		#endregion

		#region для обозначения

		public PropCellDesignationModel Designation
		{
			get { return _designation; }
		}

		private PropCellDesignationModel _designation;
		#endregion

		public string NameColumnID { get; set; }

		public string DesignationColumnID { get; set; }

		public override bool IsHeaderEditModeStarted
		{
			get
			{
				return _isHeaderEditMode;
			}
			set
			{
				// While the header is disabled, this setter can neither start nor end edit mode.
				if (IsHeaderEnabled && _isHeaderEditMode != value)
				{
					_isHeaderEditMode = value;
					NotifyPropertyChanged(nameof(IsHeaderEditModeStarted));
				}
			}
		}

		public bool IsHeaderReadOnly
		{
			get { return _isHeaderReadOnly; }
			set
			{
				if (_isHeaderReadOnly != value)
				{
					_isHeaderReadOnly = value;
					NotifyPropertyChanged(nameof(IsHeaderReadOnly));
				}
			}
		}

		public bool IsHeaderEnabled
		{
			get { return _isHeaderEnabled; }
			set
			{
				if (_isHeaderEnabled != value)
				{
					_isHeaderEnabled = value;
					NotifyPropertyChanged(nameof(IsHeaderEnabled));
				}
			}
		}

		public bool IsSection
		{
			get
			{
				return _isSection;
			}
			set
			{
				if (_isSection != value)
				{
					_isSection = value;
					NotifyPropertyChanged(nameof(IsSection));
				}
			}
		}

		public bool IsReadOnly
		{
			get { return _isReadOnly; }
			set
			{
				if (_isReadOnly != value)
				{
					_isReadOnly = value;
					// The value spreads through the whole subtree because each child's setter
					// recurses further, and the designation and every cell receive the same flag.
					// The change guard stops the walk at nodes that already hold the value. Cells
					// created later copy the node's current value in their own constructor.
					foreach (PropertiesTreeNodeModel node in Items)
					{
						node.IsReadOnly = value;
					}
					_designation.IsReadOnlyTreeNode = value;
					foreach (PropertyCellBaseModel cell in PropertyModels)
					{
						cell.IsReadOnlyTreeNode = value;
					}
					NotifyPropertyChanged(nameof(IsReadOnly));
				}
			}
		}

		public PropertiesTreeModel TreeModel
		{
			get { return _treeModel; }
		}

		public string HeaderCellId { get; set; }

		public string UnformattedHeader
		{
			get { return _unformattedHeader; }
			set
			{
				if (string.CompareOrdinal(_unformattedHeader, value) != 0)
				{
					_unformattedHeader = value;
					NotifyPropertyChanged(nameof(UnformattedHeader));
				}
			}
		}
	}
}
