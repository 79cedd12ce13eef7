/*
 * Font picker that lists the system font families and sizes its popup to fit the widest entry. On
 * every selection change it raises the bubbling SelectionChangedEx event. The event args report
 * whether the change came from arrow keys or the mouse wheel while the list was closed. OnKeyDown
 * and OnPreviewMouseWheel set _incrementalSelectionChanged before the selection changes, and
 * OnSelectionChanged reads it and then clears it. Read-only mode swallows every key. In test mode,
 * the popup's border takes the Uid of the nearest ancestor that has one.
 */
using GuiElements.GuiSettings;
using GuiElements.Utils;
using GuiUtils;
using GuiUtils.Test;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using System.Globalization;
using GuiElements.Localization.Provider;

namespace GuiElements.UIControls
{
	public partial class ComboBoxFontControl
	{
		#region Переменные, константы
		/// <summary>
		/// Registered in the static constructor as a bubbling event and raised with
		/// SpinControlEventArgs.
		/// </summary>
		public static RoutedEvent SelectionChangedExEvent;
		/// <summary>Запись, показывающая, что основной выбор был исправлен прокруткой или стрелками при закрытом списке.</summary>
		private bool _incrementalSelectionChanged;
		/// <summary>Ширина всплывающего элемента.</summary>
		public static readonly DependencyProperty PopupWidthProperty = DependencyProperty.Register("PopupWidth", typeof(double), typeof(ComboBoxFontControl), new FrameworkPropertyMetadata(0.0));
		#endregion Переменные, константы
		#region Свойства
		/// <summary>
		/// Written by OnItemsSourceChanged; it stays 0.0 until items are set.
		/// </summary>
		public double PopupWidth
		{
			get => (double)GetValue(PopupWidthProperty);
			set => SetValue(PopupWidthProperty, value);
		}
		#endregion
		static ComboBoxFontControl()
		{
			SelectionChangedExEvent = EventManager.RegisterRoutedEvent("SelectionChangedEx", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ComboBoxFontControl));
		}

		public ComboBoxFontControl()
		{
			InitializeComponent();
			// Setting ItemsSource here triggers OnItemsSourceChanged, so PopupWidth is computed as
			// soon as the control is built.
			ItemsSource = WinAPI.GetSystemFontFamilies();
		}

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			PopupWithShadow popup = GetTemplateChild("PART_Popup") as PopupWithShadow;
			// Removing the handler before adding it keeps a single subscription if the template is
			// applied again with the same popup.
			popup.Opened -= popup_Opened;
			popup.Opened += popup_Opened;
		}

		/// <summary>Происходит при явной смене выбранного пользователем элемента. </summary>
		public event RoutedEventHandler SelectionChangedEx
		{
			add { AddHandler(SelectionChangedExEvent, value); }
			remove { RemoveHandler(SelectionChangedExEvent, value); }
		}

		/// <summary>
		/// Width is the widest FontFamily item plus the right thickness of the
		/// ScrollBarExpandThickness resource; e.g. widest 180 and thickness 12 gives 192. Items of
		/// other types are ignored, and an empty list leaves only the scrollbar width.
		/// </summary>
		protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
		{
			base.OnItemsSourceChanged(oldValue, newValue);

			double maxWidth = 0;

			foreach (var el in Items.OfType<FontFamily>())
			{
				var width = CalculatedElementWidth(el);
				if (width > maxWidth)
					maxWidth = width;
			}

			var scrollBarWidth = ((Thickness)Application.Current.Resources["ScrollBarExpandThickness"]).Right;
			PopupWidth = maxWidth + scrollBarWidth;
		}

		/// <summary>
		/// Measures the family name and the localized preview text in this control's own font, not
		/// in the family being listed. It adds 15 and rounds up; e.g. 120.3 + 64.1 + 15 = 199.4
		/// gives 200.
		/// </summary>
		private double CalculatedElementWidth(FontFamily el)
		{
			var dummyText = new FormattedText(el.Source, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface(FontFamily, FontStyle, FontWeight, FontStretch), FontSize, Brushes.Black);
			var dummyPreviewText = new FormattedText(Localization.Provider.Utils.LocText(Properties.Resources.FontPreviewText, "Braverio"), CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface(FontFamily, FontStyle, FontWeight, FontStretch), FontSize, Brushes.Black);
			return Math.Ceiling(dummyText.Width + dummyPreviewText.Width + 15); 
		}

		private void ComboBox_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			// Toggles only when the combo is editable; in read-only mode a click does nothing
			// here.
			if (!IsReadOnly)
				PopupOpenClose();
		}

		private void popup_Opened(object sender, EventArgs e)
		{
			// Test mode only: if an ancestor with a Uid is found, the first Border of the popup
			// returned by FindPopup takes that ancestor's Uid.
			if (ProductInfo.IsTestMode)
			{
				var border = GuiUtils.VisualTreeHelper.GetChild<Border>(TestUtil.FindPopup(true));
				var pn = GuiUtils.VisualTreeHelper.FindParentWithUid(this);
				if (pn != null)
					border.Uid = pn.Uid;
			}
		}
		protected override void OnKeyDown(KeyEventArgs e)
		{
			// In read-only mode every key is marked handled before base runs, so no key can change
			// the selection or open the list.
			if (IsReadOnly)
			{
				e.Handled = true;
				return;
			}

			// This must be set before base.OnKeyDown, because the selection changes inside that
			// call and OnSelectionChanged reads the flag.
			if (!IsDropDownOpen && (Key.Up == e.Key || Key.Down == e.Key))
				_incrementalSelectionChanged = true;

			base.OnKeyDown(e);

			if (e.Key == Key.Space && !e.IsRepeat)
				PopupOpenClose();
		}
		#region События
		protected override void OnPreviewMouseWheel(MouseWheelEventArgs e)
		{
			base.OnPreviewMouseWheel(e);

			// With the list closed and focus inside, each wheel notch moves one item: a negative
			// delta moves to the next index and a positive one to the previous.
			if (!IsDropDownOpen && IsKeyboardFocusWithin)
			{
				// At the ends the event is consumed without change; e.g. with 5 items and
				// SelectedIndex 4, scrolling down stays at 4. With SelectedIndex -1, scrolling
				// down selects 0.
				if (e.Delta < 0 && Items.Count - 1 == SelectedIndex)
				{
					e.Handled = true;
					return;
				}

				if (e.Delta > 0 && SelectedIndex <= 0)
				{
					e.Handled = true;
					return;
				}

				_incrementalSelectionChanged = true;
				SelectedIndex = e.Delta > 0 ? SelectedIndex - 1 : SelectedIndex + 1;
				// Marking the event handled stops it from going on to other handlers, such as an
				// enclosing scroll viewer.
				e.Handled = true;
			}
		}

		protected override void OnSelectionChanged(SelectionChangedEventArgs e)
		{
			base.OnSelectionChanged(e);

			// Raised for every selection change, including changes made in code; the flag says
			// whether the change was incremental.
			RaiseEvent(new SpinControlEventArgs(SelectionChangedExEvent, _incrementalSelectionChanged));

			// Cleared so the next change counts as non-incremental unless a key or wheel handler
			// sets the flag again.
			_incrementalSelectionChanged = false;
		}
		#endregion
		/// <summary>
		/// Same deferred toggle at ApplicationIdle priority as in ComboBoxControl.
		/// </summary>
		private void PopupOpenClose()
		{
			Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle,
				new Action(() =>
				{
					IsDropDownOpen = !IsDropDownOpen;
				}));
		}
	}
}
