using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;

using Zalvazo.ProfileControl.StoredProfiles;
using Zalvazo.ProfileEditorControl;

namespace Zalvazo.RATPro
{
    public class ProfileFolderMonitor
    {
        private FileSystemWatcher m_watcher;
        private Guid m_deviceBalias;
        /// <summary>
        /// The folders the scan has been in, so one reached again through a shortcut is not
        /// searched again.
        /// </summary>
        private HashSet<string> m_searchedFolders = new HashSet<string>(StringComparer.OrdinalIgnoreCase);


        public ProfileFolderMonitor(string folder, Guid deviceBalias)
        {
            m_deviceBalias = deviceBalias;
            // The table exists before the watcher raises its first event.
            LoadedProfiles = new Dictionary<string, Guid>();
            m_watcher = new FileSystemWatcher(folder);

            m_watcher.IncludeSubdirectories = true;
            // Only profile files are opened; a folder or another file would never open.
            m_watcher.Filter = "*.pr0";
            m_watcher.NotifyFilter = NotifyFilters.FileName | NotifyFilters.DirectoryName | NotifyFilters.LastWrite | NotifyFilters.LastAccess;
            m_watcher.Created += new FileSystemEventHandler(Event_OnCreated);
            m_watcher.Deleted += new FileSystemEventHandler(Event_OnDeleted);

            // Begin watching.
            m_watcher.EnableRaisingEvents = true;

            DirectorySearch(folder);
        }

        public Dictionary<string, Guid> LoadedProfiles 
        {
            get;
            private set;
        }


        void Event_OnDeleted(object sender, FileSystemEventArgs e)
        {
            // Remove returns false for an unknown path, so deleting a folder or a non-profile file
            // leaves the table unchanged. The watcher's events and the scan share the table.
            lock (LoadedProfiles)
            {
                LoadedProfiles.Remove(e.FullPath);
            }
        }


        void Event_OnCreated(object sender, FileSystemEventArgs e)
        {
            AddNewFile(e.FullPath);
        }


        void AddNewFile(string fullPath)
        {
            ProfileDoc p = new ProfileDoc();
            bool ret = false;

            //we may be ready waiting for the file to be created, just keep trying to open it.
            while (ret == false)
            {
                ret = p.Doc.File.Open(fullPath);
            }

            Guid newId = Pr0file.GetProfileId(p.CurrentProfile, m_deviceBalias);
            // A path both the scan and the watcher find keeps the Id read last.
            lock (LoadedProfiles)
            {
                LoadedProfiles[fullPath] = newId;
            }

        }


        void DirectorySearch(string directory)
        {
            try
            {
                if (!m_searchedFolders.Add(Path.GetFullPath(directory).TrimEnd(Path.DirectorySeparatorChar)))
                {
                    return;
                }

                // The initial scan loads only *.pr0 files, stored as full paths, the same form as
                // the event FullPath used for removal.
                var files = from file in Directory.GetFiles(directory, "*.pr0").Select(System.IO.Path.GetFullPath)
                            select file;

                foreach (string f in files)
                {
                    AddNewFile(f);
                }

                string[] directories = Directory.GetDirectories(directory);

                foreach (string d in directories)
                {
                    DirectorySearch(d);
                }

                string[] shortcutFiles = Directory.GetFiles(directory, "*.lnk");

                foreach (string f in shortcutFiles)
                {
                    // A new COM object is created for each shortcut and released in the finally
                    // blocks below. CreateShortcut on it reads the .lnk file's target.
                    dynamic shell = Activator.CreateInstance(Type.GetTypeFromCLSID(Guid.Parse("72C24DD5-D70A-438B-8A42-98424B88AFB8")));
                    try
                    {
                        var shortcut = shell.CreateShortcut(f);
                        try
                        {
                            // A shortcut's target is searched like a subfolder, so profiles
                            // reached through it go into the same table.
                            DirectorySearch(shortcut.TargetPath);
                        }
                        finally
                        {
                            System.Runtime.InteropServices.Marshal.FinalReleaseComObject(shortcut);
                        }
                    }
                    finally
                    {
                        System.Runtime.InteropServices.Marshal.FinalReleaseComObject(shell);
                    }
                }
            }
            catch { };
        }
    }
}
