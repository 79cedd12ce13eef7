/*
 * Holds the view-model of a seven-column variable tree. Each column is a VarHeaderItemModel whose
 * Index is its position in the observable HeaderItems collection, and whose Width feeds the
 * positional Width0..Width6 properties. A column counts as shown when its Width is above zero. Six
 * checkable menu items mirror the non-name columns and drive the Is*Enabled flags, raising a
 * settings change unless a restore is in progress. StoreColumnsParams copies the live layout into
 * a per-model dictionary, and RestoreColumnsParams applies one back, possibly from another
 * instance, reorders the headers by Index and re-raises every bound property.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using GuiElements.Common;

namespace GuiElements.ApplicationModels
{
	public class VarTreeModel : BaseTreeModel
	{
		/// <summary>
		/// Field initializers run before this body, so all seven headers and six menu items already
		/// exist, with widths read from application resources, when they are wired up here.
		/// </summary>
		public VarTreeModel()
			: base(TreeKindEnum.VarTree)
		{
			Icon = char.ConvertFromUtf32(0xE6AA);

			// The array order fixes the initial order of _headers and matches the Index values
			// 0..6 set in the field initializers, so each header's Index equals its position from
			// the start.
			foreach (var header in new[] { _headerVarName, _headerExpr, _headerValue, _headerRecalc, _headerDeviat, _headerParam, _headerComment })
			{
				header.PropertyChanged += HeaderItem_PropertyChanged;
				header.SplitterDragCompleted += HeaderDragCompleted;
				_headers.Add(header);
			}

			// Visibility flags start from the initial widths: the expression, value, parameter and
			// comment columns take a resource width, while the recalculated and deviation columns
			// start at Width 0 and so begin disabled.
			_isExprEnabled = _headerExpr.Width > 0;
			_isValueEnabled = _headerValue.Width > 0;
			_isRecalcEnabled = _headerRecalc.Width > 0;
			_isDeviatEnabled = _headerDeviat.Width > 0;
			_isParamEnabled = _headerParam.Width > 0;
			_isCommentEnabled = _headerComment.Width > 0;

			// Menu checks are synced before the PropertyChanged handlers are attached below, so
			// this initial sync cannot trigger a settings change.
			_menuExpr.IsChecked = _isExprEnabled;
			_menuValue.IsChecked = _isValueEnabled;
			_menuRecalc.IsChecked = _isRecalcEnabled;
			_menuDeviat.IsChecked = _isDeviatEnabled;
			_menuParam.IsChecked = _isParamEnabled;
			_menuComment.IsChecked = _isCommentEnabled;

			// Menu items follow the header order minus the name column, which has no visibility
			// toggle.
			AddMenuItem(_menuExpr);
			AddMenuItem(_menuValue);
			AddMenuItem(_menuRecalc);
			AddMenuItem(_menuDeviat);
			AddMenuItem(_menuParam);
			AddMenuItem(_menuComment);

			_menuExpr.PropertyChanged += MenuExpr_PropertyChanged;
			_menuValue.PropertyChanged += MenuValue_PropertyChanged;
			_menuRecalc.PropertyChanged += MenuRecalc_PropertyChanged;
			_menuDeviat.PropertyChanged += MenuDeviat_PropertyChanged;
			_menuParam.PropertyChanged += MenuParam_PropertyChanged;
			_menuComment.PropertyChanged += MenuComment_PropertyChanged;
            // The default layout looks up its tab index in the ledger by this layout object ID, so
            // the ID must be assigned first.
            layoutObjectID = "LOBJ_VAR_TREE"; 
            defaultLayoutParameters = new Common.LayoutParameters
                                      {
                                          LayoutDockModern = Common.LayoutDockEnum.LeftHub,
                                          HubIndexModern = 0,
                                          StrandIndexModern = 0,
                                          TabIndexModern = LayoutObjectsIdLedger.GetTabIndexForObj( layoutObjectID )
                                      };
            // The custom layout starts out equal to the default layout.
            customLayoutParameters = defaultLayoutParameters;
            EnableSearch = true;

			// Snapshots each header's starting Index, Width and OldWidth into
			// _defaultColumnsParams by HeaderID for RestoreDefaultSettings; for example, the
			// deviation entry gets Index 4, Width 0 and OldWidth 40.
			foreach (var header in HeaderItems)
			{
				var defaultHeader = _defaultColumnsParams[header.HeaderID];

				defaultHeader.Index = header.Index;
				defaultHeader.Width = header.Width;
				defaultHeader.OldWidth = header.OldWidth;
			}
		}

		/// <summary>
		/// All six menu handlers follow this pattern: on an IsChecked change they copy the check
		/// state into the matching Is*Enabled property, which notifies only if the value differs,
		/// then raise SettingChanged unless RestoreColumnsParams holds
		/// _lockSettingChangedNotification; other property names are ignored.
		/// </summary>
		void MenuExpr_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "IsChecked")
			{
				this.IsExprEnabled = _menuExpr.IsChecked;

				if (!_lockSettingChangedNotification)
					OnSettingChanged(EventArgs.Empty);
			}
		}

		void MenuValue_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "IsChecked")
			{
				this.IsValueEnabled = _menuValue.IsChecked;

				if (!_lockSettingChangedNotification)
					OnSettingChanged(EventArgs.Empty);
			}
		}

		void MenuRecalc_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "IsChecked")
			{
				this.IsRecalcEnabled = _menuRecalc.IsChecked;

				if (!_lockSettingChangedNotification)
					OnSettingChanged(EventArgs.Empty);
			}
		}

		void MenuDeviat_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "IsChecked")
			{
				this.IsDeviatEnabled = _menuDeviat.IsChecked;

				if (!_lockSettingChangedNotification)
					OnSettingChanged(EventArgs.Empty);
			}
		}

		void MenuParam_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "IsChecked")
			{
				this.IsParamEnabled = _menuParam.IsChecked;

				if (!_lockSettingChangedNotification)
					OnSettingChanged(EventArgs.Empty);
			}
		}

		void MenuComment_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "IsChecked")
			{
				this.IsCommentEnabled = _menuComment.IsChecked;

				if (!_lockSettingChangedNotification)
					OnSettingChanged(EventArgs.Empty);
			}
		}

        /// <summary>
        /// Empties the inherited toolbar item list and raises ToolBarItems so bindings refresh.
        /// </summary>
        public void ClearToolBar()
        {
            _toolBarItems.Clear();
            NotifyPropertyChanged("ToolBarItems");
        }

        /// <summary>
        /// Returns a new RoamingVarTree control on every call; nothing is cached here.
        /// </summary>
        public override FrameworkElement ProvideRoamingControl()
        {
            return new VarTree.RoamingVarTree();
        }

        /// <summary>
        /// Moves the header at oldIndex to newIndex and rewrites every header's Index to its new
        /// position; for example, Move(0, 2) on [Name, Expr, Value] gives [Expr, Value, Name] with
        /// Indices 0, 1, 2, so IndexName becomes 2.
        /// </summary>
        public override void Move(int oldIndex, int newIndex)
		{
			_headers.Move(oldIndex, newIndex);
			// Renumbering keeps the rule that Index equals position, which Width0..Width6 and
			// HeaderItem_PropertyChanged rely on.
			for (var i = 0; i < _headers.Count; i++)
				_headers[i].Index = i;

			// All seven Index and Width properties are raised because one move can shift every
			// column between the old and new positions.
			NotifyPropertyChanged("IndexName");
			NotifyPropertyChanged("IndexExpression");
			NotifyPropertyChanged("IndexValue");
			NotifyPropertyChanged("IndexRecalculated");
			NotifyPropertyChanged("IndexDeviation");
			NotifyPropertyChanged("IndexParamter");
			NotifyPropertyChanged("IndexComment");

			NotifyPropertyChanged("Width0");
			NotifyPropertyChanged("Width1");
			NotifyPropertyChanged("Width2");
			NotifyPropertyChanged("Width3");
			NotifyPropertyChanged("Width4");
			NotifyPropertyChanged("Width5");
			NotifyPropertyChanged("Width6");

			// A reorder counts as a settings change at once, while width edits are reported only
			// through HeaderDragCompleted.
			OnSettingChanged(EventArgs.Empty);
		}

		/// <summary>
		/// Live column order; Width0..Width6 read by position in this collection, so it must stay
		/// sorted by Index.
		/// </summary>
		private readonly ObservableItemsCollection<VarTree.VarHeaderItemModel> _headers = new();

		/// <summary>
		/// The name column uses the large resource width and a higher minimum of 70; the unboxing
		/// cast fails unless the resource holds a double.
		/// </summary>
		private readonly VarTree.VarHeaderItemModel _headerVarName =
			new(VarTree.VarHeaderEnum.Name)
			{
				Header = Localization.Provider.Utils.LocText(Properties.Resources.VarTree_ColumnHeader_Name, "Braverio"),
				Index = 0,
                Width = (double)Application.Current.Resources["LargeVarTreeColumnWidth"],
                OldWidth = (double)Application.Current.Resources["LargeVarTreeColumnWidth"],
				MinWidth = 70
			};

		private readonly VarTree.VarHeaderItemModel _headerExpr = new(VarTree.VarHeaderEnum.Expression)
		{
			Header = Localization.Provider.Utils.LocText(Properties.Resources.VarTree_ColumnHeader_Expression, "Braverio"),
			Index = 1,
            Width = (double)Application.Current.Resources["VarTreeColumnWidth"],
            OldWidth = (double)Application.Current.Resources["VarTreeColumnWidth"],
			MinWidth = 30
		}; 

		private readonly VarTree.VarHeaderItemModel _headerValue = new(VarTree.VarHeaderEnum.CalculatedValue)
		{
			Header = Localization.Provider.Utils.LocText(Properties.Resources.VarTree_ColumnHeader_CalcValue, "Braverio"),
			Index = 2,
            Width = (double)Application.Current.Resources["VarTreeColumnWidth"],
            OldWidth = (double)Application.Current.Resources["VarTreeColumnWidth"],
			MinWidth = 30
		};

		/// <summary>
		/// The recalculated and deviation columns start hidden with Width 0, while OldWidth holds
		/// 40.
		/// </summary>
		private readonly VarTree.VarHeaderItemModel _headerRecalc = new(VarTree.VarHeaderEnum.RecalculatedValue)
		{
			Header = Localization.Provider.Utils.LocText(Properties.Resources.VarTree_ColumnHeader_RecalcValue, "Braverio"),
			Index = 3,
			Width = 0,
			OldWidth = 40,
			MinWidth = 30
		};

		private readonly VarTree.VarHeaderItemModel _headerDeviat = new(VarTree.VarHeaderEnum.Deviation)
		{
			Header = Localization.Provider.Utils.LocText(Properties.Resources.VarTree_ColumnHeader_Deviation, "Braverio"),
			Index = 4,
			Width = 0,
			OldWidth = 40,
			MinWidth = 30
		};

		private readonly VarTree.VarHeaderItemModel _headerParam = new(VarTree.VarHeaderEnum.ParameterDescription)
		{
			Header = Localization.Provider.Utils.LocText(Properties.Resources.VarTree_ColumnHeader_ParamDescr, "Braverio"),
			Index = 5,
            Width = (double)Application.Current.Resources["VarTreeColumnWidth"],
            OldWidth = (double)Application.Current.Resources["VarTreeColumnWidth"],
			MinWidth = 30
		};

		private readonly VarTree.VarHeaderItemModel _headerComment = new(VarTree.VarHeaderEnum.Comment)
		{
			Header = Localization.Provider.Utils.LocText(Properties.Resources.VarTree_ColumnHeader_Comment, "Braverio"),
			Index = 6,
            Width = (double)Application.Current.Resources["VarTreeColumnWidth"],
            OldWidth = (double)Application.Current.Resources["VarTreeColumnWidth"],
			MinWidth = 30
		};

		/// <summary>
		/// Backing flags for column visibility, derived from Width &gt; 0 in the constructor and in
		/// RestoreColumnsParams, and otherwise set from the menu checks.
		/// </summary>
		private bool _isExprEnabled;
		private bool _isValueEnabled;
		private bool _isRecalcEnabled;
		private bool _isDeviatEnabled;
		private bool _isParamEnabled;
		private bool _isCommentEnabled;

		/// <summary>
		/// One checkable toggle per optional column, labelled with the same localized text as its
		/// header; the command carries zero IDs and an empty string, and this class reacts to the
		/// toggles only through IsChecked changes.
		/// </summary>
		private readonly Common.Models.MenuItem _menuExpr = new()
		{
			Command = new Commands.WpfCommandParams(0, 0, ""),
			Text = Localization.Provider.Utils.LocText(Properties.Resources.VarTree_ColumnHeader_Expression, "Braverio"),
			CheckStyle = Common.Models.MenuItemStyleEnum.Checkable
		};

		private readonly Common.Models.MenuItem _menuValue = new()
		{
			Command = new Commands.WpfCommandParams(0, 0, ""),
			Text = Localization.Provider.Utils.LocText(Properties.Resources.VarTree_ColumnHeader_CalcValue, "Braverio"),
			CheckStyle = Common.Models.MenuItemStyleEnum.Checkable
		};

		private readonly Common.Models.MenuItem _menuRecalc = new()
		{
			Command = new Commands.WpfCommandParams(0, 0, ""),
			Text = Localization.Provider.Utils.LocText(Properties.Resources.VarTree_ColumnHeader_RecalcValue, "Braverio"),
			CheckStyle = Common.Models.MenuItemStyleEnum.Checkable
		};

		private readonly Common.Models.MenuItem _menuDeviat = new()
		{
			Command = new Commands.WpfCommandParams(0, 0, ""),
			Text = Localization.Provider.Utils.LocText(Properties.Resources.VarTree_ColumnHeader_Deviation, "Braverio"),
			CheckStyle = Common.Models.MenuItemStyleEnum.Checkable
		};

		private readonly Common.Models.MenuItem _menuParam = new()
		{
			Command = new Commands.WpfCommandParams(0, 0, ""),
			Text = Localization.Provider.Utils.LocText(Properties.Resources.VarTree_ColumnHeader_ParamDescr, "Braverio"),
			CheckStyle = Common.Models.MenuItemStyleEnum.Checkable
		};

		private readonly Common.Models.MenuItem _menuComment = new()
		{
			Command = new Commands.WpfCommandParams(0, 0, ""),
			Text = Localization.Provider.Utils.LocText(Properties.Resources.VarTree_ColumnHeader_Comment, "Braverio"),
			CheckStyle = Common.Models.MenuItemStyleEnum.Checkable
		};

		/// <summary>
		/// Each column's current position, read from its header's Index; Move and
		/// RestoreColumnsParams raise these explicitly because Index changes without passing
		/// through this class.
		/// </summary>
		public int IndexName { get { return _headerVarName.Index; } }
		public int IndexExpression { get { return _headerExpr.Index; } }
		public int IndexValue { get { return _headerValue.Index; } }
		public int IndexRecalculated { get { return _headerRecalc.Index; } }
		public int IndexDeviation { get { return _headerDeviat.Index; } }
		public int IndexParamter { get { return _headerParam.Index; } }
		public int IndexComment { get { return _headerComment.Index; } }

		/// <summary> Отображать колонку "Выражение" </summary>
		public bool IsExprEnabled
		{
			get { return _isExprEnabled; }
			set
			{
				// Notifies only on a real change, so a menu handler that reassigns the same value
				// raises nothing; changing the flag does not alter the column's Width here.
				if (_isExprEnabled != value)
				{
					_isExprEnabled = value;
					this.NotifyPropertyChanged("IsExprEnabled");
				}
			}
		}

		/// <summary> Отображать колонку "Рассчитанное значение" </summary>
		public bool IsValueEnabled
		{
			get { return _isValueEnabled; }
			set
			{
				if (_isValueEnabled != value)
				{
					_isValueEnabled = value;
					this.NotifyPropertyChanged("IsValueEnabled");
				}
			}
		}

		/// <summary> Отображать колонку "Пересчитанное значение" </summary>
		public bool IsRecalcEnabled
		{
			get { return _isRecalcEnabled; }
			set
			{
				if (_isRecalcEnabled != value)
				{
					_isRecalcEnabled = value;
					this.NotifyPropertyChanged("IsRecalcEnabled");
				}
			}
		}

		/// <summary> Отображать колонку "Отклонение" </summary>
		public bool IsDeviatEnabled
		{
			get { return _isDeviatEnabled; }
			set
			{
				if (_isDeviatEnabled != value)
				{
					_isDeviatEnabled = value;
					this.NotifyPropertyChanged("IsDeviatEnabled");
				}
			}
		}

		/// <summary> Отображать колонку "Описание параметра" </summary>
		public bool IsParamEnabled
		{
			get { return _isParamEnabled; }
			set
			{
				if (_isParamEnabled != value)
				{
					_isParamEnabled = value;
					this.NotifyPropertyChanged("IsParamEnabled");
				}
			}
		}

		/// <summary> Отображать колонку "Комментарий" </summary>
		public bool IsCommentEnabled
		{
			get { return _isCommentEnabled; }
			set
			{
				if (_isCommentEnabled != value)
				{
					_isCommentEnabled = value;
					this.NotifyPropertyChanged("IsCommentEnabled");
				}
			}
		}

		/// <summary>
		/// Widths by display position, not by column: Width0 is whichever header is first in
		/// _headers, so their meaning shifts after Move or RestoreColumnsParams.
		/// </summary>
		public double Width0 { get { return _headers[0].Width; } }
		public double Width1 { get { return _headers[1].Width; } }
		public double Width2 { get { return _headers[2].Width; } }
		public double Width3 { get { return _headers[3].Width; } }
		public double Width4 { get { return _headers[4].Width; } }
		public double Width5 { get { return _headers[5].Width; } }
		public double Width6 { get { return _headers[6].Width; } }

		public ObservableItemsCollection<VarTree.VarHeaderItemModel> HeaderItems
		{
			get { return _headers; }
		}

		private VarTree.VarHeaderEnum _currentSelectedColumn;
		public VarTree.VarHeaderEnum CurrentSelectedColumn
		{
			get { return _currentSelectedColumn; }
			// The internal setter raises no change notification, so bindings do not see updates to
			// the selected column.
			internal set
			{
				_currentSelectedColumn = value;
			}
		}

		private VarTree.VarTreeItemModel _focusingCell;
		public VarTree.VarTreeItemModel FocusingCell
		{
			get { return _focusingCell; }
			// Raises FocusingCell on every assignment, even when the same item is assigned again.
			set
			{
				_focusingCell = value;
				NotifyPropertyChanged("FocusingCell");
			}
		}

		/// <summary>
		/// Always reports false, and assignments are ignored.
		/// </summary>
		public override bool IsFinLegit { get => false; set { } }

		#region Избранное

		/// <summary> Является ли дерево избранным на Вкладке Общие - панель Избранное» (только для КОМПАС).</summary>
		[System.Xml.Serialization.XmlIgnore]
		public override bool IsAvailable { get => base.IsAvailable; set => base.IsAvailable = value; }

		#endregion

		/// <summary>
		/// Saved column layout keyed by column. Its entries are separate objects from the live
		/// headers and get values only through StoreColumnsParams and RestoreDefaultSettings;
		/// ColumnParams exposes it so RestoreColumnsParams on another instance can read it.
		/// </summary>
		private readonly Dictionary<VarTree.VarHeaderEnum, VarTree.VarHeaderItemModel> _columnsParams = new()
		{
			{ VarTree.VarHeaderEnum.Name, new VarTree.VarHeaderItemModel(VarTree.VarHeaderEnum.Name) },
			{ VarTree.VarHeaderEnum.Expression, new VarTree.VarHeaderItemModel(VarTree.VarHeaderEnum.Expression) },
			{ VarTree.VarHeaderEnum.CalculatedValue, new VarTree.VarHeaderItemModel(VarTree.VarHeaderEnum.CalculatedValue) },
			{ VarTree.VarHeaderEnum.RecalculatedValue, new VarTree.VarHeaderItemModel(VarTree.VarHeaderEnum.RecalculatedValue) },
			{ VarTree.VarHeaderEnum.Deviation, new VarTree.VarHeaderItemModel(VarTree.VarHeaderEnum.Deviation) },
			{ VarTree.VarHeaderEnum.ParameterDescription, new VarTree.VarHeaderItemModel(VarTree.VarHeaderEnum.ParameterDescription) },
			{ VarTree.VarHeaderEnum.Comment, new VarTree.VarHeaderItemModel(VarTree.VarHeaderEnum.Comment) }
		};

        /// <summary>
        /// Copies each live header's Index, Width and OldWidth over its saved entry; the live
        /// headers themselves are not changed.
        /// </summary>
        public void StoreColumnsParams()
		{
			foreach (var header in HeaderItems)
			{
				var oldHeader = _columnsParams[header.HeaderID];

				oldHeader.Index = header.Index;
				oldHeader.Width = header.Width;
                oldHeader.OldWidth = header.OldWidth;
			}
		}

        /// <summary>
        /// Applies a saved layout, read from treeModel's dictionary (which may be this instance's
        /// own), to the live headers, in this order: copy values, rebuild _headers sorted by Index,
        /// derive the visibility flags from widths, then raise collection and property
        /// notifications.
        /// </summary>
        public void RestoreColumnsParams(VarTreeModel treeModel)
        {
            if (treeModel._columnsParams.Count == 0)
                return;

            foreach (var header in HeaderItems)
            {
                var oldHeader = treeModel.ColumnParams[header.HeaderID];

                header.Index = oldHeader.Index;
                header.Width = oldHeader.Width;
                header.OldWidth = oldHeader.OldWidth;

            }//foreach

            // Sorting by the restored Index puts each header at its Index position so that the
            // positional widths match; for example, restored Indices Expr 0, Value 1, Name 2
            // rebuild the list as Expr, Value, Name.
            var _headersTemp = _headers.OrderBy(n => n.Index).ToList();

            // The clear and re-add run between SuspendNotifications and ResumeNotifications, and
            // the explicit NotifyCollectionChanged below then reports the rebuilt list.
            _headers.SuspendNotifications();

            _headers.Clear();

            foreach (var header in _headersTemp)
                _headers.Add(header);

            _headers.ResumeNotifications();

            // The lock keeps the menu handlers from raising SettingChanged while IsChecked is
            // assigned below. Each chained assignment sets the field first, so a handler that then
            // sets the property sees an equal value and raises nothing; the flags are announced
            // explicitly at the end instead.
            _lockSettingChangedNotification = true;

            _menuComment.IsChecked = _isCommentEnabled = (_headerComment.Width > 0);
            _menuDeviat.IsChecked = _isDeviatEnabled = (_headerDeviat.Width > 0);
            _menuExpr.IsChecked = _isExprEnabled = (_headerExpr.Width > 0);
            _menuParam.IsChecked = _isParamEnabled = (_headerParam.Width > 0);
            _menuRecalc.IsChecked = _isRecalcEnabled = (_headerRecalc.Width > 0);
            _menuValue.IsChecked = _isValueEnabled = (_headerValue.Width > 0);

            _lockSettingChangedNotification = false;

            // Every Index, Width and Is*Enabled property is raised because the values changed
            // through fields and header objects rather than through this class's notifying
            // setters.
            _headers.NotifyCollectionChanged();

            NotifyPropertyChanged("IndexName");
            NotifyPropertyChanged("IndexExpression");
            NotifyPropertyChanged("IndexValue");
            NotifyPropertyChanged("IndexRecalculated");
            NotifyPropertyChanged("IndexDeviation");
            NotifyPropertyChanged("IndexParamter");
            NotifyPropertyChanged("IndexComment");
            NotifyPropertyChanged("Width0");
            NotifyPropertyChanged("Width1");
            NotifyPropertyChanged("Width2");
            NotifyPropertyChanged("Width3");
            NotifyPropertyChanged("Width4");
            NotifyPropertyChanged("Width5");
            NotifyPropertyChanged("Width6");
            NotifyPropertyChanged("IsExprEnabled");
            NotifyPropertyChanged("IsValueEnabled");
            NotifyPropertyChanged("IsRecalcEnabled");
            NotifyPropertyChanged("IsDeviatEnabled");
            NotifyPropertyChanged("IsParamEnabled");
            NotifyPropertyChanged("IsCommentEnabled");

        }

        /// <summary>
        /// Resets the saved layout, not the live headers, to the constructor snapshot; the visible
        /// columns take these values when RestoreColumnsParams next reads them.
        /// </summary>
        internal override void RestoreDefaultSettings()
        {
            foreach (var defaultHeader in _defaultColumnsParams)
            {
                _columnsParams[defaultHeader.Key].Index = _defaultColumnsParams[defaultHeader.Key].Index;
                _columnsParams[defaultHeader.Key].Width = _defaultColumnsParams[defaultHeader.Key].Width;
                _columnsParams[defaultHeader.Key].OldWidth = _defaultColumnsParams[defaultHeader.Key].OldWidth;
            }
        }

        /// <summary>
        /// Snapshot of each column's starting Index, Width and OldWidth, filled in the constructor
        /// and only read afterwards in this class.
        /// </summary>
        private readonly Dictionary<VarTree.VarHeaderEnum, VarTree.VarHeaderItemModel> _defaultColumnsParams = new()
        {
            { VarTree.VarHeaderEnum.Name, new VarTree.VarHeaderItemModel(VarTree.VarHeaderEnum.Name) },
            { VarTree.VarHeaderEnum.Expression, new VarTree.VarHeaderItemModel(VarTree.VarHeaderEnum.Expression) },
            { VarTree.VarHeaderEnum.CalculatedValue, new VarTree.VarHeaderItemModel(VarTree.VarHeaderEnum.CalculatedValue) },
            { VarTree.VarHeaderEnum.RecalculatedValue, new VarTree.VarHeaderItemModel(VarTree.VarHeaderEnum.RecalculatedValue) },
            { VarTree.VarHeaderEnum.Deviation, new VarTree.VarHeaderItemModel(VarTree.VarHeaderEnum.Deviation) },
            { VarTree.VarHeaderEnum.ParameterDescription, new VarTree.VarHeaderItemModel(VarTree.VarHeaderEnum.ParameterDescription) },
            { VarTree.VarHeaderEnum.Comment, new VarTree.VarHeaderItemModel(VarTree.VarHeaderEnum.Comment) }
        };

        /// <summary> Propagate PropertyChanged of a VarHeaderItemModel </summary>
        void HeaderItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only Width changes are forwarded. The header's current Index picks which positional
            // WidthN to raise, which is correct because Index equals position in _headers; an
            // Index outside 0..6 raises nothing.
            if (string.CompareOrdinal(e.PropertyName, "Width") == 0)
            {
                var header = sender as VarTree.VarHeaderItemModel;
                switch (header.Index)
                {
                    case 0:
                        NotifyPropertyChanged("Width0");
                        break;
                    case 1:
                        NotifyPropertyChanged("Width1");
                        break;
                    case 2:
                        NotifyPropertyChanged("Width2");
                        break;
                    case 3:
                        NotifyPropertyChanged("Width3");
                        break;
                    case 4:
                        NotifyPropertyChanged("Width4");
                        break;
                    case 5:
                        NotifyPropertyChanged("Width5");
                        break;
                    case 6:
                        NotifyPropertyChanged("Width6");
                        break;
                }
            }
        }/*Propagate*/

        /// <summary> Handle DragCompleted of VarHeaderItemModel </summary>
        void HeaderDragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            // Reports a settings change once a splitter drag ends, so a resize is signalled once
            // per drag rather than for every intermediate Width change.
            this.OnSettingChanged(EventArgs.Empty);
        }

        #region Доступ

        /// <summary>
        /// Internal access to the saved layout, used by RestoreColumnsParams to read another
        /// instance's entries.
        /// </summary>
        internal Dictionary<VarTree.VarHeaderEnum, VarTree.VarHeaderItemModel> ColumnParams { get { return _columnsParams; } }

        #endregion
    }
}
