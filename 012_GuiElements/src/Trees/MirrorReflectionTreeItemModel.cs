/*
 * Holds the row data of a tree item that shows extra cells for a mirror-reflection operation: an
 * insert way, an operation result, a component position, a phantom-visibility flag and a file
 * name. The constructors turn the insert-way and result enum values into FontButtonModel objects
 * whose Command.WParam carries the enum value as a uint, and that WParam is the key every later
 * lookup and match uses. Callers then fill InsertWayCollection and OperationResultCollection
 * through the Add methods, which reuse the current InsertWay or OperationResult object when its
 * WParam matches. Each property setter raises a change notification only when the stored value
 * differs.
 */
using GuiElements.Common.Types;
using GuiElements.DocumentTree;
using GuiElements.Localization.Provider;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Common = GuiElements.Common.Models;
using Rs = GuiElements.Properties.Resources;

namespace GuiElements.Trees
{
    // Inside the namespace, so that they win over the namespaces GuiElements.Common and GuiElements.Utils.
    using Common = GuiElements.Common.Models;
    using Utils = GuiElements.Localization.Provider.Utils;
    /// <summary>
    /// Each of the five cells has a visibility flag and an enabled flag; all start enabled in every
    /// constructor, while visibility depends on which constructor is used.
    /// </summary>
    public class MirrorReflectionTreeItemModel : ExplorerTreeItemModel
    {
        /// <summary>
        /// Builds an item with no mirror-reflection data: all five cells start hidden, position and
        /// file name are empty, phantom visibility is false, and _insertWay and _operationResult
        /// stay null. Because the Add...ToCollection methods read InsertWay.Command and
        /// OperationResult.Command, InsertWay and OperationResult have to be assigned before those
        /// methods are called on an item made this way.
        /// </summary>
        public MirrorReflectionTreeItemModel(string header, string icon)
        {
            Header = header;
            Icon = icon;
            _itemState = MirrorReflectionTreeItemState.Normal;
            _componentPosition = string.Empty;
            _isPhantomVisible = false;
            _fileName = string.Empty;
            _insertWayCellIsVisible = false;
            _operationResultCellIsVisible = false;
            _componentPositionCellIsVisible = false;
            _isPhantomVisibleCellIsVisible = false;
            _fileNameCellIsVisible = false;
            _insertWayCellIsEnabled = true;
            _operationResultCellIsEnabled = true;
            _componentPositionCellIsEnabled = true;
            _isPhantomVisibleCellIsEnabled = true;
            _fileNameCellIsEnabled = true;
            InsertWayCollection = new ObservableCollection<Common.FontButtonModel>();
            OperationResultCollection = new ObservableCollection<Common.FontButtonModel>();
            ComponentPositionCollection = new ObservableCollection<string>();
        }

