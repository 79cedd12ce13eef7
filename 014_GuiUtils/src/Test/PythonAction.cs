using System.Reflection;
using System.Windows;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;

namespace GuiUtils.Test
{
    /// <summary>
    /// Runs a Python check script through pythonw.exe and logs the errors it reports. Playback
    /// resumes, or the test stops, only when the process exits.
    /// </summary>
    class PythonAction : IAction
    {
        private string _fileName;
        private string _args;

        public PythonAction(string fileName, string args)
        {
            _fileName = fileName;
            _args = args;
        }

        public ActionInfo Info { get; set; }

        public string FileName
        {
            get
            {
                return _fileName;
            }
        }

        public void AddToXml(System.Xml.XmlDocument doc)
        {
            System.Xml.XmlNode actionNode = doc.CreateNode(System.Xml.XmlNodeType.Element, this.GetType().Name, string.Empty);
            System.Xml.XmlAttribute filenameAttr = doc.CreateAttribute("FileName");
            filenameAttr.Value = _fileName;
            actionNode.Attributes.Append(filenameAttr);
            System.Xml.XmlAttribute argsAttr = doc.CreateAttribute("Args");
            argsAttr.Value = _args;
            actionNode.Attributes.Append(argsAttr);
            doc.DocumentElement.AppendChild(actionNode);
        }

        public bool Play()
        {
            // The directory of this assembly is passed to the script as --braverio-dir.
            string braverioPath = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            string caseDir = Player.Instance.Test.CaseDir;
            string reportDir = System.IO.Path.Combine(Player.Instance.ReportDir, Player.Instance.Test.CaseName);
            // Quotes are added around the directories, so paths containing spaces still arrive as
            // single arguments.
            string caseArgs = $"{_args} --case-dir=\"{caseDir}\" --report-dir=\"{reportDir}\" --braverio-dir=\"{braverioPath}\"";
            string filePath = System.IO.Path.Combine(Player.Instance.Test.CaseDir, _fileName);
            RunProcess("pythonw.exe", $"\"{filePath}\" {caseArgs}");
            return true;
        }
        /// <summary>
        /// Appends an argument as name="value". Call it before Play, because Play reads _args when
        /// the script starts.
        /// </summary>
        public void AddArg(string arg, string value)
        {
            _args += " " + $"{arg}=\"{value}\"";
        }

        private void RunProcess(string fileName, string args)
        {
            // создаем и запускаем процесс с заданными в настройках аргументами
            ProcessStartInfo pythonInfo = new ProcessStartInfo();
            pythonInfo.WorkingDirectory = Player.Instance.Test.CaseDir;
            pythonInfo.RedirectStandardOutput = true;
            pythonInfo.RedirectStandardError = true;
            pythonInfo.FileName = fileName;
            pythonInfo.Arguments = args;
            // UseShellExecute must be false for stdout and stderr to be redirected.
            pythonInfo.UseShellExecute = false;
            var process = Process.Start(pythonInfo);
            // оба потока читаются сразу, чтобы скрипт не блокировался на заполненном канале
            var stdOutTask = process.StandardOutput.ReadToEndAsync();
            var stdErrTask = process.StandardError.ReadToEndAsync();
            // EnableRaisingEvents must be set, or Exited never fires and the player never resumes.
            process.EnableRaisingEvents = true;
            // назначаем обработчик события завершения процесса
            process.Exited += new EventHandler((s, e) =>
            {
                // если код завершения равен нулю, получаем объект из читателя стандартного вывода
                if (process.ExitCode == 0)
                {
                    // список сообщений об ошибках, которые вернет скрипт
                    var groups = ParseStandardOutput(stdOutTask.Result);
                    HandleProcessResult(groups);
                    // Playback resumes on the UI thread, like the termination below.
                    Application.Current.Dispatcher.Invoke(new Action(() => { Player.Instance.Resume(); }));
                }
                // если код возврата не ноль, считываем поток ошибок, логируем их и завершаем тест
                else
                {
                    var groups = ParseStandardError(stdErrTask.Result);
                    HandleProcessResult(groups);
                    Player.Instance.Stop(false);
                    // завершение выполняется в диспатчере приложения
                    Application.Current.Dispatcher.Invoke(new Action(()=> { Player.Instance.Terminate(); }));
                }
                // освобождаем ресурсы
                process.Dispose();
            });
        }

