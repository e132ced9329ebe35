/*
 * Converts a lift detection level between 0 and 1 to and from a one-byte raw value in hundredths
 * that the sensor counts inverted, with 1 meaning no lift height. Separate helpers write command
 * bytes and read a status byte.
 */
using System;

namespace Zalvazo.Devices.Sensors.PMW3310
{
    public class LiftDetection
    {
        public const int SIZE = 1;

        public const double MAX = 1.0;
        public const double MIN = 0.0;
        public const double STEPS = 100;

        public enum Commands : byte
        {
            /// <summary>
            /// Command codes sit at 253 to 255, above the 0 to 100 range that level values produce.
            /// </summary>
            Execute = 253,
            Manual = 254,
            USEFactoryDefaults = 255
        }

        public enum Status : byte
        {
            Off = 0,
            Executing = 1,
            Failed = 2,
            On = 3
        }

        public LiftDetection() { }

        public double Value { get; set; }

        public static double CorrectValue( double value )
        {
            // Two decimals matches the 100 steps the byte can express.
            return System.Math.Round( value, 2 );
        }

        public static double Deserialize( byte[] data, int start )
        {
            byte rawData = data[start];
            // Inverse of Serialize: raw 75 gives 0.75, and 1 - 0.75 = 0.25.
            double value = rawData / STEPS;
            value *= -1;
            value += 1;
            return value;
        }

        public static Status DeserializeStatus( byte[] data, int start )
        {
            return (Status)data[start];
        }

        public static void Serialize( ref byte[] data, int start, double value )
        {
            value -= 1; /** Flip the values because the sensor has 1 being no lift height **/
            value *= -1;

            // Rounded to the nearest step, so 0.9 gives 10 although (1 - 0.9) * 100 is just below 10.
            data[start] = (byte)Math.Round(value * STEPS);
        }

        public static void SerializeCommand( ref byte[] data, int start, Commands command )
        {
            data[start] = (byte)command;
        }

        public void Serialize( ref byte[] data, int start )
        {
            Serialize( ref data, start, Value );
        }
    }
}
