/*
 * Holds a rotation angle and packs it into one byte of a caller-supplied buffer, with the instance
 * Serialize writing Angle through the static one.
 */
namespace Zalvazo.Devices.Sensors.PMW3385
{
    public class Rotax
    {
        public const int SIZE = 1;
        public const double ANGLE_MAX = 30;
        public const double ANGLE_MIN = -30;

        public Rotax()
        { }

        public double Angle { get; set; }

        public static void Serialize(ref byte[] data, int start, double value)
        {
            // Angles outside -30 to 30 are written as 0, so 45 becomes 0.
            if (value < ANGLE_MIN) value = 0f;
            if(value > ANGLE_MAX) value = 0f;

            data[start] = (byte)value;
        }

        public static int Deserialize(byte[] data, int start)
        {
            byte value = data[start];
            // A set top bit means a two's-complement negative: 0xFB inverts to 0x04, adding 1
            // gives 5, and -5 is returned.
            if ((0x80 & value) > 0)
            {
                value = (byte)~value;
                value += 1;
                return value * -1;
            }
            

            return value;
        }

        public void Serialize(ref byte[] data, int start)
        {
            Serialize(ref data, start, Angle);
        }
    }
}
