using Zalvazo.WPF_ControlLib.MVVM;

namespace Zalvazo.Devices.Sensors
{
    public class AngleSnap : BindableBase
    {
        public const int SIZE = 1;

        private bool m_value;

        public bool Value
        {
            get { return m_value; }
            set { Set("Value", ref m_value, value); }
        }

        /// <summary>
        /// Stored as a single byte, 1 or 0. Deserialize reads any non-zero byte as true.
        /// </summary>
        static public void Serialize(ref byte[] data, int start, bool value)
        {
            data[start] = value == true ? (byte)1 : (byte)0;
        }

        static public bool Deserialize(byte[] data, int start)
        {
            return data[start] != 0;
        }

        public void Serialize(ref byte[] data, int index)
        {
            Serialize(ref data, index, Value);
        }
    }
}
