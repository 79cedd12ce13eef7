/*
 * A toolbar split button that shows its header in a two-line text block and opens a popup listing
 * menu items. Once the template is applied, it finds the text part and hooks the popup's Opened
 * event, which copies the popup's monochrome setting onto every listed item. Running the command
 * marks the bound split-command model as checked.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using GuiElements.UIControls;

namespace GuiElements.ToolBarTray {

	internal partial class ToolSplitSelector : ToolSplitButtonBase {
		private TwoLineTextBlock _lineTextBlock;

		public ToolSplitSelector() {
			InitializeComponent();
		}


		public override void OnApplyTemplate() {
			base.OnApplyTemplate();

			// Stays null if the template has no TwoLineTextBlock named PART_Txt.
			_lineTextBlock = GetTemplateChild("PART_Txt") as TwoLineTextBlock;
			if (popup != null) {
				popup.Opened += Popup_Opened;
			}
		}


		protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e) {
			base.OnPropertyChanged(e);

			if (IsLoaded && e.Property == HeaderProperty) {
				_lineTextBlock?.UpdateMultilineStatus();
			}
		}


		protected override Size MeasureOverride(Size constraint) {
			Size size = base.MeasureOverride(constraint);

			// Set the height of the whole control so the popup can use it for position
			MaxHeight = MaxHeight + popupButton.DesiredSize.Height;

			return size;
		}


		/// <summary>
		/// With a 100-pixel popup, the fallback sits at y = -95, overlapping the button's top by 5
		/// pixels.
		/// </summary>
		protected override CustomPopupPlacement[] DeterminePopupLocation(Size popupSize, Size targetSize, Point offset) {
			return new[] {
				new CustomPopupPlacement(new Point(0, targetSize.Height),//show below button
					PopupPrimaryAxis.Vertical),
				new CustomPopupPlacement(new Point(0, -popupSize.Height + 5),//Show above button
					PopupPrimaryAxis.Vertical)
			};
		}


		protected override void Command_Executed(object sender, RoutedEventArgs e) {
			base.Command_Executed(sender, e);

			(DataContext as Model.ToolBarSplitCommandModel).IsChecked = true;
		}

		protected override void EnablePopupButton(bool isEnabled) {
			base.EnablePopupButton(isEnabled);

			// Turning off hit testing makes a disabled arrow part ignore the mouse.
			popupButton.IsHitTestVisible = isEnabled;
		}


		private void Popup_Opened(object sender, System.EventArgs e) {
			PopupWithShadow popup = sender as PopupWithShadow;

			foreach (object menuItem in (popup.Content as ListOfMenuItems).ItemsSource) {
				((Common.Models.MenuItem)menuItem).IsMonochrome = ShrinkableTray.GetIsMonochrome(popup);
			}
		}
	}
}
