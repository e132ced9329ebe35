/*
 * Moves a firmware image to and from a device through two separately supplied endpoints: a control
 * device that sends vendor commands and a bulk endpoint that carries the data. An upload checks
 * both endpoints, raises UploadStarted, sends the start command, sums the image bytes and hands
 * them to the bulk endpoint. A download sends its start command and asks the bulk endpoint for
 * 65536 bytes. Outcomes arrive as the bulk endpoint's events, which this class raises again with
 * itself as sender; UploadFinished also carries the checksum.
 */
namespace Zalvazo.Devices.FirmwareUpdate._506C 
{
	using System;
	using System.IO;
	using Zalvazo.Exceptions;
	using Zalvazo.Devices.BulkDevice;

	public class FirmwareTransfer
    {
		private const int PacketLength = 64;
        /// <summary>
        /// Byte count DownloadFirmware requests from the bulk endpoint.
        /// </summary>
        private const int FirmwareSize = 65536;
		private const int ReadWriteTimeout = 1000;

        private DataBulkEndpointDevice m_bulk = null;
        private FirmwareTransferDeviceControl m_control = null;
		/// <summary>
		/// 16-bit wrapping sum of the most recent upload's bytes, reported through UploadFinished.
		/// </summary>
		private ushort m_uploadChecksum = 0x0000;

        public event EventHandler UploadStarted ;
        public event EventHandler<ProgressEventArgs> UploadProgressUpdated ;
        public event EventHandler<ErrorEventArgs> UploadFailed ;
        public event EventHandler UploadFinished ;

        public event EventHandler DownloadStarted ;
        public event EventHandler<ProgressEventArgs> DownloadProgressUpdated ;
        public event EventHandler<ErrorEventArgs> DownloadFailed ;
        public event EventHandler<DownloadFinishedEventArgs> DownloadFinished ;

        /// <summary>
        /// Builds a new Guid on each call, always with the same value;
        /// FirmwareTransferDeviceControl returns this one too.
        /// </summary>
        public static Guid InterfaceGuid
        {
            get { return new Guid("98BCB86F-EDA9-49b8-97DC-2CD8A44FEC7F"); }
        }

		/// <summary>
		/// True only when both endpoints are set; UploadFirmware checks it, DownloadFirmware does
		/// not.
		/// </summary>
		public bool IsComplete
		{
			get { return (m_bulk != null) && (m_control != null) ; }
		}

        public DataBulkEndpointDevice Bulk
		{
			get
			{
				return m_bulk;
			}
			// Unhooks and disposes the previous endpoint before hooking the new one and opening it
			// with Open(true); assigning null only disposes the current one, so an endpoint given
			// here is disposed by this class.
			set
			{
				if ( m_bulk != null )
				{
                    m_bulk.UploadProgressUpdated -= Event_Bulk_UploadProgressUpdated;
                    m_bulk.UploadFailed -= Event_Bulk_UploadFailed;
                    m_bulk.UploadFinished -= Event_Bulk_UploadFinished;

                    m_bulk.DownloadProgressUpdated -= Event_Bulk_DownloadProgressUpdated;
                    m_bulk.DownloadFailed -= Event_Bulk_DownloadFailed;
                    m_bulk.DownloadFinished -= Event_Bulk_DownloadFinished;

                    m_bulk.Dispose();
				}

				m_bulk = value;

				if ( m_bulk != null )
				{
                    m_bulk.UploadProgressUpdated += Event_Bulk_UploadProgressUpdated;
                    m_bulk.UploadFailed += Event_Bulk_UploadFailed;
                    m_bulk.UploadFinished += Event_Bulk_UploadFinished;

                    m_bulk.DownloadProgressUpdated += Event_Bulk_DownloadProgressUpdated;
                    m_bulk.DownloadFailed += Event_Bulk_DownloadFailed;
                    m_bulk.DownloadFinished += Event_Bulk_DownloadFinished;

					m_bulk.Open( true );
				}
			}
		}

		public FirmwareTransferDeviceControl Control
		{
			get
			{
				return m_control;
			}
			set
			{
				m_control = value;
			}
		}

		public bool HasBulk
		{
			get { return m_bulk != null; }
		}

		public bool HasControl
		{
			get { return m_control != null; }
		}

		public void UploadFirmware(string filename)
        {
			this.UploadFirmware( File.ReadAllBytes( filename ) );
        }

