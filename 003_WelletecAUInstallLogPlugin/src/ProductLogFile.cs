/*
 * Models one installer log as an XML-serializable record that raises change notifications, and
 * fills it by running regular expressions over the raw log text. Each Search method takes the
 * whole log string and sets one or a few properties. Some of these methods read what others set,
 * so their call order matters: SearchVersion reads Status from SearchStatus, SearchCode reuses the
 * mask that only SearchUpgrade stores, and SearchName's table fallback reads UpgradeCode.
 * ProductFamily, ProductEventMessage and BasicInfo work out display values when read, from the
 * stored fields and a product table.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Runtime.CompilerServices;

namespace Welletec.AU.InstallLogPlugin
{
    /// <summary>
    /// Equality, as implemented below, rests on StartRecording alone, so two records parsed from
    /// logs with the same start time compare equal whatever their product.
    /// </summary>
    [Serializable]
    public class ProductLogFile : INotifyPropertyChanged, IEquatable<ProductLogFile>
    {
       
        /// <summary>
        /// Starts as an empty string so that the Contains checks in the ProductEventMessage getter
        /// have a value to test before any set.
        /// </summary>
        string m_producteventmessage = "";
        string m_productFamily;
        string m_finalState;
        bool m_isSent;
        bool m_isAutoColl;
        /// <summary>
        /// Receives a copy of each string the BasicInfo getter builds.
        /// </summary>
        string m_basicinfo;
        /// <summary>
        /// Set only by the mask search in SearchUpgrade, to the mask that matched, and SearchCode
        /// reuses it.
        /// </summary>
        string maskCode;
        [System.Xml.Serialization.XmlElement]
        public string Name { get; set; }
        [System.Xml.Serialization.XmlElement]
        public string ProductCode { get; set; }
        [System.Xml.Serialization.XmlElement]
        public string UpgradeCode { get; set; }
        [System.Xml.Serialization.XmlElement]
        public string Version { get; set; }
        [System.Xml.Serialization.XmlElement]
        public string MsiInstallerVersion { get; set; }
        [System.Xml.Serialization.XmlElement]
        public string Location { get; set; }
        [System.Xml.Serialization.XmlElement]
        public string Status { get; set; }
        [System.Xml.Serialization.XmlElement("ProductFamily")]
        public string ProductFamily
        {
            // Looks the family up in a freshly built KitProduct table on every read, so a value
            // stored through the setter is replaced whenever UpgradeCode is a table key. If
            // UpgradeCode is non-empty but not in the table, the last stored value is returned
            // unchanged, and an empty UpgradeCode clears it.
            get
            {
                if (UpgradeCode != "")
                {
                    SearchInfoProduct s = new SearchInfoProduct();
                    foreach (KeyValuePair<string, string> item in s.KitProduct)
                    {
                        if (UpgradeCode == item.Key)
                        {
                            m_productFamily = item.Value;
                        }
                    }
                }
                else
                {
                    m_productFamily = "";
                }

                return m_productFamily;
            }
            set
            {
                m_productFamily = value;
                OnPropertyChanged();
            }
        }
        [System.Xml.Serialization.XmlElement]
        public DateTime StartRecording { get; set; }
        [System.Xml.Serialization.XmlElement]
        public DateTime EndRecording { get; set; }
        [System.Xml.Serialization.XmlElement]
        public string FinalState
        {
            get { return m_finalState; }
            set
            {
                m_finalState = value;
                OnPropertyChanged();
            }
        }
        [System.Xml.Serialization.XmlElement]
        public bool IsSent
        {
            get { return m_isSent; }
            set
            {
                m_isSent = value;
                OnPropertyChanged();
            }
        }
        [System.Xml.Serialization.XmlElement("IsAutoColl")]
        public bool IsAutoColl
        {
            get { return m_isAutoColl; }
            set
            {
                m_isAutoColl = value;
                OnPropertyChanged();
            }
        }
        [System.Xml.Serialization.XmlElement("Error")]
        public List<string> Error { get; set; }

        public bool Equals(ProductLogFile other)
        {
            if (StartRecording == other.StartRecording)
            {
                return true;
            }
            return false;
        }
        
        public string ProductEventMessage
        {
            // Collapses known messages to bare codes and writes the result back to the field, so
            // later reads return the code. Text containing "Ошибка 1311" becomes "1311", and text
            // mentioning Microsoft.MSXML becomes "1935". Because the 1311 check runs first and its
            // result no longer contains MSXML, a message with both markers ends as "1311".
            get
            {
                if (m_producteventmessage.Contains("Ошибка 1311"))
                {
                    m_producteventmessage = "1311";
                }

                if (m_producteventmessage.Contains("Microsoft.MSXML"))
                {
                    m_producteventmessage = "1935";
                }

                return m_producteventmessage;
            }
            set
            {
                m_producteventmessage = value;
                // The notification names "EventError", not this property's own name.
                OnPropertyChanged("EventError");
            }
        }
        public string BasicInfo
        {
            // Builds "status name (version)" with a Russian status label. Exact Status values go
            // through the switch, and any other value leaves the label empty, so the text starts
            // with a space. Example: Status "Removal", Name "Kit", Version "1.2" gives the removal
            // label followed by " Kit (1.2)".
            get
            {
                string status = "";
                string version = "";
                switch (Status)
                {
                    case "Installation":
                        status = "Установка";
                        break;
                    case "Removal":
                        status = "Удаление";
                        break;
                    case "Installing components":
                        status = "Установка компонентов";
                        break;
                    case "Removing components":
                        status = "Удаление компонентов";
                        break;
                    case "Recovery":
                        status = "Восстановление";
                        break;
                    default:
                        break;
                }

                // SearchStatus stores update removal with a version suffix, so the update statuses
                // are matched by Contains rather than in the switch.
                if (Status.Contains("Installing the update"))
                {
                    status = "Установка обновления";
                }

                if (Status.Contains("Removing an update"))
                {
                    status = "Удаление обновления";
                }

                // "undefined" is the value SearchVersion writes when it finds no version at all.
                if (Version == "undefined")
                {
                    version = "версия не определена";
                }
                else
                {
                    version = Version;
                }

                return m_basicinfo = status + " " + Name + " " + "(" + version + ")";
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills prop with the calling property's name when no argument is passed.
        /// </summary>
        public void OnPropertyChanged([CallerMemberName]string prop = "")
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(prop));
        }
        public void SearchErrorMessages(string s)
        {
            // Takes each line containing "Error" followed by a space and digit or by a colon. The
            // pattern needs a newline before the line and, through the lookahead, one after it, so
            // the log's first and last lines are never captured. Results are trimmed, lines with
            // "Note:" are dropped, duplicates are removed, and the whole list replaces Error.
            Error = Regex.Matches(s, @"\n.*Error( \d|:).*(?=\n)").Cast<Match>().Select(m => m.Value.Trim()).Where(m => !m.Contains("Note:")).Distinct().ToList();
        }
        public void SearchRecordingTime(string s)
        {
            // Each timestamp is a one- or two-digit field, a two-digit field, a four-digit year,
            // two spaces, then the time. The unescaped dots match any separator, and the double
            // space is collapsed before DateTime.Parse reads it under the current culture.
            string start = Regex.Match(s, @"(?<=Verbose logging started: )((\d|\d{2}).\d{2}.\d{4}  (\d|\d{2}):\d{2}:\d{2})").ToString();
            string end = Regex.Match(s, @"(?<=Verbose logging stopped: )((\d|\d{2}).\d{2}.\d{4}  (\d|\d{2}):\d{2}:\d{2})").ToString();
            if (start != "")
            {
                StartRecording = DateTime.Parse(start.Replace("  ", " "));
            }

            if (end != "")
            {
                EndRecording = DateTime.Parse(end.Replace("  ", " "));
            }
            else
            {
                // With no "logging stopped" line, the end time comes from the last non-empty line
                // of the log. Trailing blank lines are skipped, the first hh:mm:ss on that line is
                // taken, and it is joined to the start date. This branch parses start, so it
                // relies on the start line having matched.
                List<string> lines = s.Split('\n').ToList();
                string lastnonemptyline = lines[lines.Count - 1].ToString().Replace("\n", "").Replace("\r", "");
                int i = 1;
                while (lastnonemptyline == "")
                {
                    lastnonemptyline = lines[lines.Count - i].ToString().Replace("\n", "").Replace("\r", "");
                    ++i;
                }

                end = Regex.Match(lastnonemptyline, @"\d{2}:\d{2}:\d{2}").ToString();
                EndRecording = DateTime.Parse(string.Format("{0:d} {1}", DateTime.Parse(start).Date, end));
            }


            // The 12-hour "hh" format prints both midnight and noon as 12, and an end time written
            // as either string is replaced by the current time.
            string endrec = EndRecording.ToString("hh:mm:ss");
            if (endrec == "00:00:00" | endrec == "12:00:00")
            {
                EndRecording = DateTime.Now;
            }
        }
        public void SearchFinalState(string s)
        {
            // Takes the rest of the line after "MainEngineThread is returning ", trimmed, or an
            // empty string when the marker is absent.
            FinalState = Regex.Match(s, @"(?<=MainEngineThread is returning )(.*)\n").ToString().Trim();
        }
        public void SearchUpgrade(string s)
        {
            // Finds the first line with "upgrade code" or "UpgradeCode" (either case of u or c)
            // followed by one of the characters in the class: space, =, quote, colon, parenthesis
            // or bar. It trims braces and line ends, then takes the first 8-4-4-4-12 run of any
            // characters as the code.
            string matchingString = Regex.Match(s, @"[U|u]pgrade( c|C)ode[( =)|(=)|( = )|( ')|(: )].*\n").Value.Trim(new char[] { '{', '}', '\r', '\n' });
            UpgradeCode = Regex.Match(matchingString, @".{8}-.{4}-.{4}-.{4}-.{12}").Value;
            SearchInfoProduct t = new SearchInfoProduct();

            // An exact table hit settles the family at once, and the searches below are skipped.
            if (UpgradeCode != "" && t.KitProduct.ContainsKey(UpgradeCode))
            {
                ProductFamily = t.KitProduct[UpgradeCode];
                return;
            }
            // Each table key except the first becomes a regex by replacing characters 19–22, the
            // fourth GUID group, with four dots. The whole log is searched with it, and the first
            // key whose mask matches sets UpgradeCode and the family and keeps the mask for
            // SearchCode. Example: AAAAAAAA-BBBB-CCCC-DDDD-EEEEEEEEEEEE becomes
            // AAAAAAAA-BBBB-CCCC-....-EEEEEEEEEEEE.
            if (UpgradeCode == "") //Поиск по кодам с маской
            {
                foreach (var code in t.KitProduct.Skip(1))
                {
                    string mask = code.Key.Remove(19, 4).Insert(19, "....");
                    matchingString = Regex.Match(s, mask).Value;
                    if (matchingString != "")
                    {
                        maskCode = mask;
                        UpgradeCode = code.Key;
                        ProductFamily = code.Value;
                        break;
                    }
                }
            }
            else  //Поиск по кодам Upgrade code 
            {
                // A code was found but is not a table key. For each value after the first two, the
                // text from its first space onward is trimmed and used as a pattern. For patterns
                // containing "AEC", the first log match, with spaces turned to underscores and a
                // trailing underscore added, replaces matchingString, and the loop stops once that
                // equals the pattern.
                foreach (var code in t.KitProduct.Skip(2))
                {
                    string pattern = Regex.Match(code.Value, @" (.+)*$").Value.Trim(' ');
                    if (pattern.Contains("AEC"))
                    {
                        matchingString = Regex.Match(s, pattern).Value.Replace(' ', '_') + "_";
                    }

                    if (matchingString != "" && pattern == matchingString)
                    {
                        break;
                    }
                }

                // The first entry after the first one whose value contains the resulting
                // matchingString supplies both UpgradeCode and ProductFamily.
                foreach (var code in t.KitProduct.Skip(1))
                {
                    if (code.Value.Contains(matchingString))
                    {
                        UpgradeCode = code.Key;
                        ProductFamily = code.Value;
                        break;
                    }
                }
            }
        }
        public void SearchCode(string s)
        {
            // When SearchUpgrade matched through a mask, the same mask pulls the product code from
            // the log, so SearchUpgrade has to run first. Otherwise the ProductCode line is parsed
            // the same way as the upgrade line.
            if (!string.IsNullOrEmpty(maskCode))
            {
                ProductCode = Regex.Match(s, maskCode).Value;
            }
            else
            {
                string matchingString = Regex.Match(s, @"ProductCode[( =)|(=)|( = )|( ')].*\n").Value.Trim(new char[] { '{', '}', '\r', '\n' });
                ProductCode = Regex.Match(matchingString, @".{8}-.{4}-.{4}-.{4}-.{12}").Value;
            }
        }
        public void SearchStatus(string s)
        {
            // Marker flags are gathered first, and then Status is set by checks whose later
            // results override earlier ones. The order runs component removal, component install,
            // update install, recovery, then full removal, with "Installation" as the default.
            // Update removal, which needs both SequencePatches and MSIPATCHREMOVE=, returns early
            // and wins outright.
            bool removeKey = Regex.IsMatch(s, "REMOVE(=| = )ALL");
            // REMOVE= not directly followed by ALL; with Multiline, $ also matches at each line
            // end.
            bool removeComponents = Regex.IsMatch(s, @"REMOVE=((?!ALL)).*( |$)", RegexOptions.Multiline);
            bool recoveryapp = Regex.IsMatch(s, "Attempting to recache package via ProductCode");
            bool changeestate = Regex.IsMatch(s, @"Absent;\s*Request: Local;\s*Action: Local");
            bool exist = Regex.IsMatch(s, "is installed");
            bool fixstate = Regex.IsMatch(s, "SequencePatches");
            bool securitypol = Regex.IsMatch(s, "SOFTWARE RESTRICTION POLICY");
            bool deletepatch = Regex.IsMatch(s, "MSIPATCHREMOVE=");

            Status = "";

            if (fixstate & deletepatch)
            {
                // Takes the rest of the first line that contains "PatchRegister". When that text
                // holds NewState=1,OldState=2, only what lies between the first "v" and the next
                // space is kept, and the space is included. Example: " v1.2.3
                // NewState=1,OldState=2" gives "1.2.3 ".
                string updatename = Regex.Match(s, @"(?<=PatchRegister)(.+?)$", RegexOptions.Multiline).ToString();
                if (updatename.Contains("NewState=1,OldState=2"))
                {
                    updatename = Regex.Match(updatename, @"(?<=v)(.+?) ").ToString();
                }

                Status = "Removing an update " + updatename;
                return;
            }

            if (removeComponents == true)
            {
                Status = "Removing components";
            }

            if (changeestate & exist)
            {
                Status = "Installing components";
            }

            // The condition is true whenever SequencePatches appears, whatever securitypol is, and
            // a later recovery or REMOVE=ALL match still overrides it.
            if ((fixstate == true && securitypol == true) || (fixstate == true && securitypol == false))
            {
                string matchingString, matchingString1, matchingString2;
                matchingString1 = Regex.Match(s, @"(?<=Найден продукт:)(.*)$", RegexOptions.Multiline).ToString();
                matchingString = Regex.Match(matchingString1, @"((?<=V)(.*)$)").ToString().Replace("\n", "");
                if (string.IsNullOrEmpty(matchingString))
                {
                    matchingString2 = Regex.Match(s, @"(?<=PatchRegister)(.*)$", RegexOptions.Multiline).ToString();

                    if (matchingString2.Contains("NewState=5,OldState=2"))
                    {
                        matchingString2 = Regex.Match(matchingString2, @"(?<=v)(.+?) ").ToString();
                        matchingString = matchingString2;
                    }
                    else
                    {
                        matchingString = Regex.Match(s, @"(?<=Product version: )(.*),").ToString().Replace(",", "");
                    }
                }

                Status = "Installing the update";
            }

            if (recoveryapp == true)
            {
                Status = "Recovery";
            }

            if (removeKey == true)
            {
                Status = "Removal";
            }

            if (string.IsNullOrEmpty(Status))
            {
                Status = "Installation";
            }
        }
        public void SearchMsiInstallerVersion(string s)
        {
            string matchingString;
            // Takes the version after "SHIP UNICODE ": a digit, then runs of digits joined by any
            // characters, because the dots are unescaped. It is empty when the marker is absent.
            matchingString = Regex.Match(s, @"SHIP UNICODE (\d.\d*.\d*.\d*)").ToString();
            MsiInstallerVersion = Regex.Match(matchingString, @"(\d.\d*.\d*.\d*)").ToString().Trim();
        }
        public void SearchVersion(string s)
        {
            string matchingString, matchingString1, matchingString2;
            // matchingString comes from "VersionString=" up to a comma, "ProductVersion =" to the
            // line end, or "Версия:" up to a space. matchingString2 is the text after the first
            // "V" on the "Найден продукт:" line. The product-line version is preferred, except
            // that update statuses use matchingString, so for them an empty match leaves Version
            // empty rather than "undefined".
            matchingString = Regex.Match(s, @"(?<=VersionString=)(.+?),|(?<=ProductVersion =).*|(?<=Версия:)(.+?) ").ToString();
            matchingString1 = Regex.Match(s, @"(?<=Найден продукт:)(.+?)$", RegexOptions.Multiline).ToString();
            matchingString2 = Regex.Match(matchingString1, @"(?<=V)(.+?)$").ToString().Trim();
            if (!String.IsNullOrEmpty(matchingString2))
            {
                if (Status.Contains("Installing the update") || Status.Contains("Removing an update"))
                {
                    Version = matchingString ?? "";
                }
                else
                {
                    Version = matchingString2 ?? "";
                }
            }
            else if (!String.IsNullOrEmpty(matchingString))
            {
                Version = matchingString ?? "";
            }
            else
            {
                Version = "undefined";
            }

            // Example: "ProductVersion = 10.2.1." matches " 10.2.1.", which becomes "10.2.1".
            Version = Version.Trim().Trim(',').TrimEnd('.');
        }
        public void SearchName(string s, Dictionary<string, string> KitProduct)
        {
            // Takes the text after "ProductName = ", or else after "ProductName=", lazily up to
            // the first comma, newline or any character followed by "msi"; Singleline lets the dot
            // cross lines. Commas and "=" are then stripped, and a leading space or a trailing
            // non-alphanumeric character is cut along with trailing dashes and whitespace.
            // Example: "ProductName = Kit 5,\n" gives "Kit 5".
            StringBuilder productName = new StringBuilder(Regex.Match(s, @"(?<=ProductName( = )).+?(,|.msi|\n)", RegexOptions.Singleline).ToString());
            if (productName.Length == 0)
            {
                productName.Clear();
                productName.Append(Regex.Match(s, @"(?<=ProductName(=)).+?(,|.msi|\n)", RegexOptions.Singleline).ToString());
            }

            if (productName.Length != 0)
            {
                this.Name = productName.Replace(",", "").Replace("=", "").ToString();
                if (productName[0] == ' ')
                {
                    this.Name = productName.Remove(0, 1).ToString().TrimEnd('-').TrimEnd();
                }

                if (!char.IsLetterOrDigit(productName[productName.Length - 1]))
                {
                    this.Name = productName.Remove(productName.Length - 1, 1).ToString().TrimEnd('-').TrimEnd();
                }
            }
            else
            {
                //название продукта из таблицы в случае, если имени продукта нет в логе
                foreach (var item in KitProduct)
                {
                    // Each matching key overwrites Name, and with no match Name keeps its earlier
                    // value.
                    if (this.UpgradeCode == item.Key)
                    {
                        this.Name = item.Value;
                    }
                }
            }
        }
    }
}
