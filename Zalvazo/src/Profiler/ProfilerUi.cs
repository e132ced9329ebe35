using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using Zalvazo.Devices;
using Zalvazo.File;
using Zalvazo.StoredProfiler;

namespace Zalvazo.Profiler
{
    /// <summary>
    /// Tray entry of one device (or one device group): a NotifyIcon with the display name and the
    /// profiled or unprofiled icon, and a menu that lists the profile folder (subfolders as
    /// submenus, each profile file as an item that calls SetProfile), a clear-profile item where
    /// there is a profile folder and an item that starts the editor. The profile members do
    /// nothing here; subclasses that reach a device override them.
    /// </summary>
    public class ProfilerUi : IProfilerUi
    {
        #region Declarations

        /// <summary>NotifyIcon.Text accepts at most 63 characters.</summary>
        private const int MaxToolTipLength = 63;

        private string m_profileDirectory;
        private string m_userInterface;
        private Icon m_unprofiledIcon;
        private Icon m_profiledIcon;
        private bool m_isProfiled;
        private string m_displayName = string.Empty;
        private ToolStripItem m_selectedProfile;
        private Image m_folderImage;
        private List<ToolStripDropDown> m_fileListMenus = new List<ToolStripDropDown>();
        private List<ToolStripMenuItem> m_profileItems = new List<ToolStripMenuItem>();
        private System.Windows.Forms.Timer m_statusTimer;

        #endregion

        #region Constructors

        /// <summary>
        /// Deferred construction: Setup supplies the values before Start.
        /// </summary>
        public ProfilerUi()
        {
        }

        public ProfilerUi(string deviceName, string linkName, string profileDirectory, Icon unprofiledIcon, Icon profiledIcon, string userInterface)
        {
            Initialize(deviceName, linkName, profileDirectory, unprofiledIcon, profiledIcon, userInterface);
        }

        /// <summary>
        /// For a tray entry that stands for a group rather than one device: it has no link name.
        /// </summary>
        public ProfilerUi(string deviceName, string profileDirectory, Icon unprofiledIcon, Icon profiledIcon, string userInterface)
            : this(deviceName, string.Empty, profileDirectory, unprofiledIcon, profiledIcon, userInterface)
        {
        }

        #endregion

        #region Properties

        public string LinkName { get; private set; }

        /// <summary>
        /// The tray tooltip; cut to the 63 characters a NotifyIcon accepts.
        /// </summary>
        public string DisplayName
        {
            get { return m_displayName; }
            set
            {
                m_displayName = value ?? string.Empty;
                if (NotifyIcon != null)
                {
                    NotifyIcon.Text = m_displayName.Length > MaxToolTipLength ? m_displayName.Substring(0, MaxToolTipLength) : m_displayName;
                }
            }
        }

        /// <summary>
        /// The tray menu; null once the entry is closed.
        /// </summary>
        public ContextMenuStrip ContextMenu { get; private set; }

        protected NotifyIcon NotifyIcon { get; private set; }

        /// <summary>
        /// The device given to Setup; held while the device is written, and named as the device in
        /// ProfileUploadedEventArgs.
        /// </summary>
        protected HidDevice DeviceLock { get; private set; }

        /// <summary>
        /// Shows the profiled icon when true, the unprofiled one otherwise.
        /// </summary>
        protected bool IsProfiled
        {
            get { return m_isProfiled; }
            set
            {
                m_isProfiled = value;
                if (NotifyIcon != null)
                {
                    NotifyIcon.Icon = value ? m_profiledIcon : m_unprofiledIcon;
                }
            }
        }

        /// <summary>
        /// The menu item of the active profile; it is shown checked.
        /// </summary>
        protected ToolStripItem SelectedProfile
        {
            get { return m_selectedProfile; }
            set
            {
                if (m_selectedProfile is ToolStripMenuItem)
                {
                    ((ToolStripMenuItem)m_selectedProfile).Checked = false;
                }
                m_selectedProfile = value;
                if (m_selectedProfile is ToolStripMenuItem)
                {
                    ((ToolStripMenuItem)m_selectedProfile).Checked = true;
                }
            }
        }

