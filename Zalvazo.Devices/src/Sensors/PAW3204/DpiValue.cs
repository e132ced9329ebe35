namespace Zalvazo.Devices.Sensors.PAW3204
{
	public class DpiValue : Sensors.DpiValue
	{
        //
        // Constructors
        //
		public DpiValue() {}

		public DpiValue( DpiValue origonal )
			: base( origonal )
		{ }

		public DpiValue( ushort x, ushort y, bool linked )
			: base( x, y, linked )
		{ }

		//
		// Serializes the value and puts it into the raw byte array
		// Arguments:   byte[]		- raw data container
		//				value		 - what you want to place into the array
		//				start		 - start index into the array
		//				dpi step	 - What range of numbers to serialize.
		public static void Serialize( ref byte[] data, int start, int dpiStep, DpiValue value )
		{
			byte code = 0;

			// Only XAxis is encoded, and this sensor always has linked axes. Any value not listed,
			// including 600, stays as code 0.
			switch( value.XAxis )
			{
				case 800:  code = 1; break;
				case 1000: code = 2; break;
				case 1200: code = 3; break;
				case 1600: code = 4; break;
			}

            // Codes are at most 4, so the high bytes are always zero. Bytes 0..1 carry X, bytes
            // 2..3 carry Y, and the array needs at least 5 bytes from start.
            data[start]     = (byte)((code >> 8) & 0xFF);
            data[start + 1] = (byte)(code        & 0xFF);
            data[start + 2] = (byte)((code >> 8) & 0xFF);
			data[start + 3] = (byte)(code		 & 0xFF);
			data[start + 4] = 1; // encode if changed
		}
		//
		// Deserializes the data in the array
		// Arguments:   byte[]		- raw data container
		//				start		 - the start index into the array
		//				dpi step	 - if the serialized data is a range of numbers this is the step size in between them
		//
		public static void Deserialize( byte[] data, int start, int dpiStep, ref DpiValue value )
		{
			// Code 0, and any code not listed, reads back as 600, which pairs with code 0 on
			// write.
			ushort dpi = 600;

			// Only the low byte of the X pair is read; the Y bytes and the changed flag are
			// ignored.
			switch( data[start + 1] )
			{
				case 1: dpi = 800; break;
				case 2: dpi = 1000; break;
				case 3: dpi = 1200; break;
				case 4: dpi = 1600; break;
			}

			value.XAxis = dpi;
			value.YAxis	= dpi;
			value.Linked = true;
		}

		public override void Serialize( ref byte[] data, int start, int dpiStep )
		{
			Serialize( ref data, start, dpiStep, this );
		}

		public override void Deserialize( byte[] data, int start, int dpiStep )
		{
			// Decodes into a temporary and then copies, so this instance keeps its identity as
			// Value does in PrecisionAim.
			DpiValue temp = new DpiValue();
			Deserialize( data, start, dpiStep, ref temp );
			Copy( temp );
		}

        public override Sensors.DpiValue Clone()
        {
            return new DpiValue(this);
        }
    }
}
