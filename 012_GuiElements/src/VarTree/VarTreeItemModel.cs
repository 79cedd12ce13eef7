/*
 * Holds one row of the variable tree: its text columns, state flags, column edit and focus state,
 * and a search token kept in step with the row. Each text setter that changes its value first
 * rebuilds the token through MakeSearchText and then raises a change notification, while the state
 * flags only notify. The focus and bring-into-view setters also push this row into the owning
 * VarTreeModel reached through BasisModel, so the row must belong to such a model before they are
 * set. GetHint builds a path-like string from the root down to this row.
 */
using GuiElements.ApplicationModels;
using GuiElements.Common;
using GuiElements.Common.Models;
using GuiUtils.Test;
using System;
using System.Windows.Controls;

namespace GuiElements.VarTree
{
    public class VarTreeItemModel : BaseTreeItem, ITestHintable
    {
        private bool _userVar;
        private bool _isCaption;
        private string _expression;
        private string _calculatedValue;
        private string _recalculation;
        private string _deviation;
        private string _parameterDesc;
        private string _comment;
        private bool _stateInterval;
        private bool _stateFunctional;
        private bool _stateExternal;
        private bool _stateInfo;
        private bool _stateUserTolerance;
        private bool _hasError;
        /// <summary>
        /// Flag set of the columns this row treats as read-only; the constructor fills in a default
        /// set.
        /// </summary>
        private VarHeaderEnum _readonlyColumns;
        private VarHeaderEnum _editingColumn;
        private VarHeaderEnum _focusingCell;
        private VarHeaderEnum _bringIntoViewCell;
        private int _selectionStart;
        private int _selectionLength;
        private int _selectionStartOnEnterEdit;
        private int _selectionLengthOnEnterEdit;
        private bool _needCustomSelectionOnEnterEdit;

        public VarTreeItemModel()
        {
            _userVar = false;
            _stateInterval = false;
            _stateFunctional = false;
            _stateExternal = false;
            _stateInfo = false;
            _stateUserTolerance = false;
            // A new row starts with these five columns read-only. ReadonlyColumns can change the
            // set only while the row is not a caption.
            _readonlyColumns = VarHeaderEnum.Name | VarHeaderEnum.CalculatedValue | VarHeaderEnum.RecalculatedValue | VarHeaderEnum.Deviation | VarHeaderEnum.ParameterDescription;
            // The token is made with whatever Header, parent and Icon the row has at construction.
            // MakeSearchText later casts SearchToken back to SearchVarTreeToken, so it depends on
            // this instance being in place.
            SearchToken = new SearchVarTreeToken { Text = Header, ParentHeader = ParentNode != null ? ParentNode.Header : string.Empty, IconSymbol = Icon, IntrinsicModel = this };
        }

        public bool IsUserVar
        {
            get { return _userVar; }
            set
            {
                if (_userVar != value)
                {
                    _userVar = value;
                    NotifyPropertyChanged("IsUserVar");
                }
            }
        }

        public VarHeaderEnum FocusingCell
        {
            get { return _focusingCell; }
            set
            {
                // BasisModel must already be a VarTreeModel, because the cast result is
                // dereferenced directly. There is no equality check, so every assignment, even of
                // the same column, is pushed to the tree and raises FocusingCell again.
                VarTreeModel varTreeModel = BasisModel as VarTreeModel;
                varTreeModel.CurrentSelectedColumn = value;
                // An existing selection is kept; this row becomes the selected node only when the
                // tree has none.
                if (varTreeModel.CurrentlySelectedNode == null)
                    varTreeModel.CurrentlySelectedNode = this;
                varTreeModel.FocusingCell = this;
                _focusingCell = value;
                NotifyPropertyChanged("FocusingCell");
            }
        }

        public VarHeaderEnum BringIntoViewCell
        {
            get { return _bringIntoViewCell; }
            // Like FocusingCell, each assignment registers this row with the owning VarTreeModel
            // before storing the cell. It always notifies, so setting the same value again can
            // still prompt the view.
            set
            {
                (BasisModel as VarTreeModel).BringIntoViewNode = this;
                _bringIntoViewCell = value;
                NotifyPropertyChanged("BringIntoViewCell");
            }
        }