        /// <summary>
        /// Image of the folder items in the menu: a plain folder drawn once.
        /// </summary>
        protected Image FolderImage
        {
            get
            {
                if (m_folderImage == null)
                {
                    Bitmap bitmap = new Bitmap(16, 16);
                    using (Graphics graphics = Graphics.FromImage(bitmap))
                    {
                        graphics.FillRectangle(Brushes.Goldenrod, 1, 3, 6, 2);
                        graphics.FillRectangle(Brushes.Gold, 1, 5, 14, 9);
                        graphics.DrawRectangle(Pens.DarkGoldenrod, 1, 5, 13, 8);
                    }
                    m_folderImage = bitmap;
                }
                return m_folderImage;
            }
        }

        #endregion

        #region Public Methods

        public virtual void Setup(string deviceName, HidDevice device, string profileDirectory, Icon unprofiledIcon, Icon profiledIcon, string userInterface)
        {
            DeviceLock = device;
            Initialize(deviceName, device.LinkName, profileDirectory, unprofiledIcon, profiledIcon, userInterface);
        }

        /// <summary>
        /// Builds the menu, shows the icon and starts polling the profile state.
        /// </summary>
        public void Start()
        {
            UpdateTheContextMenuProfileList();
            if (NotifyIcon != null)
            {
                NotifyIcon.Visible = true;
                m_statusTimer.Start();
            }
        }

        public void Stop()
        {
            if (NotifyIcon != null)
            {
                m_statusTimer.Stop();
                NotifyIcon.Visible = false;
            }
        }

        /// <summary>
        /// Removes the icon and releases the menu; the entry cannot be started again.
        /// </summary>
        public virtual void Close()
        {
            Stop();
            ClearFileListContextMenus();
            if (NotifyIcon != null)
            {
                m_statusTimer.Dispose();
                NotifyIcon.Dispose();
                NotifyIcon = null;
            }
            if (ContextMenu != null)
            {
                ContextMenu.Dispose();
                ContextMenu = null;
            }
        }

        /// <summary>
        /// Rebuilds the menu from the profile folder; runs on Start and each time the menu opens.
        /// </summary>
        public virtual void UpdateTheContextMenuProfileList()
        {
            ResetExplorerContextMenu();
        }

        public virtual void SetProfile(string profile)
        {
        }

        public virtual void ClearProfile()
        {
        }

        /// <summary>
        /// The file name of the active profile, or null when none is known.
        /// </summary>
        public virtual string CurrentProfile()
        {
            return null;
        }

        public virtual bool IsProfileActive()
        {
            return false;
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Rebuilds the whole menu: BuildContextMenu adds its items, and when it does not list the
        /// profiles itself, the profile folder is listed at the top of the menu.
        /// </summary>
        protected void ResetExplorerContextMenu()
        {
            ClearFileListContextMenus();
            ContextMenu.Items.Clear();
            if (!BuildContextMenu(ContextMenu, m_profileDirectory))
            {
                ToolStripDropDown fileList = GetContextMenu(m_profileDirectory);
                int index = 0;
                while (fileList.Items.Count > 0)
                {
                    // Adding an item to another owner takes it out of this one.
                    ContextMenu.Items.Insert(index++, fileList.Items[0]);
                }
                if (index > 0)
                {
                    ContextMenu.Items.Insert(index, new ToolStripSeparator());
                }
            }
            UpdateContextMenu();
        }

        /// <summary>
        /// Adds the clear-profile item where the entry has a profile folder and, when an editor is
        /// named, the item that starts it. Returns true when the profiles are listed by the
        /// override itself; this one does not list them.
        /// </summary>
        protected virtual bool BuildContextMenu(ContextMenuStrip menuStrip, string path)
        {
            if (!string.IsNullOrEmpty(path))
            {
                menuStrip.Items.Add("Clear profile", null, Event_ClearProfile_Click);
            }
            if (!string.IsNullOrEmpty(m_userInterface))
            {
                menuStrip.Items.Add("Edit profiles...", null, Event_StartUi_Click);
            }
            return false;
        }

        /// <summary>
        /// Brings icon and checked item in line with the device's profile.
        /// </summary>
        protected virtual void UpdateContextMenu()
        {
            UpdateProfileStatus();
        }

        /// <summary>
        /// One menu level for a folder: its subfolders and the folders its shortcuts point to
        /// become submenus, its profile files items that set the profile.
        /// </summary>
        /// <param name="above">The folders of the menus above this one: a shortcut back to one of
        /// them, or to this folder, gets an empty submenu instead of menus without end.</param>
        protected ToolStripDropDown GetContextMenu(string path, List<string> above = null)
        {
            ToolStripDropDownMenu menu = new ToolStripDropDownMenu();
            m_fileListMenus.Add(menu);
            if (!Directory.Exists(path))
            {
                return menu;
            }
            string fullPath = Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar);
            above = new List<string>(above ?? new List<string>());
            if (above.Exists(folder => string.Equals(folder, fullPath, StringComparison.OrdinalIgnoreCase)))
            {
                return menu;
            }
            above.Add(fullPath);

            List<string> folders = new List<string>(Directory.GetDirectories(path));
            foreach (string shortcut in Directory.GetFiles(path, "*.lnk"))
            {
                ShortcutInformation info = Zalvazo.File.Shortcut.GetShortcutInformation(shortcut);
                if (info != null && Directory.Exists(info.TargetPath))
                {
                    folders.Add(info.TargetPath);
                }
            }
            folders.Sort(StringComparer.OrdinalIgnoreCase);
            foreach (string folder in folders)
            {
                ToolStripMenuItem folderItem = new ToolStripMenuItem(Path.GetFileName(folder), FolderImage);
                folderItem.DropDown = GetContextMenu(folder, above);
                menu.Items.Add(folderItem);
            }

            string[] files = Directory.GetFiles(path, "*." + Folders.Pr0fileExtension);
            Array.Sort(files, StringComparer.OrdinalIgnoreCase);
            foreach (string file in files)
            {
                ToolStripMenuItem profileItem = new ToolStripMenuItem(Path.GetFileNameWithoutExtension(file), null, Event_Profile_Click);
                profileItem.Tag = file;
                m_profileItems.Add(profileItem);
                menu.Items.Add(profileItem);
            }
            return menu;
        }

