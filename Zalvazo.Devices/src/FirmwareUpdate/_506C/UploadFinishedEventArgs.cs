/*
 * Carries the 16-bit wrapping byte sum FirmwareTransfer computed for an upload.
 */
namespace Zalvazo.Devices.FirmwareUpdate._506C 
{
	using System;

	public class UploadFinishedEventArgs : EventArgs
	{
		public UploadFinishedEventArgs( ushort checksum )
		{
			Checksum = checksum;
		}

		public ushort Checksum
		{ get; set; }
	}
}
