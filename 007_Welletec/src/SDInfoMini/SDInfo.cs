/*
 * Builds a diagnostic XML report of the machine and writes it to a file. CreateReport drives
 * everything: GetUserData fills the owner fields, then Identification, System, Hardware and
 * Software sections go under one Report root, and SaveXml writes the shared xml document. The
 * helper queries (dxdiag, Windows Update history, .NET Framework registry keys, Windows Installer
 * products) each return a collection or document that CreateReport turns into elements.
 * IsConsoleApp must be set before CreateReport, because it decides where the user identity comes
 * from and whether some errors are printed.
 */
using System.Collections.Generic;
using System.Xml;
using Microsoft.Deployment.WindowsInstaller;
using System.Linq;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.IO;
using System.DirectoryServices.AccountManagement;
using System.DirectoryServices.ActiveDirectory;
using System;

namespace SDInfoMini
{
    public class SDInfo
    {
        /// <summary>
        /// Shared by CreateReport and SaveXml. It receives the Report root, and XmlDocument allows
        /// only one root element, so each instance builds one report.
        /// </summary>
        XmlDocument xml = new XmlDocument();
        /// <summary>
        /// Filled by GetUserData and left as empty strings when the registry values are absent,
        /// which then become empty elements.
        /// </summary>
        string ProcessOwnerAgentId = "";
        public string ProcessOwnerName = "";
        public string ProcessOwnerDomain = "";

        /// <summary>
        /// Chooses between the environment of the current process and stored registry settings for
        /// the report identity, and lets GetDXDiag print caught exceptions.
        /// </summary>
        public bool IsConsoleApp = false;