        /// <summary>
        /// Builds an item whose five cells are all visible and enabled, with the insert way and
        /// result turned into button models. Fields are written directly rather than through the
        /// properties, so no change notification fires during construction.
        /// </summary>
        public MirrorReflectionTreeItemModel(string header, string icon, MirrorReflectionInsertWay insertWay, MirrorReflectionResult operationResult, string componentPosition, bool isPhantomVisible, string fileName)
        {
            Header = header;
            Icon = icon;
            _itemState = MirrorReflectionTreeItemState.Normal;
            _componentPosition = componentPosition;
            _isPhantomVisible = isPhantomVisible;
            _fileName = fileName;
            _insertWayCellIsVisible = true;
            _operationResultCellIsVisible = true;
            _componentPositionCellIsVisible = true;
            _isPhantomVisibleCellIsVisible = true;
            _fileNameCellIsVisible = true;
            _insertWayCellIsEnabled = true;
            _operationResultCellIsEnabled = true;
            _componentPositionCellIsEnabled = true;
            _isPhantomVisibleCellIsEnabled = true;
            _fileNameCellIsEnabled = true;

            // Each case builds the button model first and only then tags its Command.WParam,
            // because InsertWay reads _insertWay, which is null until the case assigns it. For
            // example, Symmetric gives a model with the localized
            // Dialog_ToolBar_SymmetricPositionComponent text and WParam equal to
            // (uint)MirrorReflectionInsertWay.Symmetric. A value not listed in the cases leaves
            // _insertWay null.
            switch (insertWay)
            {
                case MirrorReflectionInsertWay.None:
                    // None gets an empty header and no icon symbol, but still carries its WParam,
                    // so it is matched by the Add and Contains methods like the other values.
                    _insertWay = new Common.FontButtonModel { Header = string.Empty, IsHeaderVisible = false, IconSymbol = string.Empty };
                    InsertWay.Command.WParam = (uint)MirrorReflectionInsertWay.None;
                    break;
                case MirrorReflectionInsertWay.Mirror:
                    // The resource key and code point here are repeated in the third constructor
                    // and in AddInsertWayToCollection; all three places must change together or
                    // the reused and freshly built entries will differ.
                    _insertWay = new Common.FontButtonModel { Header = Utils.LocText(Rs.Dialog_ToolBar_MirrorReflectionComponent), IsHeaderVisible = false, IconSymbol = char.ConvertFromUtf32(0xEA7E) };
                    InsertWay.Command.WParam = (uint)MirrorReflectionInsertWay.Mirror;
                    break;
                case MirrorReflectionInsertWay.Symmetric:
                    _insertWay = new Common.FontButtonModel { Header = Utils.LocText(Rs.Dialog_ToolBar_SymmetricPositionComponent), IsHeaderVisible = false, IconSymbol = char.ConvertFromUtf32(0xEA7F) };
                    InsertWay.Command.WParam = (uint)MirrorReflectionInsertWay.Symmetric;
                    break;
            }

            // Same pattern for the result: four known values, each tagged with its own WParam
            // after its model is assigned, and any other value leaves _operationResult null.
            switch (operationResult)
            {
                case MirrorReflectionResult.None:
                    _operationResult = new Common.FontButtonModel { Header = string.Empty, IsHeaderVisible = false, IconSymbol = string.Empty };
                    OperationResult.Command.WParam = (uint)MirrorReflectionResult.None;
                    break;
                case MirrorReflectionResult.MirrorExecution:
                    // The code points and resource keys in this switch must stay in step with the
                    // third constructor and AddOperationResultToCollection.
                    _operationResult = new Common.FontButtonModel { Header = Utils.LocText(Rs.Dialog_ToolBar_CreateMirrorExecution), IsHeaderVisible = false, IconSymbol = char.ConvertFromUtf32(0xEA80) };
                    OperationResult.Command.WParam = (uint)MirrorReflectionResult.MirrorExecution;
                    break;
                case MirrorReflectionResult.MirrorView:
                    _operationResult = new Common.FontButtonModel { Header = Utils.LocText(Rs.Dialog_ToolBar_ShowComponentInMirrorView), IsHeaderVisible = false, IconSymbol = char.ConvertFromUtf32(0xEA82) };
                    OperationResult.Command.WParam = (uint)MirrorReflectionResult.MirrorView;
                    break;
                case MirrorReflectionResult.SaveToFile:
                    _operationResult = new Common.FontButtonModel { Header = Utils.LocText(Rs.Dialog_ToolBar_SaveMirrorComponentInFile), IsHeaderVisible = false, IconSymbol = char.ConvertFromUtf32(0xEA81) };
                    OperationResult.Command.WParam = (uint)MirrorReflectionResult.SaveToFile;
                    break;
            }

            // Created after the switches and left empty; the values passed in are not added to
            // them, so a caller has to add them through the Add methods to make them appear in the
            // lists.
            InsertWayCollection = new ObservableCollection<Common.FontButtonModel>();
            OperationResultCollection = new ObservableCollection<Common.FontButtonModel>();
            ComponentPositionCollection = new ObservableCollection<string>();
        }

