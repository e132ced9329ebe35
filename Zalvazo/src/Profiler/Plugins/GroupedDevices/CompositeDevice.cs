using System;
using System.Globalization;
using Zalvazo.Devices;

namespace Zalvazo.Profiler.Plugins.GroupedDevices
{
    /// <summary>
    /// One physical device seen through two interfaces: the programmable interface that holds the
    /// profile and the group interface that carries group commands. Input reports of the group
    /// interface are passed on through HidDataReceived.
    /// </summary>
    public class CompositeDevice : IDisposable
    {
        #region Declarations

        private HidDeviceReader m_groupReader;

        #endregion

        #region Properties

        public TorontoDevice ProgrammableInterface { get; private set; }

        public GroupedDevice GroupInterface { get; private set; }

        public bool IsComplete
        {
            get { return ProgrammableInterface != null && GroupInterface != null; }
        }

        /// <summary>
        /// Key of the device within its group: the programmable interface's link name.
        /// </summary>
        public string Id
        {
            get { return ProgrammableInterface.LinkName; }
        }

        public bool LastProfileAttemptFailed { get; set; }

        #endregion

        public event EventHandler<HidDataEventArgs> HidDataReceived;

        #region Public Methods

        /// <summary>
        /// Takes the interface when its slot is free and it belongs to the same physical device;
        /// a copy of the interface already held counts as added and is disposed.
        /// </summary>
        public bool AddProgrammableInterface(TorontoDevice device)
        {
            if (ProgrammableInterface != null)
            {
                return IsCopy(ProgrammableInterface, device);
            }
            if (GroupInterface != null && !IsSamePhysicalDevice(GroupInterface, device))
            {
                return false;
            }
            ProgrammableInterface = device;
            return true;
        }

        /// <summary>
        /// As AddProgrammableInterface; the group interface's input reports are read from now on.
        /// </summary>
        public bool AddGroupInterface(GroupedDevice device)
        {
            if (GroupInterface != null)
            {
                return IsCopy(GroupInterface, device);
            }
            if (ProgrammableInterface != null && !IsSamePhysicalDevice(ProgrammableInterface, device))
            {
                return false;
            }
            GroupInterface = device;
            m_groupReader = new HidDeviceReader(device.LinkName);
            m_groupReader.HidDataReceived += Event_GroupReader_HidDataReceived;
            m_groupReader.StartReadThread();
            return true;
        }

        /// <summary>
        /// True when either interface has this link name.
        /// </summary>
        public bool IsMe(string linkName)
        {
            return IsLink(ProgrammableInterface, linkName) || IsLink(GroupInterface, linkName);
        }

        public void Dispose()
        {
            if (m_groupReader != null)
            {
                m_groupReader.HidDataReceived -= Event_GroupReader_HidDataReceived;
                m_groupReader.Dispose();
                m_groupReader = null;
            }
            if (ProgrammableInterface != null)
            {
                ProgrammableInterface.Dispose();
            }
            if (GroupInterface != null)
            {
                GroupInterface.Dispose();
            }
        }

        #endregion

        #region Private Methods

        private static bool IsLink(Device device, string linkName)
        {
            return device != null && string.Compare(device.LinkName, linkName, true, CultureInfo.InvariantCulture) == 0;
        }

        private static bool IsCopy(Device held, Device device)
        {
            if (!IsLink(held, device.LinkName))
            {
                return false;
            }
            if (!ReferenceEquals(held, device))
            {
                device.Dispose();
            }
            return true;
        }

        /// <summary>
        /// Same VID/PID and same USB parent: the instance part of the link names up to its last
        /// '&amp;' (e.g. "7&amp;1a2b3c&amp;0" of "...#7&amp;1a2b3c&amp;0&amp;0000#{guid}").
        /// </summary>
        private static bool IsSamePhysicalDevice(Device left, Device right)
        {
            return left.Vid == right.Vid && left.Pid == right.Pid &&
                string.Compare(ParentOf(left.LinkName), ParentOf(right.LinkName), true, CultureInfo.InvariantCulture) == 0;
        }

        private static string ParentOf(string linkName)
        {
            string[] parts = linkName.Split('#');
            string instance = parts.Length > 2 ? parts[2] : linkName;
            int last = instance.LastIndexOf('&');
            return last > 0 ? instance.Substring(0, last) : instance;
        }

        private void Event_GroupReader_HidDataReceived(object sender, HidDataEventArgs e)
        {
            EventHandler<HidDataEventArgs> handler = HidDataReceived;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        #endregion
    }
}
