using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using GuiUtils.Test;
using Newtonsoft.Json.Linq;

namespace RecordUtil
{
    /// <summary>
    /// The recording utility: the case folder, a comment and a white filter (the UI parts the
    /// snapshots keep) are chosen here, then recording of the owner window starts and stops.
    /// Runs on a thread of its own, so every call into the recorder goes through the owner's
    /// dispatcher. White filters are the *.json files of the WhiteFilters folder beside this
    /// assembly: {"Title", "Comment", "Guid", "Options": [part names]}.
    /// </summary>
    public class RecUtil : Window
    {
        private const string FiltersFolderName = "WhiteFilters";

        private readonly Window _owner;
        private readonly TextBox _caseDir = new TextBox { MinWidth = 300, Margin = new Thickness(0, 0, 0, 5) };
        private readonly TextBox _comment = new TextBox { MinWidth = 300, Margin = new Thickness(0, 0, 0, 5) };
        private readonly ComboBox _filters = new ComboBox { DisplayMemberPath = nameof(WhiteFilterDescription.Title), Margin = new Thickness(0, 0, 0, 5) };
        private readonly Button _start = new Button { Content = "Начать запись", Margin = new Thickness(0, 0, 0, 5) };
        private readonly Button _stop = new Button { Content = "Закончить запись", IsEnabled = false };

        public RecUtil(Window owner)
        {
            _owner = owner;
            Title = "RecUtil";
            SizeToContent = SizeToContent.WidthAndHeight;
            var panel = new StackPanel { Margin = new Thickness(5) };
            panel.Children.Add(new TextBlock { Text = "Папка сценария" });
            panel.Children.Add(_caseDir);
            panel.Children.Add(new TextBlock { Text = "Комментарий" });
            panel.Children.Add(_comment);
            panel.Children.Add(new TextBlock { Text = "Фильтр" });
            panel.Children.Add(_filters);
            panel.Children.Add(_start);
            panel.Children.Add(_stop);
            Content = panel;

            _filters.ItemsSource = LoadFilters();
            _filters.SelectedIndex = 0;
            _start.Click += Start_Click;
            _stop.Click += Stop_Click;
        }

        private static string FiltersDir => Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), FiltersFolderName);

        private static List<WhiteFilterDescription> LoadFilters()
        {
            if (!Directory.Exists(FiltersDir))
                return new List<WhiteFilterDescription>();
            return Directory.GetFiles(FiltersDir, "*.json").Select(file =>
            {
                var json = JObject.Parse(File.ReadAllText(file));
                return new WhiteFilterDescription(file)
                {
                    Title = (string)json["Title"],
                    Comment = (string)json["Comment"] ?? string.Empty,
                    Guid = (string)json["Guid"] ?? string.Empty
                };
            }).ToList();
        }

        private static List<string> ReadOptions(WhiteFilterDescription filter)
        {
            if (filter == null)
                return new List<string>();
            var json = JObject.Parse(File.ReadAllText(filter.FullPath));
            return json["Options"]?.Select(t => (string)t).ToList() ?? new List<string>();
        }

        private void Start_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(_caseDir.Text))
                return;
            var data = new RecordData
            {
                TestLocation = _caseDir.Text,
                Comment = _comment.Text,
                Options = new TestOptions(ReadOptions(_filters.SelectedItem as WhiteFilterDescription))
            };
            _owner.Dispatcher.Invoke(new Action(() => Recorder.Instance.StartRecord(_owner, data)));
            _start.IsEnabled = false;
            _stop.IsEnabled = true;
        }

        private void Stop_Click(object sender, RoutedEventArgs e)
        {
            _owner.Dispatcher.Invoke(new Action(() => Recorder.Instance.StopRecord()));
            _start.IsEnabled = true;
            _stop.IsEnabled = false;
        }
    }
}
