using System;
using System.Drawing;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using Zalvazo.CustomArgs;
using Zalvazo.Devices;
using Zalvazo.Devices.Sensors;
using Zalvazo.ProfileEvents;
using Zalvazo.RATPro;
using Zalvazo.RATPro.SlotIndication;
using Panels = Zalvazo.RATPro.Components;
using Pln2037 = Zalvazo.Devices.Sensors.PLN2037;

namespace RatProExample
{
    /// <summary>
    /// Does the host's part for 006: the mouse's profile and device panels with the slot upload in
    /// one window, and its tray entry with the program-linked profiles; all closed on exit.
    /// </summary>
    public class MainWindow : Window
    {
        // This project's choices: no file gives the mouse's ids or the device panels' reports.
        private const ushort VID = 0x1209;
        private const ushort PID = 0x0001;
        private const byte REPORT_LIFT_HEIGHT = 0x20;
        private const byte REPORT_ROTAX = 0x21;
        private const byte REPORT_SURFACE_DISTANCE = 0x22;
        private const byte REPORT_SURFACE_QUALITY = 0x23;

        private readonly ProfiledDeviceHardwareService m_hardware = new ProfiledDeviceHardwareService { Vid = VID, Pid = PID };
        private readonly ExampleRat m_rat = new ExampleRat();
        private readonly ProfileUpload m_upload;
        private readonly ProfilerUi<ExampleRat> m_tray = new ProfilerUi<ExampleRat>();
        private ProfileLinker<ExampleRat> m_linker;
        private readonly IProfileSetting[] m_profilePanels;
        private readonly XmlDocument m_profile = new XmlDocument();
        private readonly string m_profilePath;

        [STAThread]
        public static void Main()
        {
            new Application().Run(new MainWindow());
        }

        public MainWindow()
        {
            Title = "RAT example";
            Width = 640;
            Height = 900;
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            m_hardware.Initialize();

            // The profile panels, each over the setting it edits, reset to its default before the
            // profile file is read into it below.
            m_profilePanels = new IProfileSetting[]
            {
                new Panels.AngleSnap { SettingReference = new AngleSnap(), Default = false },
                new Panels.Dpi { SettingReference = new DpiValues(50), Default = new DpiValues(50) { new DpiValue(800, 800, true), new DpiValue(1600, 1600, true) } },
                new Panels.PollRate { SettingReference = new PollRate(), Default = PollRate.Hz.Hz1000 },
                new Panels.Power { SettingReference = new PowerConsumption(), Default = PowerConsumption.PowerLevel._5W },
                new Panels.SensorDamping { SettingReference = new Pln2037.SensorDamping(), Default = SensorDamping.DampingLevel.Level0, FeatureId = RatProInterface.REPORT_SENSOR_DAMPING },
            };
            // The PLN2037's device panels read the device as soon as Device is set.
            ICommonSetting[] devicePanels =
            {
                new Panels.PLN2037.LiftHeight { FeatureId = REPORT_LIFT_HEIGHT, SettingReference = new Pln2037.LiftHeight(), Default = 0.35 },
                new Panels.PLN2037.Rotax { FeatureId = REPORT_ROTAX, SettingReference = new Pln2037.Rotax(), Default = 0 },
                new Panels.PLN2037.SurfaceDetection { FeatureId = REPORT_SURFACE_DISTANCE, FeatureIdSurfaceQuality = REPORT_SURFACE_QUALITY, SettingReference = new Pln2037.SurfaceDistance(), Default = Pln2037.SurfaceDistance.Modes.Dynamic },
            };
            StackPanel panels = new StackPanel();
            foreach (IProfileSetting panel in m_profilePanels)
            {
                panel.ApplyLocalizationStrings();
                panel.Reset();
                panels.Children.Add((UIElement)panel);
            }
            foreach (ICommonSetting panel in devicePanels)
            {
                panel.Device = m_hardware.Device;
                panels.Children.Add((UIElement)panel);
            }

            // The slot upload sends the profile file that ships with the example; the profile
            // panels show it, and save to it when an upload starts.
            m_profilePath = Path.Combine(folder, "Example.pr0");
            m_rat.ProfileDevice = m_hardware.Device;
            m_rat.LoadSettings(m_profilePath);
            m_profile.Load(m_profilePath);
            foreach (IProfileSetting panel in m_profilePanels)
            {
                panel.Deserialize(m_profile.DocumentElement);
                panel.LoadFromSettings();
            }
            EventsInstance.Events.Command_SaveProfile.Register(SaveProfile);
            m_upload = new ProfileUpload(0, m_rat.ProfileSlotCount, new ProfileSlotVisual(), m_rat);
            panels.Children.Add(m_upload);
            m_upload.Initialize();
            Content = new ScrollViewer { Content = panels };

            // The tray side, for a mouse found at start: its tray entry, and program-linked
            // profiles from ProgramLinks.xml beside the example (001's format).
            if (m_hardware.Device != null)
            {
                string link = m_hardware.Device.LinkName;
                m_tray.Setup("RAT", new HidDevice(link), folder, SystemIcons.Application, SystemIcons.Information, string.Empty);
                m_tray.Start();
                m_linker = new ProfileLinker<ExampleRat>(Path.Combine(folder, "ProgramLinks.xml"), folder);
                m_linker.AddDevice(new TorontoDevice(link));
                m_linker.Start();
            }
        }

        /// <summary>
        /// Writes the profile panels' values to the profile file; raised on the upload's thread.
        /// </summary>
        private void SaveProfile(NoArgs args)
        {
            Dispatcher.Invoke(new Action(delegate
                {
                    // Serialize appends, so the settings the file held are removed first; the
                    // root keeps its Name and Id.
                    XmlElement root = m_profile.DocumentElement;
                    root.IsEmpty = true;
                    foreach (IProfileSetting panel in m_profilePanels)
                    {
                        panel.SaveToSettings();
                        panel.Serialize(m_profile, root);
                    }
                    m_profile.Save(m_profilePath);
                }));
        }

        protected override void OnClosed(EventArgs e)
        {
            EventsInstance.Events.Command_SaveProfile.Unregister(SaveProfile);
            if (m_linker != null)
            {
                m_linker.Stop();
            }
            m_tray.Close();
            m_upload.Uninitialize();
            m_rat.Dispose();
            m_hardware.Uninitialize();
            base.OnClosed(e);
        }
    }
}
