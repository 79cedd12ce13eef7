/*
 * Writes comparison errors to a plain-text log, drives external Python rule-checking processes
 * over stdin and stdout, and reads sections back out of the written log. LogAllErrors calls
 * LogErrors for each snapshot file. LogErrors also feeds a shared, lazily created
 * ElementInfoCollector whose JSON can be saved to a separate file. The rules processes need a
 * fixed order: start, then ApplyRules any number of times, then StopRulesProcess. The Extract
 * methods find sections by their header texts, so they depend on the headers written here.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace SnapshotComparator
{
    public static class TestUtil
    {
        /// <summary>
        /// В случае, если объекту информации об элементах был передан не нулевой ExtraInfoProvider,
        /// собирает информацию по объекту передачи. Если был передан путь к файлу со сведениями,
        /// сливает все собранные сведения в этот файл в формате JSON.
        /// </summary>
        /// <param name="logFile">Путь к log-файлу.</param>
        /// <param name="allErrors">Коллекция ошибок.</param>
        /// <param name="infoProvider">Объект, управляющий записью информации об элементах. Может быть null.</param>
        /// <param name="uidDetailsFile">Путь к файлу, в котором хранится информация о различиях элементов управления.
        /// Запись информации производится только если путь задан.</param>
        public static void LogAllErrors(string logFile, List<ErrorList> allErrors, IElementInfoProvider infoProvider = null, string uidDetailsFile = null)
        {
            // ErrorLists without errors add no header to the log.
            foreach (var errList in allErrors)
            {
                if (errList.HasErrors)
                {
                    var s = $"Ошибки в файле снимка: {errList.SnapshotFile}";
                    LogErrors(logFile, s, errList.Errors, infoProvider);
                }
            }
            //если задан полный путь для вывода мета информации об элементах управления
            if (!String.IsNullOrEmpty(uidDetailsFile))
            {
                // The collector is static and never cleared, so the JSON covers every element
                // logged since the type was first used, not just in this call. An empty collection
                // gives an empty string, and then no file is written.
                var metaInfo = _infoCollector.Value.ToJson();
                //и мета-информацию удалось получить
                if (!String.IsNullOrEmpty(metaInfo))
                {
                    File.WriteAllText(uidDetailsFile, metaInfo);
                }
            }
        }

        public static void LogErrors(string logFile, string header, List<ErrorInfo> errors, IElementInfoProvider infoProvider = null)
        {
            // Existing lines are read first and written back ahead of the new block, so the file
            // is rewritten in full with the new block at its end.
            var prevData = new List<string>();
            if (File.Exists(logFile))
                using (var stream = new StreamReader(logFile))
                {
                    while (!stream.EndOfStream)
                        prevData.Add(stream.ReadLine());
                }

            var curData = new List<string>();
            curData.Add(header);
            curData.Add(string.Empty);

            // Errors are grouped by LogicalElement, then by ErrorSource, so several ErrorInfo
            // objects for one element merge into one section, in order of first appearance.
            foreach (var errorGroup in errors.GroupBy(r => r.LogicalElement))
            {
                // Collect runs for each element even when infoProvider is null; in that case it
                // records nothing.
                _infoCollector.Value.Collect(errorGroup.Key, infoProvider);
                curData.Add("  Ошибки в элементе управления: " + errorGroup.Key);
                var errs = new List<Error>();
                foreach (var r in errorGroup)
                    errs.AddRange(r.Errors);
                foreach (var eSource in errs.GroupBy(e => e.ErrorSource))
                {
                    curData.Add("    Детализация ошибок (" + eSource.Key + "):");
                    foreach (var error in eSource)
                    {
                        curData.Add("      Тип ошибки или имя свойства: " + error.ErrorType);
                        curData.Add("          Ожидаемое значение: " + error.ExpectedValue);
                        curData.Add("          Реальное значение: " + error.ActualValue);
                    }
                }
                curData.Add(string.Empty);
            }

            using (var stream = new StreamWriter(logFile, append: false))
            {
                curData.InsertRange(0, prevData);
                foreach (var err in curData)
                    stream.WriteLine(err);
            }
        }

        public static Process StartBasicRulesProcess(string basicScript, string rulesFile)
        {
            // Redirected streams need UseShellExecute set to false; on Unix the interpreter is
            // python, and elsewhere it is the console-less pythonw.
            var pyStartInfo = new ProcessStartInfo()
            {
                RedirectStandardOutput = true,
                RedirectStandardInput = true,
                RedirectStandardError = true,
                FileName = Environment.OSVersion.Platform == PlatformID.Unix ? "python" : "pythonw",
                Arguments = $"\"{EscapeArgument(basicScript)}\" --rules=\"{EscapeArgument(rulesFile)}\"",
                UseShellExecute = false
            };
            return Process.Start(pyStartInfo);
        }

        public static Process StartExtendedRulesProcess(string extendedScript, string testsuitesFile, string customRulesFile)
        {
            var pyStartInfo = new ProcessStartInfo()
            {
                RedirectStandardOutput = true,
                RedirectStandardInput = true,
                RedirectStandardError = true,
                FileName = Environment.OSVersion.Platform == PlatformID.Unix ? "python" : "pythonw.exe",
                Arguments = $"\"{EscapeArgument(extendedScript)}\" --testsdir=\"{EscapeArgument(testsuitesFile)}\" --module=\"{EscapeArgument(customRulesFile)}\"",
                UseShellExecute = false
            };
            return Process.Start(pyStartInfo);
        }

        /// <summary>
        /// Quotes an argument for wrapping in double quotes, following Windows command-line rules.
        /// Backslashes before a quote are doubled and the quote is escaped, and trailing
        /// backslashes are doubled so they cannot escape the closing quote. Example: a\"b becomes
        /// a\\\"b, and C:\dir\ becomes C:\dir\\.
        /// </summary>
        private static string EscapeArgument(string value)
        {
            if (string.IsNullOrEmpty(value))
                return value;
            var escaped = Regex.Replace(value, @"(\\*)""", @"$1$1\""");
            return Regex.Replace(escaped, @"(\\+)$", @"$1$1");
        }


        /// <summary>
        /// Посылает запрос о проверке по правилам в случае положительного результата
        /// возвращайет true, иначе false.
        /// </summary>
        /// <returns>
        /// succeded - индикатор того, что процесс сработал корректно
        /// failDescription - описание неудачи( в случае неудачного срабатывания )
        /// </returns>
        public static (bool succeded, string failDescription) ApplyRules(Process process, string logErrorPath)
        {
            // A null process gives failure with an empty description. Otherwise the log path is
            // sent as one stdin line, then stdout is read line by line, blocking, until a line
            // contains DONE or EXCEPTION. DONE is tested first, so a line containing both counts
            // as success.
            if (process == null)
                return (false, string.Empty);

            var breader = process.StandardOutput;
            process.StandardInput.WriteLine(logErrorPath);

            var processResult = breader.ReadLine();
            while (processResult != null)
            {
                if (processResult.Contains("DONE"))
                {
                    break;
                }
                else if (processResult.Contains("EXCEPTION"))
                {
                    return (false, processResult);
                }
                processResult = breader.ReadLine();
            }
            // If the output ends with neither marker, the method reports failure.
            if (processResult == null)
                return (false, "Rules process output ended without DONE or EXCEPTION.");
            return (true, string.Empty);
        }

        public static void StopRulesProcess(Process process)
        {
            // Writes END and then disposes StandardInput, which closes the pipe. The process can
            // take no further ApplyRules requests, and this method does not wait for it to exit.
            if (process != null)
                using (var bwriter = process.StandardInput)
                {
                    bwriter.WriteLine("END");
                }
        }

        public static List<string> ExtractWorkareaErrors(string logFilePath)
        {
            var fileStrings = File.ReadAllLines(logFilePath).ToList();
            // Collects each block from a snapshot header ending in .bin up to, but not including,
            // the next snapshot header of any kind, or up to the end of the file.
            var result = GetFromRegexRange(
                    new Regex(@"^Ошибки в файле снимка:.*\.bin$"),
                    new Regex(@"^Ошибки в файле снимка:.*"),
                    fileStrings,
                    new List<string>());
            // Find and Remove drop only the first line containing the marker; any later
            // occurrences stay.
            var badWorkareaEnd = result.Find(s =>
                s.Contains("[ТЕСТ ЗАВЕРШЕН БЕЗ СБОЯ]"));

            if (badWorkareaEnd != null)
                result.Remove(badWorkareaEnd);

            return result;
        }

        public static List<string> ExtractManagedLeakErrors(string logFilePath)
        {
            var fileStrings = File.ReadAllLines(logFilePath).ToList();
            var result = new List<string>();

            bool isMemleakScriptStarted = false;

            // A header line that starts a block is included in the result; the line that ends a
            // block is not.
            for (int i = 0; i < fileStrings.Count; i++)
            {
                // A memory-leak block starts at the leak header that LogErrors writes (or at a
                // scenario header immediately followed by a leak line) and ends at the next
                // snapshot or scenario header.
                if (fileStrings[i] == "Утечки памяти"
                    || (fileStrings[i].Contains("Ошибки сценария") && i + 1 < fileStrings.Count && fileStrings[i + 1].Contains("Утечки памяти")))
                {
                    isMemleakScriptStarted = true;
                }
                else if (fileStrings[i].Contains("Ошибки в файле снимка") || fileStrings[i].Contains("Ошибки сценария"))
                    isMemleakScriptStarted = false;

                if (isMemleakScriptStarted)
                    result.Add(fileStrings[i]);
            }
            return result;
        }

        private static List<string> GetFromRegexRange(Regex startRegex, Regex stopRegex,
            List<string> source, List<string> acc, int pos = 0)
        {
            // Recursion resumes at stopIndex, which may itself be the next start header. It ends
            // because stopIndex is always past pos, and FindIndex at source.Count returns -1.
            // Example: [H1.bin, e1, H2.xml, e2, H3.bin, e3] adds H1.bin and e1, then H3.bin and
            // e3.
            var startIndex = source.FindIndex(pos, s => startRegex.IsMatch(s));

            if (startIndex == -1)
                return acc;

            // Searching from startIndex + 1 stops the start header, which also matches stopRegex,
            // from closing its own block.
            var stopIndex = source.FindIndex(startIndex + 1, s => stopRegex.IsMatch(s));

            if (stopIndex == -1)
                stopIndex = source.Count;

            acc.AddRange(source.Skip(startIndex).Take(stopIndex - startIndex));

            return GetFromRegexRange(startRegex, stopRegex,  source, acc, stopIndex);
        }

        static TestUtil()
        {
            // Lazy delays creating the shared collector until Value is first read, and by default
            // creates it only once even with concurrent callers.
            _infoCollector = new Lazy<ElementInfoCollector>();
        }

        private static Lazy<ElementInfoCollector> _infoCollector;
    }
}
