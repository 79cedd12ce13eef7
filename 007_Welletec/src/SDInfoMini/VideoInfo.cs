/*
 * Collects video adapter details from the WMI Win32_VideoController class into a list of
 * VIDEO_SETTINGS objects, one per adapter. The VideoInfo constructor runs the query and reads each
 * property in its own try block, so a missing value leaves that field at its default instead of
 * dropping the adapter. EnumExtensions turns the numeric Availability code into display text
 * through a Description attribute on the enum member.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;

namespace SDInfoMini
{
    public static class EnumExtensions
    {
        /// <summary>Gets an attribute on an enum field value</summary>
        /// <typeparam name="T">The type of the attribute you want to retrieve</typeparam>
        /// <param name="value">The enum value</param>
        /// <returns>The attribute of type T that exists on the enum value</returns>
        /// <example><![CDATA[string desc = myEnumVariable.GetAttribute<DescriptionAttribute>().Description;]]></example>
        public static T GetAttribute<T>(this Enum value) where T : Attribute
        {
            // Finds the enum member by name. A value with no defined member has a numeric
            // ToString, so GetMember returns an empty array and memInfo[0] throws. The VideoInfo
            // constructor catches that, leaving Availability empty.
            var type = value.GetType();
            var memInfo = type.GetMember(value.ToString());
            var attributes = memInfo[0].GetCustomAttributes(typeof(T), false);
            return (attributes.Length > 0) ? (T)attributes[0] : null;
        }
        public static string ToName(this Enum value)
        {
            // Falls back to the member name when the member has no Description attribute.
            var nameAttribute = value.GetAttribute<System.ComponentModel.DescriptionAttribute>();
            return nameAttribute != null ? nameAttribute.Description : value.ToString();
        }
    }

    public class VideoInfo
    {
        public List<VIDEO_SETTINGS> Items = new List<VIDEO_SETTINGS>();
        public VideoInfo(bool IsConsoleApp = false)
        {
            try
            {
                // The searcher is disposed after the loop. If the query throws, adapters already
                // added stay in Items, and the error is printed only in console mode.
                using (var mots = new ManagementObjectSearcher("select * from Win32_VideoController"))
                    foreach (ManagementObject mo in mots.Get())
                    {
                        VIDEO_SETTINGS vi = new VIDEO_SETTINGS();
                        try { vi.AdapterCompatibility = mo["AdapterCompatibility"].ToString(); } catch {; }
                        try { vi.AdapterDACType = mo["AdapterDACType"].ToString(); } catch {; }
                        // Convert.ToInt64 and Convert.ToInt32 turn a null WMI value into 0.
                        // ToString on a null value throws instead, which leaves a string field
                        // empty.
                        try { vi.AdapterRAM = Convert.ToInt64(mo["AdapterRAM"]); } catch {; }
                        try { vi.Availability = ((VideoAvailability)Convert.ToInt32(mo["Availability"])).ToName(); } catch {; }
                        try { vi.ConfigManagerErrorCode = Convert.ToInt32(mo["ConfigManagerErrorCode"]); } catch {; }
                        try { vi.Caption = mo["Caption"].ToString(); } catch {; }
                        try { vi.CurrentHorizontalResolution = Convert.ToInt32(mo["CurrentHorizontalResolution"]); } catch {; }
                        try { vi.CurrentVerticalResolution = Convert.ToInt32(mo["CurrentVerticalResolution"]); } catch {; }
                        try { vi.DeviceID = mo["DeviceID"].ToString(); } catch {; }
                        // WMI gives DMTF datetime strings, which ManagementDateTimeConverter turns
                        // into a DateTime.
                        try { vi.DriverDate = ManagementDateTimeConverter.ToDateTime(mo["DriverDate"].ToString()); } catch {; }
                        try { vi.DriverVersion = mo["DriverVersion"].ToString(); } catch {; }
                        try { vi.InstalledDisplayDrivers = mo["InstalledDisplayDrivers"].ToString(); } catch {; }
                        try { vi.Name = mo["Name"].ToString(); } catch {; }
                        try { vi.VideoArchitecture = Convert.ToInt32(mo["VideoArchitecture"]); } catch {; }
                        try { vi.VideoMemoryType = Convert.ToInt32(mo["VideoMemoryType"]); } catch {; }
                        Items.Add(vi);
                    }
            }
            catch(Exception Ex)
            {
                if (IsConsoleApp)
                    Console.WriteLine(Ex.Message + "\n" + Ex.StackTrace);
            }
        }

        public override string ToString()
        {
            string ret = "";
            // Each adapter name is followed by CRLF. An empty list gives an empty string.
            Items.ForEach(i => { ret += i.ToString() + "\r\n"; });
            return ret;
        }
    }

    public class VIDEO_SETTINGS
    {//Win32_VideoController
        public string AgentId { get; private set; }
        public string AdapterCompatibility { get; set; } = "";
        public string AdapterDACType { get; set; } = "";
        public long AdapterRAM { get; set; }
        public string Availability { get; set; } = "";
        public int ConfigManagerErrorCode { get; set; }
        public string Caption { get; set; } = "";
        public int CurrentHorizontalResolution { get; set; }
        public int CurrentVerticalResolution { get; set; }
        public string DeviceID { get; set; } = "";
        public DateTime DriverDate { get; set; }
        public string DriverVersion { get; set; } = "";
        public string InstalledDisplayDrivers { get; set; } = "";
        public string Name { get; set; } = "";
        /// <summary>
        /// Set when the object is created, which is when the constructor reads that adapter.
        /// </summary>
        public DateTime ObtainedAt { get; set; } = DateTime.Now;
        public int VideoArchitecture { get; set; }
        public int VideoMemoryType { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
