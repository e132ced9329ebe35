using System;
using System.Collections.Generic;
using System.IO;
using BraveRia.Schema.SD;
using Zalvazo.Devices;
using Zalvazo.File;
using Zalvazo.Profiler;
using ProfileDevice = Zalvazo.Devices.ProfileDevice;
using Zalvazo.ProfileLinking;
using Zalvazo.StoredProfiler;
using Zalvazo.StoredProfiler.Plugins;

namespace Zalvazo.RATPro
{
    public class ProfileLinker<RatInterface> : ProfileLinker where RatInterface : RatProInterface, new()
    {
        private string m_profileFolder;
        private bool m_restoreDefaultProfile;
        RatInterface m_interface = new RatInterface();
        /// <summary>
        /// 255 means there is no slot to restore. An empty m_restoreFilepath means there is no file
        /// to re-upload.
        /// </summary>
        private byte m_restoreSlot = 255;
        private string m_restoreFilepath = string.Empty;

        public ProfileLinker(string linksFileName, string profileFolder)
            : base(linksFileName)
        {
            m_profileFolder = profileFolder;
        }

        protected override void ProfileDevice(HidDevice device, ProfileLink link)
        {
            PR("ProfileDevice(device, link) called");

            // A link whose profile file is missing is ignored.
            if (!System.IO.File.Exists(link.Profile))
            {
                return;
            }

            using (ProfileDevice dev = OpenProfileDevice(device.LinkName))
            {
                FindAndSetProfile(dev, link.Profile);
            }
        }

        protected override void RestoreDevice(HidDevice device)
        {
            // Does nothing unless an earlier FindAndSetProfile recorded a slot or file to restore.
            if (m_restoreSlot == 255 && m_restoreFilepath == string.Empty)
            {
                return;
            }
            using (ProfileDevice dev = OpenProfileDevice(device.LinkName))
            {
                m_interface.ProfileDevice = dev;
                using (ProfileDeviceLock<RatInterface> rat = new ProfileDeviceLock<RatInterface>(m_interface))
                {
                    

                    // If the original profile's file was found on disk, it is re-uploaded into the
                    // original slot, and both restore markers are cleared.
                    if (m_restoreFilepath != string.Empty)
                    {
                        rat.LockedDeviceInterface.LoadSettings(m_restoreFilepath);
                        Profile profile;
                        List<byte[]> profilePackets= rat.LockedDeviceInterface.GetProfilePackets(rat.LockedDeviceInterface.ProfileDevice, m_restoreFilepath, m_restoreSlot, out profile);
                        SendProfilePackets(new SendProfileInfo() { 
                            Args = new ProfileUploadedEventArgs(rat.LockedDeviceInterface.ProfileDevice, m_restoreSlot, m_restoreFilepath, profile.Name),
                            ChangeToSlot = true, 
                            Device = rat.LockedDeviceInterface.ProfileDevice, 
                            Packets = profilePackets });

                        m_restoreSlot = 255;
                        m_restoreFilepath = string.Empty;
                    }
                    else if (m_restoreSlot != 255)
                    {
                        // If the original profile was a default one or had no file, its slot is
                        // cleared. Otherwise the device is just switched back to the original
                        // slot.
                        if (m_restoreDefaultProfile)
                        {
                            rat.LockedDeviceInterface.ClearProfile(m_restoreSlot);
                        }
                        else
                        {
                            RatProInterface.SetSelectedProfile(rat.LockedDeviceInterface.ProfileDevice, m_restoreSlot);
                        }
                        m_restoreSlot = 255;
                        m_restoreDefaultProfile = false;
                    }
                }
            }
        }

        /// <summary>
        ///     Loads from the current device and searches for the file. If the file doesn't match, the file is loaded
        ///     with the mode as set on the device.
        /// </summary>
        /// <param name="device">The device to perform this information on.</param>
        /// <param name="filename">The file to load and verify</param>
        private void FindAndSetProfile(ProfileDevice device, string filename)
        {
            m_interface.ProfileDevice = device;
            using (ProfileDeviceLock<RatInterface> rat = new ProfileDeviceLock<RatInterface>(m_interface))
            {
                try
                {
                    /*
                     * Profile setting of devices falls under the following behavior. 
                     * 1) See if the profile Id is on the device. 
                     *      Set the current slot to that.
                     *      
                     * 2) Else, see if the profile that the device is set to exists in a directory.
                     *      Say yes, send the profile and set the device on the profile GUID that's supposed to be set.
                     *      
                     * 3) If no and the original GUID isn't in the directory, set the original set GUID to default, save the profile and then set the new GUID and upload that.
                    */
                    rat.LockedDeviceInterface.LoadSettings(filename);

                    // The restore markers are this link's own: those of an earlier link that was
                    // never restored must not decide what this link's restore does.
                    m_restoreDefaultProfile = false;
                    m_restoreFilepath = string.Empty;

                    // get the current profile that the device is set to. We need to reset the profile back to this.
                    RatProInterface.GetSelectedProfile(device, out m_restoreSlot);

                    Profile linkProfile;
                    List<byte[]> profilePackets = rat.LockedDeviceInterface.GetProfilePackets(device, filename, m_restoreSlot, out linkProfile);

                    // check to see if the Id is on the device already in the 3 slots.
                    Guid foundId = Guid.Empty;
                    Guid restoreProfileId = Guid.Empty;
                    bool foundProfile = false;
                    for (byte loop = 0; loop < rat.LockedDeviceInterface.ProfileSlotCount; ++loop)
                    {
                        // The scan always reads the id in the restore slot, unless a match at a
                        // lower slot ends the loop early.
                        foundId = rat.LockedDeviceInterface.GetProfileId(loop);

                        // If we're on the restore profile... get the id..
                        if (loop == m_restoreSlot)
                        {
                            restoreProfileId = foundId;
                        }

                        // go with the device Id for this..
                        if (foundId == linkProfile.Id)
                        {
                            // then send the profile into that slot..
                            // We should have acquired the device lock at this point.
                            RatProInterface.SetSelectedProfile(device, loop);
                            foundProfile = true;
                            break;
                        }
                    }

                    // If we're here, then the profile id wasn't found on the RAT
                    if (!foundProfile)
                    {
                        // Get the current profile (We're restoring to this profile in the event we upload a new profile)
                        // m_restoreSlot is already set to what the profile device was set to, but we just need to
                        // know if it's the default profile or not.
                        if (restoreProfileId == Guid.Empty)
                        {
                            m_restoreDefaultProfile = true;
                        }
                        else if (FindGuidInDirectory(rat, restoreProfileId) == false)
                        {
                            m_restoreDefaultProfile = true;
                        }

                        // The link profile overwrites the current slot, and the device is switched
                        // to that slot.
                        SendProfilePackets(new SendProfileInfo
                        {
                            Device = device,
                            Packets = profilePackets,
                            Args = new ProfileUploadedEventArgs(device, m_restoreSlot, filename, linkProfile.Name),
                            ChangeToSlot = true
                        });
                    }
                }
                catch(Exception exp)
                {
                    PR("Exception Caught: " + exp.ToString());
                }
            }
        }

