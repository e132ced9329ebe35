/*
 * Converts a rotation angle between a double and one signed byte at a given offset in a buffer.
 */
namespace Zalvazo.Devices.Sensors.PMW3389
{
    public class Rotax
    {
        public const int SIZE = 1;

        public const double ANGLE_MAX = 30.0;
        public const double ANGLE_MIN = -30.0;

        public Rotax()
        {
        }

        public double Angle { get; set; }

		public static void Serialize(ref byte[] data, int start, double value)
		{
			// Angles outside -30 to 30 are written as 0, not clamped to the limit; for example,
			// 45.0 becomes 0.
			if (value < ANGLE_MIN)
				value = 0.0;
			if (value > ANGLE_MAX)
				value = 0.0;
			data[start] = (byte)value;
		}

        public static int Deserialize(byte[] data, int start)
        {
            int rtn;
			byte b = data[start];
			// Reads the byte as two's complement: 0xF6 gives ~ 0x09, then +1 gives 10, so the
			// result is -10.
			if ((b & 0x80) > 0)
			{
				b = (byte)~b;
				b += 1;
				rtn = b * -1;
			}
			else
				rtn = b;
            return rtn;
        }

        public void Serialize(ref byte[] data, int start)
		{
			Serialize(ref data, start, this.Angle);
		}
    }
}
