/*
 * Lets the user choose between two surface-distance modes with a pair of radio buttons, and can
 * stream surface-quality data into a graph. Assigning Device first unchecks the surface-data box,
 * then either disables the control or enables it and selects the radio matching byte 1 of
 * GetFeature(FeatureId). Apply reads the radios, falling back to Dynamic when neither is checked,
 * and writes a 2-byte report followed by a save. Checking the box sends FeatureIdSurfaceQuality
 * with 1 and starts an HidDeviceReader on Device.LinkName. Its reports are averaged in groups of
 * 101 and plotted through the Dispatcher. Unchecking sends 0 and disposes the reader.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Zalvazo.Devices;

using Zalvazo.RATPro.Components;
namespace Zalvazo.RATPro.Components.PLN2037
{
    public partial class SurfaceDetection : UserControl, ICommonSetting
    {
        private ProfileDevice m_profileDevice = null;
        /// <summary>
        /// Exists only while the surface-data box is checked; it is null otherwise.
        /// </summary>
        private HidDeviceReader m_hidReader = null;
        /// <summary>
        /// Running count and sums for the current averaging batch; all three are zeroed after each
        /// plotted point.
        /// </summary>
        private double m_reports = 0;
        private double m_xValue = 0;
        private double m_yValue = 0;

        public SurfaceDetection()
        {
            InitializeComponent();
            // A fresh GUID as group name makes the two radios exclusive only with each other, even
            // when several of these controls share one window.
            w_dynamic.GroupName = System.Guid.NewGuid().ToString();
            w_fixed.GroupName = w_dynamic.GroupName;
            // Each radio's Tag records the mode it stands for.
            w_dynamic.Tag = Zalvazo.Devices.Sensors.PLN2037.SurfaceDistance.Modes.Dynamic;
            w_fixed.Tag = Zalvazo.Devices.Sensors.PLN2037.SurfaceDistance.Modes.Fixed;
            w_graph.Max = 255;
            w_graph.GridValueInterval = 16;
        }

        #region Properties

        public ProfileDevice Device
        {
            private get { return m_profileDevice; }
            set
            {
                // Unchecking stops the old device's surface reports and reader before it is
                // replaced; the box is checked again to read the new one.
                w_surfaceData.IsChecked = false;
                m_profileDevice = value;
                ProfileDeviceUpdated();
            }
        }

        /// <summary>
        /// Used by Reset and when the device returns no feature data.
        /// </summary>
        public Zalvazo.Devices.Sensors.PLN2037.SurfaceDistance.Modes Default { private get; set; }
        public byte FeatureId { private get; set; }
        /// <summary>
        /// Feature id of the report that turns the surface-quality stream on or off.
        /// </summary>
        public byte FeatureIdSurfaceQuality { private get; set; }

        public Zalvazo.Devices.Sensors.PLN2037.SurfaceDistance SettingReference { get; set; }
        #endregion

        #region Methods - WPF
        //=========================================================================================
        // Initialise
        //=========================================================================================
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            ApplyLocalizationStrings();
        }
        #endregion

        #region Methods - ISettings
        public void ApplyLocalizationStrings()
        {
            w_apply.Content = Pr0fileEditorForms.Localize.Apply.ToUpper();
            w_dynamic.Content = Pr0fileEditorForms.Localize.Dynamic.ToUpper();
            w_fixed.Content = Pr0fileEditorForms.Localize.Calibrated.ToUpper();
            w_description.Text = Pr0fileEditorForms.Localize.SurfaceCalibration_Description;
        }

        public void Apply()
        {
            SetSurfaceDetection();
        }

        public void Reset()
        {
            // Only changes the radios; nothing is sent until Apply.
            SetUiValue(Default);
        }
        #endregion

        #region Private Methods
        private void SetSurfaceDetection()
        {
            // Preset to Dynamic so the result is Dynamic when neither radio is checked.
            Zalvazo.Devices.Sensors.PLN2037.SurfaceDistance.Modes value = Zalvazo.Devices.Sensors.PLN2037.SurfaceDistance.Modes.Dynamic;

            if (w_dynamic.IsChecked == true)
            {
                value = Zalvazo.Devices.Sensors.PLN2037.SurfaceDistance.Modes.Dynamic;
            }
            else if (w_fixed.IsChecked == true)
            {
                value = Zalvazo.Devices.Sensors.PLN2037.SurfaceDistance.Modes.Fixed;
            }

            SetSurfaceDetection(value);
        }

        private Zalvazo.Devices.Sensors.PLN2037.SurfaceDistance.Modes GetSurfaceDetection()
        {
            // Needs a non-null Device; only called from ProfileDeviceUpdated after that check.
            byte[] feature = Device.GetFeature(FeatureId);
            Zalvazo.Devices.Sensors.PLN2037.SurfaceDistance.Modes value = Default;
            if (feature != null)
            {
                // If feature has fewer than two bytes, the index throws and the empty catch keeps
                // Default. The enum cast itself accepts any byte, so unknown values reach
                // SetUiValue unchanged.
                try
                {
                    value = (Zalvazo.Devices.Sensors.PLN2037.SurfaceDistance.Modes)(feature[1]);
                }
                catch
                {
                }
            }
            return value;
        }

        private void SetSurfaceDetection(Zalvazo.Devices.Sensors.PLN2037.SurfaceDistance.Modes value)
        {
            byte[] feature = new byte[2];
            // Byte 0 holds the feature id and Serialize fills the buffer from offset 1.
            feature[0] = FeatureId;

            SettingReference.Mode = value;
            SettingReference.Serialize(ref feature, 1);

            // The send result is not checked here; the save is requested either way.
            RatProInterface.SendDataToDevice(Device, feature);
            RatProInterface.SendSaveToDevice(Device);
        }

        private void SetSurfaceQualityReport(HidDevice device, bool on)
        {
            // The report is two bytes: the quality feature id, then 1 to turn reporting on or 0 to
            // turn it off.
            device.SetFeature(new byte[] { FeatureIdSurfaceQuality, (byte)(on ? 0x1 : 0) });
        }

        private void StartSurfaceQualityReport()
        {
            // Turns reporting on before the reader opens Device.LinkName and starts its read
            // thread.
            SetSurfaceQualityReport(Device, true);
            m_hidReader = new HidDeviceReader(Device.LinkName);
            m_hidReader.HidDataReceived += new EventHandler<HidDataEventArgs>(Event_HidReader_HidDataReceived);
            m_hidReader.StartReadThread();
        }

        private void StopSurfaceQualityReport()
        {
            SetSurfaceQualityReport(Device, false);
            // Removing a newly created delegate works because delegates compare equal by target
            // and method.
            m_hidReader.HidDataReceived -= new EventHandler<HidDataEventArgs>(Event_HidReader_HidDataReceived);
            m_hidReader.Dispose();
            // Clearing the field lets the next check create a fresh reader.
            m_hidReader = null;
        }

        private void SetUiValue(Zalvazo.Devices.Sensors.PLN2037.SurfaceDistance.Modes mode)
        {
            switch (mode)
            {
                case Zalvazo.Devices.Sensors.PLN2037.SurfaceDistance.Modes.Dynamic:
                    w_dynamic.IsChecked = true;
                    break;

                case Zalvazo.Devices.Sensors.PLN2037.SurfaceDistance.Modes.Fixed:
                    w_fixed.IsChecked = true;
                    break;

                default:
                    // An unknown mode of 0xFF selects Dynamic; any other unknown value leaves the
                    // radios as they were.
                    if ((int)mode == 0xFF)
                    {
                        w_dynamic.IsChecked = true;
                    }
                    break;
            }
        }

        private void ProfileDeviceUpdated()
        {
            // Disabling first leaves the control disabled when Device is null.
            IsEnabled = false;
            if (Device != null)
            {
                IsEnabled = true;
                SetUiValue(GetSurfaceDetection());
            }
        }

        private void HidDataReceived(HidDataEventArgs args)
        {
            // Only reports with 0xDB in byte 1 are counted; all others are ignored.
            if (args.Data[1] == 0xDB)
            {
                // Bits 2–6 of each byte give a value from 0 to 31. For example, 0xFC >> 2 is 63,
                // and masking with 0x1F gives 31.
                double xValue = (args.Data[2] >> 2) & 0x1F;
                double yValue = (args.Data[3] >> 2) & 0x1F;
                m_xValue += xValue;
                m_yValue += yValue;
                m_reports++;
                // The average is taken only when the count exceeds 100, so each plotted point
                // covers 101 reports. The y average is computed but never plotted.
                if (m_reports > 100)
                {
                    m_xValue = m_xValue / m_reports;
                    m_yValue = m_yValue / m_reports;
                    // Dispatcher.Invoke runs the graph update on the UI thread and blocks the
                    // reader's callback until it finishes.
                    Dispatcher.Invoke(new System.Action(() =>
                    {
                        w_graph.AddPoint(m_xValue);
                    }));
                    // Zeroing after each point starts a fresh batch.
                    m_reports = 0;
                    m_xValue = 0;
                    m_yValue = 0;
                }
            }
        }
        #endregion
        #region Event Handlers
        private void Event_Apply_Click(object sender, RoutedEventArgs e)
        {
            Apply();
        }

        private void Event_SurfaceData_Checked(object sender, RoutedEventArgs e)
        {
            // Runs when the Device setter re-checks the box as well as on user clicks.
            StartSurfaceQualityReport();
        }

        private void Event_HidReader_HidDataReceived(object sender, HidDataEventArgs e)
        {
            HidDataReceived(e);
        }

        private void Event_SurfaceData_Unchecked(object sender, RoutedEventArgs e)
        {
            // Runs when the Device setter unchecks the box, stopping reports from the device being
            // replaced.
            StopSurfaceQualityReport();
        }
        #endregion
    }
}