        /// <summary>
        /// Each non-empty line is parsed as a JSON array of ErrorsGroup, and the groups of all lines
        /// that parse are returned. Lines that fail to parse are logged as raw text. Empty
        /// output is logged, and then an empty list is returned.
        /// </summary>
        private List<ErrorsGroup> ParseStandardOutput(string processOutput)
        {
            if (processOutput.Length == 0)
            {
                TestUtil.LogErrors("Ошибки в PythonAction", new ErrorMessage()
                {
                    LogicalElement = $"pythonw.exe {_fileName}",
                    ErrorType = "ERROR",
                    ErrorSource = "Результат работы скрипта не получен",
                    ExpectedValue = "Результат работы скрипта"
                });
            }
            List<ErrorsGroup> groups = new List<ErrorsGroup>();
            foreach (var line in processOutput.Split(new char[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries))
            {
                // пытаемся проинициализировать сообщение об ошибке из десериализованного объекта
                try
                {
                    groups.AddRange(JsonConvert.DeserializeObject<List<ErrorsGroup>>(line));
                }
                // если что-то пошло не так, обрабатываем как ошибку
                catch (Exception)
                {
                    TestUtil.LogErrors("Ошибки в PythonAction", new ErrorMessage()
                    {
                        LogicalElement = $"pythonw.exe {_fileName}",
                        ErrorType = "ERROR",
                        ErrorSource = "Не удалось выполнить обработку результата работы скрипта",
                        ExpectedValue = "Массив описаний ошибок в формате",
                        ActualValue = line
                    });
                }
            }
            return groups;
        }

        /// <summary>
        /// Turns the whole of stderr into one error with an empty status, so HandleProcessResult
        /// always logs it.
        /// </summary>
        private List<ErrorsGroup> ParseStandardError(string stdErr)
        {
            // трейсбек форматируется отдельно
            string status = string.Empty;
            if (stdErr.Contains("Traceback"))
            {
                (status, stdErr) = FormatPythonTraceback(stdErr);
            }
            var error = new Error()
            {
                ActualValue = stdErr,
                ExpectedValue = "Скрипт завершился без ошибок",
                Source = _fileName,
                Status = status
            };
            var group = new ErrorsGroup()
            {
                Header = "Ошибки в PythonAction",
                Errors = new List<Error>() { error }
            };
            return new List<ErrorsGroup>() { group };
        }

        /// <summary>
        /// Keeps the first line of the traceback and the "File" lines with their directories
        /// removed. The last line becomes the status. For example, File "C:\x\check.py", line 3
        /// becomes check.py, line 3, indented by 12 spaces.
        /// </summary>
        private (string status, string trackback) FormatPythonTraceback(string rawTraceback)
        {
            List<string> traceback = new List<string>(rawTraceback.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries));
            // Take the last line before removing the first, so a traceback with a single line
            // still has a status.
            var status = traceback.Last();
            var tracebackLines = traceback.First();
            string formatted;
            // оставляем в трейсбеке название файла, заменяя пути до него
            traceback.RemoveAt(0);
            traceback.RemoveAt(traceback.Count() - 1);
            var lines = traceback.Where(s => s.Contains("File")).ToList();
            string regex = "File \".*\\\\(?<filename>.*py)\"";
            string indent = new string(' ', 12);
            // Aggregate throws when no line contains "File".
            formatted = lines.Select(s => indent + Regex.Replace(s, regex, "${filename}")).Aggregate((s1, s2) => s1 + '\n' + s2);
            formatted = tracebackLines + '\n' + formatted;

            return (status, formatted);
        }

        private void HandleProcessResult(List<ErrorsGroup> groups)
        {
            foreach (var group in groups)
            {
                // заполняем сообщения об ошибках
                List<ErrorMessage> errorsForPass = new List<ErrorMessage>();
                foreach (var error in group.Errors)
                {
                    if (error.Status != "OK")
                    {
                        errorsForPass.Add(
                            new ErrorMessage()
                            {
                                LogicalElement = $"pythonw.exe {_fileName}",
                                ErrorType = error.Status,
                                ErrorSource = error.Source,
                                ExpectedValue = error.ExpectedValue,
                                ActualValue = error.ActualValue
                            }
                        );
                    }
                }
                // если имеются необработанные ошибки, запускаем их логгирование
                if (errorsForPass.Count > 0)
                {
                    TestUtil.LogErrors($"Ошибки в PythonAction: {group.Header}", errorsForPass);
                }
            }
        }

        public override string ToString()
        {
            return $"PythonAction: filename=\"{_fileName}\", args=\"{_args}\"";
        }
    }
}