        public bool IsCaption
        {
            get { return _isCaption; }
            set
            {
                if (_isCaption != value)
                {
                    _isCaption = value;
                    // Captions and ordinary rows build different search text, so switching the
                    // flag rebuilds it. In an object initializer, assign Header before IsCaption
                    // so that the caption text picks it up.
                    MakeSearchText();
                    NotifyPropertyChanged("IsCaption");
                }
            }
        }

        public string Expression
        {
            get { return _expression; }
            set
            {
                if (_expression != value)
                {
                    _expression = value;
                    MakeSearchText();
                    NotifyPropertyChanged("Expression");
                }
            }
        }

        /// <summary>
        /// The four selection values and the custom-selection flag below are stored silently, with
        /// no change notification, so bound views see them only when they read them.
        /// </summary>
        public int SelectionStart
        {
            get { return _selectionStart; }
            set
            {
                if (value != _selectionStart)
                {
                    _selectionStart = value;
                }
            }
        }

        public int SelectionLength
        {
            get { return _selectionLength; }
            set
            {
                if (value != _selectionLength)
                {
                    _selectionLength = value;
                }
            }
        }

        public int SelectionStartOnEnterEdit
        {
            get { return _selectionStartOnEnterEdit; }
            set
            {
                if (value != _selectionStartOnEnterEdit)
                {
                    _selectionStartOnEnterEdit = value;
                }
            }
        }

        public int SelectionLengthOnEnterEdit
        {
            get { return _selectionLengthOnEnterEdit; }
            set
            {
                if (value != _selectionLengthOnEnterEdit)
                {
                    _selectionLengthOnEnterEdit = value;
                }
            }
        }

        public bool IsNeedCustomSelectionOnEnterEdit
        {
            get { return _needCustomSelectionOnEnterEdit; }
            set
            {
                if (value != _needCustomSelectionOnEnterEdit)
                {
                    _needCustomSelectionOnEnterEdit = value;
                }
            }
        }

        public string CalculatedValue
        {
            get { return _calculatedValue; }
            set
            {
                if (_calculatedValue != value)
                {
                    _calculatedValue = value;
                    MakeSearchText();
                    NotifyPropertyChanged("CalculatedValue");
                }
            }
        }

        public string Recalculation
        {
            get { return _recalculation; }
            set
            {
                if (_recalculation != value)
                {
                    _recalculation = value;
                    // Recalculation is not among the fields MakeSearchText reads, yet changing it
                    // still rebuilds the token.
                    MakeSearchText();
                    NotifyPropertyChanged("Recalculation");
                }
            }
        }

        public string Deviation
        {
            get { return _deviation; }
            set
            {
                if (_deviation != value)
                {
                    _deviation = value;
                    MakeSearchText();
                    NotifyPropertyChanged("Deviation");
                }
            }
        }

        public string ParameterDesc
        {
            get { return _parameterDesc; }
            set
            {
                if (_parameterDesc != value)
                {
                    _parameterDesc = value;
                    MakeSearchText();
                    NotifyPropertyChanged("ParameterDesc");
                }
            }
        }

        public string Comment
        {
            get { return _comment; }
            set
            {
                if (_comment != value)
                {
                    _comment = value;
                    MakeSearchText();
                    NotifyPropertyChanged("Comment");
                }
            }
        }

        /// <summary>
        /// The state flags and HasError only notify; none of them feeds the search text.
        /// </summary>
        public bool StateInterval
        {
            get { return _stateInterval; }
            set
            {
                if (_stateInterval != value)
                {
                    _stateInterval = value;
                    NotifyPropertyChanged("StateInterval");
                }
            }
        }

        public bool StateFunctional
        {
            get { return _stateFunctional; }
            set
            {
                if (_stateFunctional != value)
                {
                    _stateFunctional = value;
                    NotifyPropertyChanged("StateFunctional");
                }
            }
        }

        public bool StateExternal
        {
            get { return _stateExternal; }
            set
            {
                if (_stateExternal != value)
                {
                    _stateExternal = value;
                    NotifyPropertyChanged("StateExternal");
                }
            }
        }

        public bool StateInfo
        {
            get { return _stateInfo; }
            set
            {
                if (_stateInfo != value)
                {
                    _stateInfo = value;
                    NotifyPropertyChanged("StateInfo");
                }
            }
        }

