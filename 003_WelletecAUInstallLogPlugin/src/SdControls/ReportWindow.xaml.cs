using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.Eventing.Reader;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using Welletec.GARVANEX.DiagnosticService.Common;

namespace Welletec.AU.InstallLogPlugin.SdControls
{
	/// <summary>
	/// Логика взаимодействия для ReportWindow.xaml
	/// </summary>
	public partial class ReportWindow : Window, INotifyPropertyChanged
	{
		/// <summary>
		/// Set only after the report was sent without an error.
		/// </summary>
		public bool reportSentSuccess;

		/// <summary>
		/// Report folder %TEMP%\Welletec.AU.InstallLogPlugin\InstallLog\&lt;time&gt;; SendToFtp
		/// files it under the agent's id as InstallLog\&lt;time&gt;.
		/// </summary>
		public DirectoryInfo ReportPath { get; set; }

		private string m_productinfo;
		public string ProductInfo { get { return m_productinfo; } set { m_productinfo = value; OnPropertyChanged(); } }
		private string m_email;
		public string EMail { get { return m_email; } set { m_email = value; OnPropertyChanged(); } }
		private string m_problemdetails = "";
		public string ProblemDetails { get { return m_problemdetails; } set { m_problemdetails = value; OnPropertyChanged(); } }
		private bool m_isagree;
		public bool IsAgree { get { return m_isagree; } set { m_isagree = value; OnPropertyChanged(); } }
		private string m_failuretext;
		public string FailureText { get { return m_failuretext; } set { m_failuretext = value; OnPropertyChanged(); } }

		public event PropertyChangedEventHandler PropertyChanged;
		public void OnPropertyChanged([CallerMemberName] string prop = "")
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));
		}

		public ReportWindow(ProductLogFile selectedProduct)
		{
			InitializeComponent();
			DataContext = this;
			ProductInfo = selectedProduct.BasicInfo;
			EMail = RegistryData.Get("EMail", "", RegistryValueKind.String, "DiagnosticSettings")?.ToString();
		}

		/// <summary>
		/// Makes the report folder, copies the installer log into it, exports the event logs of the
		/// installation window and sets the product's ProductEventMessage from the installer's error
		/// events and the log's error lines, which SuccessWindow matches against Recomendation.json.
		/// </summary>
		public void PreparingOfReport(ProductLogFile selectedProduct)
		{
			List<string> messages = new List<string>();
			ReportPath = new DirectoryInfo(Path.Combine(Path.GetTempPath(), "Welletec.AU.InstallLogPlugin", "InstallLog", DateTime.Now.ToString("yyyy-MM-dd HH-mm-ss")));
			try
			{
				ReportPath.Create();
				// The installer may still hold the log open for writing.
				using (FileStream source = new FileStream(selectedProduct.Location, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
				using (FileStream target = File.Create(Path.Combine(ReportPath.FullName, Path.GetFileName(selectedProduct.Location))))
				{
					source.CopyTo(target);
				}
				EventLogHelper.CollectEventLogs(selectedProduct, ReportPath);
			}
			catch (Exception e)
			{
				FailureText = e.Message;
			}
			try
			{
				messages.AddRange(ReadInstallerErrors(selectedProduct));
			}
			catch (Exception e)
			{
				FailureText = e.Message;
			}
			if (selectedProduct.Error != null)
				messages.AddRange(selectedProduct.Error);
			selectedProduct.ProductEventMessage = string.Join(Environment.NewLine, messages);
		}

		/// <summary>
		/// Texts of the MsiInstaller error events written from one minute before the log started to
		/// one minute after it stopped.
		/// </summary>
		private static List<string> ReadInstallerErrors(ProductLogFile product)
		{
			List<string> messages = new List<string>();
			string start = product.StartRecording.AddMinutes(-1).ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss");
			string end = product.EndRecording.AddMinutes(1).ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss");
			EventLogQuery query = new EventLogQuery("Application", PathType.LogName,
				"*[System[Provider[@Name='MsiInstaller'] and (Level=2) and TimeCreated[@SystemTime>='" + start + ".000Z' and @SystemTime<='" + end + ".999Z']]]");
			using (EventLogReader reader = new EventLogReader(query))
			{
				for (EventRecord record = reader.ReadEvent(); record != null; record = reader.ReadEvent())
				{
					using (record)
					{
						messages.Add(record.FormatDescription() ?? "");
					}
				}
			}
			return messages;
		}

		/// <summary>
		/// Writes the e-mail and description to UserInformation.txt and sends the folder through the
		/// diagnostic service's channel (FTP, or the reports folder when that is the destination).
		/// </summary>
		private void SendButton_Click(object sender, RoutedEventArgs e)
		{
			Cursor = Cursors.Wait;
			try
			{
				ReportPath.Create();
				File.WriteAllLines(Path.Combine(ReportPath.FullName, "UserInformation.txt"), new string[] { EMail, "-----------------------------------------", ProblemDetails });
				SendReport.SendToFtp(RegistryData.GetLocalMachineReadOnly("AgentSupervisor")?.ToString(),
					RegistryData.GetLocalMachineReadOnly("ReportsPath", "DiagnosticSettings")?.ToString() ?? "", ReportPath);
				reportSentSuccess = true;
				if (EMail != null)
					RegistryData.Set("EMail", EMail, RegistryValueKind.String, "DiagnosticSettings");
				Close();
			}
			catch (Exception ex)
			{
				FailureText = ex.Message;
			}
			Cursor = Cursors.Arrow;
		}

		private void CloseButton_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}
	}
}
