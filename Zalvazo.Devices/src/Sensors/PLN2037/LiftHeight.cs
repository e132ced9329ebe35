using System;

namespace Zalvazo.Devices.Sensors.PLN2037
{
    /// <summary>
    /// Lift height of 0.2 to 1.0 mm in steps of 0.001 mm, written as a big-endian 16-bit count of
    /// micrometres (the byte order of DpiValue).
    /// </summary>
    public class LiftHeight
    {
        public const int SIZE = 2;

        public const double MINIMUM = 0.2;
        public const double MAXIMUM = 1.0;
        public const double STEP_VALUE = 0.001;

        private double m_liftHeight = MINIMUM;
        public LiftHeight() { }

        public double Value
        {
            get { return m_liftHeight; }
            set { m_liftHeight = GetValidLiftHeightValue( value ); }
        }

        /// <summary>
        /// Rounds to the 0.001 step and clamps to 0.2..1.0, so 0 becomes 0.2.
        /// </summary>
        public static double GetValidLiftHeightValue( double value )
        {
            value = Math.Round( value, 3 );
            if ( value > MAXIMUM ) value = MAXIMUM;
            if ( value < MINIMUM ) value = MINIMUM;
            return value;
        }

        /// <summary>
        /// Example: 0.35 mm is 350 µm, written as 0x01 0x5E.
        /// </summary>
        public static void Serialize( ref byte[] data, int start, double liftHeight )
        {
            ushort micrometres = (ushort)Math.Round( liftHeight / STEP_VALUE );
            data[start] = (byte)((micrometres >> 8) & 0xff);
            data[start + 1] = (byte)(micrometres & 0xff);
        }

        public static double Deserialize( byte[] data, int start )
        {
            ushort micrometres = (ushort)((data[start] << 8) | data[start + 1]);
            return micrometres * STEP_VALUE;
        }

        public void Serialize( ref byte[] data, int start )
        {
            Serialize( ref data, start, Value );
        }
    }
}