        /// <summary>
        /// Releases the folder menus made by GetContextMenu.
        /// </summary>
        protected void ClearFileListContextMenus()
        {
            if (m_profileItems.Contains(SelectedProfile as ToolStripMenuItem))
            {
                SelectedProfile = null;
            }
            m_profileItems.Clear();
            foreach (ToolStripDropDown menu in m_fileListMenus)
            {
                menu.Dispose();
            }
            m_fileListMenus.Clear();
        }

        protected virtual void StartUiProcess()
        {
            StartUiProcess(m_userInterface);
        }

        protected virtual void StartUiProcess(string userInterfaceFilename)
        {
            Process.Start(userInterfaceFilename);
        }

        #endregion

        #region Private Methods

        private void Initialize(string deviceName, string linkName, string profileDirectory, Icon unprofiledIcon, Icon profiledIcon, string userInterface)
        {
            LinkName = linkName;
            m_profileDirectory = profileDirectory;
            m_unprofiledIcon = unprofiledIcon;
            m_profiledIcon = profiledIcon;
            m_userInterface = userInterface;

            ContextMenu = new ContextMenuStrip();
            ContextMenu.Opening += Event_ContextMenu_Opening;
            NotifyIcon = new NotifyIcon();
            NotifyIcon.ContextMenuStrip = ContextMenu;
            m_statusTimer = new System.Windows.Forms.Timer();
            m_statusTimer.Interval = 1000;
            m_statusTimer.Tick += Event_StatusTimer_Tick;
            IsProfiled = false;
            DisplayName = deviceName;
        }

        private void UpdateProfileStatus()
        {
            IsProfiled = IsProfileActive();
            string profile = CurrentProfile();
            ToolStripMenuItem selected = null;
            foreach (ToolStripMenuItem item in m_profileItems)
            {
                if (string.Compare((string)item.Tag, profile, true, CultureInfo.InvariantCulture) == 0)
                {
                    selected = item;
                }
            }
            // A selection made by a subclass outside the profile list is left alone.
            if (selected != null || m_profileItems.Contains(SelectedProfile as ToolStripMenuItem))
            {
                SelectedProfile = selected;
            }
        }

        private void Event_ContextMenu_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            UpdateTheContextMenuProfileList();
        }

        private void Event_StatusTimer_Tick(object sender, EventArgs e)
        {
            UpdateProfileStatus();
        }

        private void Event_Profile_Click(object sender, EventArgs e)
        {
            SetProfile((string)((ToolStripItem)sender).Tag);
            UpdateProfileStatus();
        }

        private void Event_ClearProfile_Click(object sender, EventArgs e)
        {
            ClearProfile();
            UpdateProfileStatus();
        }

        private void Event_StartUi_Click(object sender, EventArgs e)
        {
            StartUiProcess();
        }

        #endregion
    }
}
