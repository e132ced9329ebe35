/*
 * Tests device classes by subclassing each one and overriding only the members that would reach
 * the OS or hardware: capabilities, feature reports, open, read and write, and vendor commands.
 * Each fake records what the code under test sends. From those records the tests check Device's
 * link-name parsing and the firmware header check. They also check the packet layout and failure
 * reporting of the 505F FirmwareUpload and FirmwareBurningDevice, and the bulk transfer and
 * checksum of the 506C FirmwareTransfer. The GroupedDevice feature report and the TorontoDevice
 * profile are covered too. Text and Prefix build input streams and cut packets for comparison.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Xunit;
using Zalvazo.Devices;
using Zalvazo.Devices.FirmwareUpdate._505F;
using Zalvazo.Devices.FirmwareUpdate._506C;
using FirmwareUpload = Zalvazo.Devices.FirmwareUpdate._505F.FirmwareUpload;
using Zalvazo.Exceptions;

namespace Zalvazo.Tests
{
    /// <summary>
    /// Device classes with the hardware replaced by overrides of the OS-facing members only.
    /// </summary>
    public class DevicesTests
    {
        /// <summary>
        /// A link name with one interface and collection; every fake passes it to its base
        /// constructor.
        /// </summary>
        private const string FppLink = @"\\?\hid#vid_0738&pid_8250&mi_01&col01#8&2b1c3a&0&0000#{4d1e55b2-f16f-11cf-88cb-001111000030}";

        /// <summary>Feature reports go to a list instead of hid.dll.</summary>
        private class FakeGroupedDevice : GroupedDevice
        {
            /// <summary>
            /// Copies of every report passed to SetFeature, in order.
            /// </summary>
            public readonly List<byte[]> Sent = new List<byte[]>();

            public FakeGroupedDevice() : base(FppLink) { }

            public override HidCapabilities Capabilities
            {
                // Reports are this many bytes long, so each one sent fills 20 bytes.
                get { return new HidCapabilities { FeatureReportByteLength = 20 }; }
            }

            public override int SetFeature(byte[] data)
            {
                // Clones the buffer so later reuse by the caller cannot change the record.
                Sent.Add((byte[])data.Clone());
                return 0;
            }
        }

        private class FakeTorontoDevice : TorontoDevice
        {
            /// <summary>
            /// Returned by both SetFeature and GetFeature; 0 lets calls succeed, and a nonzero
            /// value makes the Profile setter throw DeviceException.
            /// </summary>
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
                // Answers a get with the last report set when its first byte, the report ID,
                // matches, giving a one-report memory.
                if (Last != null && Last[0] == data[0])
                {
                    Array.Copy(Last, data, data.Length);
                }
                return Result;
            }
        }

        /// <summary>Opens when told to, keeps each packet written and answers Status ("boot completed" unless set).</summary>
        private class FakeBurningDevice : FirmwareBurningDevice
        {
            public bool Opens;
            /// <summary>
            /// Written to byte 1 of every read; 1 is the default, and 4 makes the upload fail after
            /// its first packet.
            /// </summary>
            public byte Status = 1;
            public readonly List<byte[]> Packets = new List<byte[]>();

            public FakeBurningDevice() : base(FppLink) { }

            public override bool Open(bool async)
            {
                // Opens defaults to false, so a new fake fails to open.
                return Opens;
            }

            public override bool Write(byte[] data, int index, int length, bool useTimeout, out int bytesWritten)
            {
                Packets.Add((byte[])data.Clone());
                bytesWritten = length;
                return true;
            }

            public override bool Read(byte[] data, out int bytesRead, bool useTimeout)
            {
                data[1] = Status;
                bytesRead = data.Length;
                return true;
            }

            public override ushort GetVidFromDeviceMemory()
            {
                // Matches the VID and PID in the test headers so the device check passes.
                return 0x0738;
            }

            public override ushort GetPidFromDeviceMemory()
            {
                return 0x8250;
            }
        }

        private class FakeBulk : Zalvazo.Devices.BulkDevice.DataBulkEndpointDevice
        {
            public readonly List<byte> Received = new List<byte>();

            public FakeBulk() : base(FppLink) { }

            public override bool Open(bool async)
            {
                return true;
            }

            public override bool Write(byte[] data, int index, int length, bool useTimeout, out int bytesWritten)
            {
                // Keeps the written slice, with index and length applied, in arrival order.
                Received.AddRange(data.Skip(index).Take(length));
                bytesWritten = length;
                return true;
            }
        }

        /// <summary>Keeps the wValue of each vendor command and acknowledges the end command.</summary>
        private class FakeTransferControl : FirmwareTransferDeviceControl
        {
            public readonly List<ushort> Values = new List<ushort>();

            public FakeTransferControl() : base(FppLink) { }

            protected override bool VendorCommandOut(byte request, ushort value, ushort index)
            {
                Values.Add(value);
                return true;
            }

            protected override bool VendorCommandIn(byte request, ushort value, ushort index, byte[] response)
            {
                Values.Add(value);
                // Every incoming vendor command is answered with 1 in its first response byte.
                response[0] = 1;
                return true;
            }
        }

        [Fact]
        public void LinkName_GivesTheIdsOf003sRule()
        {
            Device device = new Device(FppLink);
            // vid_0738 and pid_8250 are read as hex, 0x0738 = 1848 and 0x8250 = 33360; mi_01 gives
            // Interface 1 and col01 InterfaceColumn 1, and with no GUID after hid# the LinkGuid is
            // empty.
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
            // The eight digits 0002046d after vid& yield 0x046D.
            Assert.Equal(0x046D, bt.Vid);
            Assert.Equal(0xB016, bt.Pid);
            Assert.Equal(2, bt.InterfaceColumn);
            Assert.Equal(new Guid("00001124-0000-1000-8000-00805f9b34fb"), bt.LinkGuid);
        }

        [Fact]
        public void FirmwareHeader_VidPid()
        {
            ushort vid, pid;
            // The header's hex digits after the first four are the VID 0738 and PID 8250; text
            // after the header line does not matter.
            Assert.True(FirmwareUpload.FirmwareStreamVidPid(Text("000007388250FFFF\r\nnext"), out vid, out pid));
            Assert.Equal(0x0738, vid);
            Assert.Equal(0x8250, pid);

            // A zero VID fails, and so does a header cut off after its first eight digits.
            Assert.False(FirmwareUpload.FirmwareStreamVidPid(Text("000000008250FFFF"), out vid, out pid));
            Assert.False(FirmwareUpload.FirmwareStreamVidPid(Text("00000738"), out vid, out pid));

            // A stream already read from is rewound to the header.
            MemoryStream read = Text("000007388250FFFF\r\n");
            read.ReadByte();
            Assert.True(FirmwareUpload.FirmwareStreamVidPid(read, out vid, out pid));
            Assert.Equal(0x8250, pid);
        }

        [Fact]
        public void FirmwareUpload_FailedOpenOrAnErrorStatusReportsOnce()
        {
            // A device that does not open, and one that reports a flash checksum error (4) after
            // the first of two packets.
            foreach (FakeBurningDevice device in new[] { new FakeBurningDevice(), new FakeBurningDevice { Opens = true, Status = 4 } })
            {
                List<string> failures = new List<string>();
                ManualResetEvent failed = new ManualResetEvent(false);
                FirmwareUpload upload = new FirmwareUpload();
                upload.UploadFailed += (s, e) => { lock (failures) { failures.Add(e.Message); } failed.Set(); };

                // Two lines with the same header; the upload runs in the background and reports
                // through its events, so the test waits on them.
                upload.StartFirmwareUpload(device, Text("000007388250FFFF0102\r\n000007388250FFFF0102\r\n"));

                Assert.True(failed.WaitOne(5000));
                // Leaves time for a second failure report to arrive before checking there is
                // exactly one.
                Thread.Sleep(300);
                Assert.Single(failures);
                Assert.Contains(device.Opens ? "Upload failed" : "Unable to open", failures[0]);
                // The unopened device gets no packets; the one answering status 4 stops after the
                // header packet.
                Assert.Equal(device.Opens ? 1 : 0, device.Packets.Count);
            }
        }

        [Fact]
        public void FirmwareUpload_BurnsAStreamThatCannotSeekFromItsHeader()
        {
            // Checked twice against the device, then burnt: the header packet and two segments.
            string text = "000007388250FFFF0102\r\n0102030405060708090A1234" + new string('0', 128);
            FakeBurningDevice device = new FakeBurningDevice { Opens = true };
            ManualResetEvent completed = new ManualResetEvent(false);
            FirmwareUpload upload = new FirmwareUpload();
            upload.UploadComplete += (s, e) => completed.Set();

            // Base64 text decoded through a CryptoStream gives a stream that cannot seek, so the
            // header cannot be reached by rewinding.
            upload.StartFirmwareUpload(device, new CryptoStream(Text(Convert.ToBase64String(Encoding.ASCII.GetBytes(text))), new FromBase64Transform(), CryptoStreamMode.Read));

            Assert.True(completed.WaitOne(5000));
            // The header packet plus one packet per 32 data bytes, two for the 64 here.
            Assert.Equal(3, device.Packets.Count);
        }

        [Fact]
        public void FirmwareBurn_SendsEachLineAsPacketsOfBlockSegmentDataAndChecksum()
        {
            // A header-only line, then a line of 10 bytes, block 0x1234 and 64 data bytes 00..3F.
            StringBuilder line = new StringBuilder("0102030405060708090A1234");
            for (int i = 0; i < 64; i++)
            {
                line.Append(i.ToString("X2"));
            }
            FakeBurningDevice device = new FakeBurningDevice { Opens = true };
            List<string> progress = new List<string>();
            device.OnProgressUpdated += (s, e) => progress.Add(e.Value + "/" + e.Maximum);

            // Burns directly on the device, without FirmwareUpload, so progress and packets are
            // all in place when the call returns.
            device.UploadDldStream(Text("000007388250FFFF0102\r\n" + line));

            Assert.Equal(new[] { "0/2", "1/2", "2/2" }, progress);
            Assert.Equal(3, device.Packets.Count);
            byte[] header = new byte[64];
            new byte[] { 0, 0, 7, 0x38, 0x82, 0x50, 0xFF, 0xFF, 1, 2 }.CopyTo(header, 0);
            // The header packet carries the 10 bytes of the first line followed by zeros up to 64
            // bytes.
            Assert.Equal(header, device.Packets[0]);
            for (int segment = 0; segment < 2; segment++)
            {
                byte[] packet = device.Packets[1 + segment];
                // Each data packet starts with the line's 10 bytes, the block 0x12 0x34 and the
                // segment number, then 32 data bytes.
                Assert.Equal(new byte[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 0x12, 0x34, (byte)segment }, Prefix(packet, 13));
                Assert.Equal(Enumerable.Range(32 * segment, 32).Select(i => (byte)i), packet.Skip(13).Take(32));
                // The checksum at byte 45 is the low byte of the sum of bytes 0 to 44: segment 0
                // sums 55 + 18 + 52 + 0 + 496 = 621, and 621 − 512 = 109; segment 1 sums 1646, and
                // 1646 − 1536 = 110.
                Assert.Equal(segment == 0 ? 109 : 110, packet[45]);
            }
        }

        [Fact]
        public void FirmwareTransfer_EndsWithTheChecksumOfUploadFinished()
        {
            byte[] image = Enumerable.Repeat((byte)0xFF, 300).ToArray();
            FakeBulk bulk = new FakeBulk();
            FakeTransferControl control = new FakeTransferControl();
            FirmwareTransfer transfer = new FirmwareTransfer { Bulk = bulk, Control = control };
            bool accepted = false;
            ManualResetEvent finished = new ManualResetEvent(false);
            transfer.UploadFinished += (s, e) =>
            {
                // Ends the upload with the checksum the event carries; the fake control records
                // its wValue.
                accepted = control.SendEndFirmwareUpload(((UploadFinishedEventArgs)e).Checksum);
                finished.Set();
            };

            transfer.UploadFirmware(image);

            Assert.True(finished.WaitOne(5000));
            Assert.True(accepted);
            // The bulk endpoint receives the image unchanged and in order; for the checksum, 76500
            // − 65536 = 10964, which is 0x2AD4.
            Assert.Equal(image, bulk.Received.ToArray());
            // Start command, then the sum 300 * 0xFF = 76500 wrapped to 16 bits.
            Assert.Equal(new ushort[] { 0x506C, 0x2AD4 }, control.Values);
        }

        [Fact]
        public void GroupedDevice_FeatureReportLayout()
        {
            FakeGroupedDevice device = new FakeGroupedDevice();
            device.SendGroupCommand(GroupedDevice.Instruction.Set, GroupedDevice.Command.Rgb, new byte[] { 10, 20, 30 });
            device.SendGroupCommand(GroupedDevice.Instruction.Get, GroupedDevice.Command.Mode);

            // Every report takes the full 20-byte length from Capabilities, so the bytes after the
            // data are zero.
            Assert.Equal(20, device.Sent[0].Length);
            // Report 9: instruction Set = 1 / Get = 2, command Rgb = 3 / Mode = 1, then the data.
            Assert.Equal(new byte[] { 9, 1, 3, 10, 20, 30, 0 }, Prefix(device.Sent[0], 7));
            // A Get with no data is followed by zeros.
            Assert.Equal(new byte[] { 9, 2, 1, 0 }, Prefix(device.Sent[1], 4));
        }

        [Fact]
        public void TorontoDevice_ProfileRoundTripAndFailedSetThrows()
        {
            FakeTorontoDevice device = new FakeTorontoDevice();
            device.Profile = "Racing";
            // The profile name round trips through the one feature report the fake holds.
            Assert.Equal("Racing", device.Profile);
            device.ClearProfile();
            Assert.Equal(string.Empty, device.Profile);

            device.Result = 5;
            // With Result 5 the setter throws, and Profile afterwards still reads as empty.
            Assert.Throws<DeviceException>(() => device.Profile = "Other");
            Assert.Equal(string.Empty, device.Profile);
        }

        private static MemoryStream Text(string text)
        {
            // ASCII bytes in a seekable MemoryStream.
            return new MemoryStream(Encoding.ASCII.GetBytes(text));
        }

        private static byte[] Prefix(byte[] data, int count)
        {
            byte[] prefix = new byte[count];
            // Throws if the packet is shorter than count.
            Array.Copy(data, prefix, count);
            return prefix;
        }
    }
}
