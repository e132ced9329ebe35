/*
 * Assembles composite devices from two kinds of interface and files them in groups by group id.
 * Group interfaces arrive through the device list's add event, and programmable interfaces arrive
 * through AddDevice(TorontoDevice); either is ignored unless its VID/PID was registered with
 * AddSupportedDevice. Each interface joins the first pending composite that accepts it, or starts
 * a new one. A composite that becomes complete moves into the DeviceGroupControl for its GroupId,
 * which is created on demand and started while the profiler runs. Removal by link name checks the
 * pending list first, then the groups, and groups left empty are closed and dropped.
 */
using Zalvazo.Devices;
using Zalvazo.Profiler.Plugins.GroupedDevices;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Zalvazo.Profiler.Plugins
{
    /// <summary>
    /// Where both locks are held, the order is m_connectingDevices then m_groupedDevices, because
    /// the AddDevice overloads call AddCompositeDeviceToGroup inside the first lock.
    /// </summary>
    public class DeviceGroupProfiler : IPlugin, ITorontoDeviceAware
    {
        private string m_deviceName;
        private Icon m_unprofiledIcon;
        private Icon m_profiledIcon;
        private string m_userInterface;
        private string m_profileDirectory;
        private bool m_running = false;
        /// <summary>
        /// Each entry holds the VID in its high 16 bits and the PID in its low 16; duplicates are
        /// allowed and do not affect Contains.
        /// </summary>
        private List<uint> m_supportedDevices = new List<uint>();
        /// <summary>
        /// Groups keyed by group id; this dictionary is also the lock for creating, finding and
        /// removing groups.
        /// </summary>
        private Dictionary<Guid, DeviceGroupControl> m_groupedDevices = new Dictionary<Guid, DeviceGroupControl>();
        private DeviceList m_groupedDeviceList = new DeviceList(GroupedDevice.InterfaceGuid);
        /// <summary>
        /// Composites still missing an interface; an entry leaves once it is complete or when its
        /// link name is removed.
        /// </summary>
        private List<CompositeDevice> m_connectingDevices = new List<CompositeDevice>();

        public DeviceGroupProfiler(string deviceName, Icon unprofiledIcon, Icon profiledIcon, string userInterface, string profileDirectory)
        {
            m_groupedDeviceList.OnDeviceAdded += new EventHandler<DeviceChangeEventArgs>(this.Event_GroupedDeviceList_OnDeviceAdded);
            m_groupedDeviceList.OnDeviceRemoved += new EventHandler<DeviceChangeEventArgs>(this.Event_GroupedDeviceList_OnDeviceRemoved);

            this.m_deviceName = deviceName;
            this.m_unprofiledIcon = unprofiledIcon;
            this.m_profiledIcon = profiledIcon;
            this.m_userInterface = userInterface;
            this.m_profileDirectory = profileDirectory;
        }

        #region IPlugin Implementation

        /// <summary>
        /// Existing groups are started before listening begins, and interfaces already present are
        /// then enumerated through the same add path; groups created afterwards start in
        /// AddCompositeDeviceToGroup because the running flag is set.
        /// </summary>
        public void Start()
        {
            lock (this.m_groupedDevices)
            {
                this.m_running = true;
                foreach (var group in this.m_groupedDevices.Values)
                {
                    group.Start();
                }
                this.m_groupedDeviceList.StartListen();
                this.m_groupedDeviceList.EnumerateExistingDevices();
            }
        }

        /// <summary>
        /// Groups and pending composites are kept, so a later Start resumes them.
        /// </summary>
        public void Stop()
        {
            lock (this.m_groupedDevices)
            {
                foreach (var group in this.m_groupedDevices.Values)
                {
                    group.Stop();
                }
            }
            this.m_groupedDeviceList.StopListen();
            this.m_running = false;
        }

        public void Pause()
        {
            this.Stop();
        }

        public void Resume()
        {
            this.Start();
        }

        #endregion

        #region Public Methods

        public void AddSupportedDevice(ushort vid, ushort pid)
        {
            this.m_supportedDevices.Add(this.GenerateDeviceId(vid, pid));
        }

        public void RemoveDevice(TorontoDevice device)
        {
            RemoveCompositeDevice(device.LinkName);
        }

        /// <summary>
        /// Ignores an unsupported VID/PID. Otherwise the interface joins the first pending
        /// composite whose AddProgrammableInterface accepts it, and a composite that this completes
        /// is moved into its group while the pending lock is still held. If none accepts, a new
        /// composite holding only this interface becomes pending.
        /// </summary>
        public void AddDevice(TorontoDevice newDevice)
        {
            bool deviceGroupingSuccessful = false;
     
            uint vidPid = this.GenerateDeviceId(newDevice.Vid, newDevice.Pid);

            if (!m_supportedDevices.Contains(vidPid))
            {
                return;
            }

            lock (this.m_connectingDevices)
            {
                // A snapshot is iterated because the matching entry can be removed from the list
                // inside the loop.
                foreach (var pendingConnection in this.m_connectingDevices.ToArray())
                {
                    if (pendingConnection.AddProgrammableInterface(newDevice))
                    {
                        if (pendingConnection.IsComplete)
                        {
                            this.m_connectingDevices.Remove(pendingConnection);
                            AddCompositeDeviceToGroup(pendingConnection);                           
                        }
                        deviceGroupingSuccessful = true;
                        break;
                    }
                }

                if (!deviceGroupingSuccessful)
                {
                    var device = new CompositeDevice();
                    device.AddProgrammableInterface(newDevice);
                    this.m_connectingDevices.Add(device);
                }
            }
        }

        /// <summary>
        /// Same flow as the other overload, for a group interface, after a check that drops and
        /// disposes an interface whose link name is already in a group.
        /// </summary>
        private void AddDevice(GroupedDevice newDevice)
        {
            bool deviceGroupingSuccessful = false;

            uint vidPid = this.GenerateDeviceId(newDevice.Vid, newDevice.Pid);

            if (!m_supportedDevices.Contains(vidPid))
            {
                return;
            }
            lock (this.m_groupedDevices)
            {
                // Resume enumerates the group interfaces again: a copy of one already filed in a
                // group is disposed, not kept as a new pending composite.
                foreach (var group in this.m_groupedDevices.Values)
                {
                    if (group.FindDevice(newDevice.LinkName) != null)
                    {
                        newDevice.Dispose();
                        return;
                    }
                }
            }
            lock (this.m_connectingDevices)
            {
                foreach (var pendingConnection in this.m_connectingDevices.ToArray())
                {
                    if (pendingConnection.AddGroupInterface(newDevice) == true)
                    {   
                        if (pendingConnection.IsComplete)
                        {
                            this.m_connectingDevices.Remove(pendingConnection);
                            AddCompositeDeviceToGroup(pendingConnection);
                        }
                        deviceGroupingSuccessful = true;
                        break;
                    }
                }

                if (deviceGroupingSuccessful == false)
                {
                    var device = new CompositeDevice();
                    device.AddGroupInterface(newDevice);
                    this.m_connectingDevices.Add(device);
                }
            }
        }

        /// <summary>
        /// Files a complete composite by its group interface's GroupId, creating and subscribing a
        /// group if none exists. A composite whose GroupId is Guid.Empty is not put in any group.
        /// Any exception lands in the catch, including the ArgumentException that
        /// DeviceGroupControl.AddDevice throws for an Id already in that group.
        /// </summary>
        private void AddCompositeDeviceToGroup(CompositeDevice device)
        {
            try
            {
                Guid groupGuid = device.GroupInterface.GroupId;
                if (groupGuid != Guid.Empty)
                {
                    lock (this.m_groupedDevices)
                    {
                        if (!this.m_groupedDevices.ContainsKey(groupGuid))
                        {
                            var group = new DeviceGroupControl(this.m_deviceName, this.m_profileDirectory, this.m_unprofiledIcon, this.m_profiledIcon, this.m_userInterface, groupGuid);
                            group.DeviceMovedGroup += new EventHandler<DeviceMovedGroupEventArgs>(Event_DeviceGroup_DeviceMovedGroup);
                            this.m_groupedDevices.Add(groupGuid, group);
                            if (this.m_running)
                            {
                                group.Start();
                            }
                        }
                        // Inside the lock, so the group cannot be removed between the check above
                        // and this lookup.
                        m_groupedDevices[groupGuid].AddDevice(device);
                    }
                }
            }
            catch (System.Exception)
            {
                // A composite that no group took is no longer tracked anywhere: it is released.
                device.Dispose();
            }
        }

        /// <summary>
        /// Refiles a device that a group released, with its current GroupId choosing the target
        /// group, then drops the groups the move left empty.
        /// </summary>
        private void Event_DeviceGroup_DeviceMovedGroup(object sender, DeviceMovedGroupEventArgs e)
        {
            AddCompositeDeviceToGroup(e.Device);
            RemoveEmptyGroups();
        }

        /// <summary>
        /// A pending composite that matches is disposed and removed, and the method returns early.
        /// Otherwise the first group that finds and removes the device has it disposed, and empty
        /// groups are dropped in either case.
        /// </summary>
        private void RemoveCompositeDevice(string linkName)
        {
            bool deviceRemoved = false;
            lock (this.m_connectingDevices)
            {
                foreach (var connectingDevice in this.m_connectingDevices.ToArray())
                {
                    if (connectingDevice.IsMe(linkName))
                    {
                        connectingDevice.Dispose();
                        this.m_connectingDevices.Remove(connectingDevice);
                        deviceRemoved = true;
                        break;
                    }
                }
            }

            if (deviceRemoved)
            {
                return;
            }

            lock (this.m_groupedDevices)
            {
                CompositeDevice candidateDevice;
                foreach (KeyValuePair<Guid, DeviceGroupControl> deviceGroup in this.m_groupedDevices)
                {
                    candidateDevice = deviceGroup.Value.FindDevice(linkName);
                    if (candidateDevice != null)
                    {
                        if (deviceGroup.Value.RemoveDevice(candidateDevice))
                        {
                            candidateDevice.Dispose();
                            break;
                        }
                    }
                }
                RemoveEmptyGroups();
            }
        }

        /// <summary>
        /// Keys are collected first because removing from a Dictionary while enumerating it throws
        /// InvalidOperationException. Each empty group is closed and unsubscribed before removal,
        /// and re-entering the lock from RemoveCompositeDevice is allowed.
        /// </summary>
        private void RemoveEmptyGroups()
        {
            lock (this.m_groupedDevices)
            {
                List<Guid> groupToRemove = new List<Guid>();

                foreach (var deviceGroup in this.m_groupedDevices)
                {
                    if (deviceGroup.Value.IsEmpty)
                    {
                        groupToRemove.Add(deviceGroup.Key);
                    }
                }

                foreach (var groupId in groupToRemove)
                {
                    this.m_groupedDevices[groupId].Close();
                    this.m_groupedDevices[groupId].DeviceMovedGroup -= this.Event_DeviceGroup_DeviceMovedGroup;
                    this.m_groupedDevices.Remove(groupId);
                }
            }
        }

        private uint GenerateDeviceId(ushort vid, ushort pid)
        {
            // Packs both 16-bit ids into one key: VID 0x1234 with PID 0x5678 gives 0x12345678.
            return ((uint)vid << 16) | pid;
        }

        #endregion

        private void Debug(string message)
        {
        }

        private void Event_GroupedDeviceList_OnDeviceAdded(object sender, DeviceChangeEventArgs e)
        {
            // A fresh GroupedDevice is created for each event; a duplicate of an interface already
            // in a group is disposed in AddDevice.
            this.AddDevice(new GroupedDevice(e.Device.LinkName));
        }

        private void Event_GroupedDeviceList_OnDeviceRemoved(object sender, DeviceChangeEventArgs e)
        {
            // Uses the same link-name removal as RemoveDevice(TorontoDevice).
            this.RemoveCompositeDevice(e.Device.LinkName);
        }
    }
}
