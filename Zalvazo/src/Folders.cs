using System;
using System.IO;

namespace Zalvazo
{
    /// <summary>
    /// The root folders of the programs' data (profiles, links file) and of their installs, and
    /// the profile file extension.
    /// </summary>
    public static class Folders
    {
        /// <summary>Extension of profile files, without the dot.</summary>
        public const string Pr0fileExtension = "pr0";

        /// <summary>Data root shared by the programs; each keeps its profiles in a folder below.</summary>
        public static string MadCatzRoot
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Zalvazo"); }
        }

        /// <summary>Install root; each program's executables lie in a folder below.</summary>
        public static string MadCatzProgramsRoot
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "Zalvazo"); }
        }
    }
}
