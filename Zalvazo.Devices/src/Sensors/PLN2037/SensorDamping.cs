/*
 * Converts a damping level to and from one byte by casting the enum directly, so the byte holds
 * the enum's numeric value.
 */
namespace Zalvazo.Devices.Sensors.PLN2037
{
    using Zalvazo.WPF_ControlLib.MVVM;
    public class SensorDamping : Sensors.SensorDamping
    {
        public const int SIZE = 1;

        public SensorDamping() { }

        public static void Serialize( ref byte[] data, int start, Zalvazo.Devices.Sensors.SensorDamping.DampingLevel value )
        {
            data[start] = (byte)value;
        }

        public static Zalvazo.Devices.Sensors.SensorDamping.DampingLevel Deserialize( byte[] data, int start )
        {
            // There is no range check here, so any byte becomes a DampingLevel, even one with no
            // named member.
            return (DampingLevel)data[start];
        }

        public void Serialize( ref byte[] data, int index )
        {
            Serialize( ref data, index, Value );
        }
    }
}
