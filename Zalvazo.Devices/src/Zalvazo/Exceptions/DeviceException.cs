using System;
using System.Runtime.Serialization;
using System.Windows.Forms;

namespace Zalvazo.Exceptions
{
    /// <summary>
    /// Serializable with the protected serialization constructor below, so the exception can cross
    /// serialization boundaries while keeping its message and inner exception.
    /// </summary>
    [Serializable]
    public class DeviceException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceException"/> class.
        /// </summary>
        public DeviceException()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceException"/> class.
        /// </summary>
        /// <param name="str">The message.</param>
        public DeviceException(string str)
            : base(str)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceException"/> class.
        /// </summary>
        /// <param name="str">The message.</param>
        /// <param name="inner">The inner exception.</param>
        public DeviceException(string str, Exception inner)
            : base(str, inner)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceException"/> class.
        /// </summary>
        /// <param name="info">The info.</param>
        /// <param name="context">The context.</param>
        protected DeviceException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
