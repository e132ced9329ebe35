using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Xml;
using BraveRia.Schema.SD;
using Zalvazo.Devices;
using Zalvazo.Devices.Sensors;
using ProfileDevice = Zalvazo.Devices.ProfileDevice;

namespace Zalvazo.RATPro
{
    /// <summary>
    /// The device interface of the mouse: its profile slots (name, Id and settings per slot), the
    /// selected slot and the save command, all over ProfileDevice feature reports. One Guid at a
    /// time may own the device through LockProfileDevice.
    /// </summary>
    /// <remarks>
    /// A profile file is XML: &lt;Profile Name="..." Id="{guid}"&gt; holding the sensor settings
    /// in the form the profile-setting panels write them (PollRate, DpiValues, AngleSnap,
    /// PowerConsumption, SensorDamping). An upload into a slot is the slot report, one report per
    /// setting (the panels' own layouts), the name and Id reports, then the save command.
    /// </remarks>
    public class RatProInterface : IDisposable
    {
        #region Report ids
        /// <summary>Command report; {1, 1} is the save command (ProfiledDeviceHardwareService).</summary>
        public const byte REPORT_COMMAND = 1;
        public const byte COMMAND_SAVE = 1;
        /// <summary>The setting reports of the panels' SetFeaturePackets.</summary>
        public const byte REPORT_POWER = 0x10;
        public const byte REPORT_DPI = 18;
        public const byte REPORT_POLL_RATE = 22;
        public const byte REPORT_ANGLE_SNAP = 23;

        // No file gives the ids below: they are this project's choice.
        /// <summary>[id, level]; the SensorDamping panel takes its id from its host.</summary>
        public const byte REPORT_SENSOR_DAMPING = 0x11;
        /// <summary>{1, 2, slot, sensor}: the slot goes back to the sensor's defaults.</summary>
        public const byte COMMAND_CLEAR_PROFILE = 2;
        /// <summary>[id, slot]: read or set the selected slot.</summary>
        public const byte REPORT_SELECTED_PROFILE = 0x30;
        /// <summary>[id, slot]: the slot that the following setting, name and Id reports address.</summary>
        public const byte REPORT_PROFILE_SLOT = 0x31;
        /// <summary>[id, PROFILE_NAME_LENGTH UTF-16LE characters, zero padded].</summary>
        public const byte REPORT_PROFILE_NAME = 0x32;
        /// <summary>[id, 16 bytes of Guid.ToByteArray()]; Guid.Empty marks a default slot.</summary>
        public const byte REPORT_PROFILE_ID = 0x33;
        public const int PROFILE_NAME_LENGTH = 24;
        #endregion

        /// <summary>
        /// How long LockProfileDevice waits for another owner to unlock.
        /// </summary>
        public const int LOCK_TIMEOUT = 2000;

        /// <summary>
        /// The sensors whose settings the interface knows.
        /// </summary>
        public enum SupportedSensors : byte
        {
            None,
            ADNS9800,
            PLN2037,
            PMW3310,
            PMW3330,
            PMW3360
        }

        // The lock is the device's: its owner is kept by link name, shared by every instance of
        // the process.
        private static readonly object s_lockSync = new object();
        private static readonly Dictionary<string, Guid> s_lockOwners = new Dictionary<string, Guid>(StringComparer.OrdinalIgnoreCase);
        private ProfileDevice m_profileDevice;
        private byte m_selectedProfile;
        private string m_settingsFile;
        private List<byte[]> m_settingPackets = new List<byte[]>();

        public event EventHandler SelectedProfileChanged;
        public event EventHandler ProfileDeviceUpdated;

        public RatProInterface()
        {
            ProfileSlotCount = 3;
        }

        #region Properties
        /// <summary>
        /// The device the instance members talk to; setting it raises ProfileDeviceUpdated.
        /// </summary>
        public ProfileDevice ProfileDevice
        {
            get { return m_profileDevice; }
            set
            {
                m_profileDevice = value;
                EventHandler handler = ProfileDeviceUpdated;
                if (handler != null)
                {
                    handler(this, EventArgs.Empty);
                }
            }
        }

        public SupportedSensors Sensor { get; set; }

        public byte ProfileSlotCount { get; protected set; }

