/*
 * Holds the settings of a shell link and writes them to a .lnk file through a late-bound COM shell
 * object. SetupDirectoryInfo fills the target, icon and link path for a folder shortcut, and
 * CreateShortcut then creates the link at FullName, copies the properties onto it and saves it.
 * FullName and the other properties must therefore be set before CreateShortcut is called.
 */
using System;

namespace Zalvazo.File
{
    public sealed class ShortcutInformation
    {
        public ShortcutInformation() 
        {
            // WindowStyle starts at 1 and keeps that value unless the caller sets another.
            WindowStyle = 1;
        }

        public string Arguments { get; set; }
        public string Description { get; set; }
        public string FullName { get; set; }
        public string Hotkey { get; set; }
        public string IconLocation { get; set; }
        public string TargetPath { get; set; }
        public int WindowStyle { get; set; }
        public string WorkingDirectory { get; set; }

        public void CreateShortcut()
        {
            // The shell object is typed dynamic, so CreateShortcut, the property setters and Save
            // are resolved at run time.
            dynamic shellObject = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("72C24DD5-D70A-438B-8A42-98424B88AFB8")));
            try
            {
                // FullName is the whole link file name, ".lnk" included (as SetupDirectoryInfo
                // builds it).
                var shortcut = shellObject.CreateShortcut(FullName);
                try
                {
                    shortcut.Arguments = Arguments;
                    shortcut.Description = Description;
                    shortcut.IconLocation = IconLocation;
                    shortcut.TargetPath =  TargetPath;

                    shortcut.WindowStyle = WindowStyle;
                    shortcut.WorkingDirectory = WorkingDirectory;

                    shortcut.Save();
                }
                finally
                {
                    // Each COM object is released in its own finally block, so both are freed even
                    // when a setter or Save throws; the shortcut is released before the shell
                    // object that made it.
                    System.Runtime.InteropServices.Marshal.FinalReleaseComObject(shortcut);
                }
            }
            finally
            {
                System.Runtime.InteropServices.Marshal.FinalReleaseComObject(shellObject);
            }
        }
        public void SetupDirectoryInfo(string dir, string linkDir)
        {
            TargetPath = dir;
            // The icon path is left empty and the icon index is 0.
            IconLocation = ",0";
            // The last path segment names the link; a separator at the end of dir is dropped first,
            // so that segment is the folder's name.
            string[] segments = dir.TrimEnd(System.IO.Path.DirectorySeparatorChar).Split(new char[] { System.IO.Path.DirectorySeparatorChar });
            // For example, dir "C:\Games\Tools\" is trimmed to "C:\Games\Tools", its last segment
            // is "Tools", and FullName becomes linkDir + "\Tools.lnk".
            FullName = linkDir + System.IO.Path.DirectorySeparatorChar + segments[segments.Length - 1] + ".lnk";
        }

    }
}
