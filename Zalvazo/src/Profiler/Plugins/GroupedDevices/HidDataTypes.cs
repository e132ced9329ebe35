namespace Zalvazo.Profiler.Plugins.GroupedDevices
{
    /// <summary>
    /// Kind of an input report of a group interface (report byte 1); the values follow the
    /// GroupedDevice feature ids.
    /// </summary>
    public enum HidDataTypes : byte
    {
        /// <summary>The device reports that it moved to another group.</summary>
        DeviceGroupUpdate = 8,
        /// <summary>A group command (instruction, command, data).</summary>
        Command = 9,
    }
}
