/*
 * Keeps one group of composite devices in step. It tracks the group's members by Id, mirrors one
 * profile across all of them, and shares LED colour, brightness and mode between them. Each added
 * device is subscribed for HID data and sent Set commands carrying the 0xFF test value. When a
 * device reports a Set with that value, only that device is answered, with the stored value or a
 * Get; a reported Set with any other value is stored and sent as a Command to every member. A
 * group-update report removes the device and raises DeviceMovedGroup so the subscriber can refile
 * it. A two-second one-shot timer, restarted by each AddDevice, applies registry startup profiles
 * to complete devices that have none.
 */
using Zalvazo.Devices;
using Zalvazo.Profiler.Plugins.GroupedDevices;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace Zalvazo.Profiler.Plugins
{
    class DeviceGroupControl : ProfilerUi , IDisposable
    {
        /// <summary>
        /// Members are keyed by CompositeDevice.Id, and this same dictionary object is the lock for
        /// every access to the members across the UI and HID threads.
        /// </summary>
        private Dictionary<string, CompositeDevice> m_groupedDevices = new Dictionary<string, CompositeDevice>();

        /// <summary>
        /// Sentinel byte: a reported value equal to it is treated as a request for the stored
        /// value, not as a new value. So 0xFF can never be stored as a brightness or mode, and an
        /// RGB of (255,255,255) can never be stored as a colour, while (255,255,0) can.
        /// </summary>
        private const byte TestValue = 0xFF;
        private readonly Byte[] TestValueArray = { TestValue, TestValue, TestValue };

        /// <summary>
        /// Last shared colour, brightness and mode; each means something only while its matching
        /// flag below is true, and those flags are only ever set to true, never cleared.
        /// </summary>
        private byte[] m_ledRgb;
        private byte m_ledBrightness;
        private byte m_mode;

        private bool m_ledRgbSet = false;
        private bool m_ledBrightnessSet = false;
        private bool m_modeSet = false;

        /// <summary>
        /// Empty means no profile; SetProfile writes it, ClearProfile resets it, and
        /// IsProfileActive can change it through either of them.
        /// </summary>
        private string m_currentProfile = string.Empty;
        private string m_userInterface;

        /// <summary>
        /// A WinForms timer, so Tick runs on the message-pumping thread; it is used one-shot,
        /// stopped in its handler and restarted by AddDevice.
        /// </summary>
        private System.Windows.Forms.Timer m_defaultProfileTimer = new System.Windows.Forms.Timer();

        public DeviceGroupControl(string deviceName, string profileDirectory, Icon unprofiledIcon, Icon profiledIcon, string userInterface, Guid groupId)
            : base(deviceName, profileDirectory, unprofiledIcon, profiledIcon, userInterface)
        {
            this.DisplayName = deviceName;
            this.m_userInterface = userInterface;
            this.GroupId = groupId;

            // Because each AddDevice stops and restarts the timer, the tick comes 2000 ms after
            // the last device joined: three devices added 500 ms apart give one tick 2 s after the
            // third.
            m_defaultProfileTimer.Interval = 2000;
            m_defaultProfileTimer.Tick += Event_DefaultProfileTimer_Tick;
        }

        /// <summary>
        /// Raised from the HID handler for a device that reported a group update, after that device
        /// has been taken out of this group.
        /// </summary>
        public event EventHandler<DeviceMovedGroupEventArgs> DeviceMovedGroup;

        #region Public Properties

        /// <summary>
        /// True after Close or once every member has been removed or moved away; the profiler drops
        /// groups for which this holds.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                return this.m_groupedDevices.Count == 0;
            }
        }

        public Guid GroupId { get; private set; }

        #endregion

        #region IDisposable Implementation

        private bool IsDisposed { get; set; }

        /// <summary>
        /// Releases only the default-profile timer; member devices are disposed by Close.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Each member's clear is tried on its own and any exception is swallowed, so one failing
        /// device does not stop the rest; the cached profile is reset even if every clear failed.
        /// </summary>
        public override void ClearProfile()
        {
            lock (this.m_groupedDevices)
            {
                foreach (CompositeDevice device in this.m_groupedDevices.Values)
                {
                    try
                    {
                        device.ProgrammableInterface.ClearProfile();
                    }
                    catch { }
                }
            }
            this.m_currentProfile = string.Empty;
        }

        /// <summary>
        /// After the base close, every member is disposed and the dictionary emptied, so IsEmpty
        /// becomes true and those device objects must not be used again.
        /// </summary>
        public override void Close()
        {
            base.Close();
            lock (this.m_groupedDevices)
            {
                foreach (CompositeDevice device in this.m_groupedDevices.Values)
                {
                    device.Dispose();
                }
                this.m_groupedDevices.Clear();
            }
        }

        public override string CurrentProfile()
        {
            return this.m_currentProfile;
        }

        /// <summary>
        /// Reconciles the cached profile with the members. The first member not marked failed whose
        /// profile is non-empty and differs, ignoring case, is pushed to the whole group. Example:
        /// cached "A" with members reporting "" and "b" gives SetProfile("b") and a result of true.
        /// If no eligible member has a profile while one is cached, ClearProfile runs. C# locks are
        /// re-entrant, so these nested calls do not block on the held lock.
        /// </summary>
        public override bool IsProfileActive()
        {
            bool bHasProfile = false;
            string profile = string.Empty;

            lock (this.m_groupedDevices)
            {
                foreach (CompositeDevice device in this.m_groupedDevices.Values)
                {
                    // Members whose last SetProfile failed are skipped, so a stale profile on them
                    // cannot override the group's.
                    if (!device.LastProfileAttemptFailed)
                    {
                        profile = device.ProgrammableInterface.Profile;

                        if (!string.IsNullOrEmpty(profile))
                        {
                            bHasProfile = true;
                        }

                        if (!string.IsNullOrEmpty(profile) && string.Compare(this.m_currentProfile, profile, true, CultureInfo.InvariantCulture) != 0)
                        {
                            SetProfile(profile);
                            // SetProfile has already applied this profile to every member, so
                            // later members need no check.
                            break;
                        }
                    }
                }

                if (!bHasProfile && !string.IsNullOrEmpty(this.m_currentProfile))
                {
                    ClearProfile();
                }
            }

            return !string.IsNullOrEmpty(this.m_currentProfile);
        }

        /// <summary>
        /// Applies the profile to every member. A first attempt catches any exception; if it
        /// failed, up to three more attempts follow, 50 ms apart. The per-device failure flag
        /// records the outcome for IsProfileActive. The cached profile is updated even when some
        /// members failed.
        /// </summary>
        public override void SetProfile(string profile)
        {
            lock (this.m_groupedDevices)
            {
                foreach (CompositeDevice device in this.m_groupedDevices.Values)
                {
                    device.LastProfileAttemptFailed = false;
                    try
                    {
                        device.ProgrammableInterface.Profile = profile;
                    }
                    catch
                    {
                        device.LastProfileAttemptFailed = true;
                    }
                    
                    if (device.LastProfileAttemptFailed)
                    {
                        // The loop ends at the first success; only DeviceException is caught
                        // here, so any other exception leaves the lock and the method.
                        for (int i = 3; i > 0; i--)
                        {
                            try
                            {
                                device.ProgrammableInterface.Profile = profile;
                                device.LastProfileAttemptFailed = false;
                                break;
                            }
                            catch (Exceptions.DeviceException)
                            {
                                Thread.Sleep(50);
                            }
                        }
                    }
                }
                this.m_currentProfile = profile;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Registers a member and probes it with test-value Set commands for colour, brightness and
        /// mode. Dictionary.Add throws ArgumentException for an Id already in the group, before the
        /// HID handler is attached. The probe is sent outside the lock.
        /// </summary>
        public void AddDevice(CompositeDevice device)
        {
            m_defaultProfileTimer.Stop();
            lock (this.m_groupedDevices)
            {
                this.m_groupedDevices.Add(device.Id, device);
                device.HidDataReceived += new EventHandler<HidDataEventArgs>(Event_HidDataReceived);
            }

            ProbeDeviceForInformation(device.GroupInterface);
            m_defaultProfileTimer.Start();
        }

        /// <summary>
        /// Detaches the HID handler from the stored instance and removes it, returning false for
        /// null or an unknown Id. The device is not disposed here; the caller keeps ownership of
        /// it.
        /// </summary>
        public bool RemoveDevice(CompositeDevice device)
        {
            bool wasSuccessful = false;

            if (device == null)
            {
                return wasSuccessful;
            }
            lock (this.m_groupedDevices)
            {
                if (this.m_groupedDevices.ContainsKey(device.Id))
                {
                    this.m_groupedDevices[device.Id].HidDataReceived -= Event_HidDataReceived;
                    this.m_groupedDevices.Remove(device.Id);
                    wasSuccessful = true;
                }
            }

            return wasSuccessful;
        }

        /// <summary>
        /// Returns the first member whose IsMe accepts the link name, or null, iterating a snapshot
        /// array of the values.
        /// </summary>
        public CompositeDevice FindDevice(string linkName)
        {
            CompositeDevice device = null;
            lock (this.m_groupedDevices)
            {
                foreach (CompositeDevice thisDevice in this.m_groupedDevices.Values.ToArray())
                {
                    if (thisDevice.IsMe(linkName))
                    {
                        device = thisDevice;
                        break;
                    }
                }
            }
            return device;
        }

        #region Protected Methods Overridden

        /// <summary>
        /// The Guid is appended in its default hyphenated 36-character form directly after -g.
        /// </summary>
        protected override void StartUiProcess()
        {
            Process.Start(this.m_userInterface, " -g" + this.GroupId);
        }

        #endregion

        /// <summary>
        /// A second call returns at once; only the disposing path is used, and it unhooks and
        /// disposes the timer.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (IsDisposed)
            {
                return;
            }

            if (disposing)
            {
                m_defaultProfileTimer.Tick -= Event_DefaultProfileTimer_Tick;
                m_defaultProfileTimer.Dispose();
            }

            IsDisposed = true;
        }

        /// <summary>
        /// Each Set carries the test value; reports of a Set with that value are answered by the
        /// ProcessBroadcast methods below.
        /// </summary>
        private void ProbeDeviceForInformation(GroupedDevice device)
        {
            device.SendGroupCommand(GroupedDevice.Instruction.Set, GroupedDevice.Command.Rgb, TestValueArray);
            device.SendGroupCommand(GroupedDevice.Instruction.Set, GroupedDevice.Command.LedBrightness, new byte[] { TestValue });
            device.SendGroupCommand(GroupedDevice.Instruction.Set, GroupedDevice.Command.Mode, new byte[] { TestValue });
        }

        /// <summary>
        /// Compares only the first three bytes; both arrays must hold at least three, and any later
        /// bytes are ignored.
        /// </summary>
        private bool CompareRgbArray(byte[] leftSide, byte[] rightSide)
        {
            if (leftSide[0] == rightSide[0] && leftSide[1] == rightSide[1] && leftSide[2] == rightSide[2])
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// A test-value colour is answered to the reporting device alone: a Command with the stored
        /// colour if one is known, otherwise a Get. Any other colour becomes the shared value and
        /// is sent as a Command to every member, the reporting one included. Example: (10,20,30) is
        /// stored and broadcast, while (255,255,255) triggers the reply.
        /// </summary>
        private void ProcessBroadcastColour(CompositeDevice device, byte[] rgb)
        {
            if (CompareRgbArray(rgb, TestValueArray))
            {
                if (device != null)
                {
                    if (m_ledRgbSet)
                    {
                        int result = device.GroupInterface.SendGroupCommand(GroupedDevice.Instruction.Command, GroupedDevice.Command.Rgb, m_ledRgb);

                        // A non-zero return from SendGroupCommand is treated as an error code.
                        if (result != 0)
                        {
                            PR("ProcessBroadcastColour: Failed to SendGroupCommand SetValue. Error code: " + result);
                        }
                    }
                    else
                    {
                        int result = device.GroupInterface.SendGroupCommand(GroupedDevice.Instruction.Get, GroupedDevice.Command.Rgb);

                        if (result != 0)
                        {
                            PR("ProcessBroadcastColour: Failed to SendGroupCommand GetValue. Error code: " + result);
                        }
                    }
                }
                else
                {
                    PR("ProcessBroadcastColour: GroupedDevice == null. Cannot send set value.");
                }
            }
            else
            {
                m_ledRgb = rgb;
                m_ledRgbSet = true;
                SendValueToGroup(GroupedDevice.Instruction.Command, GroupedDevice.Command.Rgb, m_ledRgb);
            }
        }

        /// <summary>
        /// Same decision as for colour, on the single mode byte: 0xFF asks for the stored mode, and
        /// any other value is stored and broadcast.
        /// </summary>
        private void ProcessBroadcastMode(CompositeDevice device, byte mode)
        {
            if (mode == TestValue)
            {
                if (device != null)
                {
                    if (m_modeSet)
                    {
                        int result = device.GroupInterface.SendGroupCommand(GroupedDevice.Instruction.Command, GroupedDevice.Command.Mode, new byte[] { this.m_mode });

                        if (result != 0)
                        {
                            PR("ProcessBroadcastMode: Failed to SendGroupCommand SetValue. Error code: " + result);
                        }
                    }
                    else
                    {
                        int result = device.GroupInterface.SendGroupCommand(GroupedDevice.Instruction.Get, GroupedDevice.Command.Mode);

                        if (result != 0)
                        {
                            PR("ProcessBroadcastMode: Failed to SendGroupCommand GetValue. Error code: " + result);
                        }
                    }
                }
                else
                {
                    PR("ProcessBroadcastMode: GroupedDevice == null. Cannot send set value.");
                }
            }
            else
            {
                m_mode = mode;
                m_modeSet = true;
                SendValueToGroup(GroupedDevice.Instruction.Command, GroupedDevice.Command.Mode, new byte[] { this.m_mode });
            }
        }

        /// <summary>
        /// Same pattern for brightness: 0xFF is answered to the reporting device, and any other
        /// byte is stored and sent to every member.
        /// </summary>
        private void ProcessBroadcastLedBrightness(CompositeDevice device, byte brightness)
        {
            if (brightness == TestValue)
            {
                if (device != null)
                {
                    if (m_ledBrightnessSet)
                    {
                        int result = device.GroupInterface.SendGroupCommand(GroupedDevice.Instruction.Command, GroupedDevice.Command.LedBrightness, new byte[] { this.m_ledBrightness });

                        if (result != 0)
                        {
                            PR("ProcessBroadcastLedBrightness: Failed to SendGroupCommand. Error code: " + result);
                        }
                    }
                    else
                    {
                        int result = device.GroupInterface.SendGroupCommand(GroupedDevice.Instruction.Get, GroupedDevice.Command.LedBrightness);

                        if (result != 0)
                        {
                            PR("ProcessBroadcastMode: Failed to SendGroupCommand GetValue. Error code: " + result);
                        }
                    }
                }
                else
                {
                    PR("ProcessBroadcastLedBrightness: GroupedDevice == null. Cannot send set value.");
                }
            }
            else
            {
                m_ledBrightness = brightness;
                m_ledBrightnessSet = true;
                SendValueToGroup(GroupedDevice.Instruction.Command, GroupedDevice.Command.LedBrightness, new byte[] { this.m_ledBrightness });
            }
        }

        /// <summary>
        /// The return code of each send is ignored, so one failing member does not stop the others
        /// from getting the value.
        /// </summary>
        private void SendValueToGroup(GroupedDevice.Instruction instruction, GroupedDevice.Command command, byte[] data)
        {
            lock (this.m_groupedDevices)
            {
                foreach (var device in this.m_groupedDevices.Values)
                {
                    device.GroupInterface.SendGroupCommand(instruction, command, data);
                }
            }
        }

        private void PR(string message)
        {
        }

        /// <summary>
        /// Reads a report laid out as byte 1 data type, byte 2 instruction, byte 3 command and
        /// bytes 4 to 6 payload; byte 0 is not read. The array must hold at least 5 bytes for mode
        /// and brightness and 7 for colour. Unknown instructions and commands are ignored.
        /// </summary>
        private void ProcessGroupCommands(CompositeDevice device, byte[] data)
        {
            if (data == null)
            {
                return;
            }

            if (device == null)
            {
                return;
            }

            // Only process instructions that are commands
            if (data[1] != (byte)HidDataTypes.Command)
            {
                return;
            }

            byte instruction = data[2];
            byte command = data[3];

            // A Set report always reaches the matching ProcessBroadcast method, which decides
            // between answering a probe and adopting a new value.
            if (instruction == (byte)GroupedDevice.Instruction.Set)
            {
                switch (command)
                {
                    case (byte)GroupedDevice.Command.Mode:
                        //Receiving Set Mode
                        ProcessBroadcastMode(device, data[4]);
                        break;

                    case (byte)GroupedDevice.Command.LedBrightness:
                        //Receiving Set LedBrightness
                        ProcessBroadcastLedBrightness(device, data[4]);
                        break;

                    case (byte)GroupedDevice.Command.Rgb:
                        //Receiving Set Rgb
                        ProcessBroadcastColour(device, new byte[3] { data[4], data[5], data[6] });
                        break;

                    default:
                        break;
                }
            }
            else if (instruction == (byte)GroupedDevice.Instruction.Get)
            {
                // A Get report is acted on only while the group has no stored value for that
                // command, so the reporting device's value can seed it; once a value is stored,
                // Get reports are ignored here.
                switch (command)
                {
                    case (byte)GroupedDevice.Command.Mode:
                        //Receiving Get Mode. Return response.
                        if (this.m_modeSet == false)
                        {
                            ProcessBroadcastMode(device, data[4]);
                        }
                        break;

                    case (byte)GroupedDevice.Command.LedBrightness:
                        //Receiving Get LedBrightness. Return response.
                        if (this.m_ledBrightnessSet == false)
                        {
                            ProcessBroadcastLedBrightness(device, data[4]);
                        }
                        break;

                    case (byte)GroupedDevice.Command.Rgb:
                        //Receiving Get Rgb. Return response.
                        if (this.m_ledRgbSet == false)
                        {
                            ProcessBroadcastColour(device, new byte[3] { data[4], data[5], data[6] });
                        }
                        break;

                    default:
                        break;
                }
            }

        }

        /// <summary>
        /// Handles a DeviceGroupUpdate report: the device leaves this group and DeviceMovedGroup
        /// hands it to the subscriber, which refiles it by its group interface's GroupId. The event
        /// fires even when RemoveDevice found nothing to remove.
        /// </summary>
        private void ProcessDeviceGroupUpdate(CompositeDevice device, byte[] data)
        {
            if (data == null)
            {
                return;
            }

            if (device == null)
            {
                return;
            }

            // Only process responses that are device group updates
            if (data[1] != (byte)HidDataTypes.DeviceGroupUpdate)
            {
                return;
            }

            // Removal comes before the event, so the device is out of this dictionary before
            // another group can take it.
            RemoveDevice(device);

            if (this.DeviceMovedGroup != null)
            {
                this.DeviceMovedGroup(this, new DeviceMovedGroupEventArgs(device));
            }
        }

        /// <summary>
        /// Dispatches each HID report from a member on byte 1 to the group-update or command
        /// handler; other types are ignored, and both handlers return at once for a null device.
        /// </summary>
        private void Event_HidDataReceived(object sender, HidDataEventArgs e)
        {
            CompositeDevice device = sender as CompositeDevice;

            if (device == null)
            {
                PR("Event_HidDataReceived: CompositeDevice is null. Not processing the data.");
            }
            var dataType = (HidDataTypes)e.Data[1];
            switch (dataType)
            {
                case HidDataTypes.DeviceGroupUpdate:
                    ProcessDeviceGroupUpdate(device, e.Data);
                    break;

                case HidDataTypes.Command:
                    ProcessGroupCommands(device, e.Data);
                    break;

                default:
                    break;
            }
        }
        #endregion

        /// <summary>
        /// Timer used to detect when to kick in the default profile.
        /// </summary>
        private void Event_DefaultProfileTimer_Tick(object sender, EventArgs e)
        {
            // Stopping first makes the handler run once for each burst of AddDevice calls.
            m_defaultProfileTimer.Stop();
            // The same variable is passed by ref for every device, so whatever GetStartupProfile
            // leaves in it is carried into the next device's call.
            string profile = string.Empty;
            // Runs on the UI thread; the lock keeps a group update on the HID thread from
            // changing the dictionary during the loop.
            lock (this.m_groupedDevices)
            {
                foreach (CompositeDevice device in m_groupedDevices.Values)
                {
                    // Only complete composites are considered, and a registry startup profile is
                    // applied only to a device that has no profile now, clearing it first.
                    if (device.IsComplete)
                    {
                        if (Registry.GetStartupProfile(device.ProgrammableInterface.Alias, ref profile))
                        {
                            try
                            {
                                if (string.IsNullOrEmpty(device.ProgrammableInterface.Profile) && !string.IsNullOrEmpty(profile))
                                {
                                    device.ProgrammableInterface.ClearProfile();
                                    device.ProgrammableInterface.Profile = profile;
                                }
                            }
                            catch (Exceptions.DeviceException)
                            {
                                // A DeviceException from one device moves the loop on to the next
                                // device.
                                continue;
                            }
                        }
                    }
                }
            }
        }


    }
}
