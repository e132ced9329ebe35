using System;

namespace Zalvazo.RATPro
{
    /// <summary>
    /// The editor's command line. The tray UIs start the editor with "-l" followed by the link
    /// name of the device it is to open.
    /// </summary>
    public static class STCommandLineArgs
    {
        private const string LINK_SWITCH = "-l";

        /// <summary>
        /// The device link name given with -l, or null when the editor was started without it.
        /// </summary>
        public static string LinkName
        {
            get { return GetLinkName(Environment.GetCommandLineArgs()); }
        }

        /// <summary>
        /// Returns the text after the first argument that starts with -l, or null.
        /// </summary>
        internal static string GetLinkName(string[] args)
        {
            foreach (string arg in args)
            {
                string trimmed = arg.Trim();
                if (trimmed.StartsWith(LINK_SWITCH, StringComparison.Ordinal))
                {
                    return trimmed.Substring(LINK_SWITCH.Length);
                }
            }
            return null;
        }
    }
}
