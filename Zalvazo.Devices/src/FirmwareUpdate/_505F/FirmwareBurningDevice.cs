/*
 * Uploads a firmware file of hex text to a device one line at a time over its write and read
 * calls. UploadDldFile and the Stream overload both lead into UploadDldStream, which opens the
 * device, reads every line into memory and passes the list to SendLinesToDevice. That method
 * parses each line into one or two 64-byte packets with a one-byte additive checksum and sends
 * each through SendBootLoaderPacket. SendBootLoaderPacket writes the packet, reads a 64-byte reply
 * and judges its status byte. The first failed packet stops the upload, and UploadDldStream then
 * throws DeviceException.
 */
namespace Zalvazo.Devices.FirmwareUpdate._505F
{
    using System;
    using System.Collections;
    using System.IO;
    using Zalvazo.Exceptions;

    public class FirmwareBurningDevice : ZalvazoDevice
    {
        /// <summary>
        /// Bit flags tested in reply byte 1. RESPONSE_BOOTLOAD_MODE and RESPONSE_BOOT_COMPLETED_OK
        /// are only logged, and any other set bit fails the packet.
        /// </summary>
        private const byte RESPONSE_BOOTLOAD_MODE = 32;
        private const byte RESPONSE_BOOT_COMPLETED_OK = 1;
        private const byte RESPONSE_IMAGE_VERIFY_ERROR = 2;
        private const byte RESPONSE_FLASH_CHECKSUM_ERROR = 4;
        private const byte RESPONSE_FLASH_PROTECTION_ERROR = 8;
        private const byte RESPONSE_COMM_CHECKSUM_ERROR = 16;
        private const byte RESPONSE_INVALID_BOOTLOADER_KEY = 64;
        private const byte RESPONSE_INVALID_COMMAND_ERROR = 128;
        /// <summary>
        /// Byte offsets inside the 64-byte packet: header at 0..9, block number at 10..11, segment
        /// flag at 12, 32 data bytes at 13..44 and the checksum at 45.
        /// </summary>
        private const uint INDEX_BLOCK_SEGMENT = 12u;
        private const uint INDEX_BLOCK_NUMBER = 10u;
        private const uint INDEX_DATA_PACKET = 13u;
        private const uint INDEX_CHECKSUM = 45u;
        /// <summary>
        /// Character offsets into a line of hex text at two characters per byte, so character 20 is
        /// line byte 10 and the two data halves span characters 24..87 and 88..151.
        /// </summary>
        private const uint LINE_INDEX_BLOCK_NUMBER = 20u;
        private const uint LINE_INDEX_DATA_FIRST_PACKET = 24u;
        private const uint LINE_INDEX_DATA_SECOND_PACKET = 88u;
        private const int PacketSize = 64;
        /// <summary>
        /// Compared with LastError so that a pending write or read is not treated as an outright
        /// failure.
        /// </summary>
        private const int ErrorIoPending = 997;

        public FirmwareBurningDevice(string linkName)
            : base(linkName)
        {
        }

        /// <summary>
        /// Raised once with the range before sending starts, then once per line with the same args
        /// object.
        /// </summary>
        public event EventHandler<ProgressInfoEventArgs> OnProgressUpdated;

        public static Guid InterfaceGuid
        {
            get => new Guid("1711692B-5126-40B1-A051-656703E81EC6");
        }

        /// <summary>
        /// A missing path throws DeviceException before the device is touched.
        /// </summary>
        public void UploadDldFile(string uploadFile)
        {
            if (!File.Exists(uploadFile))
            {
                throw new DeviceException("UploadDldFile: File: " + uploadFile + " doesn't exist");
            }

            // The reader is closed even when the device fails to open or a line cannot be read.
            using (StreamReader reader = new StreamReader(uploadFile))
            {
                UploadDldStream(reader);
            }
        }

        /// <summary>
        /// The reader, and with it this stream, is closed by UploadDldStream once the lines are
        /// read.
        /// </summary>
        public void UploadDldStream(Stream stream)
        {
            UploadDldStream(new StreamReader(stream));
        }