        /// <summary>
        ///     Loads a file from the list of profiles under a path and switches the device to that profile.
        /// </summary>
        /// <param name="currentProfileId">The profile ID that's currently loaded on the device.</param>
        /// <returns>True if successful.</returns>
        private bool FindGuidInDirectory(ProfileDeviceLock<RatInterface> lockedDevice, Guid currentProfileId)
        {
            List<string> fileList = GetFilePaths(m_profileFolder);
            if (fileList == null)
            {
                return (false);
            }
            foreach (string path in fileList)
            {
                try
                {
                    // This replaces the interface's loaded settings, so the link profile packets
                    // must already be built.
                    lockedDevice.LockedDeviceInterface.LoadSettings(path);
                    Profile loadedProfile;
                    lockedDevice.LockedDeviceInterface.GetProfilePackets(lockedDevice.LockedDeviceInterface.ProfileDevice, path, m_restoreSlot, out loadedProfile);

                    if (currentProfileId == loadedProfile.Id)
                    {
                        m_restoreFilepath = path;
                        return (true);
                    }
                }
                catch (Exception exp)
                {
                    PR("Exception Thrown: " + exp);
                }
            }
            return(false);
        }

        /// <param name="searched">The folders this search has been in: a folder reached again,
        /// through a shortcut to itself or to an ancestor, is not searched again.</param>
        public List<string> GetFilePaths(string parentPath, HashSet<string> searched = null)
        {
            if (Directory.Exists(parentPath) == false)
            {
                return null;
            }
            searched = searched ?? new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            if (!searched.Add(Path.GetFullPath(parentPath).TrimEnd(Path.DirectorySeparatorChar)))
            {
                return new List<string>();
            }

            // Subfolders and shortcut targets that are folders are searched recursively in sorted
            // order. Their files come before files at this level.
            List<string> listPaths = new List<string>(Directory.GetDirectories(parentPath));
            List<string> linkedPaths = new List<string>(Directory.GetFiles(parentPath, "*.lnk"));
            List<string> paths = new List<string>(); 

            ShortcutInformation info;
            foreach (string path in linkedPaths)
            {
                info = Shortcut.GetShortcutInformation(path);
                if (info != null && Directory.Exists(info.TargetPath))
                {
                    listPaths.Add(info.TargetPath);
                }
            }

            listPaths.Sort();
            foreach (string path in listPaths)
            {
                paths.AddRange(GetFilePaths(path, searched));
            }

            paths.AddRange(Directory.GetFiles(parentPath, "*." + Folders.Pr0fileExtension));

            return (paths);
        }

        #region Structures
        private struct ProfileInfo
        {
            public byte To { get; set; }
            public byte From { get; set; }
        }

        private struct SendProfileInfo
        {
            public ProfileDevice Device { get; set; }
            public List<byte[]> Packets { get; set; }
            public ProfileUploadedEventArgs Args { get; set; }
            public bool ChangeToSlot { get; set; }
        }
        #endregion

        /// <summary>
        /// The device that link and restore write to, opened by its link name.
        /// </summary>
        protected virtual ProfileDevice OpenProfileDevice(string linkName)
        {
            return new ProfileDevice(linkName);
        }

        #region Private
        private void SendProfilePackets(SendProfileInfo info)
        {
            PR("Sending packets");
            foreach (byte[] packet in info.Packets)
            {
                // Packets are sent in list order, which is the order GetProfilePackets built them in.
                // The slot switch and the uploaded event come only after every packet is sent.
                info.Device.SetFeature(packet);
            }

            if (info.ChangeToSlot)
            {
                RatProInterface.SetSelectedProfile(info.Device, info.Args.Slot);
            }

            PR("Finished");
            TorontoProfilerControl.FireProfileUploaded(info.Args);
        }

        private void PR(string message)
        {
        }
        #endregion
    }
}
