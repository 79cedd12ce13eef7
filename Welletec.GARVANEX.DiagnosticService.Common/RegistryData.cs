using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using Microsoft.Win32;

namespace Welletec.GARVANEX.DiagnosticService.Common
{
    /// <summary>
    /// Settings under SOFTWARE\WELLETEC\GARVANEX3.0\&lt;subKey&gt;: HKEY_LOCAL_MACHINE for the
    /// LocalMachine methods, HKEY_CURRENT_USER for Get and Set. Where there is no registry, the
    /// values live in one file per hive and key under <see cref="FileStoreRoot"/>.
    /// </summary>
    public static class RegistryData
    {
        public const string BaseKey = @"SOFTWARE\WELLETEC\GARVANEX3.0";
        public const string QuietModeValue = "QuietMode";

        /// <summary>
        /// Folder of the file backend: WELLETEC_REGISTRY_DIR, or WELLETEC/Registry under the
        /// common application data folder.
        /// </summary>
        public static string FileStoreRoot = Environment.GetEnvironmentVariable("WELLETEC_REGISTRY_DIR") ??
                                             Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "WELLETEC", "Registry");

        private static readonly object fileLock = new object();

        private static string KeyPath(string subKey) => string.IsNullOrEmpty(subKey) ? BaseKey : BaseKey + "\\" + subKey;

        /// <summary>
        /// Value from HKLM, or null when the key or value is missing.
        /// </summary>
        public static object GetLocalMachineReadOnly(string name, string subKey = "")
        {
            if (OperatingSystem.IsWindows())
            {
                using (RegistryKey rk = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Default).OpenSubKey(KeyPath(subKey), false))
                    return rk?.GetValue(name);
            }
            return ReadFile("HKLM", subKey, name);
        }

        public static void SetLocalMachine(string name, object value, RegistryValueKind kind, string subKey = "")
        {
            if (OperatingSystem.IsWindows())
            {
                using (RegistryKey rk = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Default).CreateSubKey(KeyPath(subKey), true))
                    rk.SetValue(name, value, kind);
                return;
            }
            WriteFile("HKLM", subKey, name, value, kind);
        }

        /// <summary>
        /// Value from HKCU, or defaultValue when the key or value is missing.
        /// </summary>
        public static object Get(string name, object defaultValue, RegistryValueKind kind, string subKey = "")
        {
            if (OperatingSystem.IsWindows())
            {
                using (RegistryKey rk = Registry.CurrentUser.OpenSubKey(KeyPath(subKey), false))
                    return rk == null ? defaultValue : rk.GetValue(name, defaultValue);
            }
            return ReadFile("HKCU", subKey, name) ?? defaultValue;
        }

        public static void Set(string name, object value, RegistryValueKind kind, string subKey = "")
        {
            if (OperatingSystem.IsWindows())
            {
                using (RegistryKey rk = Registry.CurrentUser.CreateSubKey(KeyPath(subKey), true))
                    rk.SetValue(name, value, kind);
                return;
            }
            WriteFile("HKCU", subKey, name, value, kind);
        }

        /// <summary>
        /// True when HKLM ...\DiagnosticSettings\QuietMode is set to a non-zero value: no popups.
        /// </summary>
        public static bool CheckQuietModeKey()
        {
            object quiet = GetLocalMachineReadOnly(QuietModeValue, "DiagnosticSettings");
            if (quiet == null)
                return false;
            if (int.TryParse(quiet.ToString(), out int flag))
                return flag != 0;
            return bool.TryParse(quiet.ToString(), out bool set) && set;
        }

        private static string StoreFile(string hive, string subKey) =>
            Path.Combine(FileStoreRoot, hive, (string.IsNullOrEmpty(subKey) ? "GARVANEX3.0" : subKey.Replace('\\', '_')) + ".json");

        private static Dictionary<string, string[]> Load(string file) =>
            File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(file)) : new Dictionary<string, string[]>();

        private static object ReadFile(string hive, string subKey, string name)
        {
            lock (fileLock)
            {
                if (!Load(StoreFile(hive, subKey)).TryGetValue(name, out string[] entry))
                    return null;
                switch (Enum.Parse<RegistryValueKind>(entry[0]))
                {
                    case RegistryValueKind.DWord:
                        return int.Parse(entry[1]);
                    case RegistryValueKind.QWord:
                        return long.Parse(entry[1]);
                    default:
                        return entry[1];
                }
            }
        }

        private static void WriteFile(string hive, string subKey, string name, object value, RegistryValueKind kind)
        {
            if (value == null)
                throw new ArgumentNullException(nameof(value));
            lock (fileLock)
            {
                string file = StoreFile(hive, subKey);
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                Dictionary<string, string[]> values = Load(file);
                values[name] = new string[] { kind.ToString(), Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture) };
                string temp = file + ".tmp";
                File.WriteAllText(temp, JsonSerializer.Serialize(values));
                File.Move(temp, file, true);
            }
        }
    }
}
