using System;
using Zalvazo.Devices;

namespace Zalvazo.Profiler
{
    /// <summary>
    /// A profile was written into a slot of a device: the device, the slot, the profile file and
    /// the profile's name (both empty when the slot was cleared).
    /// </summary>
    public class ProfileUploadedEventArgs : EventArgs
    {
        public ProfileUploadedEventArgs(HidDevice device, byte slot, string filename, string name)
        {
            Device = device;
            Slot = slot;
            Filename = filename;
            Name = name;
        }

        public HidDevice Device { get; private set; }

        public byte Slot { get; private set; }

        public string Filename { get; private set; }

        public string Name { get; private set; }
    }
}
