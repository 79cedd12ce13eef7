/*
 * Shows a grid parameter control whose height the user drags with a splitter and which is stored
 * in the model so it can be restored. The three height dependency properties take their defaults
 * from application resources when the type is first used. On Loaded a positive model height is
 * applied to the inner grid. After that, each size change of the grid writes the grid's Height
 * back to the model. In test mode the column headers get indexed Uids and splitter drags are
 * recorded.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using GuiElements.Common;
using GuiElements.Panels;
using GuiElements.Panels.Model;
using GuiElements.UIControls;
using GuiElements.Utils;
using GuiUtils.Test;

namespace GuiElements.Panels.ParameterControls
{
	partial class ParamGrid
	{
		/// <summary>
		/// The default is cast from Application.Current.Resources, so the type fails on first use
		/// unless this key holds a double.
		/// </summary>
		public static readonly DependencyProperty DataGridHeightProperty =
			DependencyProperty.Register("DataGridHeight", typeof(Double), typeof(ParamGrid),
				new FrameworkPropertyMetadata((Double)System.Windows.Application.Current.Resources["LateralPanelGridWBMinHeight"]));

		public static readonly DependencyProperty DataGridMinHeightProperty = DependencyProperty.Register("DataGridMinHeight", typeof(Double), typeof(ParamGrid),
				new FrameworkPropertyMetadata((Double)System.Windows.Application.Current.Resources["LateralPanelGridWBMinHeight"]));

		public static readonly DependencyProperty DataGridMaxHeightProperty = DependencyProperty.Register("DataGridMaxHeight", typeof(Double), typeof(ParamGrid),
				new FrameworkPropertyMetadata((Double)System.Windows.Application.Current.Resources["LateralPanelListMaxHeight"]));

		private ParamGridModel _model;
		
		public double DataGridHeight
		{
			get { return (double)GetValue(DataGridHeightProperty); }
			set { SetValue(DataGridHeightProperty, value); }
		}

		public double DataGridMinHeight
		{
			get { return (double)GetValue(DataGridMinHeightProperty); }
			set { SetValue(DataGridMinHeightProperty, value); }
		}

		public double DataGridMaxHeight
		{
			get { return (double)GetValue(DataGridMaxHeightProperty); }
			set { SetValue(DataGridMaxHeightProperty, value); }
		}

		public ParamGrid()
		{
			InitializeComponent();
			Loaded += ParamGrid_Loaded;
			_grid.SizeChanged += Grid_SizeChanged;
		}

		private void ParamGrid_Loaded(object sender, RoutedEventArgs e)
		{
			// A direct cast: a DataContext of another type throws, while null passes and skips the
			// height restore.
			this._model = (ParamGridModel)DataContext;
			if (this._model!= null && this._model.Height > 0)
			{
				this._grid.Height = this._model.Height;
			}
			if (GuiSettings.ProductInfo.IsTestMode)
			{
				System.Collections.Generic.List<System.Windows.Controls.Primitives.DataGridColumnHeader> headers =
					GuiUtils.VisualTreeHelper.GetChildren<DataGridColumnHeader>(this);
				for (int i = 0; i < headers.Count; i++)
				{
					// For example, the third header found gets "|ParamGridHeader2"; only headers
					// already in the visual tree at Loaded are tagged.
					headers[i].Uid = string.Format("|ParamGridHeader{0}", i);
				}					 
			}
		}

		/// <summary>
		/// Reports the width of the header's multiline text.
		/// </summary>
		public override double MultilineTextWidth
		{
			get
			{

				return _header.MultilineTextWidth;
			}
		}

		private void GridSplitter_DragDelta(object sender, DragDeltaEventArgs e)
		{
			// Copying ActualHeight gives Height a concrete number to add to even before any
			// explicit height is set. Example: ActualHeight 200, MinHeight 100 and a drag of -30
			// give 170; a drag of -120 would give 80, which is not above 100, so the height stays
			// 200.
			_grid.Height = _grid.ActualHeight;

			if (_grid.Height + e.VerticalChange > _grid.MinHeight)
			{
				_grid.Height += e.VerticalChange;
			}
		}

		private void GridSplitter_DragCompleted(object sender, DragCompletedEventArgs e)
		{
			if (GuiSettings.ProductInfo.IsTestMode)
			{
				UIElement el = GuiUtils.VisualTreeHelper.FindWithCondition(this, true, delegate (UIElement e_) { return e_.Uid.Contains("Resizable"); });
				if (el != null)
				{
					Recorder.Instance.AddResizeAction(el, ActualWidth, ActualHeight, new Point(0, 0));
				}
			}
		}

		private void Grid_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			// The IsLoaded check keeps size changes from layout before Loaded, when the model is
			// not yet taken from DataContext, from writing to the model.
			if (IsLoaded && this._model != null && this._grid != null)
			{
				this._model.Height = this._grid.Height;
			}
		}
	}
}
