/*
 * Dialog content that offers three choices. Each button stores its choice in DialogResult and
 * closes the hosting ContentDialog with a positive result. Click handlers are attached on Loaded
 * and removed on Unloaded, so each load and unload cycle adds and then removes one subscription.
 * FileName and ErrorText are bindable strings that default to empty. The IBaseDialogControl
 * members return true for every standard button and supply no data or focus target.
 */
using GuiElements.Dialogs.BaseDialogControls;
using System.Windows;
using System.Windows.Controls;

namespace GuiElements.Dialogs.CustomDialogs
{
	public partial class ReadOnlyOpenDlg : UserControl, IBaseDialogControl
	{
		public enum ReadOnlyDialogResult 
		{
			ReadOnly,
			ReadAndNotify,
			NotifyOnly
		};

		#region Dependency properties

		public static readonly DependencyProperty FileNameProperty = DependencyProperty.Register("FileName", typeof(string), typeof(ReadOnlyOpenDlg), new FrameworkPropertyMetadata(string.Empty, null));
		public static readonly DependencyProperty ErrorTextProperty = DependencyProperty.Register("ErrorText", typeof(string), typeof(ReadOnlyOpenDlg), new FrameworkPropertyMetadata(string.Empty, null));
		public string FileName
		{
			get { return (string)GetValue(FileNameProperty); }
			set { SetValue(FileNameProperty, value); }
		}
		public string ErrorText
		{
			get { return (string)GetValue(ErrorTextProperty); }
			set { SetValue(ErrorTextProperty, value); }
		}

		#endregion

		/// <summary>
		/// Set only by the constructor and by the three button handlers.
		/// </summary>
		public ReadOnlyDialogResult DialogResult { get; private set; }

		public ReadOnlyOpenDlg()
		{
			InitializeComponent();
			Loaded += ReadOnlyOpenDlg_Loaded;
			Unloaded += ReadOnlyOpenDlg_Unloaded;
			// Stays ReadOnly if the dialog closes without any of the three buttons being clicked.
			DialogResult = ReadOnlyDialogResult.ReadOnly;
		}

		private void ReadOnlyOpenDlg_Unloaded(object sender, RoutedEventArgs e)
		{
			ReadOnlyButton.Click -= ReadOnlyButton_Click;
			ReadOnlyAndNotifyButton.Click -= ReadOnlyAndNotifyButton_Click;
			NotifyButton.Click -= NotifyButton_Click;
		}

		protected void ReadOnlyOpenDlg_Loaded(object sender, RoutedEventArgs e)
		{
			// Finds the enclosing Window and gives it the warning icon brush from application
			// resources; the as-cast yields null if that resource is missing or is not a Brush.
			GuiElements.Property.SetAccentBrush(GuiUtils.VisualTreeHelper.GetParent<Window>(this),
					System.Windows.Application.Current.Resources["MessageCentreWarningIconBrush"] as System.Windows.Media.Brush);
			ReadOnlyButton.Click += ReadOnlyButton_Click;
			ReadOnlyAndNotifyButton.Click += ReadOnlyAndNotifyButton_Click;
			NotifyButton.Click += NotifyButton_Click;
		}

		private void ReadOnlyButton_Click(object sender, RoutedEventArgs e)
		{
			DialogResult = ReadOnlyDialogResult.ReadOnly;
			CloseDialogPositive();
		}

		private void ReadOnlyAndNotifyButton_Click(object sender, RoutedEventArgs e)
		{
			DialogResult = ReadOnlyDialogResult.ReadAndNotify;
			CloseDialogPositive();
		}

		private void NotifyButton_Click(object sender, RoutedEventArgs e)
		{
			DialogResult = ReadOnlyDialogResult.NotifyOnly;
			CloseDialogPositive();
		}

		private void CloseDialogPositive()
		{
			// The as-cast assumes the hosting Window is a ContentDialog, and the code dereferences
			// it without a null check. ResultButton is set to Positive before Close, so the value
			// is already in place when the window closes.
			var parent = System.Windows.Window.GetWindow(this) as ContentDialog;
			parent.ResultButton = Buttons.Positive;
			parent.Close();
		}

		#region IButtonInteractions implementation

		/// <summary>
		/// These handlers return true unconditionally and leave DialogResult untouched.
		/// </summary>
		public virtual bool PositiveButtonClick()
		{
			return true;
		}

		public virtual bool NegativeButtonClick()
		{
			return true;
		}

		public virtual bool CancelButtonClick()
		{
			return true;
		}

		public virtual bool AdditionalButtonClick()
		{
			return true;
		}

		public virtual void HelpButtonClick()
		{ }

		public virtual object GetData()
		{
			return null;
		}

		public virtual UIElement GetElementToFocus()
		{
			return null;
		}

		public void OnParentNotify(System.IntPtr wParam, System.IntPtr lParam) { }
		#endregion
	}
}
