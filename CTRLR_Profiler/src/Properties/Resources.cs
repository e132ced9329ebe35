/*
 * Loads the two tray icons from .ico files embedded in the assembly. Every property read builds a
 * new Icon from a manifest resource stream.
 */
using System.Drawing;
using System.IO;

namespace CTRLR_Profiler.Properties
{
    /// <summary>
    /// The tray icons, embedded in the assembly as .ico files.
    /// </summary>
    internal static class Resources
    {
        internal static Icon Unprofiled
        {
            get { return LoadIcon("Unprofiled.ico"); }
        }

        internal static Icon Profiled
        {
            get { return LoadIcon("Profiled.ico"); }
        }

        private static Icon LoadIcon(string name)
        {
            // The resource name is the namespace prefix plus the file name. The using block closes
            // the stream once the Icon constructor has returned.
            using (Stream stream = typeof(Resources).Assembly.GetManifestResourceStream("CTRLR_Profiler.Properties." + name))
            {
                return new Icon(stream);
            }
        }
    }
}
