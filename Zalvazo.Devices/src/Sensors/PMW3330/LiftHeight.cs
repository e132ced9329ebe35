using System;
using System.ComponentModel;

namespace Zalvazo.Devices.Sensors.PMW3330
{
    using Zalvazo.WPF_ControlLib.MVVM;
    public class LiftHeight : BindableBase
    {
        public const int SIZE = 1;

        /// <summary>
        /// Unset is 0xFF so it cannot collide with a real distance; Off, _2mm and _3mm take 0, 1
        /// and 2.
        /// </summary>
        public enum Distance : ushort
        {
            Unset = 0xFF,
			Off = 0,
			_2mm,
            _3mm
        }

        private Distance m_value = Distance.Off;
        public Distance Value
        {
            get { return m_value; }
            set { Set( "Value", ref m_value, value ); }
        }

		//
		// Description: Serializes the value and puts it into the raw byte array
		// Arguments:   byte[] - raw data container
		//				value  - what you want to place into the array
		//				start  - start index into the array
		//
        public static void Serialize( ref byte[] data, int start, Distance value )
        {
			// Unset would otherwise be written as the byte 0xFF and sent to the device.
			if ( value == LiftHeight.Distance.Unset )
				throw new InvalidOperationException( "LiftHeight is unset" );
				
			data[start] = (byte)value; 
        }
		//
		// Description: Deserializes the data in the array
		// Arguments:   byte[] - raw data container
		//				start  - the start index into the array
		//
        public static LiftHeight.Distance Deserialize( byte[] data, int start )
        {
			// Any byte is cast without checking, so 0xFF reads back as Unset and other unknown
			// bytes give undefined enum values.
			return (LiftHeight.Distance) data[start]; 
        }

        public void Serialize( ref byte[] data, int index )
        {
            Serialize( ref data, index, Value );
        }
    }
}