        /// <summary>
        /// Throws for a null image, a missing endpoint or a rejected start command. UploadStarted
        /// has already been raised when the start command can fail. The transfer itself runs in the
        /// bulk endpoint, and its result comes back through the forwarded events.
        /// </summary>
        public void UploadFirmware(byte[] data)
        {
			if ( data == null )
            {
                throw new NullReferenceException("The parameter data is null.");
            }

			if ( IsComplete == false )
			{
				if ( HasBulk == false )
				{
					throw new DeviceException("Cannot upload the firmware because there is no bulk endpoint present.");
				}
				if ( HasControl == false )
				{
					throw new DeviceException("Cannot upload the firmware because there is no control endpoint present.");
				}
			}

			// Fire the upload started event
			FireUploadStartedEvent();

			// Send the firmware upload vendor command
			if ( Control.SendStartFirmwareUpload() == false )
			{
				throw new DeviceException("Cannot upload the firmware because the 'Start firmware transfer' vendor command failed.");
			}

			// Reset the upload checksum
			this.m_uploadChecksum = 0x0000;

			// Calculate sum of all uploaded bytes ( the checksum )
			for ( int i = 0 ; i < data.Length ; i++ )
			{
				// Wraps modulo 65536: 300 bytes of 0xFF sum to 76500, stored as 76500 − 65536 =
				// 10964 (0x2AD4).
				this.m_uploadChecksum = (ushort)( this.m_uploadChecksum + data[ i ] );
			}

			// Upload the firmware file
			this.Bulk.UploadData( data );
		}

        /// <summary>
        /// A rejected start command raises DownloadFailed here instead of throwing, and the data
        /// read arrives through DownloadFinished.
        /// </summary>
        public void DownloadFirmware()
        {
            FireDownloadStartedEvent();

            if (Control.SendStartFirmwareDownLoad())
            {
                Bulk.DownloadData(FirmwareSize);
            }
            else
            {
                FireDownloadFailed(new ErrorEventArgs(new DeviceException("Failed to send control endpoint the download start vendor command.")));
            }
        }

		private void FireUploadStartedEvent()
		{
			if ( this.UploadStarted != null )
			{
				this.UploadStarted( this, null );
			}
		}

		private void FireUploadFailedEvent( string message )
		{
			FireUploadFailedEvent( new Exception( message ) );
		}

		/// <summary>
		/// Wraps the exception in ErrorEventArgs, the same form the bulk endpoint's own failures
		/// arrive in.
		/// </summary>
		private void FireUploadFailedEvent( Exception exception )
		{
			if ( this.UploadFailed != null )
				this.UploadFailed( this, new ErrorEventArgs( exception ) );
		}

        private void FireDownloadStartedEvent()
        {
            if (DownloadStarted != null)
            {
                DownloadStarted(this, null);
            }
        }

        private void FireDownloadFailed(ErrorEventArgs e)
        {
            if (DownloadFailed != null)
            {
                DownloadFailed(this, e);
            }
        }

		private void Event_Bulk_UploadStarted( object sender, EventArgs e )
		{
			// Foward the event
			if ( this.UploadStarted != null )
			{
				this.UploadStarted( this, null );
			}
		}

		private void Event_Bulk_UploadProgressUpdated( object sender, ProgressEventArgs e )
		{
			// Forward the event
			if ( this.UploadProgressUpdated != null )
			{
				this.UploadProgressUpdated( this, e );
			}
		}

		private void Event_Bulk_UploadFailed( object sender, ErrorEventArgs e )
		{
			// Foward the event
			if ( this.UploadFailed != null )
			{
				this.UploadFailed( this, e );
			}
		}

		/// <summary>
		/// UploadFinished is a plain EventHandler, so handlers read the checksum by casting the
		/// event data to UploadFinishedEventArgs. A DeviceException thrown by a handler, such as
		/// SendEndFirmwareUpload's, becomes UploadFailed, and other exceptions pass through.
		/// </summary>
		private void Event_Bulk_UploadFinished( object sender, EventArgs e )
		{
			try
			{
				// Finish transfer by forwarding the chechsum to let the device check 
				// the integrety of the firmware.
				if ( this.UploadFinished != null )
				{				
					this.UploadFinished( this, new UploadFinishedEventArgs( this.m_uploadChecksum ) );
				}
			}
			catch ( DeviceException exception )
			{
				FireUploadFailedEvent( "Firmware upload failed because the SendEndFirmwareTransfer vendor command failed. Exception: " + exception.Message );
			}
		}

        private void Event_Bulk_DownloadProgressUpdated(object sender, ProgressEventArgs e)
        {
            if (DownloadProgressUpdated != null)
            {
                DownloadProgressUpdated(this, e);
            }
        }

        private void Event_Bulk_DownloadFailed(object sender, ErrorEventArgs e)
        {
            this.FireDownloadFailed(e);
        }

        private void Event_Bulk_DownloadFinished(object sender, DownloadFinishedEventArgs e)
        {
            if (DownloadFinished != null)
            {
                DownloadFinished(this, e);
            }
        }
	}
}
