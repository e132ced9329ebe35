using System.Drawing;
using System.IO;

namespace FPP_Profiler.Properties
{
    /// <summary>
    /// The tray icon, embedded in the assembly as an .ico file.
    /// </summary>
    internal static class Resources
    {
        internal static Icon Profiled
        {
            get
            {
                using (Stream stream = typeof(Resources).Assembly.GetManifestResourceStream("FPP_Profiler.Properties.Profiled.ico"))
                {
                    return new Icon(stream);
                }
            }
        }
    }
}
