namespace Zalvazo.Devices.Settings
{
    /// <summary>
    /// One colour as three bytes in the order red, green, blue; Values holds them in that order.
    /// </summary>
    public class Colour
    {
        public const int SIZE = 3;

        public Colour()
        {
            Values = new byte[SIZE];
        }

        public byte[] Values { get; set; }

        static public void Serialize(ref byte[] data, int start, byte[] values)
        {
            data[start] = values[0];
            data[start + 1] = values[1];
            data[start + 2] = values[2];
        }

        static public byte[] Deserialize(byte[] data, int start)
        {
            return new byte[] { data[start], data[start + 1], data[start + 2] };
        }
    }
}
