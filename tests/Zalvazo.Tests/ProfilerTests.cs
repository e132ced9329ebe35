/*
 * Drives the profiler controls, the device and group profilers and the profile linker against
 * devices that answer feature reports from memory, and checks the plugin calls, tray menus, icons
 * and profile writes they produce. Each test builds its devices from the Link path, or from
 * variants with another collection or instance segment, so each counts as a separate device.
 * Private members are reached by reflection: Arrive calls a control's device-added handler, Field
 * and Uis read private fields, and Item picks a menu item by its text. Each test instance gets a
 * fresh temporary folder with a Sub folder to use as its profile folder, and Dispose deletes the
 * folder with everything written into it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Windows.Forms;
using Xunit;
using Zalvazo.Devices;
using Zalvazo.ProfileLinking;
using Zalvazo.Profiler;
using Zalvazo.Profiler.Plugins;
using Zalvazo.Profiler.Plugins.GroupedDevices;

namespace Zalvazo.Tests
{
    /// <summary>
    /// The profiler path of 001/003: plugin lifecycle, device filters, tray entries per device and
    /// per device group, and the profile linker. Devices answer feature reports from memory
    /// instead of the OS.
    /// </summary>
    public class ProfilerTests : IDisposable
    {
        /// <summary>
        /// The base device path. Tests derive further devices by replacing col01 with another
        /// collection or 1a2b3c with another instance segment.
        /// </summary>
        private const string Link = @"\\?\hid#vid_0738&pid_8250&mi_00&col01#7&1a2b3c&0&0000#{4d1e55b2-f16f-11cf-88cb-001111000030}";
        /// <summary>
        /// A new Guid per test instance, so no two tests share profile files.
        /// </summary>
        private readonly string m_dir = Path.Combine(Path.GetTempPath(), "ProfilerTests" + Guid.NewGuid().ToString("N"));
        private readonly Icon m_icon = SystemIcons.Application;

        public ProfilerTests()
        {
            // Sub is created up front so the profile menu has a folder to show as a submenu.
            Directory.CreateDirectory(Path.Combine(m_dir, "Sub"));
        }

        public void Dispose()
        {
            // Recursive delete removes the profiles, links files and written exe together.
            Directory.Delete(m_dir, true);
        }

        #region Test devices

        /// <summary>A Toronto device whose feature reports live in memory.</summary>
        private class TestTorontoDevice : TorontoDevice
        {
            /// <summary>
            /// Holds the last report written for each report id (the first byte), and GetFeature
            /// answers from it.
            /// </summary>
            private readonly Dictionary<byte, byte[]> m_reports = new Dictionary<byte, byte[]>();

            public TestTorontoDevice(string link) : base(link) { }

            /// <summary>Writes that fail before the next one succeeds.</summary>
            public int FailWrites;
            /// <summary>
            /// Counts every SetFeature call, failed or not, so a test can see how many tries a
            /// profile write took.
            /// </summary>
            public int Writes;
            /// <summary>
            /// Setting this to 0 makes the device claim no feature report length.
            /// </summary>
            public ushort ReportLength = 256;

            public override HidCapabilities Capabilities
            {
                get { return new HidCapabilities { FeatureReportByteLength = ReportLength }; }
            }

            public override string FriendlyName
            {
                get { return "Test pad"; }
            }

            /// <summary>
            /// While FailWrites is above zero, each call uses up one failure and returns 31 without
            /// storing anything. Otherwise the report is cloned, so later changes to the caller's
            /// buffer do not alter it, and 0 is returned.
            /// </summary>
            public override int SetFeature(byte[] data)
            {
                Writes++;
                if (FailWrites > 0)
                {
                    FailWrites--;
                    return 31;
                }
                m_reports[data[0]] = (byte[])data.Clone();
                return 0;
            }

            /// <summary>
            /// Copies at most the shorter of the two lengths from the stored report with the same
            /// id. An id never written leaves the buffer as given, and the call returns 0 either
            /// way.
            /// </summary>
            public override int GetFeature(ref byte[] data)
            {
                byte[] report;
                if (m_reports.TryGetValue(data[0], out report))
                {
                    Array.Copy(report, data, Math.Min(report.Length, data.Length));
                }
                return 0;
            }
        }

        /// <summary>
        /// Logs each lifecycle call as name.Method into a list shared by all plugins, so the order
        /// of calls across plugins can be asserted.
        /// </summary>
        private class RecordingPlugin : IPlugin
        {
            private readonly string m_name;
            private readonly List<string> m_log;

            public RecordingPlugin(string name, List<string> log)
            {
                m_name = name;
                m_log = log;
            }

            public void Start() { m_log.Add(m_name + ".Start"); }
            public void Stop() { m_log.Add(m_name + ".Stop"); }
            public void Pause() { m_log.Add(m_name + ".Pause"); }
            public void Resume() { m_log.Add(m_name + ".Resume"); }
        }

        /// <summary>
        /// Exposes the protected PollPrograms, so each test decides when the linker scans the
        /// running programs.
        /// </summary>
        private class TestLinker : ProfileLinker
        {
            public TestLinker(string linksFileName) : base(linksFileName) { }

            public void Poll()
            {
                PollPrograms();
            }
        }

        /// <summary>A group interface that answers its group id and keeps the last report of each id sent to it.</summary>
        private class TestGroupedDevice : GroupedDevice
        {
            private readonly Guid m_group;
            public readonly Dictionary<byte, byte[]> Sent = new Dictionary<byte, byte[]>();

            public TestGroupedDevice(string link, Guid group) : base(link)
            {
                m_group = group;
            }

            public override HidCapabilities Capabilities
            {
                get { return new HidCapabilities { FeatureReportByteLength = 20 }; }
            }

            public override int SetFeature(byte[] data)
            {
                // Keeps only the latest report for each id, so assertions see the last command
                // sent.
                Sent[data[0]] = (byte[])data.Clone();
                return 0;
            }

            public override int GetFeature(ref byte[] data)
            {
                // Whatever id is asked for, the read gets the group id's 16 bytes after the report
                // id byte.
                Array.Copy(m_group.ToByteArray(), 0, data, 1, 16);
                return 0;
            }
        }

        /// <summary>A control whose arrived devices are the test devices given for their link names.</summary>
        private class TestTorontoControl : TorontoProfilerControl
        {
            public readonly Dictionary<string, TorontoDevice> Devices = new Dictionary<string, TorontoDevice>();

            /// <summary>
            /// Looks the device up by its exact link name. A link not put into Devices throws
            /// KeyNotFoundException.
            /// </summary>
            protected override TorontoDevice CreateDevice(string linkName)
            {
                return Devices[linkName];
            }
        }

        /// <summary>Hands the control a device arrival, as its device list does.</summary>
        private static void Arrive(ProfilerControlBase control, string link)
        {
            // With these flags GetMethod does not find private methods declared only in a base
            // class, so the handler must be visible on the control's runtime type.
            MethodInfo added = control.GetType().GetMethod("Event_OnDeviceAdded", BindingFlags.NonPublic | BindingFlags.Instance);
            // The sender is null, and the arguments wrap a plain Device built from the link. For
            // TestTorontoControl, the link is then resolved through its Devices map.
            added.Invoke(control, new object[] { null, new DeviceChangeEventArgs(new Device(link), true) });
        }

        private static object Field(object owner, string name)
        {
            return owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        private static List<ProfilerUi> Uis(object profiler)
        {
            // m_deviceUis is looked up on BaseType, so this relies on the profiler deriving
            // directly from the class that declares the field.
            IEnumerable uis = (IEnumerable)profiler.GetType().BaseType.GetField("m_deviceUis", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(profiler);
            return uis.Cast<ProfilerUi>().ToList();
        }

        private static ToolStripMenuItem Item(ToolStripItemCollection items, string text)
        {
            // Single throws when no item, or more than one item, has this text, so each lookup
            // also checks that the entry exists exactly once.
            return items.OfType<ToolStripMenuItem>().Single(i => i.Text == text);
        }

        #endregion

        [Fact]
        public void ControlStartsPausesAndStopsPluginsInOrder()
        {
            List<string> log = new List<string>();
            TorontoProfilerControl control = new TorontoProfilerControl();
            control.AddPlugin(new RecordingPlugin("a", log));
            try
            {
                control.Start();
            }
            catch (Exception e) when (e is DllNotFoundException || e is EntryPointNotFoundException)
            {
                // Device enumeration is a Windows API; the plugins were resumed before it.
            }
            control.AddPlugin(new RecordingPlugin("b", log));
            control.Close();

            // A plugin added before Start is started and paused at once, and Start resumes it. A
            // plugin added to a running control is only started. Close stops the plugins in the
            // order they were added.
            Assert.Equal(new[] { "a.Start", "a.Pause", "a.Resume", "b.Start", "a.Stop", "b.Stop" }, log);

            // Closed without a Start, a control still stops its plugins.
            log.Clear();
            TorontoProfilerControl unstarted = new TorontoProfilerControl();
            unstarted.AddPlugin(new RecordingPlugin("c", log));
            unstarted.Close();
            Assert.Equal(new[] { "c.Start", "c.Pause", "c.Stop" }, log);
        }

        [Fact]
        public void DeviceProfilerGivesEachDeviceATrayMenuOfItsProfiles()
        {
            // Race.pr0 sits at the top level and Fight.pr0 in Sub. The .txt file must stay out of
            // the menu.
            string top = Path.Combine(m_dir, "Race.pr0");
            System.IO.File.WriteAllText(top, "");
            System.IO.File.WriteAllText(Path.Combine(m_dir, "Sub", "Fight.pr0"), "");
            System.IO.File.WriteAllText(Path.Combine(m_dir, "notes.txt"), "");
            TestTorontoDevice device = new TestTorontoDevice(Link);
            Icon profiledIcon = SystemIcons.Information;
            // The second icon is the one the tray shows while the device has a profile, and the
            // first while it has none, as the asserts after each click check.
            DeviceProfiler profiler = new DeviceProfiler(string.Empty, m_icon, profiledIcon, string.Empty, m_dir);
            profiler.Start();
            // NotifyIcon is non-public, so it is read by reflection to see which icon the tray
            // shows.
            PropertyInfo trayIcon = typeof(ProfilerUi).GetProperty("NotifyIcon", BindingFlags.NonPublic | BindingFlags.Instance);

            profiler.AddDevice(device);
            ProfilerUi ui = Uis(profiler).Single();
            ToolStripItemCollection items = ui.ContextMenu.Items;

            Assert.Equal("Test pad", ui.DisplayName);
            // Expected order: folders first as submenus, then .pr0 files named without their
            // extension, then a separator (empty text) and Clear profile. notes.txt does not
            // appear.
            Assert.Equal(new[] { "Sub", "Race", "", "Clear profile" }, items.Cast<ToolStripItem>().Select(i => i.Text));
            Assert.Equal("Fight", Item(items, "Sub").DropDownItems[0].Text);

            // Clicking a file entry writes the file's full path to the device and switches the
            // tray to the profiled icon.
            Item(items, "Race").PerformClick();
            Assert.Equal(top, device.Profile);
            Assert.Same(profiledIcon, ((NotifyIcon)trayIcon.GetValue(ui)).Icon);
            // The menu is rebuilt so its check marks reflect the profile now on the device.
            ui.UpdateTheContextMenuProfileList();
            Assert.True(Item(ui.ContextMenu.Items, "Race").Checked);

            Item(ui.ContextMenu.Items, "Clear profile").PerformClick();
            // Clear profile writes an empty string and puts the first icon back.
            Assert.Equal(string.Empty, device.Profile);
            Assert.Same(m_icon, ((NotifyIcon)trayIcon.GetValue(ui)).Icon);

            // A different device object with the upper-cased link still removes the entry, so
            // devices are matched by link name regardless of case. Removal also disposes the menu,
            // leaving ContextMenu null.
            profiler.RemoveDevice(new TestTorontoDevice(Link.ToUpperInvariant()));
            Assert.Empty(Uis(profiler));
            Assert.Null(ui.ContextMenu);
            profiler.Stop();
        }

        [Fact]
        public void DeviceEntryAppliesTheStartupProfileOnlyToAnUnprofiledDeviceAndRetriesFailedWrites()
        {
            Guid alias = Guid.NewGuid();
            byte[] aliasReport = new byte[256];
            aliasReport[0] = 1; // the alias feature report
            Array.Copy(alias.ToByteArray(), 0, aliasReport, 1, 16);
            TestTorontoDevice unprofiled = new TestTorontoDevice(Link);
            TestTorontoDevice profiled = new TestTorontoDevice(Link.Replace("col01", "col02"));
            // Both devices carry the same alias in report 1, so both look up the same startup
            // profile.
            unprofiled.SetFeature(aliasReport);
            profiled.SetFeature(aliasReport);
            profiled.Profile = "Own.pr0";
            // The finally block removes this startup profile even when an assert fails.
            Registry.SetStartupProfile(alias, "Startup.pr0");
            try
            {
                DeviceProfiler profiler = new DeviceProfiler("Pad", m_icon, m_icon, string.Empty, m_dir);
                profiler.AddDevice(unprofiled);
                profiler.AddDevice(profiled);
                // Only the device whose profile was empty got the startup profile. The one holding
                // Own.pr0 kept it.
                Assert.Equal("Startup.pr0", unprofiled.Profile);
                Assert.Equal("Own.pr0", profiled.Profile);

                // One failed write is tried again, and the retries end at the first success.
                profiled.FailWrites = 1;
                profiled.Writes = 0;
                // Index 1 is the second device added, so the UIs are in AddDevice order.
                Uis(profiler)[1].SetProfile("Next.pr0");
                // One failed try plus one success gives 1 + 1 = 2 writes, so nothing is written
                // after the first success.
                Assert.Equal(2, profiled.Writes);
                Assert.Equal("Next.pr0", profiled.Profile);
                profiler.RemoveDevice(unprofiled);
                profiler.RemoveDevice(profiled);
            }
            finally
            {
                Registry.RemoveStartupProfile(alias);
            }
        }

        [Fact]
        public void FightDeviceProfilerGivesEachDeviceATrayEntry()
        {
            TestTorontoDevice device = new TestTorontoDevice(Link);
            // This profiler takes only an icon and has no profile folder.
            FightDeviceProfiler profiler = new FightDeviceProfiler(m_icon);
            profiler.Start();

            profiler.AddDevice(device);
            ProfilerUi ui = Uis(profiler).Single();
            Assert.Equal("Test pad", ui.DisplayName);
            // No profile folder, so no "Clear profile" item.
            Assert.Empty(ui.ContextMenu.Items);

            profiler.RemoveDevice(device);
            Assert.Empty(Uis(profiler));
            Assert.Null(ui.ContextMenu);
            // A refresh after close finds no menu and closes again instead of throwing.
            ui.UpdateTheContextMenuProfileList();
            profiler.Stop();
        }

        [Fact]
        public void LinkerProfilesDevicesWhileALinkedProgramRunsAndRestoresThem()
        {
            // The linked program: an exe written here that waits 30 s, so it runs on every host.
            string program = Path.Combine(m_dir, "zlinkedgame.exe");
            // The assembly is saved into the test folder, so Dispose removes the exe along with
            // it.
            AssemblyBuilder assembly = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("zlinkedgame"), AssemblyBuilderAccess.Save, m_dir);
            TypeBuilder type = assembly.DefineDynamicModule("zlinkedgame", "zlinkedgame.exe").DefineType("Game");
            // Main loads 30000, calls Thread.Sleep(int) and returns, so the process ends on its
            // own if Kill is never reached.
            MethodBuilder main = type.DefineMethod("Main", MethodAttributes.Static, typeof(void), Type.EmptyTypes);
            ILGenerator il = main.GetILGenerator();
            il.Emit(OpCodes.Ldc_I4, 30000);
            il.Emit(OpCodes.Call, typeof(System.Threading.Thread).GetMethod("Sleep", new[] { typeof(int) }));
            il.Emit(OpCodes.Ret);
            type.CreateType();
            // WindowApplication builds a GUI-subsystem exe, so starting it opens no console
            // window.
            assembly.SetEntryPoint(main, PEFileKinds.WindowApplication);
            assembly.Save("zlinkedgame.exe");
            ProcessStartInfo start = new ProcessStartInfo(program);
            // Type.GetType finds Mono.Runtime only when the tests run under Mono.
            if (Type.GetType("Mono.Runtime") != null)
            {
                // Mono lists the programs it runs under the runtime's file name: run this one
                // through a copy of the runtime named like the program.
                start = new ProcessStartInfo(Path.Combine(m_dir, "zlinkedgame"), "\"" + program + "\"");
                // The copy is named zlinkedgame without an extension and is passed the program
                // path as its argument.
                System.IO.File.Copy(Process.GetCurrentProcess().MainModule.FileName, start.FileName);
            }
            string links = Path.Combine(m_dir, "ProgramLinks.xml");
            string linked = Path.Combine(m_dir, "Game.pr0");
            // One Link element maps the program's full path to the profile path.
            System.IO.File.WriteAllText(links, "<ProgramLinks><Link Program=\"" + program + "\" Profile=\"" + linked + "\" /></ProgramLinks>");
            TestTorontoDevice profiled = new TestTorontoDevice(Link);
            profiled.Profile = "Own.pr0";
            // This device has an empty profile, so a restore must give it back an empty string.
            TestTorontoDevice plain = new TestTorontoDevice(Link.Replace("col01", "col02"));
            TestLinker linker = new TestLinker(links);
            linker.Start();
            linker.AddDevice(profiled);
            linker.AddDevice(plain);

            // The program is not running yet, so this poll must change nothing.
            linker.Poll();
            Assert.Equal("Own.pr0", profiled.Profile);

            using (Process game = Process.Start(start))
            {
                // The new process may need a moment to show under its own name.
                for (int i = 0; i < 40 && profiled.Profile != linked; i++)
                {
                    System.Threading.Thread.Sleep(50);
                    linker.Poll();
                }
                Assert.Equal(linked, profiled.Profile);
                Assert.Equal(linked, plain.Profile);

                // A device that arrives during the link gets it too.
                TestTorontoDevice late = new TestTorontoDevice(Link.Replace("col01", "col03"));
                late.Profile = "Late.pr0";
                linker.AddDevice(late);
                Assert.Equal(linked, late.Profile);

                // Stop during the link gives each device its own profile back.
                linker.Stop();
                Assert.Equal("Own.pr0", profiled.Profile);
                // Each device gets back exactly what it had before the link, including an empty
                // profile.
                Assert.Equal(string.Empty, plain.Profile);
                Assert.Equal("Late.pr0", late.Profile);

                // A restarted linker links again on its next poll while the program still runs.
                linker.Start();
                linker.Poll();
                Assert.Equal(linked, profiled.Profile);
                // WaitForExit makes sure the process is gone before the poll after the block,
                // which must find it ended and restore the devices.
                game.Kill();
                game.WaitForExit();
            }
            linker.Poll();
            Assert.Equal("Own.pr0", profiled.Profile);
            Assert.Equal(string.Empty, plain.Profile);
            linker.Stop();
        }

        [Fact]
        public void MissingOrDamagedLinksFileLinksNothing()
        {
            string damaged = Path.Combine(m_dir, "Damaged.xml");
            // A truncated document that cannot be parsed as XML.
            System.IO.File.WriteAllText(damaged, "<ProgramLinks><Link Program=");
            // Both a links file that does not exist and one that fails to parse must pass through
            // Start, AddDevice, Poll and Stop without throwing and leave the device's own profile
            // alone.
            foreach (string links in new[] { Path.Combine(m_dir, "None.xml"), damaged })
            {
                TestTorontoDevice device = new TestTorontoDevice(Link);
                device.Profile = "Own.pr0";
                TestLinker linker = new TestLinker(links);
                linker.Start();
                linker.AddDevice(device);
                linker.Poll();
                linker.Stop();
                Assert.Equal("Own.pr0", device.Profile);
            }
        }

        [Fact]
        public void TorontoControlHandsOnlyDevicesOfARegisteredAliasOrBaliasToItsPlugins()
        {
            Guid alias = Guid.NewGuid(), balias = Guid.NewGuid();
            TestTorontoControl control = new TestTorontoControl();
            control.AddSupportedAlias(alias);
            control.AddSupportedBalias(balias);
            DeviceProfiler plugin = new DeviceProfiler("Pad", m_icon, m_icon, string.Empty, m_dir);
            control.AddPlugin(plugin);

            // col03 carries the two GUIDs the wrong way round; col04 the alias, but it gives no
            // feature report length.
            string[] links = { Link, Link.Replace("col01", "col02"), Link.Replace("col01", "col03"), Link.Replace("col01", "col04") };
            // Row i holds the alias and balias written to links[i]. Row 0 has only a registered
            // alias and row 1 only a registered balias. Row 2 has both GUIDs, each in the other's
            // report, and row 3 has both in the right reports.
            Guid[,] ids = { { alias, Guid.NewGuid() }, { Guid.NewGuid(), balias }, { balias, alias }, { alias, balias } };
            TestTorontoDevice device = null;
            for (int i = 0; i < links.Length; i++)
            {
                device = new TestTorontoDevice(links[i]);
                for (byte report = 1; report <= 2; report++)
                {
                    // 17 bytes: the report id, then the 16 GUID bytes.
                    byte[] data = new byte[17];
                    data[0] = report; // 1 the alias, 2 the balias
                    Array.Copy(ids[i, report - 1].ToByteArray(), 0, data, 1, 16);
                    device.SetFeature(data);
                }
                // Registered before Arrive, because the control builds its device by looking the
                // link up here.
                control.Devices[links[i]] = device;
                if (i == 3)
                {
                    // Set after the reports are stored, so the reports exist but the device claims
                    // a length of 0.
                    device.ReportLength = 0;
                }
                Arrive(control, links[i]);
            }

            // Only col01 and col02 reach the plugin, in arrival order.
            Assert.Equal(links.Take(2), Uis(plugin).Select(u => u.LinkName));
            // The device without reports reads as empty rather than throwing.
            Assert.Equal(Guid.Empty, device.Alias);
            Assert.Equal(string.Empty, device.Profile);
        }

        [Fact]
        public void FightControlHandsOnlyTheCollectionItsFilterAcceptsToItsPlugins()
        {
            // 003's rule (FPP_Profiler's Window1.IsFPPDevice, a WPF type the tests can't load).
            FightProfilerControl control = new FightProfilerControl(d => d.Vid == 1848 && d.Pid == 33360 && d.InterfaceColumn == 1);
            FightDeviceProfiler plugin = new FightDeviceProfiler(m_icon);
            control.AddPlugin(plugin);

            // col02 arrives first and must be rejected, which leaves col01 as the only entry.
            Arrive(control, Link.Replace("col01", "col02"));
            Arrive(control, Link);

            Assert.Equal(new[] { Link }, Uis(plugin).Select(u => u.LinkName));
        }

        [Fact]
        public void DeviceGroupProfilerPairsInterfacesFilesThemByGroupAndSpreadsSettings()
        {
            Guid groupId = Guid.NewGuid();
            string groupLink = @"\\?\hid#vid_0738&pid_8250&mi_01#7&1a2b3c&0&0001#{efd7041d-d262-4fb8-9435-3aa13700df8f}";
            // Each group interface shares its pad's instance segment, and both group interfaces
            // answer the same group id, so the two pads should end up in one group.
            TestTorontoDevice padA = new TestTorontoDevice(Link), padB = new TestTorontoDevice(Link.Replace("1a2b3c", "4d5e6f"));
            TestGroupedDevice groupA = new TestGroupedDevice(groupLink, groupId), groupB = new TestGroupedDevice(groupLink.Replace("1a2b3c", "4d5e6f"), groupId);
            DeviceGroupProfiler profiler = new DeviceGroupProfiler("Group", m_icon, m_icon, string.Empty, m_dir);
            profiler.AddSupportedDevice(0x0738, 0x8250);
            // GetMethod finds the single non-public instance AddDevice, which is used here for
            // group interfaces.
            MethodInfo addGroupInterface = typeof(DeviceGroupProfiler).GetMethod("AddDevice", BindingFlags.NonPublic | BindingFlags.Instance);

            // Interleaved: B's group interface must wait for B, not join A.
            profiler.AddDevice(padA);
            addGroupInterface.Invoke(profiler, new object[] { groupB });
            addGroupInterface.Invoke(profiler, new object[] { groupA });
            profiler.AddDevice(padB);

            // m_groupedDevices maps a group id to its tray UI. The UI's own m_groupedDevices maps
            // each pad's link name to its composite device.
            IDictionary groups = (IDictionary)Field(profiler, "m_groupedDevices");
            ProfilerUi group = (ProfilerUi)groups[groupId];
            IDictionary members = (IDictionary)Field(group, "m_groupedDevices");
            CompositeDevice compositeA = (CompositeDevice)members[Link];
            // Two members under one group id show that both pads were filed into a single group.
            Assert.Equal(2, members.Count);
            Assert.Same(groupA, compositeA.GroupInterface);

            // Resume enumerates the group interfaces again; a filed one starts no pending composite.
            addGroupInterface.Invoke(profiler, new object[] { new TestGroupedDevice(groupLink, groupId) });
            // m_connectingDevices holds the halves that are still waiting for their partner, and
            // it must stay empty after a repeated arrival.
            Assert.Empty((IList)Field(profiler, "m_connectingDevices"));

            // A colour, a brightness and a mode set on A's group interface (input report: 9 a group
            // command, 1 Set, the command, its data) go to every member as 9, 0 Command, the same.
            MethodInfo received = typeof(CompositeDevice).GetMethod("Event_GroupReader_HidDataReceived", BindingFlags.NonPublic | BindingFlags.Instance);
            // Byte 0 is the input report id, then 9, 1, the command and three data bytes.
            foreach (byte[] report in new[] { new byte[] { 0, 9, 1, 3, 10, 20, 30 }, new byte[] { 0, 9, 1, 2, 40, 0, 0 }, new byte[] { 0, 9, 1, 1, 5, 0, 0 } })
            {
                received.Invoke(compositeA, new object[] { null, new HidDataEventArgs(report) });
                // For the first report, for example, the expected report is 9, 0, 3, 10, 20, 30:
                // the report id byte is dropped and the Set byte 1 becomes 0.
                byte[] command = { 9, 0, report[3], report[4], report[5], report[6] };
                // Take(6) ignores the rest of the 20-byte report. Sent keeps only the latest
                // report 9, so each pass checks its own command.
                Assert.Equal(command, groupA.Sent[9].Take(6));
                Assert.Equal(command, groupB.Sent[9].Take(6));
            }

            // A failed profile write is tried again until the first success.
            padA.FailWrites = 1;
            padA.Writes = 0;
            // Setting the group's profile writes to each member pad. padA needs one failed try and
            // one success, and padB still gets the profile.
            group.SetProfile("Next.pr0");
            Assert.Equal(2, padA.Writes);
            Assert.Equal("Next.pr0", padB.Profile);
            profiler.RemoveDevice(padA);
            profiler.RemoveDevice(padB);
        }
    }
}
