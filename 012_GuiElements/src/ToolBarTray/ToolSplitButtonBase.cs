using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using GuiElements.UIControls;

namespace GuiElements.ToolBarTray
{
	/// <summary>
	/// Split button of the ribbon: the button part executes the active command, the popup button
	/// (template part PART_PopupButton) opens PART_Popup with the other commands of the split
	/// model. The popup button is enabled only while the model holds more than one command.
	/// </summary>
	public class ToolSplitButtonBase : ToolButton
	{
		protected ButtonBase popupButton;
		protected PopupEmbedded popup;

		public ToolSplitButtonBase()
		{
			DataContextChanged += (s, e) => UpdatePopupButton();
		}

		public override void OnApplyTemplate()
		{
			if (popupButton != null)
			{
				popupButton.Click -= PopupButton_Click;
			}
			base.OnApplyTemplate();
			popupButton = GetTemplateChild("PART_PopupButton") as ButtonBase ?? new ToggleButton();
			popupButton.Click += PopupButton_Click;
			popup = GetTemplateChild("PART_Popup") as PopupEmbedded;
			if (popup != null)
			{
				popup.CustomPopupPlacementCallback = DeterminePopupLocation;
			}
			UpdatePopupButton();
		}

		protected virtual CustomPopupPlacement[] DeterminePopupLocation(Size popupSize, Size targetSize, Point offset)
		{
			return new[] { new CustomPopupPlacement(new Point(0, targetSize.Height), PopupPrimaryAxis.Vertical) };
		}

		protected virtual void EnablePopupButton(bool isEnabled)
		{
			if (popupButton != null)
			{
				popupButton.IsEnabled = isEnabled;
			}
		}

		protected override void Command_Executed(object sender, RoutedEventArgs e)
		{
			base.Command_Executed(sender, e);
			if (popup != null)
			{
				popup.IsOpen = false;
			}
		}

		private void UpdatePopupButton()
		{
			var model = DataContext as Model.ToolBarSplitCommandModel;
			EnablePopupButton(model != null && model.Items != null && model.Items.Count > 1);
		}

		private void PopupButton_Click(object sender, RoutedEventArgs e)
		{
			if (popup != null)
			{
				popup.PlacementTarget = this;
				popup.IsOpen = !popup.IsOpen;
			}
		}
	}
}
