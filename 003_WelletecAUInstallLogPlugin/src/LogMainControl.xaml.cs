/*
 * Lists installer logs found in the temp folder and lets the user filter them by product and date,
 * open them in Explorer, remove them, or send a report. The host calls Initialize first: it loads
 * the saved list, drops entries whose files are gone, fills the product filter and dates, and
 * creates the event-log helper. Terminate disposes that helper. A collect click scans the temp
 * folder and hands each new log to SearchInfoProduct, which adds parsed entries to
 * ProductCollection in place; the list is then saved to XML. The list view shows ProductCollection
 * through its default collection view, filtered by the chosen upgrade code and date range.
 */
using Welletec.AU.InstallLogPlugin.SdControls;
using Welletec.AU.PluginConnector;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Xml;
using System.Xml.Serialization;

namespace Welletec.AU.InstallLogPlugin
{
	/// <summary>
	/// Логика взаимодействия для LogMainControl.xaml
	/// </summary>
	public partial class InstallLogMainControl : UserControl, IPlugin
	{
		#region Интерфейс IPlugin
		/// <summary>
		/// Текст команды обновления
		/// </summary>
		public string UpdateCommandDescription { get; set; }

		/// <summary>
		/// Текст команды панели экспресса
		/// </summary>
		public string ExpressPanelCommandDescription { get; set; }

		/// <summary>
		/// Текст команды 1
		/// </summary>
		public string Command1Description { get; set; }

		/// <summary>
		/// Текст команды 2
		/// </summary>
		public string Command2Description { get; set; }

		/// <summary>
		/// Текст команды 3
		/// </summary>
		public string Command3Description { get; set; }

		/// <summary>
		/// Текст команды 4
		/// </summary>
		public string Command4Description { get; set; }

		/// <summary>
		/// Текст команды 5
		/// </summary>
		public string Command5Description { get; set; }
		/// <summary>
		/// Raised by ShowMessage on the UI thread, with PluginID as the sender id, so the host can
		/// show a toast.
		/// </summary>
		public event EventHandler<ToastNotificationEventArgs> OnShowToastNotification;