        /// <summary>
        /// The device's selected slot (the last one known while there is no device); setting it
        /// selects the slot on the device and raises SelectedProfileChanged.
        /// </summary>
        public byte SelectedProfile
        {
            get
            {
                byte slot;
                if (ProfileDevice != null && GetSelectedProfile(ProfileDevice, out slot))
                {
                    m_selectedProfile = slot;
                }
                return m_selectedProfile;
            }
            set
            {
                if (ProfileDevice != null)
                {
                    SetSelectedProfile(ProfileDevice, value);
                }
                m_selectedProfile = value;
                EventHandler handler = SelectedProfileChanged;
                if (handler != null)
                {
                    handler(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// The owner of the device's lock; Guid.Empty while it is free.
        /// </summary>
        private Guid LockOwner
        {
            get { Guid owner; s_lockOwners.TryGetValue(LockName, out owner); return owner; }
            set { s_lockOwners[LockName] = value; }
        }

        private string LockName
        {
            get { return ProfileDevice == null ? string.Empty : ProfileDevice.LinkName; }
        }
        #endregion

        #region Static device commands
        /// <summary>
        /// Writes one feature report; 0 means it was written.
        /// </summary>
        public static int SendDataToDevice(ProfileDevice device, byte[] data)
        {
            return device.SetFeature(data);
        }

        /// <summary>
        /// Makes the device keep the settings written so far.
        /// </summary>
        public static int SendSaveToDevice(ProfileDevice device)
        {
            return SendDataToDevice(device, new byte[] { REPORT_COMMAND, COMMAND_SAVE });
        }

        public static int SetSelectedProfile(ProfileDevice device, byte slot)
        {
            return SendDataToDevice(device, new byte[] { REPORT_SELECTED_PROFILE, slot });
        }

        /// <summary>
        /// False (and slot 0) when the device gives no answer.
        /// </summary>
        public static bool GetSelectedProfile(ProfileDevice device, out byte slot)
        {
            byte[] data = device.GetFeature(REPORT_SELECTED_PROFILE);
            slot = data == null ? (byte)0 : data[1];
            return data != null;
        }

        /// <summary>
        /// The label of a slot, e.g. "Profile 1" for slot 0.
        /// </summary>
        public static string ProfileSlotText(byte slot)
        {
            return "Profile " + (slot + 1);
        }
        #endregion

        #region Lock
        /// <summary>
        /// Takes the device for owner, waiting up to LOCK_TIMEOUT while another owner has it.
        /// The owner that holds the lock gets it again at once.
        /// </summary>
        public bool LockProfileDevice(Guid owner)
        {
            lock (s_lockSync)
            {
                DateTime end = DateTime.UtcNow.AddMilliseconds(LOCK_TIMEOUT);
                while (LockOwner != Guid.Empty && LockOwner != owner)
                {
                    int remaining = (int)(end - DateTime.UtcNow).TotalMilliseconds;
                    if (remaining <= 0)
                    {
                        return false;
                    }
                    Monitor.Wait(s_lockSync, remaining);
                }
                LockOwner = owner;
                return true;
            }
        }

        /// <summary>
        /// Releases the lock if owner holds it.
        /// </summary>
        public void UnlockProfileDevice(Guid owner)
        {
            lock (s_lockSync)
            {
                if (LockOwner == owner)
                {
                    LockOwner = Guid.Empty;
                    Monitor.PulseAll(s_lockSync);
                }
            }
        }
        #endregion

        #region Slots
        /// <summary>
        /// The name stored in a slot, empty when the device gives none.
        /// </summary>
        public string GetProfileName(byte slot)
        {
            byte[] data = ReadSlotReport(slot, REPORT_PROFILE_NAME);
            if (data == null)
            {
                return string.Empty;
            }
            string name = Encoding.Unicode.GetString(data, 1, Math.Min(data.Length - 1, PROFILE_NAME_LENGTH * 2));
            int end = name.IndexOf('\0');
            return end < 0 ? name : name.Substring(0, end);
        }

        /// <summary>
        /// The profile Id stored in a slot; Guid.Empty for a default or empty slot.
        /// </summary>
        public Guid GetProfileId(byte slot)
        {
            byte[] data = ReadSlotReport(slot, REPORT_PROFILE_ID);
            if (data == null)
            {
                return Guid.Empty;
            }
            byte[] id = new byte[16];
            Array.Copy(data, 1, id, 0, 16);
            return new Guid(id);
        }

        /// <summary>
        /// Uploads the profile file last given to LoadSettings into a slot, read again so that
        /// what was saved to it is sent.
        /// </summary>
        public void SendProfileToDevice(byte slot)
        {
            if (m_settingsFile == null)
            {
                throw new InvalidOperationException("No profile is loaded.");
            }
            LoadSettings(m_settingsFile);
            Profile profile;
            SendPackets(GetProfilePackets(ProfileDevice, m_settingsFile, slot, out profile));
        }

        public void ClearProfile(byte slot)
        {
            SendPackets(GetClearProfilePackets(Sensor, slot));
        }
        #endregion

        #region Profile files and packets
        /// <summary>
        /// Reads the settings of Sensor from a profile file; settings the file lacks are not sent
        /// by a later upload.
        /// </summary>
        public void LoadSettings(string filename)
        {
            XmlElement root = OpenProfile(filename);
            List<byte[]> packets = new List<byte[]>();

            PollRate pollRate = new PollRate();
            if (pollRate.Deserialize(Helpers.Xml.FindNode(root, pollRate.XmlTag())))
            {
                packets.Add(Packet(REPORT_POLL_RATE, PollRate.SIZE, pollRate.Serialize));
            }
            DpiValues dpiValues = new DpiValues();
            if (dpiValues.Deserialize(Helpers.Xml.FindNode(root, dpiValues.XmlTag())))
            {
                packets.Add(Packet(REPORT_DPI, dpiValues.Size, dpiValues.Serialize));
            }
            if (Sensor == SupportedSensors.PLN2037)
            {
                PowerConsumption power = new PowerConsumption();
                if (power.Deserialize(Helpers.Xml.FindNode(root, power.XmlTag())))
                {
                    packets.Add(Packet(REPORT_POWER, PowerConsumption.SIZE, power.Serialize));
                }
                Devices.Sensors.PLN2037.SensorDamping damping = new Devices.Sensors.PLN2037.SensorDamping();
                if (damping.Deserialize(Helpers.Xml.FindNode(root, damping.XmlTag())))
                {
                    packets.Add(Packet(REPORT_SENSOR_DAMPING, Devices.Sensors.PLN2037.SensorDamping.SIZE, damping.Serialize));
                }
            }
            else if (Sensor != SupportedSensors.None)
            {
                AngleSnap angleSnap = new AngleSnap();
                if (angleSnap.Deserialize(Helpers.Xml.FindNode(root, angleSnap.XmlTag())))
                {
                    packets.Add(Packet(REPORT_ANGLE_SNAP, AngleSnap.SIZE, angleSnap.Serialize));
                }
            }

            m_settingPackets = packets;
            m_settingsFile = filename;
        }

        /// <summary>
        /// The packets that upload the loaded settings with the file's name and Id into a slot.
        /// </summary>
        public List<byte[]> GetProfilePackets(ProfileDevice device, string filename, byte slot, out Profile profile)
        {
            XmlElement root = OpenProfile(filename);
            profile = new Profile();
            profile.Name = root.GetAttribute("Name");
            profile.Id = new Guid(root.GetAttribute("Id"));

            List<byte[]> packets = new List<byte[]>();
            packets.Add(new byte[] { REPORT_PROFILE_SLOT, slot });
            packets.AddRange(m_settingPackets);
            packets.Add(NamePacket(profile.Name));
            packets.Add(IdPacket(profile.Id));
            packets.Add(new byte[] { REPORT_COMMAND, COMMAND_SAVE });
            return packets;
        }

        /// <summary>
        /// The packets that put a slot back to the sensor's defaults, with no name and an empty Id.
        /// </summary>
        public List<byte[]> GetClearProfilePackets(SupportedSensors sensor, byte slot)
        {
            List<byte[]> packets = new List<byte[]>();
            packets.Add(new byte[] { REPORT_COMMAND, COMMAND_CLEAR_PROFILE, slot, (byte)sensor });
            packets.Add(new byte[] { REPORT_PROFILE_SLOT, slot });
            packets.Add(NamePacket(string.Empty));
            packets.Add(IdPacket(Guid.Empty));
            packets.Add(new byte[] { REPORT_COMMAND, COMMAND_SAVE });
            return packets;
        }
        #endregion

        public void Dispose()
        {
            ProfileDevice = null;
        }

        #region Private
        private delegate void SerializeTo(ref byte[] data, int index);

        private static byte[] Packet(byte reportId, int size, SerializeTo serialize)
        {
            byte[] data = new byte[size + 1];
            data[0] = reportId;
            serialize(ref data, 1);
            return data;
        }

        private static byte[] NamePacket(string name)
        {
            byte[] data = new byte[PROFILE_NAME_LENGTH * 2 + 1];
            data[0] = REPORT_PROFILE_NAME;
            if (name.Length > PROFILE_NAME_LENGTH)
            {
                name = name.Substring(0, PROFILE_NAME_LENGTH);
            }
            Encoding.Unicode.GetBytes(name, 0, name.Length, data, 1);
            return data;
        }

        private static byte[] IdPacket(Guid id)
        {
            byte[] data = new byte[17];
            data[0] = REPORT_PROFILE_ID;
            id.ToByteArray().CopyTo(data, 1);
            return data;
        }

        private static XmlElement OpenProfile(string filename)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(filename);
            return doc.DocumentElement;
        }

        private byte[] ReadSlotReport(byte slot, byte reportId)
        {
            SendDataToDevice(ProfileDevice, new byte[] { REPORT_PROFILE_SLOT, slot });
            return ProfileDevice.GetFeature(reportId);
        }

        private void SendPackets(List<byte[]> packets)
        {
            foreach (byte[] packet in packets)
            {
                SendDataToDevice(ProfileDevice, packet);
            }
        }
        #endregion
    }
}
