using System.Collections.Generic;

/// <summary>
/// The one chain of the host's command filters: filters are added and taken out by the same pointer,
/// in order, and asked in that order.
/// </summary>
internal unsafe class BarEventsHandler
{
    static BarEventsHandler instance_;
    readonly List<System.IntPtr> filters_ = new List<System.IntPtr>();

    public static BarEventsHandler Instance()
    {
        return instance_ ?? (instance_ = new BarEventsHandler());
    }

    public void InjectFilter(ICommandsFilter* filter)
    {
        if (filter != null)
            filters_.Add((System.IntPtr)filter);
    }

    public void EjectFilter(ICommandsFilter* filter)
    {
        filters_.Remove((System.IntPtr)filter);
    }

    public IReadOnlyList<System.IntPtr> Filters
    {
        get { return filters_; }
    }
}
