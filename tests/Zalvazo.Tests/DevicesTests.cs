using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using Xunit;
using Zalvazo.Devices;
using Zalvazo.Devices.FirmwareUpdate._505F;
using Zalvazo.Exceptions;

namespace Zalvazo.Tests
{
    /// <summary>
    /// Device classes with the hardware replaced by overrides of the OS-facing members only.
    /// </summary>
    public class DevicesTests
    {
        private const string FppLink = @"\\?\hid#vid_0738&pid_8250&mi_01&col01#8&2b1c3a&0&0000#{4d1e55b2-f16f-11cf-88cb-001111000030}";

        /// <summary>Feature reports go to a list instead of hid.dll.</summary>
        private class FakeGroupedDevice : GroupedDevice
        {
            public readonly List<byte[]> Sent = new List<byte[]>();

            public FakeGroupedDevice() : base(FppLink) { }

            public override HidCapabilities Capabilities
            {
                get { return new HidCapabilities { FeatureReportByteLength = 20 }; }
            }

            public override int SetFeature(byte[] data)
            {
                Sent.Add((byte[])data.Clone());
                return 0;
            }
        }

        private class FakeTorontoDevice : TorontoDevice
        {
            public int Result;
            public byte[] Last;

            public FakeTorontoDevice() : base(FppLink) { }

            public override HidCapabilities Capabilities
            {
                get { return new HidCapabilities { FeatureReportByteLength = 33 }; }
            }

            public override int SetFeature(byte[] data)
            {
                Last = (byte[])data.Clone();
                return Result;
            }

            public override int GetFeature(ref byte[] data)
            {
                if (Last != null && Last[0] == data[0])
                {
                    Array.Copy(Last, data, data.Length);
                }
                return Result;
            }
        }

        private class FakeBurningDevice : FirmwareBurningDevice
        {
            public FakeBurningDevice() : base(FppLink) { }

            public override bool Open(bool async)
            {
                return false;
            }

            public override ushort GetVidFromDeviceMemory()
            {
                return 0x0738;
            }

            public override ushort GetPidFromDeviceMemory()
            {
                return 0x8250;
            }
        }

        [Fact]
        public void LinkName_GivesTheIdsOf003sRule()
        {
            Device device = new Device(FppLink);
            Assert.Equal(1848, device.Vid);
            Assert.Equal(33360, device.Pid);
            Assert.Equal(1, device.InterfaceColumn);
            Assert.Equal(1, device.Interface);
            Assert.Equal(Guid.Empty, device.LinkGuid);

            // One collection only: no col part, so 003's rule (column 1) rejects it.
            Device single = new Device(@"\\?\hid#vid_0738&pid_8250&mi_00#7&1&0&0000#{4d1e55b2-f16f-11cf-88cb-001111000030}");
            Assert.Equal(-1, single.InterfaceColumn);
            Assert.Equal(0, single.Interface);

            // Bluetooth: a transport GUID after the bus name, and a source prefix before the VID.
            Device bt = new Device(@"\\?\hid#{00001124-0000-1000-8000-00805f9b34fb}_vid&0002046d_pid&b016&col02#8&1&0&0000#{4d1e55b2-f16f-11cf-88cb-001111000030}");
            Assert.Equal(0x046D, bt.Vid);
            Assert.Equal(0xB016, bt.Pid);
            Assert.Equal(2, bt.InterfaceColumn);
            Assert.Equal(new Guid("00001124-0000-1000-8000-00805f9b34fb"), bt.LinkGuid);
        }

        [Fact]
        public void FirmwareHeader_VidPid()
        {
            ushort vid, pid;
            Assert.True(FirmwareUpload.FirmwareStreamVidPid(Text("000007388250FFFF\r\nnext"), out vid, out pid));
            Assert.Equal(0x0738, vid);
            Assert.Equal(0x8250, pid);

            Assert.False(FirmwareUpload.FirmwareStreamVidPid(Text("000000008250FFFF"), out vid, out pid));
            Assert.False(FirmwareUpload.FirmwareStreamVidPid(Text("00000738"), out vid, out pid));
            Assert.False(FirmwareUpload.FirmwareStreamVidPid(Text("0000073G8250FFFF"), out vid, out pid));

            // A stream already read from is rewound to the header.
            MemoryStream read = Text("000007388250FFFF\r\n");
            read.ReadByte();
            Assert.True(FirmwareUpload.FirmwareStreamVidPid(read, out vid, out pid));
            Assert.Equal(0x8250, pid);
        }

        [Fact]
        public void FirmwareUpload_FailedOpenReportsOnce()
        {
            List<string> failures = new List<string>();
            ManualResetEvent failed = new ManualResetEvent(false);
            FirmwareUpload upload = new FirmwareUpload();
            upload.UploadFailed += (s, e) => { lock (failures) { failures.Add(e.Message); } failed.Set(); };

            upload.StartFirmwareUpload(new FakeBurningDevice(), Text("000007388250FFFF\r\n"));

            Assert.True(failed.WaitOne(5000));
            Thread.Sleep(300);
            Assert.Single(failures);
            Assert.Contains("Unable to open", failures[0]);
        }

        [Fact]
        public void GroupedDevice_FeatureReportLayout()
        {
            FakeGroupedDevice device = new FakeGroupedDevice();
            device.SendGroupCommand(GroupedDevice.Instruction.Set, GroupedDevice.Command.Rgb, new byte[] { 10, 20, 30 });
            device.SendGroupCommand(GroupedDevice.Instruction.Get, GroupedDevice.Command.Mode);

            Assert.Equal(20, device.Sent[0].Length);
            // Report 9: instruction Set = 1 / Get = 2, command Rgb = 3 / Mode = 1, then the data.
            Assert.Equal(new byte[] { 9, 1, 3, 10, 20, 30, 0 }, Prefix(device.Sent[0], 7));
            Assert.Equal(new byte[] { 9, 2, 1, 0 }, Prefix(device.Sent[1], 4));
        }

        [Fact]
        public void TorontoDevice_ProfileRoundTripAndFailedSetThrows()
        {
            FakeTorontoDevice device = new FakeTorontoDevice();
            device.Profile = "Racing";
            Assert.Equal("Racing", device.Profile);
            device.ClearProfile();
            Assert.Equal(string.Empty, device.Profile);

            device.Result = 5;
            Assert.Throws<DeviceException>(() => device.Profile = "Other");
            Assert.Equal(string.Empty, device.Profile);
        }

        private static MemoryStream Text(string text)
        {
            return new MemoryStream(Encoding.ASCII.GetBytes(text));
        }

        private static byte[] Prefix(byte[] data, int count)
        {
            byte[] prefix = new byte[count];
            Array.Copy(data, prefix, count);
            return prefix;
        }
    }
}
