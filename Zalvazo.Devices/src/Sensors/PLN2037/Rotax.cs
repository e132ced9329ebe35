namespace Zalvazo.Devices.Sensors.PLN2037
{
    /// <summary>
    /// Rotax angle of -90..90 degrees in one two's-complement byte, the layout of the PMW sensors'
    /// Rotax with this sensor's wider range.
    /// </summary>
    public class Rotax
    {
        public const int SIZE = 1;

        public const double ANGLE_MAX = 90.0;
        public const double ANGLE_MIN = -90.0;

        public Rotax()
        {
        }

        public double Angle { get; set; }

        /// <summary>
        /// Angles outside ±90 are sent as 0, as the PMW sensors do; -90 becomes 0xA6.
        /// </summary>
        public static void Serialize(ref byte[] data, int start, double value)
        {
            if (value < ANGLE_MIN)
                value = 0.0;
            if (value > ANGLE_MAX)
                value = 0.0;
            data[start] = (byte)(sbyte)value;
        }

        public static int Deserialize(byte[] data, int start)
        {
            return (sbyte)data[start];
        }

        public void Serialize(ref byte[] data, int start)
        {
            Serialize(ref data, start, this.Angle);
        }
    }
}