        /// <summary>
        /// Same result as the previous constructor, except that the icon comes last among the
        /// parameters and Icon is assigned at the very end, after the collections are created.
        /// </summary>
        public MirrorReflectionTreeItemModel(string header, MirrorReflectionInsertWay insertWay, MirrorReflectionResult operationResult, string componentPosition, bool isPhantomVisible, string fileName, string icon)
        {
            Header = header;
            _itemState = MirrorReflectionTreeItemState.Normal;
            _componentPosition = componentPosition;
            _isPhantomVisible = isPhantomVisible;
            _fileName = fileName;
            _insertWayCellIsVisible = true;
            _operationResultCellIsVisible = true;
            _componentPositionCellIsVisible = true;
            _isPhantomVisibleCellIsVisible = true;
            _fileNameCellIsVisible = true;
            _insertWayCellIsEnabled = true;
            _operationResultCellIsEnabled = true;
            _componentPositionCellIsEnabled = true;
            _isPhantomVisibleCellIsEnabled = true;
            _fileNameCellIsEnabled = true;

            // Identical to the insert-way switch of the previous constructor; a value outside the
            // three cases leaves _insertWay null.
            switch (insertWay)
            {
                case MirrorReflectionInsertWay.None:
                    _insertWay = new Common.FontButtonModel { Header = string.Empty, IsHeaderVisible = false, IconSymbol = string.Empty };
                    InsertWay.Command.WParam = (uint)MirrorReflectionInsertWay.None;
                    break;
                case MirrorReflectionInsertWay.Mirror:
                    _insertWay = new Common.FontButtonModel { Header = Utils.LocText(Rs.Dialog_ToolBar_MirrorReflectionComponent), IsHeaderVisible = false, IconSymbol = char.ConvertFromUtf32(0xEA7E) };
                    InsertWay.Command.WParam = (uint)MirrorReflectionInsertWay.Mirror;
                    break;
                case MirrorReflectionInsertWay.Symmetric:
                    _insertWay = new Common.FontButtonModel { Header = Utils.LocText(Rs.Dialog_ToolBar_SymmetricPositionComponent), IsHeaderVisible = false, IconSymbol = char.ConvertFromUtf32(0xEA7F) };
                    InsertWay.Command.WParam = (uint)MirrorReflectionInsertWay.Symmetric;
                    break;
            }

            // Identical to the result switch of the previous constructor; a value outside the four
            // cases leaves _operationResult null.
            switch (operationResult)
            {
                case MirrorReflectionResult.None:
                    _operationResult = new Common.FontButtonModel { Header = string.Empty, IsHeaderVisible = false, IconSymbol = string.Empty };
                    OperationResult.Command.WParam = (uint)MirrorReflectionResult.None;
                    break;
                case MirrorReflectionResult.MirrorExecution:
                    _operationResult = new Common.FontButtonModel { Header = Utils.LocText(Rs.Dialog_ToolBar_CreateMirrorExecution), IsHeaderVisible = false, IconSymbol = char.ConvertFromUtf32(0xEA80) };
                    OperationResult.Command.WParam = (uint)MirrorReflectionResult.MirrorExecution;
                    break;
                case MirrorReflectionResult.MirrorView:
                    _operationResult = new Common.FontButtonModel { Header = Utils.LocText(Rs.Dialog_ToolBar_ShowComponentInMirrorView), IsHeaderVisible = false, IconSymbol = char.ConvertFromUtf32(0xEA82) };
                    OperationResult.Command.WParam = (uint)MirrorReflectionResult.MirrorView;
                    break;
                case MirrorReflectionResult.SaveToFile:
                    _operationResult = new Common.FontButtonModel { Header = Utils.LocText(Rs.Dialog_ToolBar_SaveMirrorComponentInFile), IsHeaderVisible = false, IconSymbol = char.ConvertFromUtf32(0xEA81) };
                    OperationResult.Command.WParam = (uint)MirrorReflectionResult.SaveToFile;
                    break;
            }
            InsertWayCollection = new ObservableCollection<Common.FontButtonModel>();
            OperationResultCollection = new ObservableCollection<Common.FontButtonModel>();
            ComponentPositionCollection = new ObservableCollection<string>();

            // Nothing above reads Icon, so setting it last gives the same state as the other full
            // constructor.
            Icon = icon;
        }

        #region Methods

