using System;

namespace Zalvazo.Profiler.Plugins.GroupedDevices
{
    /// <summary>
    /// A device left its group; its owner files it under its new group.
    /// </summary>
    public class DeviceMovedGroupEventArgs : EventArgs
    {
        public DeviceMovedGroupEventArgs(CompositeDevice device)
        {
            Device = device;
        }

        public CompositeDevice Device { get; private set; }
    }
}
