using System;

namespace Zalvazo.RATPro
{
	// This class is designed to be used for profile edit mode where the device needs to be locked while changes are being made
	public class ProfileDeviceLock<RatInterface> : IDisposable where RatInterface : RatProInterface
	{
        // Object has been disposed
        private bool m_disposed = false;

        // Unique lock id
        private Guid m_lockId = Guid.Empty;

		#region Public/Internal Methods

		/// <summary>
		/// Throws when LockProfileDevice returns false, so an instance only exists while it holds
		/// the lock.
		/// </summary>
		public ProfileDeviceLock(RatInterface deviceInterface)
		{
            LockedDeviceInterface = deviceInterface;
            m_lockId = Guid.NewGuid();
            if (!LockedDeviceInterface.LockProfileDevice(m_lockId))
            {
                throw new Exception("Unable to obtain device lock");
            }
		}

        #endregion

        public RatInterface LockedDeviceInterface { get; private set; }

		/// <summary>
		/// Releases the lock under the same id it was taken with, then clears ProfileDevice. The
		/// early return makes a second Dispose do nothing, so the device is unlocked and detached
		/// only once.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (m_disposed)
			{
				return;
			}
			
            // Unlock our profile device
            LockedDeviceInterface.UnlockProfileDevice(m_lockId);
			LockedDeviceInterface.ProfileDevice = null;
			m_disposed = true;
		}
	
		#region IDisposable Members

		public void Dispose()
		{
			Dispose(true);
			// Dispose already released the lock, so finalization is skipped.
			GC.SuppressFinalize(this);
		}

		#endregion
	}
}
