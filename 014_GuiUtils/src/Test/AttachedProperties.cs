/*
 * Attaches a string to an element as its tooltip and shows that tooltip only when the element's
 * content does not fit. Setting the attached value runs the change callback, which stores the
 * element in a static weak reference, subscribes the opening handler and assigns the string as the
 * tooltip. When the tooltip is about to open, IsNeedToolTip lifts MaxWidth and MaxHeight, measures
 * the element at unbounded size, compares that with its actual size and restores the limits. If
 * the content fits, the opening event is marked handled and no tooltip appears.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace GuiUtils.Test
{
	public class AttachedProperties
	{
		/// <summary>
		/// Registered under the name ToolTipTrimmedBehavior, which matches the Set/Get accessor
		/// pair below, and every change of the value runs ToolTipTrimmedBehaviorChanged.
		/// </summary>
		public static readonly DependencyProperty ToolTipForTrimmedProperty =
            DependencyProperty.RegisterAttached("ToolTipTrimmedBehavior",
					typeof(string), typeof(AttachedProperties),
                    new UIPropertyMetadata(ToolTipTrimmedBehaviorChanged));

		public static void SetToolTipTrimmedBehavior(DependencyObject obj,
			string value)
		{
			obj.SetValue(ToolTipForTrimmedProperty, value);
		}

		public static string GetToolTipTrimmedBehavior(DependencyObject obj)
		{
			return (string) obj.GetValue(ToolTipForTrimmedProperty);
		}

		/// <summary>
		/// Weak so this static field does not keep an element alive; it is overwritten on each
		/// property change, so it only refers to the most recently changed element.
		/// </summary>
		private static WeakReference<FrameworkElement> _targetWeak;

		private static void ToolTipTrimmedBehaviorChanged(
			DependencyObject sender,
			DependencyPropertyChangedEventArgs args)
		{
			_targetWeak = new WeakReference<FrameworkElement>(sender as FrameworkElement);
			// _target reads the weak reference assigned just above, so it is null only when the
			// sender is not a FrameworkElement.
			if (_target != null)
			{
				// Removing before adding keeps exactly one subscription even when the value
				// changes several times on the same element.
				_target.ToolTipOpening -= ToolTipTrimmedOpening;
				_target.ToolTipOpening += ToolTipTrimmedOpening;
				ToolTipService.SetToolTip(_target, GetToolTipTrimmedBehavior(_target));
			}
		}

		private static void ToolTipTrimmedOpening(object sender, ToolTipEventArgs e)
		{
			FrameworkElement fe = sender as FrameworkElement;
			if (fe != null)
			{
				// A handled ToolTipOpening cancels the tooltip, so it is shown only while the
				// content is clipped in width or height.
				e.Handled = !IsNeedToolTip(fe);
			}
		}

		public static bool IsNeedToolTip(object sender)
        {
            var needToolTip = false;
            var ctrl = sender as FrameworkElement;
            if (ctrl != null)
            {
                var isWidthOK = true;
                var isHeightOK = true;

                // Убираем возможное ограничение максимального размера на время подсчета желаемого размера
                var maxWidth = ctrl.MaxWidth;
                var maxHeight = ctrl.MaxHeight;
                ctrl.MaxWidth = double.PositiveInfinity;
                ctrl.MaxHeight = double.PositiveInfinity;

                var desireTextWidth = GetDesireTextWidth(ctrl);
                var actualTextWidth = GetActualTextWidth(ctrl);

                // Example: natural width 120 after margins, actual width 100, so isWidthOK becomes
                // false and a tooltip is needed.
                if (actualTextWidth >= desireTextWidth)
                {
                    isWidthOK = true;
                }
                else
                {
                    isWidthOK = false;
                }

                // Height is checked only when a finite MaxHeight was set; measuring at the current
                // width with unbounded height gives the height the content needs when laid out at
                // that width.
                if (maxHeight != double.PositiveInfinity)
                {
                    ctrl.Measure(new Size(ctrl.ActualWidth, double.PositiveInfinity));
                    var desireTextHeight = ctrl.DesiredSize.Height;
                    if (ctrl.ActualHeight >= desireTextHeight)
                    {
                        isHeightOK = true;
                    }
                    else
                    {
                        isHeightOK = false;
                    }
                }

                if (!isWidthOK || !isHeightOK)
                {
                    needToolTip = true;
                }

                // Возвращаем лимиты
                ctrl.MaxWidth = maxWidth;
                ctrl.MaxHeight = maxHeight;
            }
            return needToolTip;
        }

        private static double GetActualTextWidth(FrameworkElement ctrl)
        {
            return ctrl.ActualWidth;
        }

        private static double GetDesireTextWidth(FrameworkElement ctrl)
        {
            // DesiredSize includes Margin while ActualWidth does not, so the margins are
            // subtracted: desired 130 with margins 5 and 5 gives 120.
            ctrl.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            var desireWidth = ctrl.DesiredSize.Width;
            var outerMargins = ctrl.Margin.Left + ctrl.Margin.Right;
            return desireWidth - outerMargins;
        }

        private static FrameworkElement _target
        {
            get
            {
                FrameworkElement target = null;
				// TryGetTarget leaves target null once the element has been collected.
				_targetWeak.TryGetTarget(out target);
				return target;
            }
        }
    }
}