        /// <summary>
        /// Adds one entry for insertWay to InsertWayCollection. When the current InsertWay already
        /// carries that WParam, that same object is added, so comparing a list entry with InsertWay
        /// by reference finds it; otherwise a fresh model is built with the same text and symbol
        /// the constructors use. There is no duplicate check: calling it twice for Mirror adds two
        /// entries, so callers can ask InsertWayCollectionContains first. A value outside the three
        /// cases adds nothing.
        /// </summary>
        public void AddInsertWayToCollection(MirrorReflectionInsertWay insertWay)
        {
            // Requires InsertWay to be non-null; with the header-and-icon constructor it stays
            // null until a caller assigns it.
            if (InsertWay.Command.WParam == (uint)insertWay)
            {
                InsertWayCollection.Add(InsertWay);
                return;
            }

            // Each fresh entry gets its WParam right after creation so that
            // InsertWayCollectionContains can find it later.
            switch (insertWay)
            {
                case MirrorReflectionInsertWay.None:
                    var noneItem = new Common.FontButtonModel { Header = string.Empty, IsHeaderVisible = false, IconSymbol = string.Empty };
                    noneItem.Command.WParam = (uint)MirrorReflectionInsertWay.None;
                    InsertWayCollection.Add(noneItem);
                    break;
                case MirrorReflectionInsertWay.Mirror:
                    var mirrorItem = new Common.FontButtonModel { Header = Utils.LocText(Rs.Dialog_ToolBar_MirrorReflectionComponent), IsHeaderVisible = false, IconSymbol = char.ConvertFromUtf32(0xEA7E) };
                    mirrorItem.Command.WParam = (uint)MirrorReflectionInsertWay.Mirror;
                    InsertWayCollection.Add(mirrorItem);
                    break;
                case MirrorReflectionInsertWay.Symmetric:
                    var symmetricItem = new Common.FontButtonModel { Header = Utils.LocText(Rs.Dialog_ToolBar_SymmetricPositionComponent), IsHeaderVisible = false, IconSymbol = char.ConvertFromUtf32(0xEA7F) };
                    symmetricItem.Command.WParam = (uint)MirrorReflectionInsertWay.Symmetric;
                    InsertWayCollection.Add(symmetricItem);
                    break;
            }
        }

        /// <summary>
        /// Adds one entry for result to OperationResultCollection, reusing the current
        /// OperationResult object when its WParam matches and otherwise building a fresh model like
        /// the constructors do. As with insert ways, repeated calls add repeated entries, and a
        /// value outside the four cases adds nothing.
        /// </summary>
        public void AddOperationResultToCollection(MirrorReflectionResult result)
        {
            // Requires OperationResult to be non-null; the header-and-icon constructor leaves it
            // null.
            if (OperationResult.Command.WParam == (uint)result)
            {
                OperationResultCollection.Add(OperationResult);
                return;
            }

            switch (result)
            {
                case MirrorReflectionResult.None:
                    var noneResultItem = new Common.FontButtonModel { Header = string.Empty, IsHeaderVisible = false, IconSymbol = string.Empty };
                    noneResultItem.Command.WParam = (uint)MirrorReflectionResult.None;
                    OperationResultCollection.Add(noneResultItem);
                    break;
                case MirrorReflectionResult.MirrorExecution:
                    var executionItem = new Common.FontButtonModel { Header = Utils.LocText(Rs.Dialog_ToolBar_CreateMirrorExecution), IsHeaderVisible = false, IconSymbol = char.ConvertFromUtf32(0xEA80) };
                    executionItem.Command.WParam = (uint)MirrorReflectionResult.MirrorExecution;
                    OperationResultCollection.Add(executionItem);
                    break;
                case MirrorReflectionResult.MirrorView:
                    var MirrorViewItem = new Common.FontButtonModel { Header = Utils.LocText(Rs.Dialog_ToolBar_ShowComponentInMirrorView), IsHeaderVisible = false, IconSymbol = char.ConvertFromUtf32(0xEA82) };
                    MirrorViewItem.Command.WParam = (uint)MirrorReflectionResult.MirrorView;
                    OperationResultCollection.Add(MirrorViewItem);
                    break;
                case MirrorReflectionResult.SaveToFile:
                    var saveItem = new Common.FontButtonModel { Header = Utils.LocText(Rs.Dialog_ToolBar_SaveMirrorComponentInFile), IsHeaderVisible = false, IconSymbol = char.ConvertFromUtf32(0xEA81) };
                    saveItem.Command.WParam = (uint)MirrorReflectionResult.SaveToFile;
                    OperationResultCollection.Add(saveItem);
                    break;
            }
        }

        /// <summary>
        /// Matches by Command.WParam, not by object, so both the reused InsertWay and a freshly
        /// built entry count. Returns true if any entry carries the value; an empty collection
        /// gives false.
        /// </summary>
        public bool InsertWayCollectionContains(MirrorReflectionInsertWay insertWay)
        {
            var item = InsertWayCollection.Where(n => n.Command.WParam == (uint)insertWay).FirstOrDefault();

            return item != null;
        }

