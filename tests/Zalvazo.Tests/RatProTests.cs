/*
 * Checks how a profile is put on a three-slot mouse and taken back. To link, the code either
 * selects a slot that already holds the profile's Id or uploads the profile into the selected
 * slot. To restore, it reselects the old slot, re-uploads the profile file holding the old Id, or
 * clears the slot. FakeRat tracks the selected slot, the addressed slot and each slot's Id and
 * name from the reports written to it, and logs every packet. Tray tests run uploads on other
 * threads and poll that log until the expected packet appears, within each instance's temp folder
 * of small XML profiles.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using Zalvazo.Devices;
using Zalvazo.ProfileLinking;
using Zalvazo.RATPro;

namespace Zalvazo.Tests
{
    /// <summary>
    /// 006: ProfileLinker&lt;T&gt; link and restore through RatProInterface, ProfileDeviceLock, the
    /// tray menu of ProfilerUi&lt;T&gt; and the -l argument.
    /// </summary>
    public class RatProTests : IDisposable
    {
        private readonly string m_dir = Path.Combine(Path.GetTempPath(), "RatProTests_" + Guid.NewGuid().ToString("N"));

        public RatProTests()
        {
            Directory.CreateDirectory(m_dir);
        }

        public void Dispose()
        {
            Directory.Delete(m_dir, true);
        }

        #region Fakes
        /// <summary>A mouse with three slots; only the feature-report members are replaced.</summary>
        private class FakeRat : ProfileDevice
        {
            /// <summary>
            /// The slot the mouse uses.
            /// </summary>
            public byte Selected;
            /// <summary>
            /// The slot that name and Id reports read and write.
            /// </summary>
            public byte Addressed;
            public Guid[] Ids = new Guid[3];
            public string[] Names = { "", "", "" };
            /// <summary>
            /// Every packet in write order. It is locked because tray uploads write from other
            /// threads.
            /// </summary>
            public List<byte[]> Written = new List<byte[]>();
            /// <summary>While Gate is reset, a command waits for it; Waiting is set once one does.</summary>
            public ManualResetEvent Gate = new ManualResetEvent(true), Waiting = new ManualResetEvent(false);

            public FakeRat() : base(@"\\?\hid#vid_0738&pid_1708&mi_01#fake#{4d1e55b2-f16f-11cf-88cb-001111000030}") { }

            public override HidCapabilities Capabilities
            {
                get { return new HidCapabilities { FeatureReportByteLength = 64 }; }
            }

            public override int SetFeature(byte[] data)
            {
                // Only command reports wait on the gate. WaitOne(0) tests the gate without
                // blocking, and when the gate is reset, Waiting is set before blocking so the test
                // knows a command is being held.
                if (data[0] == RatProInterface.REPORT_COMMAND && !Gate.WaitOne(0))
                {
                    Waiting.Set();
                    Gate.WaitOne();
                }
                lock (Written) Written.Add(data);
                switch (data[0])
                {
                    case RatProInterface.REPORT_SELECTED_PROFILE: Selected = data[1]; break;
                    case RatProInterface.REPORT_PROFILE_SLOT: Addressed = data[1]; break;
                    // A name is UTF-16 after the id byte, with trailing zero characters trimmed,
                    // and is stored for the slot last addressed.
                    case RatProInterface.REPORT_PROFILE_NAME: Names[Addressed] = Encoding.Unicode.GetString(data, 1, data.Length - 1).TrimEnd('\0'); break;
                    // The 16 GUID bytes after the id byte become the addressed slot's Id.
                    case RatProInterface.REPORT_PROFILE_ID: Ids[Addressed] = new Guid(data.Skip(1).Take(16).ToArray()); break;
                }
                return 0;
            }

            /// <summary>
            /// Name and Id reads answer for the addressed slot. Ids not handled here leave the
            /// buffer unchanged.
            /// </summary>
            public override int GetFeature(ref byte[] data)
            {
                switch (data[0])
                {
                    case RatProInterface.REPORT_SELECTED_PROFILE: data[1] = Selected; break;
                    case RatProInterface.REPORT_PROFILE_NAME: Encoding.Unicode.GetBytes(Names[Addressed]).CopyTo(data, 1); break;
                    case RatProInterface.REPORT_PROFILE_ID: Ids[Addressed].ToByteArray().CopyTo(data, 1); break;
                }
                return 0;
            }

            public bool WroteSetting()
            {
                // Every profile that WriteProfile creates sets angle snap, so any angle snap
                // packet shows that a full upload ran.
                return Written.Any(p => p[0] == RatProInterface.REPORT_ANGLE_SNAP);
            }

            /// <summary>The index of the first packet written that is this one, or -1.</summary>
            public int IndexOf(params byte[] packet)
            {
                // SequenceEqual compares whole packets, so a pattern matches only a packet of
                // exactly its length.
                lock (Written) return Written.FindIndex(p => p.SequenceEqual(packet));
            }
        }

        public class TestRatInterface : RatProInterface
        {
            public TestRatInterface()
            {
                // The sensor is fixed, so the clear command carries a known sensor byte.
                Sensor = SupportedSensors.PMW3310;
            }
        }

        private class TestLinker : ProfileLinker<TestRatInterface>
        {
            public readonly FakeRat Rat = new FakeRat();

            /// <summary>
            /// The profile folder is where a restore looks, subfolders included, for the file
            /// holding a slot's old Id.
            /// </summary>
            public TestLinker(string profileFolder) : base("links.xml", profileFolder) { }

            /// <summary>
            /// Every link name opens the same FakeRat, so tests can inspect it afterwards.
            /// </summary>
            protected override ProfileDevice OpenProfileDevice(string linkName)
            {
                return Rat;
            }

            public void Link(string profile)
            {
                // Links the mouse as if game.exe had started with the given profile.
                ProfileDevice(Rat, new ProfileLink("game.exe", profile));
            }

            public void Restore()
            {
                RestoreDevice(Rat);
            }
        }
        #endregion

        private string WriteProfile(string relativePath, string name, Guid id)
        {
            string path = Path.Combine(m_dir, relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // Name and Id identify the profile. AngleSnap lets WroteSetting detect an upload.
            System.IO.File.WriteAllText(path, string.Format("<Profile Name=\"{0}\" Id=\"{1}\"><AngleSnap>True</AngleSnap><PollRate>Hz500</PollRate></Profile>", name, id));
            return path;
        }

        private ProfilerUi<TestRatInterface> StartTray(FakeRat rat)
        {
            ProfilerUi<TestRatInterface> ui = new ProfilerUi<TestRatInterface>();
            // The HidDevice built from the rat's link is replaced by the rat itself before Start.
            ui.Setup("RAT", new HidDevice(rat.LinkName), m_dir, System.Drawing.SystemIcons.Application, System.Drawing.SystemIcons.Application, string.Empty);
            ui.Interface.ProfileDevice = rat;
            ui.Start();
            return ui;
        }

        [Fact]
        public void LinkedProfileOnTheDeviceIsOnlySelectedAndRestoreReselects()
        {
            Guid game = Guid.NewGuid();
            TestLinker linker = new TestLinker(m_dir);
            // Slot 2 already holds the game's Id while slot 1 is selected, so linking should only
            // select slot 2 and write no settings.
            linker.Rat.Ids[2] = game;
            linker.Rat.Selected = 1;

            linker.Link(WriteProfile("game.pr0", "Game", game));
            Assert.Equal(2, linker.Rat.Selected);
            Assert.False(linker.Rat.WroteSetting());

            linker.Restore();
            Assert.Equal(1, linker.Rat.Selected);
        }

        [Fact]
        public void AnEarlierLinkLeftUnrestoredDoesNotClearTheSlotALaterLinkReturnsTo()
        {
            Guid user = Guid.NewGuid(), game = Guid.NewGuid();
            TestLinker linker = new TestLinker(m_dir);
            // Slot 0 holds an Id that no profile file has.
            linker.Rat.Ids[0] = Guid.NewGuid();

            // The first link replaces a profile no file holds, and its restore never comes (the
            // device went away); the next link finds its profile in slot 2.
            linker.Link(WriteProfile("first.pr0", "First", Guid.NewGuid()));
            linker.Rat.Ids[1] = user;
            linker.Rat.Ids[2] = game;
            linker.Rat.Selected = 1;
            linker.Link(WriteProfile("game.pr0", "Game", game));

            // Restore must return to slot 1 and keep the user's Id there.
            linker.Restore();
            Assert.Equal(1, linker.Rat.Selected);
            Assert.Equal(user, linker.Rat.Ids[1]);
        }

        [Fact]
        public void LinkedProfileIsUploadedIntoTheCurrentSlotAndRestoreClearsAnUnknownOne()
        {
            Guid user = Guid.NewGuid(), game = Guid.NewGuid();
            TestLinker linker = new TestLinker(m_dir);
            linker.Rat.Ids[0] = user;
            linker.Rat.Selected = 0;
            string gamePath = WriteProfile("game.pr0", "Game", game);

            linker.Link(gamePath);
            Assert.Equal(0, linker.Rat.Selected);
            Assert.Equal(game, linker.Rat.Ids[0]);
            Assert.Equal("Game", linker.Rat.Names[0]);
            Assert.True(linker.Rat.WroteSetting());

            // No profile file holds the user's Id, so the slot goes back to a cleared one.
            linker.Restore();
            Assert.Equal(Guid.Empty, linker.Rat.Ids[0]);
        }

        [Fact]
        public void RestorePutsBackTheProfileFileWhoseIdWasInTheSlot()
        {
            Guid user = Guid.NewGuid(), game = Guid.NewGuid();
            // Kept in a subfolder, so restore has to search below the profile folder.
            WriteProfile(Path.Combine("mine", "user.pr0"), "Mine", user);
            TestLinker linker = new TestLinker(m_dir);
            linker.Rat.Ids[1] = user;
            linker.Rat.Names[1] = "Mine";
            linker.Rat.Selected = 1;

            linker.Link(WriteProfile("game.pr0", "Game", game));
            Assert.Equal(game, linker.Rat.Ids[1]);

            linker.Restore();
            Assert.Equal(user, linker.Rat.Ids[1]);
            Assert.Equal("Mine", linker.Rat.Names[1]);
            Assert.Equal(1, linker.Rat.Selected);
        }

        [Fact]
        public void TrayMenuUploadsAProfileIntoTheSelectedSlotAndClearsIt()
        {
            Guid game = Guid.NewGuid();
            WriteProfile("Game.pr0", "Game", game);
            FakeRat rat = new FakeRat();
            rat.Selected = 1;
            ProfilerUi<TestRatInterface> ui = StartTray(rat);

            // Each upload runs on a thread of its own, and ends with the save command after the Id.
            byte[] save = { RatProInterface.REPORT_COMMAND, RatProInterface.COMMAND_SAVE };
            ((ToolStripMenuItem)ui.ContextMenu.Items[0]).DropDownItems[0].PerformClick();
            // Up to 200 polls 20 ms apart, about 4 s, waiting for the save packet.
            for (int i = 0; i < 200 && rat.IndexOf(save) < 0; i++) Thread.Sleep(20);
            Assert.Equal(game, rat.Ids[1]);
            Assert.Equal("Game", rat.Names[1]);
            // The packet just before save must be the Id report, so the Id is the last thing
            // written before saving.
            lock (rat.Written) Assert.Equal(RatProInterface.REPORT_PROFILE_ID, rat.Written[rat.IndexOf(save) - 1][0]);

            // Clear sends the clear command with the selected slot and the sensor.
            ui.ContextMenu.Items.Cast<ToolStripItem>().Single(i => i.Text == "Clear profile").PerformClick();
            for (int i = 0; i < 200 && rat.Ids[1] != Guid.Empty; i++) Thread.Sleep(20);
            Assert.Equal(Guid.Empty, rat.Ids[1]);
            Assert.Equal("", rat.Names[1]);
            // The exact packet is the report id, the clear command, slot 1 and the sensor byte.
            Assert.True(rat.IndexOf(RatProInterface.REPORT_COMMAND, RatProInterface.COMMAND_CLEAR_PROFILE, 1, (byte)RatProInterface.SupportedSensors.PMW3310) >= 0);
            ui.Close();
        }

        [Fact]
        public void TrayNameReadWaitsForAnUploadThatHoldsTheDevice()
        {
            FakeRat rat = new FakeRat();
            rat.Selected = 2;
            ProfilerUi<TestRatInterface> ui = StartTray(rat);

            // The clear holds the device past the lock timeout while the menu asks for the names.
            rat.Gate.Reset();
            ui.ClearProfile();
            // Waits up to 5 s until the clear command is held inside SetFeature.
            Assert.True(rat.Waiting.WaitOne(5000));
            ui.UpdateTheContextMenuProfileList();
            // Keeps the clear holding the device for longer than the lock timeout while the menu's
            // name read is waiting.
            Thread.Sleep(RatProInterface.LOCK_TIMEOUT + 500);
            // Earlier packets are dropped, so the slot 0 address found below can only come from
            // the name read that runs after the clear.
            lock (rat.Written) rat.Written.Clear();
            rat.Gate.Set();

            // The names are read once the clear is done.
            for (int i = 0; i < 200 && rat.IndexOf(RatProInterface.REPORT_PROFILE_SLOT, 0) < 0; i++) Thread.Sleep(20);
            Assert.True(rat.IndexOf(RatProInterface.REPORT_PROFILE_SLOT, 0) >= 0);
            ui.Close();
        }

        [Fact]
        public void TwoInterfacesOfOneDeviceShareItsLockUntilReleased()
        {
            // Two separate FakeRat objects share one link name, so the lock must follow the device
            // link rather than the object.
            TestRatInterface linker = new TestRatInterface { ProfileDevice = new FakeRat() };
            TestRatInterface tray = new TestRatInterface { ProfileDevice = new FakeRat() };
            using (new ProfileDeviceLock<TestRatInterface>(linker))
            {
                // Assert.Throws needs exactly Exception, not a subclass, while the first lock is
                // held.
                Assert.Throws<Exception>(() => new ProfileDeviceLock<TestRatInterface>(tray));
            }
            // Once the first lock is disposed, the same device can be locked again.
            new ProfileDeviceLock<TestRatInterface>(tray).Dispose();
        }

        [Fact]
        public void LinkArgumentGivesTheDeviceLinkName()
        {
            // The leading space is trimmed and the text after -l is the link name. Without -l the
            // result is null.
            Assert.Equal(@"\\?\hid#vid_0738", STCommandLineArgs.GetLinkName(new[] { "editor.exe", @" -l\\?\hid#vid_0738" }));
            Assert.Null(STCommandLineArgs.GetLinkName(new[] { "editor.exe" }));
        }
    }
}
