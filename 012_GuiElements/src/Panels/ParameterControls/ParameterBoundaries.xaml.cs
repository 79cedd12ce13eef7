/*
 * Draws a parameter's boundaries as six line rectangles (four edges and two middle lines), each
 * with a hit rectangle, plus nine cells between them that stand for pairs of boundaries. The
 * ParamBoundariesModel comes from DataContext and is read only in OnLoaded, which also applies its
 * initial state and subscribes to its PropertyChanged, to bubbling CommandExecutedEvent and to
 * theme highlight changes. OnUnloaded removes these subscriptions again. Hovering fills the hit
 * rectangles of the boundaries under the pointer. A click or an extra-button command changes the
 * model's selection, and the control then raises NEW_VALUE with the model Id and
 * EnabledBoundaries. Model property changes restyle the line strokes or their visibility.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using GuiElements.Commands;
using GuiElements.Panels.Model;
using GuiThemes;

namespace GuiElements.Panels.ParameterControls
{
	internal partial class ParameterBoundaries : GroupsPanelControlGrid
	{
		/// <summary>
		/// Fill for hit rectangles that are not highlighted; a transparent brush, unlike a null
		/// fill, still takes part in hit testing, so IsMouseOver keeps working on them.
		/// </summary>
		private readonly SolidColorBrush _backgroundBrush = new SolidColorBrush(Colors.Transparent);
		/// <summary>
		/// Dash pattern of 3 units drawn and 3 units skipped, used for lines whose boundary is not
		/// enabled.
		/// </summary>
		private readonly DoubleCollection _strokeDashArray = new DoubleCollection(new[] { 3d, 3d });

		/// <summary>
		/// Assigned only in OnLoaded; it is null before then, or when DataContext is not a
		/// ParamBoundariesModel.
		/// </summary>
		private ParamBoundariesModel _model;
		private SolidColorBrush _selectedBrush;
		private SolidColorBrush _unselectedBrush;
		private SolidColorBrush _highlightBrush;
		/// <summary>
		/// Stroke thicknesses read from application resources in OnLoaded; both stay 0 until then.
		/// </summary>
		private double _selectedSize;
		private double _unselectedSize;
		/// <summary>
		/// Kept in a field so that OnLoaded and OnUnloaded add and remove the same delegate
		/// instance.
		/// </summary>
		private RoutedEventHandler _commandExecuted;

		public ParameterBoundaries()
		{
			InitializeComponent();

			// Brushes are loaded before Loaded so the Update methods always have theme brushes to
			// apply.
			UpdateBrushes();

			Loaded   += OnLoaded;
			Unloaded += OnUnloaded;
			_commandExecuted = OnCommandExecuted;
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);

			// Hover highlighting happens only while the model is enabled.
			if (_model.IsEnabled)
				UpdateHighlightState(GetMouseOverBoundaries());
		}

		protected override void OnMouseLeave(MouseEventArgs e)
		{
			base.OnMouseLeave(e);
			// Passing Undefined re-evaluates every hit rectangle with no boundary hovered.
			UpdateHighlightState(ParamBoundariesModel.BoundariesEnum.Undefined);
		}

		protected override void OnMouseDown(MouseButtonEventArgs e)
		{
			base.OnMouseDown(e);

			if (_model.IsEnabled)
			{
				SelectBoundaries();
				// Raised after SelectBoundaries, so the LParam carries the model's
				// EnabledBoundaries as they stand after the click.
				RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent, new ProcessCommandParams(ProcessMessages.NEW_VALUE, _model.Id, (long)_model.EnabledBoundaries)));
			}
		}

		private void UpdateEnabledState()
		{
			void applyState(Rectangle rectangle)
			{
				// Each line's Tag must parse as a BoundariesEnum name or value, otherwise
				// Enum.Parse throws.
				var boundaries = (ParamBoundariesModel.BoundariesEnum)Enum.Parse(typeof(ParamBoundariesModel.BoundariesEnum), rectangle.Tag.ToString());

				// Selected lines are skipped and keep their selected styling; only unselected
				// lines switch to a solid or dashed stroke depending on whether they are enabled.
				if (!_model.IsSelectedBoundary(boundaries))
				{
					var isEnabled = _model.IsEnabledBoundary(boundaries);

					rectangle.Stroke = _unselectedBrush;
					rectangle.StrokeDashArray = isEnabled ? null : _strokeDashArray;
				}
			};

			applyState(_leftLine);
			applyState(_rightLine);
			applyState(_topLine);
			applyState(_bottomLine);

			applyState(_verticalLine);
			applyState(_horizontalLine);
		}

		private void UpdateHighlightState(ParamBoundariesModel.BoundariesEnum boundaries)
		{
			void applyState(Rectangle rectangle)
			{
				var bound = (ParamBoundariesModel.BoundariesEnum)Enum.Parse(typeof(ParamBoundariesModel.BoundariesEnum), rectangle.Tag.ToString());
				// Whether a hit rectangle lights up is decided by the model from the hovered flags
				// and this rectangle's own flag.
				var isHighlighted = _model.CheckBoundary(boundaries, bound);

				rectangle.Fill = isHighlighted ? _highlightBrush : _backgroundBrush;
			};

			// Highlighting changes the Fill of the hit rectangles; the line strokes are left
			// unchanged.
			applyState(_leftRect);
			applyState(_rightRect);
			applyState(_topRect);
			applyState(_bottomRect);

			applyState(_verticalRect);
			applyState(_horizontalRect);
		}

		private void UpdateSelectedState()
		{
			void applyState(Rectangle rectangle)
			{
				var boundaries = (ParamBoundariesModel.BoundariesEnum)Enum.Parse(typeof(ParamBoundariesModel.BoundariesEnum), rectangle.Tag.ToString());
				var isSelected = _model.IsSelectedBoundary(boundaries);
				var isEnabled = _model.IsEnabledBoundary(boundaries);

				// A selected line always gets the selected brush and thickness and a solid stroke.
				// An unselected line is dashed only when it is also not enabled.
				rectangle.Stroke = isSelected ? _selectedBrush : _unselectedBrush;
				rectangle.StrokeThickness = isSelected ? _selectedSize : _unselectedSize;
				rectangle.StrokeDashArray = isSelected || isEnabled ? null : _strokeDashArray;
			}
			;

			applyState(_leftLine);
			applyState(_rightLine);
			applyState(_topLine);
			applyState(_bottomLine);

			applyState(_verticalLine);
			applyState(_horizontalLine);
		}

		private void UpdateVisibleState()
		{
			// Only the two middle boundaries can be hidden; the four edges are never collapsed
			// here.
			void applyState(Rectangle line, Rectangle rect)
			{
				var boundaries = (ParamBoundariesModel.BoundariesEnum)Enum.Parse(typeof(ParamBoundariesModel.BoundariesEnum), line.Tag.ToString());
				var isHidden = _model.IsHiddenBoundary(boundaries);

				line.Visibility = isHidden ? Visibility.Collapsed : Visibility.Visible;
				rect.Visibility = isHidden ? Visibility.Collapsed : Visibility.Visible;
			}

			applyState(_verticalLine, _verticalRect);
			applyState(_horizontalLine, _horizontalRect);

			// Reads the Visibility just set above, so it must run after both applyState calls. The
			// centre cell is hidden only when both middle lines are collapsed.
			_centerAdjacentRect.Visibility = _horizontalLine.Visibility == Visibility.Collapsed && _verticalLine.Visibility == Visibility.Collapsed ? Visibility.Collapsed : Visibility.Visible;
		}

		private ParamBoundariesModel.BoundariesEnum GetMouseOverBoundaries()
		{
			// The first matching element wins, and lines and their hit rectangles are checked
			// before the cells. For example, with the pointer over the top-right cell the result
			// is Top | Right; over the left line it is Left alone.
			var boundaries = ParamBoundariesModel.BoundariesEnum.Undefined;

			if (_leftLine.IsMouseOver || _leftRect.IsMouseOver)
				boundaries |= ParamBoundariesModel.BoundariesEnum.Left;
			else if (_rightLine.IsMouseOver || _rightRect.IsMouseOver)
				boundaries |= ParamBoundariesModel.BoundariesEnum.Right;
			else if (_topLine.IsMouseOver || _topRect.IsMouseOver)
				boundaries |= ParamBoundariesModel.BoundariesEnum.Top;
			else if (_bottomLine.IsMouseOver || _bottomRect.IsMouseOver)
				boundaries |= ParamBoundariesModel.BoundariesEnum.Bottom;
			else if (_verticalLine.IsMouseOver || _verticalRect.IsMouseOver)
				boundaries |= ParamBoundariesModel.BoundariesEnum.MidVertical;
			else if (_horizontalLine.IsMouseOver || _horizontalRect.IsMouseOver)
				boundaries |= ParamBoundariesModel.BoundariesEnum.MidHorizontal;
			else if (_topLeftAdjacentRect.IsMouseOver)
				boundaries |= ParamBoundariesModel.BoundariesEnum.Top | ParamBoundariesModel.BoundariesEnum.Left;
			else if (_topCenterAdjacentRect.IsMouseOver)
				boundaries |= ParamBoundariesModel.BoundariesEnum.Top | ParamBoundariesModel.BoundariesEnum.MidVertical;
			else if (_topRightAdjacentRect.IsMouseOver)
				boundaries |= ParamBoundariesModel.BoundariesEnum.Top | ParamBoundariesModel.BoundariesEnum.Right;
			else if (_leftAdjacentRect.IsMouseOver)
				boundaries |= ParamBoundariesModel.BoundariesEnum.Left | ParamBoundariesModel.BoundariesEnum.MidHorizontal;
			else if (_centerAdjacentRect.IsMouseOver)
				boundaries |= ParamBoundariesModel.BoundariesEnum.MidVertical | ParamBoundariesModel.BoundariesEnum.MidHorizontal;
			else if (_rightAdjacentRect.IsMouseOver)
				boundaries |= ParamBoundariesModel.BoundariesEnum.Right | ParamBoundariesModel.BoundariesEnum.MidHorizontal;
			else if (_bottomLeftAdjacentRect.IsMouseOver)
				boundaries |= ParamBoundariesModel.BoundariesEnum.Left | ParamBoundariesModel.BoundariesEnum.Bottom;
			else if (_bottomCenterAdjacentRect.IsMouseOver)
				boundaries |= ParamBoundariesModel.BoundariesEnum.MidVertical | ParamBoundariesModel.BoundariesEnum.Bottom;
			else if (_bottomRightAdjacentRect.IsMouseOver)
				boundaries |= ParamBoundariesModel.BoundariesEnum.Right | ParamBoundariesModel.BoundariesEnum.Bottom;

			return boundaries;
		}

		private void SelectBoundaries()
		{
			// The cells and the top line form one else-if chain. The bottom, middle, left and
			// right checks below are separate ifs, so each of them whose element reports
			// IsMouseOver calls SelectBoundary as well.
			if (_topLeftAdjacentRect.IsMouseOver)
				_model.SelectBoundary(ParamBoundariesModel.BoundariesEnum.Left | ParamBoundariesModel.BoundariesEnum.Top);
			else if (_topCenterAdjacentRect.IsMouseOver)
				_model.SelectBoundary(ParamBoundariesModel.BoundariesEnum.Top | ParamBoundariesModel.BoundariesEnum.MidVertical);
			else if (_topRightAdjacentRect.IsMouseOver)
				_model.SelectBoundary(ParamBoundariesModel.BoundariesEnum.Top | ParamBoundariesModel.BoundariesEnum.Right);
			else if (_leftAdjacentRect.IsMouseOver)
				_model.SelectBoundary(ParamBoundariesModel.BoundariesEnum.Left | ParamBoundariesModel.BoundariesEnum.MidHorizontal);
			else if (_centerAdjacentRect.IsMouseOver)
				_model.SelectBoundary(ParamBoundariesModel.BoundariesEnum.MidVertical | ParamBoundariesModel.BoundariesEnum.MidHorizontal);
			else if (_rightAdjacentRect.IsMouseOver)
				_model.SelectBoundary(ParamBoundariesModel.BoundariesEnum.Right | ParamBoundariesModel.BoundariesEnum.MidHorizontal);
			else if (_bottomLeftAdjacentRect.IsMouseOver)
				_model.SelectBoundary(ParamBoundariesModel.BoundariesEnum.Left | ParamBoundariesModel.BoundariesEnum.Bottom);
			else if (_bottomCenterAdjacentRect.IsMouseOver)
				_model.SelectBoundary(ParamBoundariesModel.BoundariesEnum.Bottom | ParamBoundariesModel.BoundariesEnum.MidVertical);
			else if (_bottomRightAdjacentRect.IsMouseOver)
				_model.SelectBoundary(ParamBoundariesModel.BoundariesEnum.Right | ParamBoundariesModel.BoundariesEnum.Bottom);
			else if (_topRect.IsMouseOver || _topLine.IsMouseOver)
				_model.SelectBoundary(ParamBoundariesModel.BoundariesEnum.Top);

			if (_bottomRect.IsMouseOver || _bottomLine.IsMouseOver)
				_model.SelectBoundary(ParamBoundariesModel.BoundariesEnum.Bottom);
			if (_verticalRect.IsMouseOver || _verticalLine.IsMouseOver)
				_model.SelectBoundary(ParamBoundariesModel.BoundariesEnum.MidVertical);
			if (_horizontalRect.IsMouseOver || _horizontalLine.IsMouseOver)
				_model.SelectBoundary(ParamBoundariesModel.BoundariesEnum.MidHorizontal);
			if (_leftRect.IsMouseOver || _leftLine.IsMouseOver)
				_model.SelectBoundary(ParamBoundariesModel.BoundariesEnum.Left);
			if (_rightRect.IsMouseOver || _rightLine.IsMouseOver)
				_model.SelectBoundary(ParamBoundariesModel.BoundariesEnum.Right);
		}

		#region Event handlers

		private void OnLoaded(object sender, RoutedEventArgs e)
		{
			// These unboxing casts throw if a key is missing or its value is not a double.
			_selectedSize   = (double)Application.Current.Resources["ParamBoundariesSelectedSize"];
			_unselectedSize = (double)Application.Current.Resources["ParamBoundariesUnselectedSize"];
			_model          = DataContext as ParamBoundariesModel;

			// Visibility, then enabled state, then selection: UpdateSelectedState runs last so it
			// sets the final stroke of selected lines.
			if(_model != null)
			{
				UpdateVisibleState();
				UpdateEnabledState();
				UpdateSelectedState();
				_model.PropertyChanged += Model_PropertyChanged;
			}
			// The command handler is added even when there is no model.
			AddHandler(Property.CommandExecutedEvent, _commandExecuted);

			ThemesHelper.SubscribeOnHighlightChanged(HighlightChangedHandler);
		}

		private void OnUnloaded(object sender, RoutedEventArgs e)
		{
			if(_model != null)
			{
				_model.PropertyChanged -= Model_PropertyChanged;
			}
			RemoveHandler(Property.CommandExecutedEvent, _commandExecuted);

			ThemesHelper.UnsubscribeOnHighlightChanged(HighlightChangedHandler);
		}

		/// <summary>
		/// Only these three properties trigger a restyle; any other property name, or a null one,
		/// is ignored.
		/// </summary>
		private void Model_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if (string.CompareOrdinal(e.PropertyName, nameof(ParamBoundariesModel.EnabledBoundaries)) == 0)
				UpdateEnabledState();
			else if (string.CompareOrdinal(e.PropertyName, nameof(ParamBoundariesModel.HiddenBoundaries)) == 0)
				UpdateVisibleState();
			else if (string.CompareOrdinal(e.PropertyName, nameof(ParamBoundariesModel.SelectedBoundaries)) == 0)
				UpdateSelectedState();
		}

		/// <summary>
		/// Only the strokes are refreshed with the new brushes; hit rectangle fills pick them up on
		/// the next hover update.
		/// </summary>
		private void HighlightChangedHandler(object sender, EventArgs arg)
		{
			UpdateBrushes();
			UpdateEnabledState();
			UpdateSelectedState();
		}

		private void UpdateBrushes()
		{
			// The resource lookups use as, so a missing key or a resource that is not a
			// SolidColorBrush leaves the brush null. Selection and highlight read the same
			// resource key.
			_selectedBrush = Application.Current.Resources["InputBorderFocusedBrush"] as SolidColorBrush;
			_unselectedBrush = Application.Current.Resources["MenuTextBrush"] as SolidColorBrush;
			_highlightBrush = Application.Current.Resources["InputBorderFocusedBrush"] as SolidColorBrush;
		}

		private void OnCommandExecuted(object sender, RoutedEventArgs e)
		{
			var targetElem = e.OriginalSource as DependencyObject;
			// When the source is an element, its command parameters come from its CommandProperty
			// value; otherwise the source itself is taken as the parameters.
			var commindParams   = targetElem == null ? e.OriginalSource as CommandParams : (CommandParams)targetElem.GetValue(Property.CommandProperty);

			// Only EXTRA_BUTTON_CLICK is handled; every other command passes on unchanged.
			if (commindParams == null || commindParams.Message != ProcessMessages.EXTRA_BUTTON_CLICK)
				return;

			var action = commindParams.LParam;

			// LParam 0 selects the external boundaries, 1 selects the internal ones and 2 clears
			// the selection. Any other value changes nothing, but NEW_VALUE is still raised.
			switch (action)
			{
				case 0:
					_model.SelectExternal();
					break;

				case 1:
					_model.SelectInternal();
					break;

				case 2:
					_model.DeselectAll();
					break;
			}
			RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent, new ProcessCommandParams(ProcessMessages.NEW_VALUE, _model.Id, (long)_model.EnabledBoundaries)));

			// Marking the event handled stops the extra-button click from bubbling further; the
			// NEW_VALUE event raised above carries the change instead.
			e.Handled = true;
		}

#endregion Event handlers
	}
}
