/*
 * Downloads the body of a URI's response into a local file in 64 KB blocks, either on the calling
 * thread or on a new background thread. AsyncDownloadUriToFile checks connectivity and starts
 * Thread_Downloader, which unpacks its argument array, calls DownloadUriToFile and then invokes
 * the finished handler. DownloadUriToFile resets the shared state and copies the stream until end
 * of data or a stop request. It deletes the file unless the copy completed. The fields are written
 * by the download thread and read through the properties by other threads without locking.
 */
using System;
using System.Net;
using System.IO;

namespace Zalvazo.Internet
{
    public class Download
    {
        bool            m_stopDownload      = false;
        bool            m_isDownloading     = false;
        uint            m_bytesDownloaded   = 0;
        bool            m_downloadSuccess   = false;
        string          m_filename          = null;

        /// <summary>
        /// Assigning either true or false requests a stop. The flag is checked once per block, and
        /// DownloadUriToFile clears it when it starts, so a stop set before a download begins has
        /// no effect.
        /// </summary>
        public bool StopDownload
        {
            set
            {
                m_stopDownload = true;
            }
        }

        public bool IsDownloading
        {
            get
            {
                return m_isDownloading;
            }
        }

        /// <summary>
        /// Updated after each read, so it grows in steps of at most 65536 bytes.
        /// </summary>
        public uint BytesDownloded
        {
            get
            {
                return m_bytesDownloaded;
            }
        }

        public bool DownloadSuccess
        {
            get
            {
                return m_downloadSuccess;
            }
        }

        public string Filename
        {
            get
            {
                return m_filename;
            }
        }

        /// <summary>
        /// Raised on the download thread after every read with null event args, including the final
        /// zero-byte read at end of stream.
        /// </summary>
        public event EventHandler DownloadProgress;

        public bool AsyncDownloadUriToFile(string filename, Uri locationUri, EventHandler finishedEvent)
        {
            if( Connection.IsInternetConnected() == false )
            {
                return false;
            }
            // The three values travel in one object array because the thread start method takes a
            // single object, and Thread_Downloader reads them back by position. Returning true
            // means only that the thread was started, not that the download succeeded.
            new System.Threading.Thread(Thread_Downloader).Start(new object[] { filename, locationUri, finishedEvent });
            return true;
        }

        void Thread_Downloader(object arg)
        {
            string filenameToCleanup = null;

            try
            {
                // A background thread does not keep the process alive while a download is
                // unfinished.
                System.Threading.Thread.CurrentThread.IsBackground = true;

                object[] args   = arg as object[];
                filenameToCleanup       = (string)args[ 0 ];
                Uri locationUri         = args[ 1 ] as Uri;
                EventHandler handler    = args[2   ] as EventHandler;

                // Download errors are caught inside this call, so the handler still runs
                // afterwards and must read DownloadSuccess to learn the outcome.
                DownloadUriToFile( filenameToCleanup, locationUri );

                if (handler != null)
                {
                    handler.Invoke( this , null );
                }
            }
            catch
            {
                // A finished handler that throws after a good download leaves the file in place.
                if (m_downloadSuccess == false && string.IsNullOrEmpty( filenameToCleanup ) == false)
                {
                    System.IO.File.Delete( filenameToCleanup );
                }
            }
        }

        public bool DownloadUriToFile(string filename, Uri location)
        {
            const int blockSize         = 65536;
            // Resetting all state first lets the same object be reused for a later download.
            m_downloadSuccess           = false;    // assume failure
            m_stopDownload              = false;    // set to local false so we can start the download
            m_filename                  = filename;
            m_isDownloading             = true;
            m_bytesDownloaded           = 0;    // Reset bytes downloaded.

            if (Connection.IsInternetConnected() == false)
            {
                m_isDownloading = false;
                return m_downloadSuccess;  
            }

            FileStream fs = null;
            try
            {
                
                fs = System.IO.File.Create( filename );
                WebRequest wr = WebRequest.Create( location );
                WebResponse rsp         = wr.GetResponse();
                BinaryReader reader     = new BinaryReader( rsp.GetResponseStream() );
                BinaryWriter writer     = new BinaryWriter( fs );
                byte[] bytes            = new byte[blockSize];
                int count = -1;
                // Starting count at -1 makes the loop run at least once. For example, a
                // 100000-byte body reads 65536 bytes, then 34464, then 0, and the loop ends.
                while ((count != 0) && (m_stopDownload == false))
                {
                    count = reader.Read( bytes , 0 , blockSize );
                    if (count > 0)
                    {
                        writer.Write( bytes , 0 , count );
                    }
                    m_bytesDownloaded += (uint)count;
                    if (DownloadProgress != null)
                    {
                        DownloadProgress( this , null );
                    }
                }

                reader.Close();
                writer.Flush();
                writer.Close();

                // A stop request leaves success false, so the partial file is deleted below.
                m_downloadSuccess = m_stopDownload == false;
            }
            catch (Exception)
            {
            }
            // After any exception success is still false, so the stream is closed here and the
            // file is then deleted.
            if (fs != null)
            {
                fs.Close();
            }
            if (m_downloadSuccess == false)
            {
                System.IO.File.Delete( filename );
            }
            m_isDownloading = false;
            return m_downloadSuccess;
        }
    }
}
