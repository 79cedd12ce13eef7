/*
 * Collects a one-time snapshot of the machine into SystemInfo: OS, CPUs, locale, memory, UAC,
 * drives and the installed .NET Framework. The data comes from WMI, the registry, ComputerInfo and
 * DriveInfo. All of the work runs in the SystemInfo constructor, so a new instance holds fresh
 * values and nothing is refreshed later. ProcessorInfo holds one row per CPU. RegistryInfo is
 * separate: it turns a registry key and all of its subkeys into a nested XML element.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Security.Principal;
using System.Security.AccessControl;
using System.DirectoryServices.AccountManagement;
using System.IO;
using NLog;
using Microsoft.VisualBasic.Devices;

namespace SDInfoMini
{
    /// <summary>
    /// Flags are stored as display strings such as "X64"/"X86", "ON"/"OFF" and "SSD"/"HDD" rather
    /// than as bools.
    /// </summary>
    public class SystemInfo
    {
        public string AgentId { get; private set; }
        public string OSName { get; set; }
        public string OSVersion { get; set; }
        public string Is64BitOS { get; set; }
        public string OSConfiguration { get; set; }
        public string SystemLocale { get; set; }
        public string DepPolicy { get; set; }
        public string IsUacEnabled { get; set; }
        public ulong TotalPhysicalMemory { get; set; }
        public ulong AvailablePhysicalMemory { get; set; }
        public string SystemDriveLetter { get; set; }
        public string IsSystemDriveSSD { get; set; }
        public long SystemDriveFreeSpace { get; set; }
        public string PlannedDriveForInstallLetter { get; set; }
        public long PlannedDriveForInstallFreeSpace { get; set; }
        public List<ProcessorInfo> Processors { get; set; } = new List<ProcessorInfo>();
        public string DotNetVersion { get; set; } = "";

        /// <summary>
        /// Only the processor query and IsSSD swallow their errors; exceptions from the other WMI
        /// queries, ComputerInfo, DriveInfo and the registry reach the caller.
        /// </summary>
        public SystemInfo()
        {
            using (var systemInfo = new ManagementObjectSearcher(new ObjectQuery("select * from Win32_OperatingSystem")).Get())
            {
                foreach (ManagementObject o in systemInfo)
                {
                    // Only the instance marked Primary fills the OS fields; if no instance is
                    // primary, they stay null.
                    if ((bool)o["Primary"])
                    {
                        OSName = o["Caption"] as string;
                        OSVersion = o["Version"].ToString();
                        // This value comes from the running process's Environment, not from the
                        // WMI object.
                        Is64BitOS = Environment.Is64BitOperatingSystem ? "X64" : "X86";
                        DepPolicy = ((DepPolicy)Convert.ToInt32(o["DataExecutionPrevention_SupportPolicy"])).ToName();
                    }
                }
            }
            // If any property read throws, the rest of the loop is abandoned, but processors
            // already added stay in the list.
            try
            {
                using (var systemInfo = new ManagementObjectSearcher(new ObjectQuery("select * from Win32_Processor")).Get())
                {
                    foreach (ManagementObject o in systemInfo)
                    {
                        Processors.Add(new ProcessorInfo()
                        {
                            Socket = o["SocketDesignation"].ToString(),
                            Name = o["Name"].ToString(),
                            Description = o["Description"].ToString(),
                            Manufacturer = o["Manufacturer"].ToString(),
                            Id = o["ProcessorId"].ToString(),
                            Revision = o["Revision"].ToString(),
                            MaxClockSpeed = o["MaxClockSpeed"].ToString(),
                            NumberOfCores = o["NumberOfCores"].ToString(),
                            NumberOfLogicalProcessors = o["NumberOfLogicalProcessors"].ToString()
                        });
                    }
                }
            }
            catch
            {
            }

            var currentCulture = System.Globalization.CultureInfo.CurrentCulture;
            // For example, LCID 1033 with display name "English (United States)" gives "1033 -
            // English (United States)"; the display name depends on the UI language.
            SystemLocale = currentCulture.LCID.ToString() + " - " + currentCulture.DisplayName;

            using (var roleInfo = new ManagementObjectSearcher(new ObjectQuery("select * from Win32_ComputerSystem")).Get())
            {
                // If several instances are returned, the last one wins.
                foreach (ManagementObject o in roleInfo)
                    OSConfiguration = ((SystemConfiguration)Convert.ToInt32(o["DomainRole"])).ToName();
            }

            var computerInfo = new ComputerInfo();
            this.TotalPhysicalMemory = computerInfo.TotalPhysicalMemory;
            this.AvailablePhysicalMemory = computerInfo.AvailablePhysicalMemory;

            IsUacEnabled = GetIsUacEnabled() ? "ON" : "OFF";

            // Path.GetPathRoot turns a system directory like C:\Windows\system32 into "C:\", and
            // the first character of the drive Name gives "C".
            var systemDriveInfo = new DriveInfo(Path.GetPathRoot(Environment.SystemDirectory));
            SystemDriveLetter = systemDriveInfo.Name.Substring(0, 1);
            // This must run after SystemDriveLetter is set, because IsSSD builds its WMI query
            // from that letter.
            IsSystemDriveSSD = IsSSD() ? "SSD" : "HDD";
            SystemDriveFreeSpace = systemDriveInfo.TotalFreeSpace;

            // Picks the fixed, ready drive with the most free space. Because the comparison is
            // strict, a tie keeps the earlier drive. For example, C with 50 GB and D with 200 GB
            // gives D. If no drive has more than zero bytes free, the letter stays null and the
            // space stays 0.
            PlannedDriveForInstallFreeSpace = 0;
            foreach (DriveInfo driveInfo in DriveInfo.GetDrives().Where(x => x.DriveType == DriveType.Fixed && x.IsReady))
            {
                if (driveInfo.TotalFreeSpace > PlannedDriveForInstallFreeSpace)
                {
                    PlannedDriveForInstallFreeSpace = driveInfo.TotalFreeSpace;
                    PlannedDriveForInstallLetter = driveInfo.Name.Substring(0, 1);
                }
            }

            // Opens the 32-bit registry view; DotNetVersion stays empty when the key or its
            // Release value is missing.
            using (var key = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry32)
                                                    .OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full\"))
            {
                if (key != null && key.GetValue("Release") != null)
                    DotNetVersion = DecodeDotNetVersion((int)key.GetValue("Release", 0));
            }
        }

        /// <summary>
        /// Thresholds are checked from highest to lowest, so the first match is the newest version
        /// whose minimum release is reached. For example, 461814 is below 528040 but at least
        /// 461808, so it gives "4.7.2". Anything below 378389 gives an empty string.
        /// </summary>
        private string DecodeDotNetVersion(int ReleaseNumber)
        {
            if (ReleaseNumber >= 528040)
                return "4.8";
            if (ReleaseNumber >= 461808)
                return "4.7.2";
            if (ReleaseNumber >= 461308)
                return "4.7.1";
            if (ReleaseNumber >= 460798)
                return "4.7";
            if (ReleaseNumber >= 394802)
                return "4.6.2";
            if (ReleaseNumber >= 394254)
                return "4.6.1";
            if (ReleaseNumber >= 393295)
                return "4.6";
            if (ReleaseNumber >= 379893)
                return "4.5.2";
            if (ReleaseNumber >= 378675)
                return "4.5.1";
            if (ReleaseNumber >= 378389)
                return "4.5";

            return "";
        }

        /// <summary>
        /// A missing EnableLUA value falls back to 0, which means false; any non-zero value counts
        /// as enabled.
        /// </summary>
        private bool GetIsUacEnabled()
        {
            object registryValueObject = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Default)
                .OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Policies\System").GetValue("EnableLUA", 0);
            return ((int)registryValueObject) != 0;
        }

        /// <summary>
        /// Finds the partition carrying the system drive letter, then the physical disk whose
        /// DeviceID equals that partition's DiskNumber. Single() throws on zero or several rows,
        /// and every exception is swallowed, so "false" means either a non-SSD disk or an unknown
        /// one.
        /// </summary>
        private bool IsSSD()
        {
            try
            {
                using (var partitionSearcher = new ManagementObjectSearcher("\\\\localhost\\ROOT\\Microsoft\\Windows\\Storage",
                    "SELECT DiskNumber FROM MSFT_Partition WHERE DriveLetter='" + SystemDriveLetter + "'"))
                {
                    var partition = partitionSearcher.Get().Cast<ManagementBaseObject>().Single();

                    using (var diskSearcher = new ManagementObjectSearcher("\\\\localhost\\ROOT\\Microsoft\\Windows\\Storage",
                        string.Format("SELECT Size, Model, MediaType FROM MSFT_PhysicalDisk WHERE DeviceID='{0}'", partition["DiskNumber"])))
                    {
                        var disk = diskSearcher.Get().Cast<ManagementBaseObject>().Single();
                        // MediaType 4 means SSD
                        if ((UInt16)disk["MediaType"] == 4)
                        {
                            return true;
                        }
                    }
                }
            }
            catch { }
            return false;
        }
    }

    /// <summary>
    /// One entry per Win32_Processor instance, with every value stored as its ToString text.
    /// </summary>
    public class ProcessorInfo
    {
        public string Socket { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Manufacturer { get; set; }
        public string Id { get; set; }
        public string Revision { get; set; }
        public string NumberOfCores { get; set; }
        public string NumberOfLogicalProcessors { get; set; }
        public string MaxClockSpeed { get; set; }
    }

    /// <summary>
    /// Builds a Key element with a Name attribute, an optional Values child holding one Value
    /// element per registry value, and a nested Key element for each subkey, built recursively.
    /// </summary>
    public class RegistryInfo
    {
        public System.Xml.XmlNode KeyNode;
        /// <summary>
        /// Each instance owns its own XmlDocument, so a child's KeyNode belongs to a different
        /// document and has to be imported before it can be appended.
        /// </summary>
        private System.Xml.XmlDocument xml = new System.Xml.XmlDocument();

        public RegistryInfo(Microsoft.Win32.RegistryKey key)
        {
            // A null key leaves KeyNode null.
            if (key != null)
            {
                KeyNode = xml.CreateNode(System.Xml.XmlNodeType.Element, "Key", null);
                var nameAttribute = xml.CreateAttribute("Name");
                nameAttribute.Value = key.Name;
                KeyNode.Attributes.SetNamedItem(nameAttribute);

                System.Xml.XmlNode valuesNode = xml.CreateNode(System.Xml.XmlNodeType.Element, "Values", null);
                foreach (var valueName in key.GetValueNames())
                {
                    var valueEntryNode = xml.CreateNode(System.Xml.XmlNodeType.Element, "Value", null);
                    var valueNameAttribute = xml.CreateAttribute("Name");
                    valueNameAttribute.Value = valueName;
                    valueEntryNode.Attributes.SetNamedItem(valueNameAttribute);
                    var valueValueAttribute = xml.CreateAttribute("Value");
                    // Values are turned into text with ToString, so a binary value becomes its
                    // type name, for example "System.Byte[]".
                    valueValueAttribute.Value = key.GetValue(valueName).ToString();
                    valueEntryNode.Attributes.SetNamedItem(valueValueAttribute);
                    valuesNode.AppendChild(valueEntryNode);
                }
                // The Values element is added only when the key has at least one value.
                if (valuesNode.ChildNodes.Count > 0)
                    KeyNode.AppendChild(valuesNode);

                foreach (var subKeyName in key.GetSubKeyNames())
                {
                    // Each subkey builds its own RegistryInfo, so the recursion goes as deep as
                    // the key tree.
                    System.Xml.XmlNode subKeyNode = new RegistryInfo(key.OpenSubKey(subKeyName)).KeyNode;
                    KeyNode.AppendChild(xml.ImportNode(subKeyNode, true));
                }
            }
        }
    }
}
