/*
 * Reads the properties of a Windows .lnk shortcut. It checks the path, creates a late-bound COM
 * shell object from a fixed class ID, and copies the shortcut's fields into a new
 * ShortcutInformation. Nested finally blocks release both COM objects even if reading a property
 * throws.
 */
namespace Zalvazo.File
{
    using System;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Runtime.CompilerServices;
    using Microsoft.CSharp.RuntimeBinder;

    public static class Shortcut
    {
        public static ShortcutInformation GetShortcutInformation(string shortcutFilename)
        {
            ShortcutInformation ret = null;
            // Checks run in order: empty name, then existence, then extension. Each failure throws
            // rather than returning null.
            if (string.IsNullOrEmpty(shortcutFilename))
            {
                throw new ArgumentException("Zalvazo.File.Filenames: ResolveShortcut: shortcutFilename is either NULL or an Empty string.");
            }
            if (!File.Exists(shortcutFilename))
            {
                throw new FileNotFoundException("Zalvazo.File.Filenames: ResolveShortcut: shortcutFilename: <" +
                    shortcutFilename + "> Does not exist.");
            }
            // The comparison ignores case, so "A.LNK" passes while "a.url" throws
            // ArgumentException.
            if (!Path.GetExtension(shortcutFilename).Equals(".lnk", StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException("Zalvazo.File.Filenames: ResolveShortcut: shortcutFilename is not a valid shortcut <" + shortcutFilename + ">");
            }
            Type shellType = Type.GetTypeFromCLSID(new Guid("72C24DD5-D70A-438B-8A42-98424B88AFB8"));
            // Members on these dynamic objects are bound at run time, so a missing member fails
            // only when it is used.
            dynamic shellObject = Activator.CreateInstance(shellType);
            try
            {
                dynamic shortcut = shellObject.CreateShortcut(shortcutFilename);
                try
                {
                    ret = new ShortcutInformation();
                    ret.Arguments = shortcut.Arguments;
                    ret.Description = shortcut.Description;
                    ret.FullName = shortcut.FullName;
                    ret.Hotkey = shortcut.Hotkey;
                    ret.IconLocation = shortcut.IconLocation;
                    ret.TargetPath = shortcut.TargetPath;
                    ret.WindowStyle = shortcut.WindowStyle;
                    ret.WorkingDirectory = shortcut.WorkingDirectory;
                }
                finally
                {
                    // The shortcut is released before the shell object that created it.
                    Marshal.FinalReleaseComObject(shortcut);
                }
            }
            finally
            {
                Marshal.FinalReleaseComObject(shellObject);
            }
            return ret;
        }
    }
}