        public bool StateUserTolerance
        {
            get { return _stateUserTolerance; }
            set
            {
                if (_stateUserTolerance != value)
                {
                    _stateUserTolerance = value;
                    NotifyPropertyChanged("StateUserTolerance");
                }
            }
        }


        public bool HasError
        {
            get { return _hasError; }
            set
            {
                if (_hasError != value)
                {
                    _hasError = value;
                    NotifyPropertyChanged("HasError");
                }
            }
        }

        public VarHeaderEnum ReadonlyColumns
        {
            get { return _readonlyColumns; }
            set
            {
                // On a caption row the assignment is dropped without notice, so a caption keeps
                // whatever set it had when IsCaption became true.
                if (!_isCaption && value != _readonlyColumns)
                {
                    _readonlyColumns = value;
                    NotifyPropertyChanged("ReadonlyColumns");
                }
            }
        }

        /// <summary>
        /// Редактируемые ячейки строки
        /// </summary>
        public VarHeaderEnum EditingCell
        {
            get { return _editingColumn; }
            // There is no equality check: each assignment raises EditingCell, even when the same
            // cells are set again.
            set
            {
                _editingColumn = value;
                NotifyPropertyChanged("EditingCell");
            }
        }

        /// <summary>
        /// Rebuilds two strings on the token. Text is a search string made of the parent header,
        /// the header and the non-empty fields run together; VarInfo is a readable summary. For a
        /// row with parent header "P", Header "v_2_1", Expression "3", CalculatedValue "3" and
        /// Comment "no comment", Text becomes "Pv_2_133no comment" and VarInfo becomes "v_2_1=3=3 ·
        /// no comment". It reads the current property values, so the result depends on which of
        /// them were set before the call.
        /// </summary>
        private void MakeSearchText()
        {
            // A caption puts only its own header into both strings and leaves its ParentHeader as
            // it was.
            if (_isCaption)
            {
                SearchVarTreeToken searchVarInfo = SearchToken as SearchVarTreeToken;
                searchVarInfo.Text = Header;
                searchVarInfo.VarInfo = Header;
            }
            else
            {
                SearchVarTreeToken searchVarInfo = SearchToken as SearchVarTreeToken;
                searchVarInfo.VarInfo = Header;
                // Without a parent, Text starts from the row header alone and the fields below
                // append to it.
                if (ParentNode != null)
                {
                    searchVarInfo.ParentHeader = ParentNode.Header;
                    SearchToken.Text = ParentNode.Header + Header;
                }
                else
                {
                    SearchToken.Text = Header;
                }
                // A null or empty field adds nothing, neither its value nor its separator.
                if (!String.IsNullOrEmpty(Expression))
                {
                    searchVarInfo.VarInfo += "=" + Expression;
                    SearchToken.Text += Expression;
                }
                if (!String.IsNullOrEmpty(CalculatedValue))
                {
                    searchVarInfo.VarInfo += "=" + CalculatedValue;
                    SearchToken.Text += CalculatedValue;
                }
                if (!String.IsNullOrEmpty(Deviation))
                {
                    searchVarInfo.VarInfo += " · " + Deviation;
                    SearchToken.Text += Deviation;
                }
                if (!String.IsNullOrEmpty(ParameterDesc))
                {
                    searchVarInfo.VarInfo += " · " + ParameterDesc;
                    SearchToken.Text += ParameterDesc;
                }
                if (!String.IsNullOrEmpty(Comment))
                {
                    searchVarInfo.VarInfo += " · " + Comment;
                    SearchToken.Text += Comment;
                }
            }
        }
        /// <summary>
        /// Returns the headers from the root down to this row, joined by "---". A row with no
        /// parent returns just its Header.
        /// </summary>
        public string GetHint()
        {
            return CreateHint(this);
        }

        /// <summary>
        /// Recurses up through ParentNode, so the root's header comes first: a root A with child B
        /// and grandchild C gives "A---B---C". The recursion is as deep as the row sits in the
        /// tree.
        /// </summary>
        private string CreateHint(BaseTreeItem itemModel)
        {
            string ParentCaption = string.Empty;
            string separator = string.Empty;
            if (itemModel.ParentNode != null)
            {
                ParentCaption = CreateHint(itemModel.ParentNode);
                separator = "---";
            }

            return ParentCaption + separator + itemModel.Header;
        }
    }
}
