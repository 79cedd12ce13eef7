/*
 * Combo with an image-style template whose popup and border are wired up in OnApplyTemplate. A
 * left press or Enter inside the open popup sets _wasItemClick, and Popup_Closed then raises
 * ItemClick once and clears the flag. Left/Right are always swallowed. Space or a click on the
 * template border toggles the drop-down at idle priority. In test mode, opening the popup tags its
 * border, a tree-item virtual Uid and its items.
 */
using GuiElements.Utils;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace GuiElements.UIControls
{
	internal partial class ComboBoxImage : ComboBox
	{
		#region Dependency properties
		/// <summary>
		/// Defaults to true.
		/// </summary>
		public static readonly DependencyProperty IsSelectedHeaderVisibleProperty = DependencyProperty.Register("IsSelectedHeaderVisible", typeof(bool), typeof(ComboBoxImage), new FrameworkPropertyMetadata(true));
		#endregion
		/// <summary>
		/// Never reset, so item numbering continues across openings: three items get 0–2 on the
		/// first opening and 3–5 on the next.
		/// </summary>
		private int _itemUid;
		/// <summary>
		/// Set by a press or Enter inside the popup and consumed in Popup_Closed.
		/// </summary>
		private bool _wasItemClick;

		/// <summary>Событие, возникающее при закрытии выпадающего списка после щелчка мышью или нажатия Enter в нём.</summary>
		public event Action ItemClick;
		public bool IsSelectedHeaderVisible
		{
			get => (bool)GetValue(IsSelectedHeaderVisibleProperty);
			set => SetValue(IsSelectedHeaderVisibleProperty, value);
		}

		public ComboBoxImage()
		{
			InitializeComponent();
		}

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			var popup = GetInnerPopup();
			// Opened and the border click handler are removed before being added, so applying the
			// template again with the same elements keeps one subscription each.
			popup.Opened -= Popup_Opened;
			popup.Opened += Popup_Opened;

			popup.Closed += Popup_Closed;
			popup.PreviewMouseLeftButtonDown += Popup_PreviewMouseLeftButtonDown;
			popup.PreviewKeyDown += Popup_PreviewKeyDown;

			var cbBorder = GetTemplateChild("PART_ComboBoxBorder") as Border;
			cbBorder.MouseLeftButtonDown -= Content_OnMouseLeftButtonDown;
			cbBorder.MouseLeftButtonDown += Content_OnMouseLeftButtonDown;
		}

		protected override void OnPreviewKeyDown(KeyEventArgs e)
		{
			base.OnPreviewKeyDown(e);
			// Unlike ComboBoxControl, this swallows Left/Right whether or not the control is
			// read-only.
			if (e.Key == Key.Left || e.Key == Key.Right)
				e.Handled = true;
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			if (e.Key == Key.Space && !e.IsRepeat)
				PopupOpenClose();
		}

		private void Popup_Closed(object sender, EventArgs e)
		{
			// A close with no earlier press or Enter inside the popup raises nothing.
			if (_wasItemClick)
			{
				ItemClick?.Invoke();
				_wasItemClick = false;
			}
		}

		private void Popup_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			// Any left press anywhere inside the popup counts, not only a press on an item.
			_wasItemClick = true;
		}

		private void Popup_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Return)
				_wasItemClick = true;
		}

		private PopupWithShadow GetInnerPopup()
		{
			return GetTemplateChild("PART_Popup") as PopupWithShadow;
		}

		/// <summary>
		/// Test mode only: uses the nearest ancestor Uid without its leading "|". The border takes
		/// that Uid if it ends with "|", otherwise this control's own Uid; e.g. ancestor "|Panel|"
		/// gives "Panel|".
		/// </summary>
		private void Popup_Opened(object sender, EventArgs e)
		{
			if (GuiSettings.ProductInfo.IsTestMode)
			{
				UIElement elem = null;
				var filePopup = GetInnerPopup();

				foreach (var popElem in GuiUtils.Test.TestUtil.EnumeratePopups(true))
				{
					if ((popElem as FrameworkElement).Parent == filePopup)
					{
						elem = popElem;
					}
				}
				var popupBody = GuiUtils.VisualTreeHelper.GetChild<Border>(elem);
				var parentWithUid = GuiUtils.VisualTreeHelper.FindParentWithUid(this);
				var comboBoxUid = parentWithUid.Uid;

				if (comboBoxUid.StartsWith("|")) 
					comboBoxUid = comboBoxUid.Remove(0, 1);

				if (null != popupBody)
					popupBody.Uid = comboBoxUid.EndsWith("|") ? comboBoxUid : Uid;

				// For a TreeViewItem ancestor, its virtual Uid without the leading "|" is copied
				// onto the popup body.
				if (parentWithUid is TreeViewItem treeItem)
				{
					var parentVirtualId = GuiUtils.Test.TestUtil.GetTreeItemVirtualUid(treeItem);
					if (parentVirtualId.StartsWith("|"))
						parentVirtualId = parentVirtualId.Remove(0, 1);
					GuiUtils.Test.TestUtil.SetVirtualUid(popupBody, parentVirtualId);
				}

				foreach (var item in GuiUtils.VisualTreeHelper.GetChildren<ComboBoxItem>(elem))
					item.Uid = "|ComboBoxItem" + _itemUid++;
			}
		}

		/// <summary>
		/// Clicking the border toggles the list even in read-only mode.
		/// </summary>
		private void Content_OnMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			PopupOpenClose();
		}
		/// <summary>
		/// Defers the flip to ApplicationIdle, as the other combos in this folder do.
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
