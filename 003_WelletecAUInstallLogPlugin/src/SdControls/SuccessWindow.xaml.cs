/*
 * Shows, after a report is sent, a recommendation and a link for the log's product. It takes them
 * from Recomendation.json, which sits beside the plugin assembly, by matching the log's event
 * message against each entry's code. The caller shows the window only when a text was found.
 */
using System.Windows;
using System.Windows.Controls;
using System.Runtime.CompilerServices;
using System.Diagnostics;
using System.Windows.Navigation;
using Welletec.AU.PluginConnector;
using System;
using System.IO;
using System.Reflection;
using System.Text.Json;
using System.Xml.Serialization;
using System.Collections.ObjectModel;

namespace Welletec.AU.InstallLogPlugin.SdControls
{
	/// <summary>
	/// Логика взаимодействия для SuccessWindow.xaml
	/// </summary>
	public partial class SuccessWindow : Window
	{


		/// <summary>
		/// Stays null when no entry matches or the JSON cannot be read; the caller checks this
		/// before calling ShowDialog.
		/// </summary>
		private string m_recomendationtext;
		public string RecomendationText { get { return m_recomendationtext; } set { m_recomendationtext = value; } }
		private string m_recomendationlink;

		public string RecomendationLink { get { return m_recomendationlink; } set { m_recomendationlink = value; } }
		private string m_productname;

		public string ProductName { get { return m_productname; } set { m_productname = value; } }

		public SuccessWindow(ProductLogFile selectedProduct)
		{
			this.InitializeComponent();
			this.DataContext = this;
			try
			{

				// Any failure (missing file, bad JSON, null product) is swallowed, leaving all
				// three properties unset.
				ObservableCollection<Recomendation> recomendations = new ObservableCollection<Recomendation>();
				string jsonPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
						"Recomendation.json");
				recomendations = JsonSerializer.Deserialize<ObservableCollection<Recomendation>>(File.ReadAllText(jsonPath));
				ProductName = selectedProduct.Name;
				// The first entry whose code equals ProductEventMessage wins; later duplicates are
				// ignored.
				foreach (var product in recomendations)
				{
					if (product.RecomendationCode == selectedProduct.ProductEventMessage)
					{
						RecomendationLink = product.RecomendationLink;
						RecomendationText = product.RecomendationText;
						break;
					}
				}
			}
			catch (Exception)
			{ }
		}
		private void CloseSendWindow()
		{
			this.Close();
		}

		private void CloseButton_Click(object sender, RoutedEventArgs e)
		{
			CloseSendWindow();
		}

		private void Window_Closed(object sender, System.EventArgs e)
		{
			CloseSendWindow();
		}
		/// <summary>
		/// Opens the link through the shell, so its registered handler (for a web link, the default
		/// browser) handles it.
		/// </summary>
		private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
		{
			Process.Start(new ProcessStartInfo(RecomendationLink) { UseShellExecute = true });
		}
	}
}
