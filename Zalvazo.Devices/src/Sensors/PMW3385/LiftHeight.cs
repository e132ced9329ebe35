/*
 * Converts a sensor lift-height choice to and from one byte of a caller-supplied buffer. The
 * instance Serialize writes the stored Value through the static Serialize, which throws on Unset,
 * so Value must be assigned before serializing.
 */
using System;

namespace Zalvazo.Devices.Sensors.PMW3385
{
    public class LiftHeight
    {
        public const int SIZE = 1;

        public enum Distance : ushort
        {
            /// <summary>
            /// 255 marks no choice made; reading back a byte of 255 gives Unset again.
            /// </summary>
            Unset = 255,
            Off = 0,
            Calibrated = 1,
            _2mm = 2,
            _3mm = 3,
        }

        public LiftHeight()
        {
            Value = Distance.Unset;
        }

        public Distance Value { get; set; }

        public static void Serialize(ref byte[] data, int start, Distance value)
        {
            if (value == Distance.Unset)
                throw new InvalidOperationException("LiftHeight is unset");

            data[start] = (byte)value;
        }

        public static Distance Deserialize(byte[] data, int start)
        {
            return (Distance)data[start];
        }

        public void Serialize(ref byte[] data, int index)
        {
            Serialize(ref data, index, Value);
        }
    }
}
