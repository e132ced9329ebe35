// A stand-in for the branded shell's control library (assembly Mainstream), which is not part of this project.
using System.Windows;

namespace Zalvazo.Branding.Mainstream
{
    /// <summary>
    /// The branded shell's shared state: the event it raises when its explorer pane is shown or hidden.
    /// </summary>
    public class Mainstream
    {
        #region Fields

        private static readonly Mainstream s_instance = new Mainstream();

        #endregion

        #region Properties

        /// <summary>
        /// Gets the single instance.
        /// </summary>
        public static Mainstream Instance
        {
            get { return s_instance; }
        }

        #endregion

        #region Events

        /// <summary>
        /// Raised when the shell's explorer pane is shown or hidden.
        /// </summary>
        public event DependencyPropertyChangedEventHandler Explorer_IsVisible_Changed;

        #endregion
    }
}
