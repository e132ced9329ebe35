using System.Windows.Controls;

namespace Zalvazo.ProfileControl
{
    /// <summary>
    /// The area of a command section that takes commands dropped on it; it accepts drops only
    /// between Initialize and Uninitialize.
    /// </summary>
    public class CommandReceiver : Control
    {
        private CommandReceiverSetup m_setup;

        /// <summary>
        /// The section this receiver belongs to.
        /// </summary>
        public CommandSection CommandSection { get; set; }

        public void Initialize()
        {
            AllowDrop = true;
        }

        public void Uninitialize()
        {
            AllowDrop = false;
        }

        public void Setup(CommandReceiverSetup setup)
        {
            m_setup = setup;
        }
    }

    /// <summary>
    /// The settings a command section hands to its receiver.
    /// </summary>
    public class CommandReceiverSetup
    {
    }
}
