using System.Net.NetworkInformation;

namespace Zalvazo.Internet
{
    /// <summary>
    /// Tells whether the machine has a network connection before a download is tried.
    /// </summary>
    public static class Connection
    {
        /// <summary>
        /// True when any network interface other than loopback or a tunnel is up.
        /// </summary>
        public static bool IsInternetConnected()
        {
            return NetworkInterface.GetIsNetworkAvailable();
        }
    }
}
