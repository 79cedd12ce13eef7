/*
 * Lays out a header row of variable-tree columns and hides or restores each column. It also lets
 * test playback set column widths. Each header item becomes one grid column whose width is bound
 * to the item's Width, so hiding a column means setting that Width to zero. The column work runs
 * on Loaded and again on each later item change, since the container grid only exists once the
 * template is built. The tree model is taken from DataContext, and the show and hide steps read
 * its enabled flags.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using GuiElements.ApplicationModels;
using GuiUtils;
using GuiUtils.Test;
using GuiElements.Common;

namespace GuiElements.VarTree
{
	internal class HeaderPanel : SlidingItemsControl, ITestResizeProvider
	{
		#region Constructors

		static HeaderPanel()
		{
			// Points the control at its own default style, so the template that supplies the
			// sliding container comes from the theme keyed by this type.
			DefaultStyleKeyProperty.OverrideMetadata(typeof(HeaderPanel),
				new FrameworkPropertyMetadata(typeof(HeaderPanel)));
			// Every Show flag defaults to true, so a column stays visible until told otherwise.
			ShowExprProperty = DependencyProperty.Register(
				"ShowExpr",
				typeof(bool),
				typeof(HeaderPanel),
				new FrameworkPropertyMetadata(true));
			ShowValueProperty = DependencyProperty.Register(
				"ShowValue",
				typeof(bool),
				typeof(HeaderPanel),
				new FrameworkPropertyMetadata(true));
			ShowRecalcProperty = DependencyProperty.Register(
				"ShowRecalc",
				typeof(bool),
				typeof(HeaderPanel),
				new FrameworkPropertyMetadata(true));
			ShowDeviatProperty = DependencyProperty.Register(
				"ShowDeviat",
				typeof(bool),
				typeof(HeaderPanel),
				new FrameworkPropertyMetadata(true));
			ShowParamProperty = DependencyProperty.Register(
				"ShowParam",
				typeof(bool),
				typeof(HeaderPanel),
				new FrameworkPropertyMetadata(true));
			ShowCommentProperty = DependencyProperty.Register(
				"ShowComment",
				typeof(bool),
				typeof(HeaderPanel),
				new FrameworkPropertyMetadata(true));
		}

		public HeaderPanel()
		{
			Loaded += HeaderPanel_Loaded;
		}

		#endregion Constructors

		#region Methods

		protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
		{
			base.OnItemsChanged(e);

			// Before loading, the container grid may not exist yet; HeaderPanel_Loaded does the
			// same work once it does.
			if (IsLoaded)
			{
				ShowHideExpr();
				ShowHideValue();
				ShowHideRecalc();
				ShowHideDeviat();
				ShowHideParam();
				ShowHideComment();
				ArrangeItems();
			}
		}

		protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
		{
			base.OnPropertyChanged(e);

			// Caches the model so the show and hide methods can read its flags. A DataContext of
			// any other type leaves the field null.
			if (e.Property == DataContextProperty)
				_treeModel = DataContext as VarTreeModel;
			else if (e.Property == ShowExprProperty)
			{
				// The ShowHide methods read the model's IsExprEnabled and similar flags, not the
				// new property value; the property change only triggers a re-check.
				if (IsLoaded)
					ShowHideExpr();
			}
			else if (e.Property == ShowValueProperty)
			{
				if (IsLoaded)
					ShowHideValue();
			}
			else if (e.Property == ShowRecalcProperty)
			{
				if (IsLoaded)
					ShowHideRecalc();
			}
			else if (e.Property == ShowDeviatProperty)
			{
				if (IsLoaded)
					ShowHideDeviat();
			}
			else if (e.Property == ShowParamProperty)
			{
				if (IsLoaded)
					ShowHideParam();
			}
			else if (e.Property == ShowCommentProperty)
			{
				if (IsLoaded)
					ShowHideComment();
			}
		}

		/// <summary>
		/// Finds the first header item with the Expression ID and does nothing if there is none.
		/// The other five ShowHide methods follow the same pattern with their own header ID and
		/// model flag.
		/// </summary>
		private void ShowHideExpr()
		{
			VarHeaderItemModel item = Items.OfType<VarHeaderItemModel>().
				Where(n => n.HeaderID == VarHeaderEnum.Expression).FirstOrDefault();

			if (item == null)
			{
				return;
			}

			if (_treeModel.IsExprEnabled)
			{
				// Restores OldWidth only when the column is currently collapsed, so a visible
				// column the user has resized keeps its width. For example, with Width 0 and
				// OldWidth 120 the width becomes 120, while with Width 80 it stays 80.
				if (item.Width == 0)
				{
					item.Width = item.OldWidth;
				}
			}
			else
			{
				// A width of zero collapses the bound grid column, because ArrangeItems binds the
				// column width to this property.
				item.Width = 0;
			}
		}

		private void ShowHideValue()
		{
			VarHeaderItemModel item = Items.OfType<VarHeaderItemModel>().
				Where(n => n.HeaderID == VarHeaderEnum.CalculatedValue).FirstOrDefault();

			if (item == null)
			{
				return;
			}

			if (_treeModel.IsValueEnabled)
			{
				if (item.Width == 0)
				{
					item.Width = item.OldWidth;
				}
			}
			else
			{
				item.Width = 0;
			}
		}

		private void ShowHideRecalc()
		{
			VarHeaderItemModel item = Items.OfType<VarHeaderItemModel>().
				Where(n => n.HeaderID == VarHeaderEnum.RecalculatedValue).FirstOrDefault();

			if (item == null)
			{
				return;
			}

			if (_treeModel.IsRecalcEnabled)
			{
				if (item.Width == 0)
				{
					item.Width = item.OldWidth;
				}
			}
			else
			{
				item.Width = 0;
			}
		}

		private void ShowHideDeviat()
		{
			VarHeaderItemModel item = Items.OfType<VarHeaderItemModel>().
				Where(n => n.HeaderID == VarHeaderEnum.Deviation).FirstOrDefault();

			if (item == null)
			{
				return;
			}

			if (_treeModel.IsDeviatEnabled)
			{
				if (item.Width == 0)
				{
					item.Width = item.OldWidth;
				}
			}
			else
			{
				item.Width = 0;
			}
		}

		private void ShowHideParam()
		{
			VarHeaderItemModel item = Items.OfType<VarHeaderItemModel>().
				Where(n => n.HeaderID == VarHeaderEnum.ParameterDescription).FirstOrDefault();

			if (item == null)
			{
				return;
			}

			if (_treeModel.IsParamEnabled)
			{
				if (item.Width == 0)
				{
					item.Width = item.OldWidth;
				}
			}
			else
			{
				item.Width = 0;
			}
		}

		private void ShowHideComment()
		{
			VarHeaderItemModel item = Items.OfType<VarHeaderItemModel>().
				Where(n => n.HeaderID == VarHeaderEnum.Comment).FirstOrDefault();

			if (item == null)
			{
				return;
			}

			if (_treeModel.IsCommentEnabled)
			{
				if (item.Width == 0)
				{
					item.Width = item.OldWidth;
				}
			}
			else
			{
				item.Width = 0;
			}
		}

		/// <summary>
		/// Rebuilds every column from scratch, so calling it again after items change leaves no
		/// stale definitions behind.
		/// </summary>
		private void ArrangeItems()
		{
			if (Items.Count > 0)
			{
				Grid grid = SlidingItemsContainer as Grid;
				grid.ColumnDefinitions.Clear();

				// Forces two levels of the visual tree to be realized, so that grid.Children holds
				// one ContentPresenter per item before they are indexed.
				GuiUtils.VisualTreeHelper.ForceVisualTreeInDepth(grid, 2);

				VarHeaderItemModel it = null;
				System.Windows.Data.Binding udBinding = null;
				// Item i gets column i, and child i is placed in it, so the code relies on
				// children being in the same order and count as Items.
				for (int i = 0; i < Items.Count; ++i)
				{
					grid.ColumnDefinitions.Add(new ColumnDefinition());
					it = Items[i] as VarHeaderItemModel;
					udBinding = new System.Windows.Data.Binding();
					udBinding.Path = new PropertyPath("Width");
					udBinding.Source = it;
					// The converter turns the item's double Width into the GridLength that
					// ColumnDefinition.Width needs. Setting an item's Width therefore resizes its
					// column live.
					udBinding.Converter = new DoubleToGridLengthConverter();
					grid.ColumnDefinitions[i].SetBinding(ColumnDefinition.WidthProperty, udBinding);
					Grid.SetColumn(grid.Children[i] as ContentPresenter, i);
				}
			}
		}
		#endregion Methods

		#region Events handlers

		private void HeaderPanel_Loaded(object sender, RoutedEventArgs e)
		{
			// The order here matters. The template must be realized and the sliding container set
			// before ArrangeItems casts SlidingItemsContainer to a Grid.
			GuiUtils.VisualTreeHelper.ForceVisualTreeInDepth(this, 2);
			SetSlidingItemsContainer();
			ShowHideExpr();
			ShowHideValue();
			ShowHideRecalc();
			ShowHideDeviat();
			ShowHideParam();
			ShowHideComment();
			ArrangeItems();
		}

		#endregion Events handlers

		#region Fields

		private VarTreeModel _treeModel;

		#endregion Fields

		#region DependencyProperties

		public static readonly DependencyProperty ShowExprProperty;

		public static readonly DependencyProperty ShowValueProperty;

		public static readonly DependencyProperty ShowRecalcProperty;

		public static readonly DependencyProperty ShowDeviatProperty;

		public static readonly DependencyProperty ShowParamProperty;

		public static readonly DependencyProperty ShowCommentProperty;

		#endregion DependencyProperties

		#region Properties

		public bool ShowExpr
		{
			// Convert.ToBoolean turns the boxed value stored in the dependency property back into
			// a bool.
			get { return Convert.ToBoolean(GetValue(ShowExprProperty)); }
			set { SetValue(ShowExprProperty, value); }
		}

		public bool ShowValue
		{
			get { return Convert.ToBoolean(GetValue(ShowValueProperty)); }
			set { SetValue(ShowValueProperty, value); }
		}

		public bool ShowRecalc
		{
			get { return Convert.ToBoolean(GetValue(ShowRecalcProperty)); }
			set { SetValue(ShowRecalcProperty, value); }
		}

		public bool ShowDeviat
		{
			get { return Convert.ToBoolean(GetValue(ShowDeviatProperty)); }
			set { SetValue(ShowDeviatProperty, value); }
		}

		public bool ShowParam
		{
			get { return Convert.ToBoolean(GetValue(ShowParamProperty)); }
			set { SetValue(ShowParamProperty, value); }
		}

		public bool ShowComment
		{
			get { return Convert.ToBoolean(GetValue(ShowCommentProperty)); }
			set { SetValue(ShowCommentProperty, value); }
		}

		#endregion Properties

		#region ITestResizeProvider Members

		/// <summary>
		/// Applies recorded column widths during test playback and ignores calls when the player is
		/// not playing.
		/// </summary>
		public void Resize(ResizeInfo resizeInfo)
		{
			if (!Player.Instance.Playing)
				return;

			// The recorded widths must match the header columns one for one. On a mismatch the run
			// logs a columns-count error whose actual value says the column count changed, then
			// stops the player.
			if (_treeModel.HeaderItems.Count != resizeInfo.NewColumnWidths.Count)
			{
				ErrorMessage error;
				error.LogicalElement = typeof(VarTree).Name;
				error.ErrorType = "[COLUMNS_COUNT]";
				error.ErrorSource = "Resizable_Inner_VarTree";
				error.ExpectedValue = "Empty";
				error.ActualValue = "Количество столбцов изменилось";
				TestUtil.LogErrors("Ошибки сценария", error);
				Player.Instance.Stop(false);

				// In slow-motion playback the player is only stopped and is not terminated.
				if (!Player.Instance.IsSlowMotion)
					Player.Instance.Terminate();
				return;
			}

			// Widths are applied by position, so recorded width i goes to header item i, and the
			// bindings from ArrangeItems resize the grid columns.
			for (int i = 0; i < resizeInfo.NewColumnWidths.Count; ++i)
				_treeModel.HeaderItems[i].Width = resizeInfo.NewColumnWidths[i];
		}

		#endregion ITestResizeProvider Members
	}
}
