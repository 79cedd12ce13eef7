using System;

namespace GuiUtils.Test
{
    /// <summary>
    /// Marks a field or property that the memory-leak walker skips.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Class)]
    public class MemoryLeakIgnoreAttribute : Attribute
    {
    }

    /// <summary>
    /// Marks a member whose instance count may drift by up to AllowedCount between the start and
    /// the end of a memory-control region.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Class)]
    public class MemoryDriftingAttribute : Attribute
    {
        public int AllowedCount { get; set; }
    }
}

namespace GuiUtils.Attributes
{
    /// <summary>
    /// Marks a value that may be null.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public sealed class CanBeNullAttribute : Attribute
    {
    }
}
