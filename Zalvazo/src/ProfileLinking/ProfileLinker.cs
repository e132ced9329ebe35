using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Xml;
using Zalvazo.Devices;
using Zalvazo.Profiler.Plugins;

namespace Zalvazo.ProfileLinking
{
    /// <summary>
    /// Switches every device to a linked profile while a linked program runs, and back when it
    /// ends. The links come from an XML file read on Start:
    /// &lt;ProgramLinks&gt;&lt;Link Program="C:\Games\Game.exe" Profile="C:\Profiles\Game.pr0" /&gt;&lt;/ProgramLinks&gt;.
    /// Running programs are found by polling the process list; the first link in the file whose
    /// program runs is the active one.
    /// </summary>
    public class ProfileLinker : IPlugin, ITorontoDeviceAware
    {
        #region Declarations

        private const int PollInterval = 2000;

        private string m_linksFileName;
        private List<ProfileLink> m_links = new List<ProfileLink>();
        private List<TorontoDevice> m_devices = new List<TorontoDevice>();
        /// <summary>Profile each device had before the link was applied, by link name.</summary>
        private Dictionary<string, string> m_savedProfiles = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private ProfileLink m_activeLink;
        private Timer m_pollTimer;

        #endregion

        #region Constructor

        public ProfileLinker(string linksFileName)
        {
            m_linksFileName = linksFileName;
        }

        #endregion

        #region IPlugin Implementation

        public void Start()
        {
            lock (m_devices)
            {
                m_links = ReadLinks(m_linksFileName);
                if (m_pollTimer == null)
                {
                    m_pollTimer = new Timer(Event_PollTimer, null, 0, PollInterval);
                }
            }
        }

        /// <summary>
        /// Stops polling and gives the devices their own profiles back.
        /// </summary>
        public void Stop()
        {
            lock (m_devices)
            {
                if (m_pollTimer != null)
                {
                    m_pollTimer.Dispose();
                    m_pollTimer = null;
                }
                ActivateLink(null);
            }
        }

        public void Pause()
        {
            Stop();
        }

        public void Resume()
        {
            Start();
        }

        #endregion

        #region ITorontoDeviceAware Implementation

        public void AddDevice(TorontoDevice device)
        {
            lock (m_devices)
            {
                m_devices.Add(device);
                if (m_activeLink != null)
                {
                    try
                    {
                        ProfileDevice(device, m_activeLink);
                    }
                    catch (Exceptions.DeviceException)
                    {
                    }
                }
            }
        }

        public void RemoveDevice(TorontoDevice device)
        {
            lock (m_devices)
            {
                m_devices.RemoveAll(d => string.Compare(d.LinkName, device.LinkName, true, CultureInfo.InvariantCulture) == 0);
                m_savedProfiles.Remove(device.LinkName);
            }
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Keeps the device's profile and puts the linked one on it.
        /// </summary>
        protected virtual void ProfileDevice(HidDevice device, ProfileLink link)
        {
            TorontoDevice torontoDevice = device as TorontoDevice;
            if (torontoDevice == null)
            {
                return;
            }
            if (!m_savedProfiles.ContainsKey(device.LinkName))
            {
                m_savedProfiles[device.LinkName] = torontoDevice.Profile;
            }
            torontoDevice.Profile = link.Profile;
        }

        /// <summary>
        /// Puts back the profile kept by ProfileDevice, or clears the device when it had none.
        /// </summary>
        protected virtual void RestoreDevice(HidDevice device)
        {
            TorontoDevice torontoDevice = device as TorontoDevice;
            string profile;
            if (torontoDevice == null || !m_savedProfiles.TryGetValue(device.LinkName, out profile))
            {
                return;
            }
            m_savedProfiles.Remove(device.LinkName);
            if (string.IsNullOrEmpty(profile))
            {
                torontoDevice.ClearProfile();
            }
            else
            {
                torontoDevice.Profile = profile;
            }
        }

        /// <summary>
        /// Looks at the running programs once and switches the devices when the active link
        /// changed.
        /// </summary>
        protected void PollPrograms()
        {
            List<string> running = new List<string>();
            foreach (Process process in Process.GetProcesses())
            {
                try
                {
                    running.Add(process.ProcessName);
                }
                catch (InvalidOperationException)
                {
                    // The process ended while the list was read.
                }
                process.Dispose();
            }

            lock (m_devices)
            {
                if (m_pollTimer == null)
                {
                    // Stopped while the list was read.
                    return;
                }
                ProfileLink found = null;
                foreach (ProfileLink link in m_links)
                {
                    string program = Path.GetFileNameWithoutExtension(link.Program);
                    if (running.Exists(name => string.Compare(name, program, true, CultureInfo.InvariantCulture) == 0))
                    {
                        found = link;
                        break;
                    }
                }
                ActivateLink(found);
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Restores the devices from the old link and profiles them with the new one; nothing
        /// happens when the link did not change.
        /// </summary>
        private void ActivateLink(ProfileLink link)
        {
            if (link == m_activeLink)
            {
                return;
            }
            foreach (TorontoDevice device in m_devices)
            {
                try
                {
                    if (m_activeLink != null)
                    {
                        RestoreDevice(device);
                    }
                    if (link != null)
                    {
                        ProfileDevice(device, link);
                    }
                }
                catch (Exceptions.DeviceException)
                {
                }
            }
            m_activeLink = link;
        }

        /// <summary>
        /// Every Link element with a Program and a Profile attribute; no file means no links.
        /// </summary>
        private static List<ProfileLink> ReadLinks(string fileName)
        {
            List<ProfileLink> links = new List<ProfileLink>();
            if (!System.IO.File.Exists(fileName))
            {
                return links;
            }
            XmlDocument document = new XmlDocument();
            try
            {
                document.Load(fileName);
            }
            catch (XmlException)
            {
                // A damaged file links nothing rather than stopping the profiler.
                return links;
            }
            foreach (XmlElement element in document.GetElementsByTagName("Link"))
            {
                string program = element.GetAttribute("Program");
                string profile = element.GetAttribute("Profile");
                if (program.Length > 0 && profile.Length > 0)
                {
                    links.Add(new ProfileLink(program, profile));
                }
            }
            return links;
        }

        private void Event_PollTimer(object state)
        {
            try
            {
                PollPrograms();
            }
            catch (Exception)
            {
                // A failed poll is retried at the next tick.
            }
        }

        #endregion
    }
}
