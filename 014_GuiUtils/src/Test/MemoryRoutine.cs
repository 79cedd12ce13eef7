using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Diagnostics.Runtime;

namespace GuiUtils.Test
{
    /// <summary>
    /// Counts the live managed objects of given types in this process, after a full collection,
    /// by walking a snapshot of its own heap.
    /// </summary>
    static class MemoryRoutine
    {
        /// <summary>
        /// Object counts by full type name; a type with no live objects counts 0.
        /// </summary>
        public static Dictionary<string, int> GetSnapshot(List<string> typeNames)
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();

            var counts = typeNames.Distinct().ToDictionary(n => n, n => 0);
            using (var target = DataTarget.CreateSnapshotAndAttach(Environment.ProcessId))
            using (var runtime = target.ClrVersions[0].CreateRuntime())
            {
                foreach (var obj in runtime.Heap.EnumerateObjects())
                {
                    var name = obj.Type?.Name;
                    if (name != null && counts.ContainsKey(name))
                        counts[name]++;
                }
            }
            return counts;
        }
    }
}
