using Zalvazo.WPF_ControlLib.MVVM;

namespace Zalvazo.Devices.Sensors.PLN2037
{
    /// <summary>
    /// Surface distance mode, one byte: 0 Dynamic, 1 Fixed (calibrated). A device that has none set
    /// reports 0xFF, which the panel shows as Dynamic.
    /// </summary>
    public class SurfaceDistance : BindableBase
    {
        public const int SIZE = 1;

        public enum Modes : byte
        {
            Dynamic = 0,
            Fixed = 1
        }

        private Modes m_mode = Modes.Dynamic;
        public Modes Mode
        {
            get { return m_mode; }
            set { Set("Mode", ref m_mode, value); }
        }

        public static void Serialize(ref byte[] data, int start, Modes value)
        {
            data[start] = (byte)value;
        }

        public void Serialize(ref byte[] data, int start)
        {
            Serialize(ref data, start, Mode);
        }
    }
}
