/*
 * Control endpoint for firmware transfer: it sends the vendor commands that start an upload or a
 * download, and the one that ends an upload with its checksum, all on the same index.
 */
namespace Zalvazo.Devices.FirmwareUpdate._506C 
{
	using System;
	using Zalvazo.Exceptions;

	public class FirmwareTransferDeviceControl : ZalvazoDevice
	{
		private const ushort FirmwareUploadValue = 0x506C ; // 'Pl' in ASCII
		private const ushort FirmwareDownValue = 0x506B ; // 'Pk' in ASCII
        private const ushort FirmwareTransferIndex = 0x015F; // Index of 351
		/// <summary>
		/// Out requests start a transfer; the in request ends an upload and reads back the device's
		/// reply.
		/// </summary>
		private const byte VendorRequestOut = 0x91 ;
		private const byte VendorRequestIn = 0x90 ;
		private const byte Ack = 0x01 ;
		private const byte Nack = 0x00 ;
	
		public FirmwareTransferDeviceControl( string linkName ) : base( linkName )
		{
		}

		public static Guid InterfaceGuid
        {
            get { return FirmwareTransfer.InterfaceGuid; }
        }

		public bool SendStartFirmwareUpload()
		{
			return VendorCommandOut(VendorRequestOut, FirmwareUploadValue, FirmwareTransferIndex);
		}

		/// <summary>
		/// Sends the checksum as the request value and reads one reply byte. It returns true only
		/// when that byte is Ack (0x01) and false for any other byte, and it throws DeviceException
		/// when the request itself fails.
		/// </summary>
		public bool SendEndFirmwareUpload( ushort checksum )
		{
			bool retval = false ;

			byte[] response = new byte[1];

			if ( !VendorCommandIn( VendorRequestIn, 
									checksum, 
									FirmwareTransferIndex,
									response ) )
			{
				throw new DeviceException( "Send End firmware transfer vendor command failed." );
			}

			// Check if the device accepted the transfer by inspecting the response 
			// to the sent checksum.
			if (response[0] == Ack)
			{
				retval = true;
			}

			return retval ;
		}

        public bool SendStartFirmwareDownLoad()
        {
            return VendorCommandOut(VendorRequestOut, FirmwareDownValue, FirmwareTransferIndex);
        }

		internal override void PR( string msg )
		{
			Device.PR( "FirmwareTransferDeviceControl: ", msg );
		}
	}
}