        /// <summary>
        /// Same value-based match for results; for example, after
        /// AddOperationResultToCollection(MirrorView) this returns true for MirrorView and false
        /// for SaveToFile unless that was added too.
        /// </summary>
        public bool OperationResultCollectionContains(MirrorReflectionResult result)
        {
            var item = OperationResultCollection.Where(n => n.Command.WParam == (uint)result).FirstOrDefault();

            return item != null;
        }
        #endregion Methods

        /// <summary>
        /// No roaming control is offered for this item kind; callers receive null.
        /// </summary>
        public override FrameworkElement ProvideRoamingControl()
        {
            return null;
        }

        /// <summary>
        /// Returns the mirrorReflectionItem tag for this item kind.
        /// </summary>
        public override TreeItemType Type()
        {
            return TreeItemType.mirrorReflectionItem;
        }

        /// <summary>
        /// The five visibility flags share one pattern: the setter stores and notifies only on
        /// change, and the name passed to NotifyPropertyChanged is a string literal, so renaming a
        /// property needs the literal changed too or the notification will carry the old name.
        /// </summary>
        public bool InsertWayCellIsVisible
        {
            get
            {
                return _insertWayCellIsVisible;
            }
            set
            {
                if (_insertWayCellIsVisible != value)
                {
                    _insertWayCellIsVisible = value;
                    NotifyPropertyChanged("InsertWayCellIsVisible");
                }
            }
        }
        public bool OperationResultCellIsVisible
        {
            get
            {
                return _operationResultCellIsVisible;
            }
            set
            {
                if (_operationResultCellIsVisible != value)
                {
                    _operationResultCellIsVisible = value;
                    NotifyPropertyChanged("OperationResultCellIsVisible");
                }
            }
        }
        public bool ComponentPositionCellIsVisible
        {
            get
            {
                return _componentPositionCellIsVisible;
            }
            set
            {
                if (_componentPositionCellIsVisible != value)
                {
                    _componentPositionCellIsVisible = value;
                    NotifyPropertyChanged("ComponentPositionCellIsVisible");
                }
            }
        }
        public bool IsPhantomVisibleCellIsVisible
        {
            get
            {
                return _isPhantomVisibleCellIsVisible;
            }
            set
            {
                if (_isPhantomVisibleCellIsVisible != value)
                {
                    _isPhantomVisibleCellIsVisible = value;
                    NotifyPropertyChanged("IsPhantomVisibleCellIsVisible");
                }
            }
        }
        public bool FileNameCellIsVisible
        {
            get
            {
                return _fileNameCellIsVisible;
            }
            set
            {
                if (_fileNameCellIsVisible != value)
                {
                    _fileNameCellIsVisible = value;
                    NotifyPropertyChanged("FileNameCellIsVisible");
                }
            }
        }

        /// <summary>
        /// The five enabled flags start true in every constructor and follow the same
        /// store-and-notify-on-change pattern with literal names.
        /// </summary>
        public bool InsertWayCellIsEnabled
        {
            get
            {
                return _insertWayCellIsEnabled;
            }
            set
            {
                if (_insertWayCellIsEnabled != value)
                {
                    _insertWayCellIsEnabled = value;
                    NotifyPropertyChanged("InsertWayCellIsEnabled");
                }
            }
        }
        public bool OperationResultCellIsEnabled
        {
            get
            {
                return _operationResultCellIsEnabled;
            }
            set
            {
                if (_operationResultCellIsEnabled != value)
                {
                    _operationResultCellIsEnabled = value;
                    NotifyPropertyChanged("OperationResultCellIsEnabled");
                }
            }
        }
        public bool ComponentPositionCellIsEnabled
        {
            get
            {
                return _componentPositionCellIsEnabled;
            }
            set
            {
                if (_componentPositionCellIsEnabled != value)
                {
                    _componentPositionCellIsEnabled = value;
                    NotifyPropertyChanged("ComponentPositionCellIsEnabled");
                }
            }
        }
        public bool IsPhantomVisibleCellIsEnabled
        {
            get
            {
                return _isPhantomVisibleCellIsEnabled;
            }
            set
            {
                if (_isPhantomVisibleCellIsEnabled != value)
                {
                    _isPhantomVisibleCellIsEnabled = value;
                    NotifyPropertyChanged("IsPhantomVisibleCellIsEnabled");
                }
            }
        }
        public bool FileNameCellIsEnabled
        {
            get
            {
                return _fileNameCellIsEnabled;
            }
            set
            {
                if (_fileNameCellIsEnabled != value)
                {
                    _fileNameCellIsEnabled = value;
                    NotifyPropertyChanged("FileNameCellIsEnabled");
                }
            }
        }

