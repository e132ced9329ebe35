/*
 * Holds a rotation angle between -30 and 30 and stores it as one signed byte in two's complement.
 */
namespace Zalvazo.Devices.Sensors.PMW3360
{
    using Zalvazo.WPF_ControlLib.MVVM;
    public class Rotax : BindableBase
    {
        public const int SIZE = 1;
        public const double ANGLE_MIN = -30.0;
        public const double ANGLE_MAX = 30.0;

        private double m_value = 0;
        public double Value
        {
            get { return m_value; }
            set { Set( "Value", ref m_value, value ); }
        }

        public static void Serialize( ref byte[] data, int start, double value )
        {
            // An angle outside the limits is written as 0, not clamped to the nearest limit.
            if ( value < ANGLE_MIN ) { value = 0; }
            if ( value > ANGLE_MAX ) { value = 0; }

            data[start] = (byte)value;
        }

        public static int Deserialize( byte[] data, int start )
        {
            byte c = data[start];
            // If the high bit is set the byte is negative: 0xF6 inverts to 0x09, adding one gives
            // 10, so it returns -10.
            if ( (0x80 & c) > 0 )
            {
                c = (byte)~c;
                c += 1;
                return c * -1;
            }
            return c;
        }

        public void Serialize( ref byte[] data, int start )
        {
            Serialize( ref data, start, Value );
        }
    }
}
