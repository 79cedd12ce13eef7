/*
 * Shows a block of text with buttons to save it to a text file or print it, and scrolls to the end
 * whenever InformationText changes. Each save or print dialog is wrapped between DisableMainWindow
 * and EnableMainWindow. While the dialog is open, the owner of the hosting window is disabled and
 * made the application's main window. Afterwards it is re-enabled and the earlier main window is
 * put back. The two calls must stay paired, because the second one relies on the fields set by the
 * first.
 */
namespace GuiElements.Common
{
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Documents;
	using System.Windows.Media;
	using GuiElements.Localization.Provider;
	using GuiElements.Properties;
	using Microsoft.Win32;

	/// <summary>
	/// В этом окне навигация реализована строго через кнопки,
	/// если делать через клавиатуру, то непонятно что делать с активным справа курсором и текстом.
	/// </summary>
	public partial class InformationWindowControl : UserControl
	{
		/// <summary>
		/// Текст в крупном поле.
		/// </summary>
		public static readonly DependencyProperty InformationTextProperty =
			DependencyProperty.Register(
				"InformationText",
				typeof(string),
				typeof(InformationWindowControl),
				new FrameworkPropertyMetadata(string.Empty, InformationTextChanged));

		/// <summary>
		/// _mainWnd holds the owner disabled by the last DisableMainWindow call, or null when the
		/// hosting window had no owner. _origMainWnd holds the main window to restore.
		/// </summary>
		private Window _mainWnd;
		private Window _origMainWnd;

		public string InformationText
		{
			get { return (string)this.GetValue(InformationTextProperty); }
			set { this.SetValue(InformationTextProperty, value); }
		}
		
		/// <summary>
		/// Инициализирует новый экземпляр класса <see cref="InformationWindowControl" />.
		/// </summary>
		public InformationWindowControl()
		{
			InitializeComponent();
		}

		private static void InformationTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var self = d as InformationWindowControl;
			self.TextBox.ScrollToEnd();
		}

		private void PrintButton_OnClick(object sender, RoutedEventArgs e)
		{
			Print();
		}

		private void SaveButton_OnClick(object sender, RoutedEventArgs e)
		{
			Save();
		}

		private void Save()
		{
			var dlg = new SaveFileDialog
			{
				Filter = Utils.LocText(GuiElements.Properties.Resources.Filter_TextFiles, "Braverio")
			};

			this.DisableMainWindow();
			bool? result = dlg.ShowDialog();
			this.EnableMainWindow();

			// ShowDialog returns false or null when the dialog is cancelled, so only an explicit
			// true writes the file.
			if (result != null && (bool)result)
			{
				System.IO.File.WriteAllText(dlg.FileName, this.InformationText);
			}
		}

		private void Print()
		{
			var printDialog = new PrintDialog();

			this.DisableMainWindow();
			bool? printDlgResult = printDialog.ShowDialog();
			this.EnableMainWindow();

			if (printDlgResult != null && (bool)printDlgResult)
			{
				// Setting ColumnWidth to the printable width keeps the text in a single column
				// across the page.
				var flowDocument = new FlowDocument
				{
					ColumnWidth = printDialog.PrintableAreaWidth,
				};

				// Each line becomes its own zero-margin paragraph in the text box's font, so line
				// breaks are kept on paper. Splitting on '\n' leaves any '\r' at the end of each
				// line.
				foreach (var textLine in this.TextBox.Text.Split('\n'))
				{
					var paragraph = new Paragraph
					{
						FontFamily = this.TextBox.FontFamily,
						FontSize = this.TextBox.FontSize,
						FontStyle = this.TextBox.FontStyle,
						Margin = new Thickness(0),
					};
					paragraph.Inlines.Add(new Run(textLine));
					flowDocument.Blocks.Add(paragraph);
				}

				printDialog.PrintDocument(((IDocumentPaginatorSource)flowDocument).DocumentPaginator, string.Empty);
			}
		}

		private void DisableMainWindow()
		{
			_origMainWnd = Application.Current.MainWindow;
			_mainWnd = null;
			// If the hosting window has no owner, nothing is disabled, and only the current main
			// window is remembered.
			Window ownerOfControl = Window.GetWindow(this).Owner;
			if (ownerOfControl != null)
			{
				_mainWnd = ownerOfControl;
				_mainWnd.IsEnabled = false;
				Application.Current.MainWindow = _mainWnd;
			}
		}

		private void EnableMainWindow()
		{
			if (_mainWnd != null)
			{
				_mainWnd.IsEnabled = true;
			}

			// The original main window is restored whether or not an owner was disabled.
			Application.Current.MainWindow = _origMainWnd;
		}
	}
}
