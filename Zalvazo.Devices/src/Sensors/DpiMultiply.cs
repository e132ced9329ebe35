/*
 * Holds one bindable byte multiplier and moves it to or from a single buffer byte; the static
 * Serialize keeps only the low 8 bits of its ushort, so 300 is written as 44.
 */
using Zalvazo.WPF_ControlLib.MVVM;

namespace Zalvazo.Devices.Sensors
{
    public class DpiMultiply : BindableBase
    {
        public const int SIZE = 1;

        private byte m_value;

        public byte Value
        {
            get { return m_value; }
            set { Set("Value", ref m_value, value); }
        }

        static public void Serialize(ref byte[] data, int start, ushort value)
        {
            data[start] = (byte)value;
        }

        static public ushort Deserialize(byte[] data, int start)
        {
            return data[start];
        }

        public void Serialize(ref byte[] data, int index)
        {
            Serialize(ref data, index, this.Value);
        }
    }
}
