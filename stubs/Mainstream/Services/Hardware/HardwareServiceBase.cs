// A stand-in for the branded shell's control library (assembly Mainstream), which is not part of this project.
namespace Zalvazo.Branding.Mainstream.Services.Hardware
{
    /// <summary>
    /// Base of a service that finds, holds and saves to the current device of type <typeparamref name="T"/>.
    /// </summary>
    public abstract class HardwareServiceBase<T> where T : class
    {
        /// <summary>
        /// Gets or sets the current device; null while there is none.
        /// </summary>
        public T Device { get; protected set; }

        /// <summary>
        /// Starts looking for the device.
        /// </summary>
        public abstract void Initialize();

        /// <summary>
        /// Stops looking for the device and lets it go.
        /// </summary>
        public abstract void Uninitialize();

        /// <summary>
        /// Stores the device's current settings on it; returns the device's result, 0 on success.
        /// </summary>
        public abstract int SaveToDevice();
    }
}
