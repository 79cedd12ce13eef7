using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GuiElements.ApplicationModels;

namespace GuiElements.Utils
{
    /// <summary>
    /// Display name of a recent file: its file name, and where another entry of the list has the same
    /// file name, as many of its parent folders as it takes to tell them apart (e.g. "b\a.dwg" and
    /// "c\a.dwg").
    /// </summary>
    public static class DisplayNameHelper<T> where T : RecentListItemModel
    {
        public static string GetDisplayName(object value, List<T> list)
        {
            var path = (value as T)?.PathName;
            if (string.IsNullOrEmpty(path))
                return string.Empty;

            var parts = Split(path);
            var others = (list ?? new List<T>())
                .Where(i => i != null && !string.IsNullOrEmpty(i.PathName) && !string.Equals(i.PathName, path, StringComparison.OrdinalIgnoreCase))
                .Select(i => Split(i.PathName))
                .ToList();

            // The tail grows by one folder while another path still ends with the same tail.
            int count = 1;
            while (count < parts.Length && others.Any(o => EndsWith(o, parts, count)))
                count++;
            return string.Join(Path.DirectorySeparatorChar.ToString(), parts.Skip(parts.Length - count));
        }

        private static string[] Split(string path)
        {
            return path.Split(new[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries);
        }

        private static bool EndsWith(string[] other, string[] parts, int count)
        {
            if (other.Length < count)
                return false;
            for (int i = 1; i <= count; i++)
            {
                if (!string.Equals(other[other.Length - i], parts[parts.Length - i], StringComparison.OrdinalIgnoreCase))
                    return false;
            }
            return true;
        }
    }
}
