/*
 * Exercises shared core services directly: the static EventsInstance.Events channels, Registry's
 * startup-profile calls and their StartupProfileChanged event, and Download reading a file URI. It
 * also covers the ShortcutInformation and Shortcut path rules, plus two WinForms controls driven
 * through small subclasses that expose protected handlers. Event channels are process-wide, so
 * each test that registers a handler removes it in finally. The registry test keys everything by a
 * fresh GUID so runs do not see each other's entries.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using NorvaDor;
using Xunit;
using Zalvazo.CustomArgs;
using Zalvazo.File;
using Shortcut = Zalvazo.File.Shortcut;
using Zalvazo.Interfaces;
using Zalvazo.Internet;
using Zalvazo.ProfileEvents;

namespace Zalvazo.Tests
{
    /// <summary>
    /// 004's core: profile event channels, the startup-profile store, downloads, shortcut paths, the
    /// in-place edit box and the drawn button.
    /// </summary>
    public class CoreTests
    {
        [Fact]
        public void ProfileEventsBroadcastReachesRegisteredHandlersUntilUnregistered()
        {
            // Each step looks the channel up anew, as the program's callers do.
            int first = 0, second = 0;
            // Each handler counts its own calls, so the totals show which broadcasts reached which
            // handler.
            Handler<NoArgs> one = a => first++;
            Handler<NoArgs> two = a => second++;
            EventsInstance.Events.Command_SaveProfile.Register(one);
            EventsInstance.Events.Command_SaveProfile.Register(two);
            try
            {
                EventsInstance.Events.Command_SaveProfile.Broadcast(new NoArgs());
                EventsInstance.Events.Command_SaveProfile.Unregister(one);
                EventsInstance.Events.Command_SaveProfile.Broadcast(new NoArgs());
                EventsInstance.Events.Command_OpenProfile.Broadcast(new NoArgs());
            }
            finally
            {
                // Unregistering one a second time, after the try already did, must not throw for
                // the test to pass.
                EventsInstance.Events.Command_SaveProfile.Unregister(one);
                EventsInstance.Events.Command_SaveProfile.Unregister(two);
            }

            // first is 1 because one was removed after the first broadcast; second is 2 from both
            // Command_SaveProfile broadcasts, and the Command_OpenProfile broadcast reached
            // neither.
            Assert.Equal(1, first);
            Assert.Equal(2, second);
        }

        [Fact]
        public void StartupProfileRoundTripsThroughTheRegistryAndIsBroadcast()
        {
            Guid alias = Guid.NewGuid();
            var seen = new List<StartupProfileChangedEventArgs>();
            // Only events for this test's alias are kept, so events for other profiles cannot
            // change the list.
            Handler<StartupProfileChangedEventArgs> handler = e => { if (e.Alias == alias) seen.Add(e); };
            EventsInstance.Events.StartupProfileChanged.Register(handler);
            try
            {
                string profile = null;
                Assert.False(Registry.SetStartupProfile(Guid.Empty, "x.pr0"));
                Assert.True(Registry.SetStartupProfile(alias, @"C:\Profiles\Game.pr0"));
                Assert.True(Registry.GetStartupProfile(alias, ref profile));
                Assert.Equal(@"C:\Profiles\Game.pr0", profile);

                // Removing by file name ignores case and sends no event.
                Registry.RemoveStartupProfile(@"c:\profiles\GAME.PR0");
                Assert.False(Registry.GetStartupProfile(alias, ref profile));

                Assert.True(Registry.SetStartupProfile(alias, "Other.pr0"));
                Assert.True(Registry.RemoveStartupProfile(alias));
                Assert.False(Registry.GetStartupProfile(alias, ref profile));

                // Each of the two sets sends its profile and the removal by alias sends null; the
                // removal by file name adds nothing.
                Assert.Equal(new[] { @"C:\Profiles\Game.pr0", "Other.pr0", null }, seen.ConvertAll(e => e.Profile));
            }
            finally
            {
                EventsInstance.Events.StartupProfileChanged.Unregister(handler);
                // Clears the alias if an assertion stopped the test midway.
                Registry.RemoveStartupProfile(alias);
            }
        }

        [Fact]
        public void DownloadCopiesAFileUriOverALongerTargetAndDeletesTheTargetWhenTheSourceIsMissing()
        {
            string dir = Path.Combine(Path.GetTempPath(), "CoreDownload" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                byte[] data = new byte[150000];
                // A fixed seed keeps the data the same on every run.
                new Random(4).NextBytes(data);
                string source = Path.Combine(dir, "source.bin"), target = Path.Combine(dir, "target.bin");
                System.IO.File.WriteAllBytes(source, data);
                // The target starts longer than the source, so the byte comparison below also
                // proves the old tail is cut off.
                System.IO.File.WriteAllBytes(target, new byte[200000]);

                var download = new Download();
                int progress = 0;
                download.DownloadProgress += (s, e) => progress++;
                Assert.True(download.DownloadUriToFile(target, new Uri(source)));
                Assert.Equal(data, System.IO.File.ReadAllBytes(target));
                Assert.Equal((uint)data.Length, download.BytesDownloded);
                // 150000 bytes are 65536 + 65536 + 18928.
                Assert.True(progress >= 3);   // 65536-byte blocks plus the final empty read
                Assert.False(download.IsDownloading);

                string missingTarget = Path.Combine(dir, "missing.bin");
                // A missing source returns false and leaves no target file behind.
                Assert.False(download.DownloadUriToFile(missingTarget, new Uri(Path.Combine(dir, "nothere.bin"))));
                Assert.False(System.IO.File.Exists(missingTarget));
                Assert.False(download.DownloadSuccess);
                Assert.False(download.IsDownloading);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void ShortcutPathRules()
        {
            char sep = Path.DirectorySeparatorChar;
            var info = new ShortcutInformation();
            info.SetupDirectoryInfo("profiles" + sep + "Racing", "links");
            // The link goes in the second argument's folder, named after the last segment of the
            // target with .lnk added; the target path is kept as given.
            Assert.Equal("links" + sep + "Racing.lnk", info.FullName);
            Assert.Equal("profiles" + sep + "Racing", info.TargetPath);
            Assert.Equal(",0", info.IconLocation);

            // GetShortcutInformation checks its argument before it touches the shell object.
            string notLink = Path.GetTempFileName();
            try
            {
                Assert.Throws<ArgumentException>(() => Shortcut.GetShortcutInformation(""));
                Assert.Throws<FileNotFoundException>(() => Shortcut.GetShortcutInformation(notLink + ".lnk"));
                Assert.Throws<ArgumentException>(() => Shortcut.GetShortcutInformation(notLink));
            }
            finally
            {
                System.IO.File.Delete(notLink);
            }
        }

        /// <summary>
        /// Counts SaveInplaceEdits calls and exposes the protected OnKeyDown so keys can be sent
        /// without a window.
        /// </summary>
        private class EditBox : InplaceEditBox
        {
            public int Saved;
            public override void SaveInplaceEdits() { Saved++; }
            public void Press(Keys key) { OnKeyDown(new KeyEventArgs(key)); }
        }

        [Theory]
        [InlineData(Keys.Enter, 1)]
        [InlineData(Keys.Escape, 0)]
        public void InplaceEditBoxEnterKeepsAndEscapeDiscardsTheEdit(Keys key, int saved)
        {
            var parent = new Panel();
            var box = new EditBox();
            parent.Controls.Add(box);
            // The box sits in a Panel so the test can see it removed from its parent when the edit
            // ends.
            new InplaceEditManager().Begin(box);

            box.Press(Keys.A);
            Assert.Equal(0, box.Saved);
            box.Press(key);

            Assert.Equal(saved, box.Saved);
            // Both keys end the edit by removing the box from its parent and disposing it; only
            // Enter saves, and the earlier A key saved nothing.
            Assert.Empty(parent.Controls);
            Assert.True(box.IsDisposed);
        }

        private class PaintedButton : CustomButton.CustomButton
        {
            /// <summary>
            /// Calls the protected OnPaint with the test's Graphics so painting runs without
            /// showing the button.
            /// </summary>
            public void Paint(Graphics graphics) { OnPaint(new PaintEventArgs(graphics, ClientRectangle)); }
        }

        [Fact]
        public void ButtonPaintsBeforeItHasContentAndReleasesEachFaceItReplaces()
        {
            // m_buttonFace is private, so reflection reads the face bitmap the button keeps
            // between paints.
            FieldInfo faceField = typeof(CustomButton.CustomButton).GetField("m_buttonFace", BindingFlags.NonPublic | BindingFlags.Instance);
            using (Bitmap target = new Bitmap(100, 40))
            using (Graphics graphics = Graphics.FromImage(target))
            using (var button = new PaintedButton())
            {
                // The first paint happens before any text is set and must not throw.
                button.Paint(graphics);
                button.textOnButton = "Save";
                button.Paint(graphics);
                Bitmap face = (Bitmap)faceField.GetValue(button);

                button.textOnButton = "Load";
                button.Paint(graphics);
                Assert.NotSame(face, faceField.GetValue(button));
                // A disposed Bitmap throws ArgumentException on Width, so this shows the replaced
                // face was disposed.
                Assert.Throws<ArgumentException>(() => face.Width);
            }
        }

        [Fact]
        public void TextButtonTakesItsSizeFromItsTextAndFont()
        {
            using (Font font = new Font(FontFamily.GenericSansSerif, 24f))
            using (var button = new CustomButton.CustomButton())
            {
                button.textFont = font;
                button.textOnButton = "Save";

                // The measured text plus the button's padding of 3 on each side.
                Size text = TextRenderer.MeasureText("Save", font);
                Assert.Equal(new Size(text.Width + 6, text.Height + 6), button.Size);
            }
        }
    }
}