        /// <summary>
        /// ItemState starts as Normal in every constructor and is changed only through this setter.
        /// </summary>
        public MirrorReflectionTreeItemState ItemState
        {
            get
            {
                return _itemState;
            }
            set
            {
                if (_itemState != value)
                {
                    _itemState = value;
                    NotifyPropertyChanged("ItemState");
                }
            }
        }
        /// <summary>
        /// Replacing InsertWay does not touch InsertWayCollection; later calls to
        /// AddInsertWayToCollection compare against whatever InsertWay holds at that moment.
        /// </summary>
        public Common.FontButtonModel InsertWay
        {
            get
            {
                return _insertWay;
            }
            set
            {
                if (_insertWay != value)
                {
                    _insertWay = value;
                    NotifyPropertyChanged("InsertWay");
                }
            }
        }
        /// <summary>
        /// Replacing OperationResult likewise leaves OperationResultCollection as it is; only later
        /// Add calls see the new object.
        /// </summary>
        public Common.FontButtonModel OperationResult
        {
            get
            {
                return _operationResult;
            }
            set
            {
                if (_operationResult != value)
                {
                    _operationResult = value;
                    NotifyPropertyChanged("OperationResult");
                }
            }
        }
        /// <summary>
        /// Empty after the header-and-icon constructor, otherwise the constructor argument; it is
        /// not checked against ComponentPositionCollection.
        /// </summary>
        public string ComponentPosition
        {
            get
            {
                return _componentPosition;
            }
            set
            {
                if (_componentPosition != value)
                {
                    _componentPosition = value;
                    NotifyPropertyChanged("ComponentPosition");
                }
            }
        }
        /// <summary>
        /// No constructor sets Uid, so it starts null until a caller assigns it.
        /// </summary>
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
                    NotifyPropertyChanged("Uid");
                }
            }
        }
        /// <summary>
        /// False after the header-and-icon constructor, otherwise taken from the constructor
        /// argument.
        /// </summary>
        public bool IsPhantomVisible
        {
            get
            {
                return _isPhantomVisible;
            }
            set
            {
                if (_isPhantomVisible != value)
                {
                    _isPhantomVisible = value;
                    NotifyPropertyChanged("IsPhantomVisible");
                }
            }
        }
        /// <summary>
        /// Empty after the header-and-icon constructor, otherwise the constructor argument as
        /// passed.
        /// </summary>
        public string FileName
        {
            get
            {
                return _fileName;
            }
            set
            {
                if (_fileName != value)
                {
                    _fileName = value;
                    NotifyPropertyChanged("FileName");
                }
            }
        }

        /// <summary>
        /// The private setters keep these collection objects fixed after construction; their
        /// contents change in place, which ObservableCollection reports to anything bound to them.
        /// </summary>
        public ObservableCollection<Common.FontButtonModel> InsertWayCollection { get; private set; }
        public ObservableCollection<Common.FontButtonModel> OperationResultCollection { get; private set; }
        public ObservableCollection<string> ComponentPositionCollection { get; private set; }

        #region Private fields

        /// <summary>
        /// Constructors write these fields directly, bypassing the setters and their notifications.
        /// </summary>
        private bool _insertWayCellIsVisible;
        private bool _operationResultCellIsVisible;
        private bool _componentPositionCellIsVisible;
        private bool _isPhantomVisibleCellIsVisible;
        private bool _fileNameCellIsVisible;
        private bool _insertWayCellIsEnabled;
        private bool _operationResultCellIsEnabled;
        private bool _componentPositionCellIsEnabled;
        private bool _isPhantomVisibleCellIsEnabled;
        private bool _fileNameCellIsEnabled;
        private MirrorReflectionTreeItemState _itemState;
        private Common.FontButtonModel _insertWay;
        private Common.FontButtonModel _operationResult;
        private string _componentPosition;
        private bool _isPhantomVisible;
        private string _fileName;
        private string _uid;

        #endregion
    }
}
