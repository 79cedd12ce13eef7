using System.ComponentModel;
using Newtonsoft.Json;

namespace SnapshotComparator
{
    // Contracts for parsing JSON file from JSON Serializer.
    internal class RemainedObject
    {        
        public string TypeName { get; set; }
        public long Count { get; set; }
                        
        /// <summary>
        /// Tolerance for the count; a type missing this value gets 0, so any count change fails.
        /// </summary>
        [DefaultValue(0)]
        public long DriftingCount { get; set; }
    }
}
