/*
 * Drives a tray context menu for a device whose interface type is chosen by the generic argument.
 * Setup creates one menu item per profile slot, and BuildContextMenu places those items between
 * separators. UpdateContextMenu starts a background thread that reads slot names from the device;
 * uploads and clears build packet lists and send them on their own worker threads. Both background
 * paths take DeviceLock first and then the interface's Guid-keyed device lock, so they run one at
 * a time. Calls that touch the UI from those threads or from interface events go through
 * m_threadHelper.MakeThreadSafe.
 */
#region

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using BraveRia.Schema.SD;
using Pr0fileEditorForms;
using Zalvazo.Devices;
using Zalvazo.Helpers;
using Zalvazo.ProfileControl;
using Zalvazo.Profiler;
using Zalvazo.StoredProfiler;
using RatSensor = Zalvazo.RATPro.RatProInterface.SupportedSensors;

#endregion

namespace Zalvazo.RATPro
{
    /// <summary>
    /// The new() constraint lets the constructor create the interface itself, so each ProfilerUi
    /// owns its interface and disposes it in Dispose(bool).
    /// </summary>
    public class ProfilerUi<RatInterface> : ProfilerUi, IDisposable
        where RatInterface : RatProInterface, new()
    {
        #region Properties (3)

        public RatInterface Interface { get; private set; }

        private ProfileDevice Device
        {
            get { return Interface.ProfileDevice; }
            set { Interface.ProfileDevice = value; }
        }

        private bool IsDisposed { get; set; }

        #endregion //Properties (3)

        #region Fields (8)

        /// <summary>
        /// Worker threads and interface events route their menu updates through this helper rather
        /// than touching ToolStrip items directly.
        /// </summary>
        private readonly Threading m_threadHelper = new Threading();
        private readonly ToolStripMenuItem m_dirButton = new ToolStripMenuItem();
        private readonly object m_profileNameThreadLock = new object();
        private ContextMenuStrip m_menuStrip;
        /// <summary>
        /// Index in the menu strip of the first slot item, so slot n is Items[n +
        /// m_startIndexOfProfileSlots]. For example, on an empty strip the folder button and
        /// separator come first, giving 2, and slot 0 sits at Items[2].
        /// </summary>
        private int m_startIndexOfProfileSlots;
        private ToolStripMenuItem[] m_profileMenuItems;
        private string m_profilePath;
        /// <summary>
        /// Guarded by m_profileNameThreadLock. A live thread here means a slot-name read is still
        /// running.
        /// </summary>
        private Thread m_profileNameThread;

        #endregion //Fields

        public ProfilerUi()
        {
            // Subscribed at construction so that changes to the selected slot move the menu's
            // selected item.
            Interface = new RatInterface();
            Interface.SelectedProfileChanged += Event_SelectedProfileChanged;
        }

        public override void Setup(string deviceName, HidDevice device, string profileDirectory, Icon unprofiledIcon,
            Icon profiledIcon, string userInterface)
        {
            // BuildContextMenu indexes m_profileMenuItems, so the array is filled here before
            // base.Setup runs.
            Device = new ProfileDevice(device.LinkName);
            m_profileMenuItems = new ToolStripMenuItem[Interface.ProfileSlotCount];
            for (int i = 0; i < Interface.ProfileSlotCount; i++)
            {
                ToolStripMenuItem profileItem = new ToolStripMenuItem();
                profileItem.MouseDown += Event_ToolStripItem_MouseDown;
                // The Tag carries the slot index. BuildContextMenu stores it again as a byte,
                // which is the type the click and name handlers unbox.
                profileItem.Tag = i;
                m_profileMenuItems[i] = profileItem;
            }

            base.Setup(deviceName, device, profileDirectory, unprofiledIcon, profiledIcon, userInterface);
            // Starts unprofiled until IsProfileActive reads the device.
            IsProfiled = false;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public override void ClearProfile()
        {
            // Clear packets target the interface's currently selected slot. The event args carry
            // an empty file name and profile name because no file is involved.
            List<byte[]> packets = Interface.GetClearProfilePackets(Interface.Sensor, Interface.SelectedProfile);
            SendProfileInfo info = new SendProfileInfo()
            {
                Packets = packets,
                Args = new ProfileUploadedEventArgs(DeviceLock, Interface.SelectedProfile, string.Empty, string.Empty),
            };
            // Returns at once; the packets are written on a worker thread.
            SendProfilePackets(info);
        }

        public override void SetProfile(string filename)
        {
            SetProfile(filename, Interface.SelectedProfile);
        }

        public override void Close()
        {
            // The base closes first, then the interface is disposed.
            base.Close();
            Dispose();
        }

        /// <summary>
        /// The base's status timer asks this each tick; the selected slot counts as profiled when
        /// the device holds a profile Id for it.
        /// </summary>
        public override bool IsProfileActive()
        {
            // Takes the interface lock on the calling thread, without DeviceLock.
            UpdateProfiledStatus();
            return IsProfiled;
        }

        protected override void UpdateContextMenu()
        {
            PR("Update context menu.");
            base.UpdateContextMenu();
            m_dirButton.Text = Localize.Profiles;

            ClearFileListContextMenus();
            // The file-list drop-down is rebuilt from the path stored by BuildContextMenu.
            m_dirButton.DropDown = GetContextMenu(m_profilePath);

            lock (m_profileNameThreadLock)
            {
                // Starts a name read only if none is running, so repeated menu updates don't stack
                // up reader threads.
                if (m_profileNameThread == null || m_profileNameThread.IsAlive == false)
                {
                    m_profileNameThread = new Thread(Thread_GetLoadedProfiles);
                    m_profileNameThread.Start();
                }
            }
            UpdateActiveProfile();
        }

        protected override bool BuildContextMenu(ContextMenuStrip menuStrip, string path)
        {
            // Keeps the path and strip for later UpdateContextMenu and UpdateActiveProfile calls.
            m_profilePath = path;
            m_menuStrip = menuStrip;

            m_dirButton.HideDropDown();
            m_dirButton.Text = Localize.Profiles;
            m_dirButton.ImageScaling = ToolStripItemImageScaling.None;
            m_dirButton.Image = FolderImage;
            menuStrip.Items.Add(m_dirButton);
            menuStrip.Items.Add(new ToolStripSeparator());
            m_startIndexOfProfileSlots = menuStrip.Items.Count;

            for (byte i = 0; i < Interface.ProfileSlotCount; i++)
            {
                ToolStripMenuItem profileItem = m_profileMenuItems[i];
                // Only the slot label and colon are set here; UpdateProfileText appends the name
                // once the device has been read.
                profileItem.Text = RatProInterface.ProfileSlotText(i) + ": ";
                profileItem.Tag = i;
                menuStrip.Items.Add(profileItem);
            }
            menuStrip.Items.Add(new ToolStripSeparator());

            // Base menu entries are appended after the slot section, so the start index stays
            // valid.
            base.BuildContextMenu(menuStrip, path);
            return true;
        }

        protected override void StartUiProcess(string userInterfaceFilename)
        {
            // Passes the device's link name after -l as the command-line argument.
            Process.Start(userInterfaceFilename, " -l" + Device.LinkName);
        }

        private void Thread_GetLoadedProfiles()
        {
            // A fresh Guid identifies this holder of the interface lock, and the same Guid is
            // passed to unlock it.
            Guid id = Guid.NewGuid();
            // DeviceLock is taken before the interface lock, the same order the upload thread
            // uses, and held for the whole read so that packet uploads cannot interleave with the
            // name queries.
            lock (DeviceLock)
            {
                if (Interface.LockProfileDevice(id))
                {
                    try
                    {
                        PR("Getting profile names from the device.");
                        for (byte i = 0; i < Interface.ProfileSlotCount; i++)
                        {
                            // Each name is read on this thread, while the menu text is set through
                            // the helper.
                            m_threadHelper.MakeThreadSafe(UpdateProfileText, m_profileMenuItems[i],
                                Interface.GetProfileName(i));
                        }
                        // Clears the thread reference under its lock once all names are read.
                        lock (m_profileNameThreadLock)
                        {
                            m_profileNameThread = null;
                        }
                        PR("Got profile names");
                    }
                    catch
                    {
                    }
                    finally
                    {
                        Interface.UnlockProfileDevice(id);
                    }
                }
                else
                {
                    // Reached when the interface lock isn't obtained; no names are read and the
                    // balloon reports it.
                    NotifyIcon.ShowBalloonTip(2000, "Thread_GetLoadedProfiles", "Failed to obtain device lock.",
                        ToolTipIcon.Error);
                }
            }
        }

        private void SetProfile(string filename, byte profileSlot)
        {
            try
            {
                // Settings are loaded from the file before packets are built from the same file.
                Interface.LoadSettings(filename);
                Profile profileData;
                // profileData comes back through the out parameter so its name can travel with the
                // upload event.
                List<byte[]> packets = Interface.GetProfilePackets(Interface.ProfileDevice, filename, profileSlot,
                    out profileData);
                SendProfileInfo info = new SendProfileInfo()
                {
                    Packets = packets,
                    Args = new ProfileUploadedEventArgs(DeviceLock, profileSlot, filename, profileData.Name),
                };
                SendProfilePackets(info);
            }
            catch (OutOfMemoryException)
            {
                // OutOfMemoryException is shown as the stored profile having too many actions, as
                // a warning balloon; other exceptions go to a message box.
                NotifyIcon.ShowBalloonTip(2000, "SetProfile", Localize.StoredProfileTooManyActions,
                    ToolTipIcon.Warning);
            }
            catch (Exception ex)
            {
                MessageBox.Show("ProfilerUi: SetProfile:" + ex.Message);
            }
        }

        private void SendProfilePackets(SendProfileInfo info)
        {
            // One new thread per upload. Concurrent uploads queue on DeviceLock inside
            // Thread_SendProfilePackets.
            new Thread(Thread_SendProfilePackets).Start(info);
        }

        private void UpdateProfileText(params object[] args)
        {
            // args[0] is the menu item and args[1] the name, matching the order in
            // Thread_GetLoadedProfiles.
            ToolStripMenuItem item = args[0] as ToolStripMenuItem;
            string name = args[1] as string;
            item.Text = RatProInterface.ProfileSlotText((byte)item.Tag) + ": " + name;
        }

        private void UpdateActiveProfile()
        {
            // With no sensor reported, neither the menu selection nor the profiled flag is
            // touched.
            if (Interface.Sensor == RatSensor.None)
                return;

            if (m_menuStrip != null)
            {
                // The selected slot is offset by the start index. For example, slot 2 with a start
                // index of 2 selects Items[4].
                SelectedProfile = m_menuStrip.Items[Interface.SelectedProfile + m_startIndexOfProfileSlots];
            }
            // Reset here; the next IsProfileActive call reads the real state from the device.
            IsProfiled = false;
        }

        private void UpdateProfiledStatus()
        {
            Guid id = Guid.NewGuid();
            if (Interface.LockProfileDevice(id))
            {
                try
                {
                    // A Guid.Empty id means the selected slot holds no profile.
                    IsProfiled = (Interface.GetProfileId(Interface.SelectedProfile) != Guid.Empty);
                }
                catch { }
                finally { Interface.UnlockProfileDevice(id); }
            }
            else
            {
                NotifyIcon.ShowBalloonTip(2000, "Thread_GetLoadedProfiles", "Failed to obtain device lock.", ToolTipIcon.Error);
            }

        }

        private void Thread_SendProfilePackets(object arg)
        {
            SendProfileInfo info = (SendProfileInfo)arg;
            // DeviceLock comes before the interface lock, the same order the name reader uses.
            lock (DeviceLock)
            {
                Guid id = Guid.NewGuid();
                if (Interface.LockProfileDevice(id))
                {
                    try
                    {
                        PR("Sending packets");
                        foreach (byte[] packet in info.Packets)
                        {
                            Interface.ProfileDevice.SetFeature(packet);
                        }
                        PR("Finished");
                    }
                    catch { }
                    finally { Interface.UnlockProfileDevice(id); }
                }
                else
                {
                    NotifyIcon.ShowBalloonTip(2000, "Thread_SendProfilePackets", "Failed to obtain device lock.", ToolTipIcon.Error);
                }
            }
            // Fired after DeviceLock is released, whether or not the lock was obtained and the
            // packets written.
            TorontoProfilerControl.FireProfileUploaded(info.Args);
        }

        private void Event_ToolStripItem_MouseDown(object sender, MouseEventArgs e)
        {
            // Only the left button selects a slot.
            if (e.Button == MouseButtons.Left)
            {
                ToolStripMenuItem profileItem = sender as ToolStripMenuItem;
                // Changes the slot on the interface; the menu highlight follows through
                // Event_SelectedProfileChanged.
                Interface.SelectedProfile = (byte)profileItem.Tag;
            }
        }

        private void Thread_UpdateProfiledStatus()
        {
            m_threadHelper.MakeThreadSafe(UpdateProfiledStatus);
        }

        private void Event_SelectedProfileChanged(object sender, EventArgs e)
        {
            // The interface event may arrive off the UI thread, so the menu update goes through
            // the helper.
            m_threadHelper.MakeThreadSafe(UpdateActiveProfile);
        }

        private void Dispose(bool disposing)
        {
            // Repeated calls, such as Close followed by Dispose, do nothing after the first.
            if (IsDisposed)
                return;

            if (disposing)
            {
                if (Interface != null)
                {
                    Interface.Dispose();
                    Interface = null;
                }
            }

            IsDisposed = true;
        }

        private void PR(string message)
        {
        }

        /// <summary>
        /// Bundles the packets with their event args so a single object can be passed to the
        /// parameterized thread start.
        /// </summary>
        struct SendProfileInfo
        {
            public List<byte[]> Packets { get; set; }
            public ProfileUploadedEventArgs Args { get; set; }
        }
    }
}
