/*
 * Holds a lift height snapped to multiples of 0.3 within 0.3 to 3.0, and converts it to and from a
 * single byte that stores the number of 0.3 steps.
 */
using System;

namespace Zalvazo.Devices.Sensors.ADNS9800
{
    using Zalvazo.WPF_ControlLib.MVVM;
    public class LiftHeight
    {
        public const int SIZE = 1;

        public const double MINIMUM = 0.3;
        public const double MAXIMUM = 3.0;
        public const double STEP_VALUE = 0.3;

        private double m_liftHeight = 0;
        public LiftHeight() { }

        public double Value
        {
            get { return m_liftHeight; }
            // Every assignment goes through GetValidLiftHeightValue, so the stored value is always
            // snapped to a step and clamped.
            set { m_liftHeight = GetValidLiftHeightValue( value ); }
        }

        public static double GetValidLiftHeightValue( double value )
        {
            value = Math.Round( value, 2 );
            // Truncates to whole steps, e.g. 1.0 / 0.3 = 3.33 becomes 3 steps, giving about 0.9.
            ushort steps = (ushort)(value / STEP_VALUE);
            value = steps * STEP_VALUE;

            if ( value > MAXIMUM ) value = MAXIMUM;// prevent out of spec values
            if ( value < MINIMUM ) value = MINIMUM;

            return value;
        }

        public static void Serialize( ref byte[] data, int start, double liftHeight )
        {
            // Rounds rather than truncates, so 0.9 held as 0.8999... still encodes as 3.
            data[start] = (byte)Math.Round( liftHeight / STEP_VALUE );
        }

        public static double Deserialize( byte[] data, int start )
        {
            double liftHeight = data[start];
            liftHeight *= LiftHeight.STEP_VALUE;
            return liftHeight;
        }

        public void Serialize( ref byte[] data, int start )
        {
            Serialize( ref data, start, Value );
        }
    }
}