        /// <summary>
        /// Reads the agent id from the vendor key under HKLM in the default registry view. Console
        /// mode takes the owner from the process user and the USERDNSDOMAIN variable; otherwise
        /// UserName and Domain come from the DiagnosticSettings subkey. A missing key or value
        /// leaves that field unchanged.
        /// </summary>
        void GetUserData()
        {
            RegistryKey rk = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Default).OpenSubKey("SOFTWARE\\WELLETEC\\GARVANEX3.0");
            if (rk != null)
            {
                var AgentID = rk.GetValue("AgentSupervisor");
                if (AgentID != null)
                    ProcessOwnerAgentId = AgentID.ToString();
            }
            if (IsConsoleApp)
            {
                ProcessOwnerName = Environment.UserName;
                ProcessOwnerDomain = Environment.GetEnvironmentVariable("USERDNSDOMAIN");
            }
            else
            {
                rk = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Default).OpenSubKey("SOFTWARE\\WELLETEC\\GARVANEX3.0\\DiagnosticSettings");
                if (rk != null)
                {
                    var ProcOwnerName = rk.GetValue("UserName");
                    if (ProcOwnerName != null)
                        ProcessOwnerName = ProcOwnerName.ToString();

                    var ProcOwnerdomain = rk.GetValue("Domain");
                    if (ProcOwnerdomain != null)
                        ProcessOwnerDomain = ProcOwnerdomain.ToString();
                }
            }
        }

        /// <summary>
        /// Identity comes first because UserIsAdmin needs ProcessOwnerName from GetUserData.
        /// Exceptions that the helpers do not catch, such as from the admin lookup, reach the
        /// caller, and then no file is saved.
        /// </summary>
        public void CreateReport(string FileName)
        {
            GetUserData();
            XmlDeclaration xmldecl = xml.CreateXmlDeclaration("1.0", "UTF-8", null);
            // On a fresh document DocumentElement is null, so InsertBefore appends the declaration
            // as the first child, and Report follows it.
            XmlElement root = xml.DocumentElement;
            xml.InsertBefore(xmldecl, root);

            XmlNode nr = xml.CreateNode(XmlNodeType.Element, "Report", null);
            xml.AppendChild(nr);

            XmlNode rt = xml.CreateNode(XmlNodeType.Element, "Time", null);
            rt.InnerText = DateTime.Now.ToString();
            nr.AppendChild(rt);

            rt = xml.CreateNode(XmlNodeType.Element, "TimeZone", null);
            rt.InnerText = TimeZoneInfo.Local.DisplayName;
            nr.AppendChild(rt);

            XmlNode Idnode = xml.CreateNode(XmlNodeType.Element, "Identification", null);

            rt = xml.CreateNode(XmlNodeType.Element, "Agent_ID", null);
            rt.InnerText = ProcessOwnerAgentId;
            Idnode.AppendChild(rt);

            rt = xml.CreateNode(XmlNodeType.Element, "Computer", null);
            rt.InnerText = Environment.MachineName;
            Idnode.AppendChild(rt);

            rt = xml.CreateNode(XmlNodeType.Element, "Domain", null);
            rt.InnerText = ProcessOwnerDomain;
            Idnode.AppendChild(rt);

            rt = xml.CreateNode(XmlNodeType.Element, "UserName", null);
            rt.InnerText = ProcessOwnerName;
            Idnode.AppendChild(rt);

            rt = xml.CreateNode(XmlNodeType.Element, "UserIsAdmin", null);
            // Checks the account named by ProcessOwnerName. In service mode that name comes from
            // the registry, not from the running process.
            rt.InnerText = IsAdministratorNoCache(ProcessOwnerName).ToString();
            Idnode.AppendChild(rt);

            nr.AppendChild(Idnode);

            XmlNode sysinfonode = xml.CreateNode(XmlNodeType.Element, "System", null);

            // One SystemInfo instance supplies the System fields and also the processor list used
            // under Hardware.
            SystemInfo S = new SystemInfo();

            rt = xml.CreateNode(XmlNodeType.Element, "Name", null);
            rt.InnerText = S.OSName;
            sysinfonode.AppendChild(rt);

            rt = xml.CreateNode(XmlNodeType.Element, "Version", null);
            rt.InnerText = S.OSVersion;
            sysinfonode.AppendChild(rt);

            rt = xml.CreateNode(XmlNodeType.Element, "Configuration", null);
            rt.InnerText = S.OSConfiguration;
            sysinfonode.AppendChild(rt);

            rt = xml.CreateNode(XmlNodeType.Element, "UAC", null);
            rt.InnerText = S.IsUacEnabled;
            sysinfonode.AppendChild(rt);

            rt = xml.CreateNode(XmlNodeType.Element, "DepPolicy", null);
            rt.InnerText = S.DepPolicy;
            sysinfonode.AppendChild(rt);

            rt = xml.CreateNode(XmlNodeType.Element, "Aero", null);
            rt.InnerText = Aero.IsEnabled().ToString();
            sysinfonode.AppendChild(rt);

            rt = xml.CreateNode(XmlNodeType.Element, "TotalPhysicalMemory", null);
            rt.InnerText = S.TotalPhysicalMemory.ToString();
            sysinfonode.AppendChild(rt);

            rt = xml.CreateNode(XmlNodeType.Element, "AvailablePhysicalMemory", null);
            rt.InnerText = S.AvailablePhysicalMemory.ToString();
            sysinfonode.AppendChild(rt);

            rt = xml.CreateNode(XmlNodeType.Element, "SystemDriveLetter", null);
            rt.InnerText = S.SystemDriveLetter;
            sysinfonode.AppendChild(rt);

            rt = xml.CreateNode(XmlNodeType.Element, "SystemDriveType", null);
            rt.InnerText = S.IsSystemDriveSSD;
            sysinfonode.AppendChild(rt);

            rt = xml.CreateNode(XmlNodeType.Element, "SystemDriveFreeSpace", null);
            rt.InnerText = S.SystemDriveFreeSpace.ToString();
            sysinfonode.AppendChild(rt);

            // Each entry is a {subkey name, Version value} pair. The Microsoft.NET element is
            // written only when at least one pair was found.
            List<string[]> fxinfo = GetFXInfo();
            if (fxinfo.Count > 0)
            {
                XmlNode netnode = xml.CreateNode(XmlNodeType.Element, "Microsoft.NET", null);
                // rt is captured and reassigned inside the lambda. Each pass creates a fresh
                // element before appending it, so no node is appended twice.
                fxinfo.ForEach(i =>
                {
                    rt = xml.CreateNode(XmlNodeType.Element, "NetFX", null);
                    XmlAttribute attrname = xml.CreateAttribute("Name");
                    attrname.Value = i[0];
                    rt.Attributes.SetNamedItem(attrname);
                    XmlAttribute attrver = xml.CreateAttribute("Version");
                    attrver.Value = i[1];
                    rt.Attributes.SetNamedItem(attrver);
                    netnode.AppendChild(rt);
                });
                sysinfonode.AppendChild(netnode);
            }

            // If the Windows Update query fails, the exception message is returned as a list
            // entry, so an Update element can hold error text instead of a title.
            List<string> wulist = GetWUList();
            if (wulist.Count > 0)
            {
                XmlNode updatesnode = xml.CreateNode(XmlNodeType.Element, "WindowsUpdates", null);
                wulist.ForEach(u =>
                {
                    rt = xml.CreateNode(XmlNodeType.Element, "Update", null);
                    rt.InnerText = u;
                    updatesnode.AppendChild(rt);
                });
                sysinfonode.AppendChild(updatesnode);
            }

            nr.AppendChild(sysinfonode);

            XmlNode hnode = xml.CreateNode(XmlNodeType.Element, "Hardware", null);

            // Processors is left out when the list is empty, unlike Videocards, which is always
            // written.
            if (S.Processors.Count > 0)
            {
                XmlNode process = xml.CreateNode(XmlNodeType.Element, "Processors", null);
                S.Processors.ForEach(p =>
                {
                    XmlNode p_node = xml.CreateNode(XmlNodeType.Element, "Processor", null);

                    rt = xml.CreateNode(XmlNodeType.Element, "Socket", null);
                    rt.InnerText = p.Socket;
                    p_node.AppendChild(rt);

                    rt = xml.CreateNode(XmlNodeType.Element, "Name", null);
                    rt.InnerText = p.Name;
                    p_node.AppendChild(rt);

                    rt = xml.CreateNode(XmlNodeType.Element, "Description", null);
                    rt.InnerText = p.Description;
                    p_node.AppendChild(rt);

                    rt = xml.CreateNode(XmlNodeType.Element, "Manufacturer", null);
                    rt.InnerText = p.Manufacturer;
                    p_node.AppendChild(rt);

                    rt = xml.CreateNode(XmlNodeType.Element, "Id", null);
                    rt.InnerText = p.Id;
                    p_node.AppendChild(rt);

                    rt = xml.CreateNode(XmlNodeType.Element, "Revision", null);
                    rt.InnerText = p.Revision;
                    p_node.AppendChild(rt);

                    rt = xml.CreateNode(XmlNodeType.Element, "MaxClockSpeed", null);
                    rt.InnerText = p.MaxClockSpeed;
                    p_node.AppendChild(rt);

                    rt = xml.CreateNode(XmlNodeType.Element, "NumberOfCores", null);
                    rt.InnerText = p.NumberOfCores;
                    p_node.AppendChild(rt);

                    rt = xml.CreateNode(XmlNodeType.Element, "NumberOfLogicalProcessors", null);
                    rt.InnerText = p.NumberOfLogicalProcessors;
                    p_node.AppendChild(rt);

                    process.AppendChild(p_node);
                });
                hnode.AppendChild(process);
            }

            VideoInfo vi = new VideoInfo(IsConsoleApp);
            // With no adapters, this element holds a fixed text message instead of Videocard
            // children.
            XmlNode videocardsnode = xml.CreateNode(XmlNodeType.Element, "Videocards", null);
            if (vi.Items.Count > 0)
                vi.Items.ForEach(v =>
                {
                    XmlNode vine = xml.CreateNode(XmlNodeType.Element, "Videocard", null);

                    rt = xml.CreateNode(XmlNodeType.Element, "DeviceID", null);
                    rt.InnerText = v.DeviceID;
                    vine.AppendChild(rt);

                    rt = xml.CreateNode(XmlNodeType.Element, "Availability", null);
                    rt.InnerText = v.Availability;
                    vine.AppendChild(rt);

                    rt = xml.CreateNode(XmlNodeType.Element, "Name", null);
                    rt.InnerText = v.Name;
                    vine.AppendChild(rt);

                    rt = xml.CreateNode(XmlNodeType.Element, "CurrentHorizontalResolution", null);
                    rt.InnerText = v.CurrentHorizontalResolution.ToString();
                    vine.AppendChild(rt);

                    rt = xml.CreateNode(XmlNodeType.Element, "CurrentVerticalResolution", null);
                    rt.InnerText = v.CurrentVerticalResolution.ToString();
                    vine.AppendChild(rt);

                    rt = xml.CreateNode(XmlNodeType.Element, "AdapterRAM", null);
                    rt.InnerText = v.AdapterRAM.ToString();
                    vine.AppendChild(rt);

                    rt = xml.CreateNode(XmlNodeType.Element, "DriverVersion", null);
                    // DriverDate keeps the default DateTime when WMI gave none, and that default
                    // then appears in the parentheses.
                    rt.InnerText = v.DriverVersion + " (" + v.DriverDate.ToString() + ")";
                    vine.AppendChild(rt);

                    rt = xml.CreateNode(XmlNodeType.Element, "InstalledDisplayDrivers", null);
                    rt.InnerText = v.InstalledDisplayDrivers;
                    vine.AppendChild(rt);

                    videocardsnode.AppendChild(vine);
                });
            else
                videocardsnode.InnerText = "Не удалось собрать данные";
            hnode.AppendChild(videocardsnode);

            try
            {
                // On failure GetDXDiag returns an empty document, not null. ChildNodes[1] of that
                // document is null, ImportNode throws, and the catch writes a DxDiag element with
                // the fallback message. On success the second top-level node and its subtree are
                // imported.
                XmlDocument dxi = GetDXDiag();
                if (dxi != null)
                    hnode.AppendChild(xml.ImportNode(dxi.ChildNodes[1], true));
            }
            catch
            {
                rt = xml.CreateNode(XmlNodeType.Element, "DxDiag", null);
                rt.InnerText = "Не удалось собрать данные";
                hnode.AppendChild(rt);
            }

            nr.AppendChild(hnode);

            XmlNode software = xml.CreateNode(XmlNodeType.Element, "Software", null);

            // The same key is read through the 64-bit and the 32-bit registry views, so entries
            // under either view are reported, each in its own element.
            RegistryInfo KOMPASx64_Info = new RegistryInfo(RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64).OpenSubKey(@"SOFTWARE\WELLETEC\BRAVERIO-3D"));
            if (KOMPASx64_Info.KeyNode != null)
            {
                rt = xml.CreateNode(XmlNodeType.Element, "BRAVERIO_3D_X64", null);
                rt.AppendChild(xml.ImportNode(KOMPASx64_Info.KeyNode, true));
                software.AppendChild(rt);
            }

            RegistryInfo KOMPASx86_Info = new RegistryInfo(RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey(@"SOFTWARE\WELLETEC\BRAVERIO-3D"));
            if (KOMPASx86_Info.KeyNode != null)
            {
                rt = xml.CreateNode(XmlNodeType.Element, "BRAVERIO_3D_X86", null);
                rt.AppendChild(xml.ImportNode(KOMPASx86_Info.KeyNode, true));
                software.AppendChild(rt);
            }

            // Keys are "name (vversion)" strings, so programs come out in alphabetical order. The
            // attributes take the name and version from the value array.
            var installations = GetInstallations();
            if(installations.Count > 0)
            {
                XmlNode instnode = xml.CreateNode(XmlNodeType.Element, "InstalledProgramms", null);
                foreach (var p in installations)
                {
                    rt = xml.CreateNode(XmlNodeType.Element, "Programm", null);
                    XmlAttribute attrname = xml.CreateAttribute("Name");
                    attrname.Value = p.Value[0];
                    rt.Attributes.SetNamedItem(attrname);
                    XmlAttribute attrver = xml.CreateAttribute("Version");
                    attrver.Value = p.Value[1];
                    rt.Attributes.SetNamedItem(attrver);
                    instnode.AppendChild(rt);
                }
                software.AppendChild(instnode);
            }

            nr.AppendChild(software);

            SaveXml(FileName);
        }

        /// <summary>
        /// A null encoding makes XmlTextWriter write UTF-8, matching the declaration.
        /// WriteContentTo emits the declaration and the Report root, and an existing file at
        /// FileName is overwritten.
        /// </summary>
        void SaveXml(string FileName)
        {
            XmlTextWriter writer = new XmlTextWriter(FileName, null);
            writer.Formatting = Formatting.Indented;
            xml.WriteContentTo(writer);
            writer.Flush();
            writer.Close();
        }

        /// <summary>
        /// Returns true if the specified user is an Administrator, false otherwise
        /// </summary>
        private static bool IsAdministratorNoCache(string username)
        {
            // The domain context is used when the computer is domain-joined and a controller
            // answers. Otherwise the local machine account store is used. Other exceptions from
            // these lookups are not caught here.
            PrincipalContext yourDomain;
            try
            {
                Domain.GetComputerDomain();
                try
                {
                    yourDomain = new PrincipalContext(ContextType.Domain);
                }
                catch (PrincipalServerDownException)
                {
                    yourDomain = new PrincipalContext(ContextType.Machine);
                }
            }
            catch (ActiveDirectoryObjectNotFoundException)
            {
                yourDomain = new PrincipalContext(ContextType.Machine);
            }

            // FindByIdentity returns null when no account matches, and the method then returns
            // false.
            UserPrincipal user = UserPrincipal.FindByIdentity(yourDomain, username);

            // GetAuthorizationGroups includes nested memberships, so indirect membership in any of
            // the four administrator SIDs also counts.
            if(user != null)
                return user.GetAuthorizationGroups()
                                    .Any(principal => principal.Sid.IsWellKnown(System.Security.Principal.WellKnownSidType.BuiltinAdministratorsSid)
                                                      || principal.Sid.IsWellKnown(System.Security.Principal.WellKnownSidType.AccountDomainAdminsSid)
                                                      || principal.Sid.IsWellKnown(System.Security.Principal.WellKnownSidType.AccountAdministratorSid)
                                                      || principal.Sid.IsWellKnown(System.Security.Principal.WellKnownSidType.AccountEnterpriseAdminsSid));

            return false;
        }

        public virtual XmlDocument GetDXDiag()
        {
            XmlDocument xmldoc = new XmlDocument();
            string tmpFile = "";
            try
            {
                // GetTempFileName already creates an empty file, so the existence check passes
                // even if dxdiag writes nothing. An empty or partial file makes LoadXml throw, and
                // the empty document is returned.
                tmpFile = Path.GetTempFileName();
                Process proc = new Process
                {
                    StartInfo =
                    {
                        FileName = "dxdiag.exe",
                        Arguments = "/whql:off /dontskip /x \"" + tmpFile + "\"",
                        UseShellExecute = false,
                        CreateNoWindow = true
                    }
                };
                proc.Start();
                // Waits at most 30000 ms. A timeout neither stops the process nor throws, and the
                // file is read in whatever state it is in.
                proc.WaitForExit(30000);
                if (File.Exists(tmpFile))
                {
                    xmldoc.LoadXml(File.ReadAllText(tmpFile));
                    return xmldoc;
                }
            }
            catch(Exception Ex)
            {
                // Errors are printed only in console mode. Otherwise the caller just gets an empty
                // document.
                if (IsConsoleApp)
                    Console.WriteLine(Ex.Message + "\n" + Ex.StackTrace);
            }
            finally
            {
                // The finally block runs on every path, including after the successful return, so
                // the temp file is deleted once its text has been read.
                if (File.Exists(tmpFile))
                    File.Delete(tmpFile);
            }
            return xmldoc;
        }

        public List<string> GetWUList()
        {
            List<string> list = new List<string>();
            try
            {
                // Creates the update session COM object by CLSID and reads the whole history, from
                // entry 0 for GetTotalHistoryCount entries.
                Type SearchSession_type = Type.GetTypeFromCLSID(new Guid("4CB43D7F-7EEE-4906-8698-60DA1C38F2FE"));
                WUApiInterop.UpdateSession updates = (WUApiInterop.UpdateSession)Activator.CreateInstance(SearchSession_type);
                WUApiInterop.IUpdateSearcher searcher = updates.CreateUpdateSearcher();
                int cnt = searcher.GetTotalHistoryCount();
                WUApiInterop.IUpdateHistoryEntryCollection upCollection = searcher.QueryHistory(0, cnt);
                foreach (WUApiInterop.IUpdateHistoryEntry entry in upCollection)
                    list.Add(entry.Title);
            }
            catch (Exception ex)
            {
                // Any failure adds its message as an item. Titles gathered before the failure stay
                // in the list.
                list.Add(ex.Message);
            }
            return list;
        }

        public List<string[]> GetFXInfo()
        {
            List<string[]> result = new List<string[]>();
            GetFXData(RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Default).OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP"), result);
            return result;
        }

        /// <summary>
        /// Depth-first walk of every subkey. The regex keeps names that start with a letter other
        /// than capital S. For example, v4 or Full is checked for a Version value, while names
        /// starting with a digit or S are skipped. Each match adds {name, Version} in the order
        /// found.
        /// </summary>
        void GetFXData(RegistryKey rootkey, List<string[]> resultlist)
        {
            foreach (string s in rootkey.GetSubKeyNames())
            {
                RegistryKey nrk = rootkey.OpenSubKey(s);
                if (System.Text.RegularExpressions.Regex.Match(s, "^(?!S)\\p{L}").Success)
                    try
                    {
                        var value = nrk.GetValue("Version");
                        if (value != null)
                            resultlist.Add(new string[] { s, value.ToString() });
                    }
                    catch {; }
                // Recursion runs for every subkey, matched or not, so Version values below skipped
                // names are still collected.
                GetFXData(rootkey.OpenSubKey(s), resultlist);
            }
        }

        /// <summary>
        /// Lists Windows Installer products for all user contexts. A product Tool at version 2.1
        /// gets the key "Tool (v2.1)". Add throws on a duplicate key, and the catch drops that
        /// product; the catch also drops any product whose properties fail to read.
        /// </summary>
        public SortedList<string, string[]> GetInstallations()
        {
            SortedList<string, string[]> result = new SortedList<string, string[]>();
            ProductInstallation.GetProducts(null, null, UserContexts.All).ToList().ForEach(i =>
            {
                try
                {
                    result.Add(string.Format("{0} (v{1})", i.ProductName, i.ProductVersion), new string[] { i.ProductName, i.ProductVersion.ToString() });
                }
                catch {; }
            });
            return result;
        }
    }
}
