using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Documents;
using GuiUtils.Test;

namespace GuiThemes
{
	/// <summary>
	/// Re-attaches cached adorners to their elements the first time each element becomes visible
	/// again. RemoveAdorner and AddAdorner work on the element's adorner layer unless the
	/// application assigns its own.
	/// </summary>
	public class AdornersReanimator
	{
		private List<Adorner> _cachedAdorners;

		public static Action<UIElement, Adorner> RemoveAdorner { get; set; } = (element, adorner) => AdornerLayer.GetAdornerLayer(element)?.Remove(adorner);
		public static Action<UIElement, Adorner> AddAdorner { get; set; } = (element, adorner) => AdornerLayer.GetAdornerLayer(element)?.Add(adorner);

		internal AdornersReanimator()
		{
			_cachedAdorners = new List<Adorner>();
		}

		internal void ReanimatingRequest()
		{
			foreach (UIElement window in TestUtil.EnumerateWindows(true))
			{
				// Collects adorners from every window the enumeration returns, so the cache may
				// hold adorners of several windows at once.
				_cachedAdorners.AddRange(GuiUtils.VisualTreeHelper.GetChildren<Adorner>(window, null));
			}

			_cachedAdorners.ForEach(adorner => (adorner.AdornedElement).IsVisibleChanged += Adorner_IsVisibleChanged);
		}

		private void Adorner_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs eArg)
		{
			// Only a change to visible matters; hiding leaves the cache and subscription
			// untouched.
			if ((bool) eArg.NewValue)
			{
				var element = sender as UIElement;

				// Uses FindAll to get a copy, so removing from _cachedAdorners inside the loop is
				// allowed.
				var our = _cachedAdorners.FindAll(adorner => adorner.AdornedElement == element);
				foreach (var adorner in our)
				{
					// Removing then adding the same adorner makes it re-attach to the now-visible
					// element.
					RemoveAdorner(element, adorner);
					AddAdorner(element, adorner);
					element.IsVisibleChanged -= Adorner_IsVisibleChanged;
					_cachedAdorners.Remove(adorner);
				}
			}
		}
	}
}
