/*
 * Gathers human-readable descriptions for element uids from an info provider and serializes them
 * as one flat JSON object of uid-to-text pairs.
 */
using System.Collections.Generic;

namespace SnapshotComparator
{
    internal class ElementInfoCollector
    {
        private Dictionary<string, string> _elementsInfo;

        public ElementInfoCollector()
        {
            _elementsInfo = new Dictionary<string, string>();
        }

        public void Collect(string uid, IElementInfoProvider infoProvider)
        {
            // A null provider or an empty description records nothing, and a repeated uid
            // overwrites its earlier text.
            var inf = infoProvider?.ProvideHumanString(uid);
            if (!string.IsNullOrEmpty(inf))
                _elementsInfo[uid] = inf;
        }

        public string ToJson()
        {
            if (_elementsInfo.Count == 0)
                return string.Empty;
            var result = string.Empty;
            foreach (var kv in _elementsInfo)
            {
                // Backslashes are escaped before quotes so the backslashes added for quotes are
                // not doubled again; keys are written without escaping.
                var elementInfo = kv.Value.Replace("\\", "\\\\").Replace("\"", "\\\"");
                result += $"{System.Environment.NewLine} \"{kv.Key}\" : \"{elementInfo}\",";
            }
            // Removes the comma after the last pair; the empty-map check above guarantees at least
            // one pair, so a comma exists.
            result = result.Remove(result.LastIndexOf(','), 1) + System.Environment.NewLine;
            return @"{" + result + "}";
        }
    }
}
