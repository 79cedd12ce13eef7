/*
 * Dialog content that holds an observable list of file names and, once loaded, sets the hosting
 * window's accent brush from an application resource. Its button handlers all return true, and
 * GetData and GetElementToFocus return null.
 */
using GuiUtils;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace GuiElements.Dialogs.CustomDialogs {
	public partial class RereadChangedFilesDlg : UserControl, Dialogs.BaseDialogControls.IBaseDialogControl {
		public RereadChangedFilesDlg() {
			InitializeComponent();

			// The private setter stops outside code from replacing this list.
			FileNameCollection = new ObservableCollection<string>();

			Loaded += SaveRefDocDlg_Loaded;
		}

		protected void SaveRefDocDlg_Loaded(object sender, RoutedEventArgs e) {
			// Runs on Loaded, when the control is in a window's visual tree.
			Window parentWindow = GuiUtils.VisualTreeHelper.GetParent<Window>(this, null);
			// The "as" cast gives null if the resource is not a Brush.
			Property.SetAccentBrush(parentWindow, Application.Current.Resources["MessageCentreInfoIconBrush"] as Brush);
		}

		public virtual bool PositiveButtonClick() {
			return true;
		}
		public virtual bool NegativeButtonClick() {
			return true;
		}
		public virtual bool CancelButtonClick() {
			return true;
		}
		public virtual bool AdditionalButtonClick() { return true; }
		public virtual void HelpButtonClick() { }
		public virtual object GetData() {
			return null;
		}
		public virtual UIElement GetElementToFocus() {
			return null;
		}
		public void OnParentNotify(IntPtr wParam, IntPtr lParam) {
		}

		public ObservableCollection<string> FileNameCollection { get; private set; }
	}
}
