/*
 * Base state shared by every property cell. It holds the cell ID with its matching column header
 * from the tree, the enabled, accent, current and read-only flags, and a background that shows
 * whether the value is user-set or in error. The background is kept both as a Color and as a
 * SolidColorBrush, and each of their setters updates the other field.
 */
using System.Windows.Media;
using GuiElements.Common.Models;

namespace GuiElements.DocumentTree.PropertiesTree.Models
{
	public class PropertyCellBaseModel : BaseModel
	{
		public PropertyAdditionalButtonModel AdditionalButtonModel { get; private set; } = new PropertyAdditionalButtonModel();

		public PropertyCellBaseModel(PropertiesTreeNodeModel node)
		{
			_cellId = string.Empty;
			_isEnabled = true;
			// Copies the node's read-only state at creation; later changes arrive through the
			// node's IsReadOnly setter.
			_isReadOnlyTreeNode = node.IsReadOnly;
			_isUserValue = false;
			_isCurrent = false;
			_isErrorValue = false;
			_cellBackgroundBrush = Brushes.Transparent;
			_cellBackgroundColor = _cellBackgroundBrush.Color;
			_headerModel = null;
			_nodeModel = node;
		}

		public string CellId
		{
			get { return _cellId; }
			set
			{
				if (_cellId != value)
				{
					_cellId = value;
					NotifyPropertyChanged(nameof(CellId));
					// The header lookup goes through NodeModel.TreeModel, so the node must be
					// attached to a tree before the cell ID changes.
					HeaderModel = NodeModel.TreeModel.GetHeaderByID(_cellId);
				}
			}
		}
		private string _cellId;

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

		public bool IsAccented
		{
			get { return _isAccented; }
			set
			{
				if (_isAccented != value)
				{
					_isAccented = value;
					NotifyPropertyChanged(nameof(IsAccented));
				}
			}
		}
		private bool _isAccented;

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

		public bool IsUserValue
		{
			get { return _isUserValue; }
			set
			{
				if (_isUserValue != value)
				{
					// The plain background is saved only while neither highlight is on, that is
					// just before the first highlight turns on, so UpdateColor can restore it once
					// both are off.
					if (!_isErrorValue && !_isUserValue)
					{
						_backColor = CellBackgroundColor;
					}
					_isUserValue = value;
					UpdateColor();
					NotifyPropertyChanged(nameof(IsUserValue));
				}
			}
		}
		private bool _isUserValue;

		public bool IsCurrent
		{
			get { return _isCurrent; }
			set
			{
				if (_isCurrent != value)
				{
					_isCurrent = value;
					NotifyPropertyChanged(nameof(IsCurrent));
				}
			}
		}
		private bool _isCurrent;

		public bool IsErrorValue
		{
			get
			{
				return _isErrorValue;
			}
			set
			{
				if (_isErrorValue != value)
				{
					if (!_isErrorValue && !_isUserValue)
					{
						_backColor = CellBackgroundColor;
					}
					_isErrorValue = value;
					UpdateColor();
					NotifyPropertyChanged(nameof(IsErrorValue));
				}
			}
		}
		private bool _isErrorValue;

		/// <summary>
		/// An error takes priority over a user value. On a white cell, setting IsUserValue saves
		/// white and applies the tooltip brush, and setting IsErrorValue then applies the error
		/// colour without saving. Clearing the error brings back the user brush, and clearing the
		/// user value restores white.
		/// </summary>
		private void UpdateColor()
		{
			if (_isErrorValue)
			{
				CellBackgroundColor = (Color)System.Windows.Application.Current.Resources["PropTreeCellErrorColor"];
			}
			else if (_isUserValue)
			{
				CellBackgroundBrush = System.Windows.Application.Current.Resources["ToolTipBckgndBrush"] as SolidColorBrush;
			}
			else
			{
				CellBackgroundColor = _backColor;
			}
		}

		public Color CellBackgroundColor
		{
			get { return _cellBackgroundColor; }
			set
			{
				// Always notifies and builds a new brush; the brush setter then reads the colour
				// back from that brush.
				_cellBackgroundColor = value;
				NotifyPropertyChanged(nameof(CellBackgroundColor));
				CellBackgroundBrush = new SolidColorBrush(_cellBackgroundColor);
			}
		}

		public SolidColorBrush CellBackgroundBrush
		{
			get { return _cellBackgroundBrush; }
			set
			{
				_cellBackgroundBrush = value;
				// Keeps the colour field matched to the brush but raises no CellBackgroundColor
				// notification.
				_cellBackgroundColor = _cellBackgroundBrush.Color;
				NotifyPropertyChanged(nameof(CellBackgroundBrush));
			}
		}

		public PropertyHeaderModel HeaderModel
		{
			get { return _headerModel; }
			internal set
			{
				if (_headerModel != value)
				{
					_headerModel = value;
					NotifyPropertyChanged(nameof(HeaderModel));
				}
			}
		}

		public PropertiesTreeNodeModel NodeModel
		{
			get { return _nodeModel; }
		}

		private Color _cellBackgroundColor;
		private Color _backColor;
		private SolidColorBrush _cellBackgroundBrush;

		private PropertyHeaderModel _headerModel;

		private PropertiesTreeNodeModel _nodeModel;
	}
}
