/*
 * Holds a lift-height setting as a one-byte enum value and converts it to and from one byte of a
 * buffer at a given offset. The instance Serialize writes the stored Value through the static
 * overload.
 */
namespace Zalvazo.Devices.Sensors.PMW3389
{
    public class LiftHeight
    {
        public const int SIZE = 1;

        public enum Distance : ushort
        {
            /// <summary>
            /// Unset is the constructor's default, and Serialize rejects it, so Value must be
            /// assigned before it is written.
            /// </summary>
            Unset = 0xFF,
            Off = 0,
            Calibrated = 1,
            _2mm = 2,
            _3mm = 3,
        };
        
        public LiftHeight()
        {
            Value = Distance.Unset;
        }

        public Distance Value { get; set; }

		public static void Serialize(ref byte[] data, int start, Distance value)
		{
            if (value == Distance.Unset)
				throw new System.InvalidOperationException("LiftHeight is unset");
			data[start] = (byte)value;
		}

        public static Distance Deserialize(byte[] data, int start)
        {
            // No range check is done, so any byte casts straight to Distance, even one with no
            // named member.
            return (Distance)data[start];
        }

        public void Serialize(ref byte[] data, int index)
		{
            Serialize(ref data, index, this.Value);
		}
    }
}
