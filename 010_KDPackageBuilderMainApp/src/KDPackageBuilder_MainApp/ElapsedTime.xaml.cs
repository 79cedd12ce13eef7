using System.Windows;
using System.Windows.Controls;

namespace KDPackageBuilder_MainApp
{
	/// <summary>
	/// Логика взаимодействия для ElapsedTime.xaml: the build time of the report page, shown as "H ч M мин. S сек.".
	/// </summary>
	public partial class ElapsedTime : UserControl
	{
		private string _hours = "0";
		private string _minutes = "0";
		private string _seconds = "0";

		public ElapsedTime()
		{
			InitializeComponent();

			headerText.Text = Translate(Properties.Resources.InfoBlock_ElapsedTime_HeaderText);
			UpdateValueText();
		}

		public string Hours
		{
			get => _hours;
			set { _hours = value; UpdateValueText(); }
		}

		public string Minutes
		{
			get => _minutes;
			set { _minutes = value; UpdateValueText(); }
		}

		public string Seconds
		{
			get => _seconds;
			set { _seconds = value; UpdateValueText(); }
		}

		private static string Translate(string key)
		{
			return (Application.Current as App).Localizer.TranslateString(key);
		}

		private void UpdateValueText()
		{
			valueText.Text = string.Format("{0} {1} {2} {3} {4} {5}",
				_hours, Translate(Properties.Resources.ElapsedTime_HoursUnit),
				_minutes, Translate(Properties.Resources.ElapsedTime_MinutesUnit),
				_seconds, Translate(Properties.Resources.ElapsedTime_SecondsUnit));
		}
	}
}