        public void UploadDldStream(StreamReader stream)
        {
            // The device must open before any line is read, and a failed open throws with the
            // stream left unread and open.
            if (!Open(false))
            {
                throw new DeviceException("UploadDldFile: Failed to open device handle");
            }

            PR("UploadDldFile: device Handle opened");
            // A fresh reader over the rewound stream drops anything the caller's reader had
            // already buffered, so the upload starts at the first line; a stream that cannot seek
            // is read from its current position.
            if (stream.BaseStream.CanSeek)
            {
                stream.BaseStream.Seek(0L, SeekOrigin.Begin);
                stream = new StreamReader(stream.BaseStream);
            }

            // The whole file is held in memory so that the line count is known as the progress
            // maximum before sending starts.
            ArrayList lines = new ArrayList();
            string line;
            while ((line = stream.ReadLine()) != null)
            {
                lines.Add(line);
            }

            // Closing the reader also closes the underlying stream.
            stream.Close();
            PR("UploadDldFile: Finshed reading firmware file: number of lines: " + lines.Count);
            PR("UploadDldFile: Firmware file read");
            PR("Starting to upload lines to device");
            if (!SendLinesToDevice(lines))
            {
                throw new DeviceException("UploadDldFile: Upload failed.");
            }
        }

        internal override void PR(string msg)
        {
            Device.PR("FirmwareBurningDevice: ", msg);
        }

        /// <summary>
        /// Parses count hex pairs, with byte i taken from the two characters at copyFromIndex + 2*i
        /// in numberBase; for example "1A" in base 16 gives 26. A string that is too short throws
        /// ArgumentOutOfRangeException, and a pair with a non-digit throws FormatException. Both
        /// exceptions reach the caller.
        /// </summary>
        private static void CopyBytes(byte[] copyTo, uint copyToIndex, string copyFrom, uint copyFromIndex, uint count, int numberBase)
        {
            for (uint i = 0u; i < count; i++)
            {
                copyTo[copyToIndex + i] = Convert.ToByte(copyFrom.Substring((int)(copyFromIndex + (i * 2)), 2), numberBase);
            }
        }

        /// <summary>
        /// Stores at offset 45 the sum of bytes 0..44 kept to one byte, which wraps in the default
        /// unchecked context; bytes summing to 300 give 44.
        /// </summary>
        private static void InsertCheckSum(byte[] data)
        {
            byte sum = 0;
            for (uint i = 0u; i < INDEX_CHECKSUM; i++)
            {
                sum += data[i];
            }

            data[INDEX_CHECKSUM] = sum;
        }

        private bool SendLinesToDevice(ArrayList dataList)
        {
            bool result = true;
            ProgressInfoEventArgs progress = new ProgressInfoEventArgs();
            progress.Maximum = dataList.Count;
            progress.Minimum = 0;
            OnProgressUpdated?.Invoke(this, progress);

            // Progress is raised before the line is parsed, so Value reaches Maximum when the last
            // line starts, not when it succeeds.
            foreach (string line in dataList)
            {
                byte[] packet = new byte[PacketSize];
                if (OnProgressUpdated != null)
                {
                    progress.Value += 1;
                    OnProgressUpdated(this, progress);
                }

                // The first 20 characters of every line become packet bytes 0..9, and a line
                // shorter than 20 characters throws here.
                CopyBytes(packet, 0u, line, 0u, INDEX_BLOCK_NUMBER, 16);
                // A line of at most 20 characters is sent as only its 10 header bytes, with the
                // rest zero and no checksum.
                if (line.Length <= LINE_INDEX_BLOCK_NUMBER)
                {
                    if (!SendBootLoaderPacket(ref packet))
                    {
                        result = false;
                        break;
                    }
                }
                else
                {
                    // A longer line becomes two packets that share the header and block number and
                    // are marked by segment 0 and 1. The line needs at least 152 characters, or
                    // the second half throws.
                    packet[INDEX_BLOCK_SEGMENT] = 0;
                    CopyBytes(packet, INDEX_BLOCK_NUMBER, line, LINE_INDEX_BLOCK_NUMBER, 2u, 16);
                    CopyBytes(packet, INDEX_DATA_PACKET, line, LINE_INDEX_DATA_FIRST_PACKET, 32u, 16);
                    InsertCheckSum(packet);
                    if (!SendBootLoaderPacket(ref packet))
                    {
                        result = false;
                        break;
                    }

                    // The packet is reused. The header bytes stay, while the segment flag, block
                    // number, all 32 data bytes and the checksum are rewritten, so nothing from
                    // the first half carries into the second.
                    packet[INDEX_BLOCK_SEGMENT] = 1;
                    CopyBytes(packet, INDEX_BLOCK_NUMBER, line, LINE_INDEX_BLOCK_NUMBER, 2u, 16);
                    CopyBytes(packet, INDEX_DATA_PACKET, line, LINE_INDEX_DATA_SECOND_PACKET, 32u, 16);
                    InsertCheckSum(packet);
                    if (!SendBootLoaderPacket(ref packet))
                    {
                        result = false;
                        break;
                    }
                }
            }

            GC.Collect();
            PR("SendLinesToDevice: Finished returning " + result);
            return result;
        }