		/// <summary>
		/// Hands the host this control itself as the plugin's view.
		/// </summary>
		public UserControl GetPlugin()
		{
			return this;
		}
		/// <summary>
		/// Posts the event to the dispatcher instead of raising it directly, so the method can be
		/// called from any thread and returns before the toast event is raised.
		/// </summary>
		public void ShowMessage(string Title, string Message, TimeSpan ExpirationTime, ToastNotificationType Type)
		{
			Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
			{
				OnShowToastNotification?.Invoke(this, new ToastNotificationEventArgs(PluginID, Title, Message, ExpirationTime, Type));
			}));
		}

		public void Initialize()
		{
			SearchInfoProduct searchInfo = new SearchInfoProduct();
			// Loading replaces the m_productCollection reference when a saved file exists; a
			// missing file keeps the empty list created with the field.
			TrySerializeCollection(false);
			if (m_productCollection.Count != 0)
				collectionsExists = true;
			// Iterates a copy made by ToArray, because removing from the live collection while
			// enumerating it would throw.
			foreach (var log in ProductCollection.ToArray())
			{
				if (!File.Exists(log.Location))
					ProductCollection.Remove(log);
			}
			ProductFilter = searchInfo.KitProduct;
			// The bindings were read in the constructor, before the filter and the saved list
			// existed, so they are read again; the first filter entry ("-", all logs) is chosen.
			DataContext = null;
			DataContext = this;
			CollectionsProducts.SelectedIndex = 0;
			dateTo.SelectedDate = DateTime.Today;
			dateFrom.SelectedDate = DateTime.Today.AddMonths(-1);
			eventLoghelper = new EventLogHelper();
			eventLoghelper.ParentControl = this;
		}

		public void UpdateCommand()
		{

		}

		public void ExpressPanelCommand()
		{

		}

		public void Command1()
		{

		}

        public void Command2()
		{

		}

		public void Command3()
		{
		}

		public void Command4()
		{
		}

		public void Command5()
		{
		}

		/// <summary>
		/// Nulls the helper after disposing it, so a second Terminate call does nothing.
		/// </summary>
		public void Terminate()
		{
			if (eventLoghelper != null)
			{
				eventLoghelper.Dispose();
				eventLoghelper = null;
			}
		}
		#endregion

		/// <summary>
		/// Внутреннее имя плагина
		/// </summary>
		public string DisplayName { get; set; } = "Журналы установки";

		/// <summary>
		/// Описание плагина
		/// </summary>
		public string Description { get; set; } = "Описание";

		/// <summary>
		/// Уникальный идентификатор плагина
		/// </summary>
		public string PluginID { get; set; } = "Log-Id";

		/// <summary>
		/// Код иконки плагина
		/// </summary>
		public int DisplayIconCode { get; set; } = 57427;

		/// <summary>
		/// Ссылка на страницу плагина в справке
		/// </summary>
		public string HelpLink { get; set; } = "installlog.html";

		/// <summary>
		/// Upgrade code to display name pairs for the product combo box; its first entry is the "-"
		/// key meaning all logs.
		/// </summary>
		public Dictionary<string, string> ProductFilter { get; set; }

		[XmlArray("Collection"), XmlArrayItem("Product")]
		private ObservableCollection<ProductLogFile> m_productCollection = new ObservableCollection<ProductLogFile>();
		/// <summary>
		/// The setter swaps the whole collection, so any view built on the old instance no longer
		/// sees changes.
		/// </summary>
		public ObservableCollection<ProductLogFile> ProductCollection
		{ get => m_productCollection; set => m_productCollection = value; }

		private EventLogHelper eventLoghelper;
		/// <summary>
		/// Set once the list holds entries. SearchInfoProduct then inserts new logs in date order
		/// even when a specific product filter is selected.
		/// </summary>
		public bool collectionsExists;
		public static bool dateStatus = true;
		/// <summary>
		/// Selected combo box value: "-" shows every log, any other value is compared with
		/// UpgradeCode.
		/// </summary>
		private string filter;


		public InstallLogMainControl()
		{
			InitializeComponent();
			this.DataContext = this;
		}
		/// <summary>
		/// Installs the view filter once the control is loaded. Later filter or date changes only
		/// call Refresh, which re-runs this predicate.
		/// </summary>
		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			ICollectionView collectionView = (ICollectionView)CollectionViewSource.GetDefaultView(listProduct.ItemsSource);
			collectionView.Filter = i =>
					{
						if ((filter == "-") || ((i as ProductLogFile).UpgradeCode == filter))
						{
							// Both bounds are inclusive and compared by calendar date. An empty
							// date picker yields null, which makes either comparison false and
							// hides the item.
							if ((i as ProductLogFile).StartRecording.Date <= dateTo.SelectedDate)
								return (i as ProductLogFile).StartRecording.Date >= dateFrom.SelectedDate;
							else
								return false;
						}
						else
							return false;
					};
		}
		/// <summary>
		/// Scans the temp folder and parses only logs not already listed, then saves the list.
		/// </summary>
		private async Task CollectorJustPerform(CancellationToken cts)
		{
			SearchInfoProduct searchInfo = new SearchInfoProduct();
			List<string> logDirectory = new List<string>();
			if (ProductCollection.Count != 0)
				collectionsExists = true;
			if (dateStatus)
			{
				// Only top-level MSI*.LOG files whose last write date lies in the picked range are
				// taken, newest first. For example, with a range from 1 to 31 March, a log last
				// written on 31 March is kept and one from 1 April is not.
				logDirectory = Directory.GetFiles(Path.GetTempPath(), "MSI*.LOG", SearchOption.TopDirectoryOnly)
				.Where(path => File.GetLastWriteTime(path).Date >= dateFrom.SelectedDate && File.GetLastWriteTime(path).Date <= dateTo.SelectedDate)
				.OrderByDescending(f => File.GetLastWriteTime(f)).ToList();
			}
			if (logDirectory.Count == 0)
				return;
			// Drops paths already in the list, so each log file is parsed at most once.
			if (ProductCollection.Count != 0)
			{
				foreach(var log in ProductCollection)
				{
					if(logDirectory.Contains(log.Location))
						logDirectory.Remove(log.Location);
				}
			}

			// Logs are parsed one after another. Each await resumes on the UI thread, so the
			// ObservableCollection is changed there.
			foreach (string location in logDirectory)
				await searchInfo.ProductDefinition(location, filter, ProductCollection, collectionsExists);

			TrySerializeCollection();

		}
		/// <summary>
		/// Disables the search button and shows the progress bar while collecting, and restores
		/// both afterwards.
		/// </summary>
		private async void Button_Collector_Click(object sender, RoutedEventArgs e)
		{
			ShowMessage("Сбор информации по запросу", "Запуск процесса", TimeSpan.FromSeconds(10), ToastNotificationType.Information);
			CancellationTokenSource cts = new CancellationTokenSource();
			if (ButtonText.Text == "Отмена")
				cts.Cancel();
			pgbSearch.Visibility = Visibility.Visible;
			MessageBlock.Visibility = Visibility.Collapsed;
			btnSearchLogs.IsEnabled = false;
			// Any exception from collecting is swallowed, so the button and progress bar are
			// always restored.
			try
			{
				await CollectorJustPerform(cts.Token);
			}
			catch (Exception) { }
			// The "nothing found" message depends on the whole list being empty, not on whether
			// this scan added anything.
			if (ProductCollection.Count() == 0)
				MessageBlock.Visibility = Visibility.Visible;
			pgbSearch.Visibility = Visibility.Hidden;
			ShowMessage("Сбор информации по запросу завершён", "Готово", TimeSpan.FromSeconds(10), ToastNotificationType.Success);
			btnSearchLogs.IsEnabled = true;
		}
		/// <summary>
		/// Keeps the date range ordered and not past today, then re-applies the view filter.
		/// </summary>
		private void Date_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
		{
			/// <summary>
			/// DateFrom < DateTo, т.е если выбранная дата от больше, чем выбранная дата до
			/// </summary>
			if (dateTo.SelectedDate < dateFrom.SelectedDate && dateTo.SelectedDate != null && dateFrom.SelectedDate != null)
			{
				if (dateFrom.SelectedDate == null)
					dateFrom.SelectedDate = DateTime.Today.AddMonths(-1);
				if (dateTo.SelectedDate == null)
					dateTo.SelectedDate = DateTime.Today;
				// A reversed range is turned into one ending today. From 10 March to 5 March
				// becomes 5 March to today.
				dateFrom.SelectedDate = dateTo.SelectedDate;
				dateTo.SelectedDate = DateTime.Today;
			}
			// A future end date is pulled back to today.
			if (dateTo.SelectedDate > DateTime.Today)
				dateTo.SelectedDate = DateTime.Today;

			dateStatus = true;
			// ItemsSource can still be null while the control is being built.
			if (listProduct.ItemsSource != null)
				CollectionViewSource.GetDefaultView(listProduct.ItemsSource).Refresh();
		}
		/// <summary>
		/// Selects the row that takes keyboard focus, so a button inside a row makes that row the
		/// SelectedItem.
		/// </summary>
		private void SelectCurrentItem(object sender, KeyboardFocusChangedEventArgs e)
		{
			ListViewItem item = sender as ListViewItem;
			if (item != null)
				item.IsSelected = true;
		}
		/// <summary>
		/// Sender is the ListView, so the selected row is removed. The removal is not written to
		/// disk here; the file is rewritten at the next save.
		/// </summary>
		private void Delete_Button_Click(object sender, RoutedEventArgs e)
		{
			ProductLogFile selectedProduct = ((sender as ListView).SelectedItem as ProductLogFile);
			if (selectedProduct != null)
				ProductCollection.Remove(selectedProduct);
		}
		/// <summary>
		/// Opens a new Explorer window with the log file selected, or shows an error box if the
		/// file no longer exists.
		/// </summary>
		private void Button_Open_Click(object sender, RoutedEventArgs e)
		{
			ProductLogFile selectedProduct = (sender as Button).DataContext as ProductLogFile;
			// The button's DataContext is the row's ProductLogFile from the list item template.
			if (selectedProduct != null && System.IO.File.Exists(selectedProduct.Location))
				Process.Start(new ProcessStartInfo()
				{
					FileName = "explorer",
					Arguments = "/n,/select," + selectedProduct.Location
				});
			else
			{
				if (!File.Exists(selectedProduct.Location))
					System.Windows.Forms.MessageBox.Show("Журнал установки не существует.\nВозможно он был перемещён или удалён.",
						"Ошибка!", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
			}

		}

		/// <summary>
		/// Shows the report dialog for one log, records whether the report was sent, and then shows
		/// recommendations if any were found. Runs on the UI thread and blocks while each modal
		/// dialog is open.
		/// </summary>
		private void PrepareWindow(ProductLogFile selectedProduct )
		{
			var cursor = this.Cursor;
			SearchInfoProduct searchInfo = new SearchInfoProduct();
			this.Cursor = Cursors.Wait;
			// PreparingOfReport fills the dialog before ShowDialog makes it modal.
			ReportWindow dialogWindow = new ReportWindow(selectedProduct);
			// A taller dialog is used for this one product family.
			if (selectedProduct.ProductFamily == "КОМПАС-3D Study")
			{

				dialogWindow.MinHeight = 400;
				dialogWindow.Height = 400;
			}
			dialogWindow.PreparingOfReport(selectedProduct);
			// Created before the report dialog opens. Its constructor looks up the recommendation
			// text for this log.
			SuccessWindow success = new SuccessWindow(selectedProduct);
			dialogWindow.ShowDialog();
			// IsSent is overwritten with the dialog's result every time, and the list is saved
			// only when sending succeeded.
			selectedProduct.IsSent = dialogWindow.reportSentSuccess;
			if (dialogWindow.reportSentSuccess)
			{
				ShowMessage("Отправка журнала", "Успешно", TimeSpan.FromSeconds(10), ToastNotificationType.Success);
				TrySerializeCollection();
			}
			// The previous cursor is restored before the recommendation window opens.
			this.Cursor = cursor;
			if (!String.IsNullOrEmpty(success.RecomendationText))
			{
				success.ShowDialog();
			}


		}
		/// <summary>
		/// Checks that the log file still exists and then queues the report dialog.
		/// </summary>
		private void Send_Button_Click(object sender, RoutedEventArgs e)
		{
			var button = (sender as Button);
			ProductLogFile selectedProduct = button.DataContext as ProductLogFile;
			if (!File.Exists(selectedProduct.Location))
			{
				System.Windows.Forms.MessageBox.Show("Журнал установки не существует.\nВозможно он был перемещён или удалён.", 
					"Ошибка!", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
				return;
			}
			ShowMessage("Сбор информации для отправки", "Запуск процесса", TimeSpan.FromSeconds(10), ToastNotificationType.Information);
			if (selectedProduct != null)
			{
				// Input priority is lower than the Normal priority used by ShowMessage, so the
				// "starting" toast event is raised before the modal dialog blocks the UI thread.
				Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Input, new Action(() =>
				{
					PrepareWindow(selectedProduct);
				}));
			}


		}
		/// <summary>
		/// Loads or saves the list at
		/// %LocalAppData%\Welletec.AU.MetaData\InstallLogPlugin\&lt;version&gt;\LogsData.xml. Saving
		/// overwrites the file. Loading a missing file keeps the current list and still returns
		/// true. Any error returns false.
		/// </summary>
		public bool TrySerializeCollection(bool serialize = true)
		{
			try
			{
				var version = Assembly.GetExecutingAssembly().GetName().Version.ToString(2);
				string baseLocation = "Welletec.AU.MetaData";
				string pluginLocation = "InstallLogPlugin";
				var defLoc = Path.Combine(Environment.GetEnvironmentVariable("LocalAppData"), baseLocation, pluginLocation, version);
				var metaDataLocation = Path.Combine(defLoc, "LogsData.xml");
				// The whole collection is the XML root, and ProductLogFile is passed as an extra
				// known type.
				XmlSerializer serializer = new XmlSerializer(typeof(ObservableCollection<ProductLogFile>), new Type[] { typeof(ProductLogFile) });
				if (serialize)
				{
					if (File.Exists(defLoc))
					{
						using (FileStream fs = File.Create(metaDataLocation))
						{
							serializer.Serialize(fs, m_productCollection);
						}
					}
					else
					{
						Directory.CreateDirectory(defLoc);
						using (FileStream fs = File.Create(metaDataLocation))
						{
							serializer.Serialize(fs, m_productCollection);
						}
					}
				}
				else
				{
					if (File.Exists(metaDataLocation))
					{
						using (XmlReader reader = XmlReader.Create(metaDataLocation))
						{
							// A null deserialization result becomes an empty list rather than a
							// null collection.
							if (reader != null)
								m_productCollection = serializer.Deserialize(reader) as ObservableCollection<ProductLogFile>
									   ?? new ObservableCollection<ProductLogFile>();
							else
								return false;
						}
					}
				}
			}
			catch (Exception)
			{
				return false;
			}
			return true;
		}
		/// <summary>
		/// Stores the chosen key as the view filter and re-applies it.
		/// </summary>
		private void CollectionsProducts_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			filter = (sender as ComboBox).SelectedValue.ToString();
			if (listProduct.ItemsSource != null)
				CollectionViewSource.GetDefaultView(listProduct.ItemsSource).Refresh();
		}
	}
}