        /// <summary>
        /// Returns false if the write or read fails or if any error flag is set in reply byte 1.
        /// All set flags are logged before it returns: status 0x21 logs bootload mode and completed
        /// OK and succeeds, while 0x30 adds the comm checksum error and fails.
        /// </summary>
        private bool SendBootLoaderPacket(ref byte[] dataPkt)
        {
            bool result = true;
            if (!WriteData(dataPkt))
            {
                return false;
            }

            byte[] response = new byte[PacketSize];
            if (!ReadData(ref response))
            {
                return false;
            }

            byte status = response[1];
            if ((status & RESPONSE_BOOTLOAD_MODE) > 0)
            {
                PR("SendBootLoaderPacket: RESPONSE_BOOTLOAD_MODE");
            }

            if ((status & RESPONSE_BOOT_COMPLETED_OK) > 0)
            {
                PR("SendBootLoaderPacket: RESPONSE_BOOT_COMPLETED_OK");
            }

            if ((status & RESPONSE_IMAGE_VERIFY_ERROR) > 0)
            {
                PR("SendBootLoaderPacket: RESPONSE_IMAGE_VERIFY_ERROR");
                result = false;
            }

            if ((status & RESPONSE_FLASH_CHECKSUM_ERROR) > 0)
            {
                PR("SendBootLoaderPacket: RESPONSE_FLASH_CHECKSUM_ERROR");
                result = false;
            }

            if ((status & RESPONSE_FLASH_PROTECTION_ERROR) > 0)
            {
                PR("SendBootLoaderPacket: RESPONSE_FLASH_PROTECTION_ERROR");
                result = false;
            }

            if ((status & RESPONSE_COMM_CHECKSUM_ERROR) > 0)
            {
                PR("SendBootLoaderPacket: RESPONSE_COMM_CHECKSUM_ERROR");
                result = false;
            }

            if ((status & RESPONSE_INVALID_BOOTLOADER_KEY) > 0)
            {
                PR("SendBootLoaderPacket: RESPONSE_INVALID_BOOTLOADER_KEY");
                result = false;
            }

            if ((status & RESPONSE_INVALID_COMMAND_ERROR) > 0)
            {
                PR("SendBootLoaderPacket: RESPONSE_INVALID_COMMAND_ERROR");
                result = false;
            }

            return result;
        }

        /// <summary>
        /// A pending write counts as success only if bytesWritten already equals the full packet
        /// length. Any other failure returns false after logging LastError.
        /// </summary>
        private bool WriteData(byte[] data)
        {
            int bytesWritten;
            bool success = Write(data, false, out bytesWritten);
            if (success)
            {
                PR("WriteData: Sent bytes (" + bytesWritten + " of " + data.Length + ")");
            }
            else if (LastError == ErrorIoPending)
            {
                if (bytesWritten == data.Length)
                {
                    PR("WriteData: Sent bytes (" + bytesWritten + " of " + data.Length + ")");
                    success = true;
                }
                else
                {
                    success = false;
                    PR("WriteData: Failed to send all the bytes (" + bytesWritten + " of " + data.Length + ")");
                    PR("WriteData: Error code = " + LastError);
                }
            }
            else
            {
                PR("WriteData: Write failed: " + LastError);
            }

            PR("WriteData: Returning: " + success);
            return success;
        }

        /// <summary>
        /// A pending read is accepted like a completed one, but in either case the result also
        /// needs bytesRead above zero, so an empty reply fails the packet.
        /// </summary>
        private bool ReadData(ref byte[] data)
        {
            int bytesRead = 0;
            bool success = Read(data, out bytesRead, true);
            if (success)
            {
                PR("ReadData: recieved bytes (" + bytesRead + ")");
            }
            else if (LastError == ErrorIoPending)
            {
                PR("ReadData: Read Pending");
                if (bytesRead > 0)
                {
                    PR("ReadData: Error code = " + LastError);
                }
                else
                {
                    PR("ReadData: recieved bytes (" + bytesRead + ")");
                }

                success = true;
            }
            else
            {
                PR("ReadData: Read failed: " + LastError);
            }

            bool result = success & bytesRead > 0;
            PR("ReadData: Returning: " + result);
            return result;
        }
    }
}
