/*
 * Lets the user set a PMW3310 lift height on a 0–1 mm slider, and then either restore the sensor's
 * factory defaults or run an on-device calibration. Assigning Device reads the current value and
 * status from the device's feature report and enables the control. Apply then branches on the
 * slider's IsCalibrated flag. A calibration shows a modal dialog on the UI thread while a
 * background thread sends the Execute command and polls the report about once a second, passing
 * dialog updates and result writes back through the Dispatcher. The cancel event and the dialog
 * field are the state the two threads share.
 */
namespace Zalvazo.RATPro.Components.PMW3310
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Threading;

    using Zalvazo.Devices.Sensors.PMW3310;
    using Zalvazo.Branding.Mainstream;

    /// <summary>
    /// Interaction logic for LiftHeight.xaml
    /// </summary>
    public partial class LiftHeight : UserControl, ICommonSetting
    {
        public LiftHeight()
        {
            InitializeComponent();
            // Stays disabled until a non-null Device is assigned; see ProfileDeviceUpdated.
            this.IsEnabled = false;
        }

        /// <summary>
        /// Backing field for Device; every device read and write in this class goes through it.
        /// </summary>
        private Zalvazo.Devices.ProfileDevice m_profileDevice;

        /// <summary>
        /// Set by the dialog's Cancel button to end the polling thread at its next wait, and
        /// cleared when a calibration starts.
        /// </summary>
        private AutoResetEvent m_cancelCalibration = new AutoResetEvent(false);
        /// <summary>
        /// Replaced by a new dialog on each StartCalibration, and null before the first one; the
        /// polling thread touches it only inside Dispatcher.Invoke.
        /// </summary>
        private Zalvazo.Branding.Mainstream.MessageBox m_calibrationDialog = null;

        /// <summary>
        /// Pass-through to the inner w_liftHeight control's image; the Category attribute groups it
        /// under LiftHeight in the designer's property grid.
        /// </summary>
        [System.ComponentModel.Category("LiftHeight")]
        public System.Windows.Media.ImageSource DeviceImage
        {
            get
            {
                return this.w_liftHeight.Image;
            }
            set
            {
                this.w_liftHeight.Image = value;
            }
        }

        /// <summary>
        /// Pass-through to w_liftHeight's image margin, grouped like DeviceImage.
        /// </summary>
        [System.ComponentModel.Category("LiftHeight")]
        public System.Windows.Thickness ImageMargin
        {
            get
            {
                return this.w_liftHeight.ImageMargin;
            }
            set
            {
                this.w_liftHeight.ImageMargin = value;
            }
        }

        /// <summary>
        /// Setting this reloads the control from the device at once; the getter is private, so only
        /// this class reads it.
        /// </summary>
        public Zalvazo.Devices.ProfileDevice Device
        {
            private get
            {
                return this.m_profileDevice;
            }

            set
            {
                this.m_profileDevice = value;
                this.ProfileDeviceUpdated();
            }
        }

        /// <summary>
        /// Shared setting object: SetLiftHeight writes the slider value into it before serializing,
        /// and GetStatus overwrites its Value with the height the device reports on every poll.
        /// </summary>
        public Zalvazo.Devices.Sensors.PMW3310.LiftDetection SettingReference { get; set; }
        /// <summary>
        /// Only its Value is used, by Reset.
        /// </summary>
        public Zalvazo.Devices.Sensors.PMW3310.LiftDetection Default { get; set; }

        /// <summary>
        /// Report id written as byte 0 of every packet and passed to GetFeature.
        /// </summary>
        public byte FeatureId { get; set; }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            this.ApplyLocalizationStrings();

            // The slider spans 0 to 1 mm with ticks every 0.1, which gives 11 positions;
            // 0.0.ToString() and 1.0.ToString() give "0" and "1", so the labels read "0 mm" and "1
            // mm".
            this.w_liftHeight.Slider.Minimum = 0.0;
            this.w_liftHeight.Slider.Maximum = 1.0;
            this.w_liftHeight.Slider.MinimumText = 0.0.ToString() + " mm";
            this.w_liftHeight.Slider.MaximumText = 1.0.ToString() + " mm";
            this.w_liftHeight.Slider.TickFrequency = 0.1;
            this.w_liftHeight.DistanceMultiplier = 10.0;
        }

        public void ApplyLocalizationStrings()
        {
            this.w_apply.Content = Pr0fileEditorForms.Localize.Apply.ToUpper();
            this.w_description.Text = Pr0fileEditorForms.Localize.LiftHeight_PMW3310_Description;
        }

        /// <summary>
        /// Runs on the UI thread, and in the calibrated case it does not return until the
        /// calibration dialog closes. With IsCalibrated off it only tells the device to use its
        /// factory defaults and saves; the slider value is not sent.
        /// </summary>
        public void Apply()
        {
            if (this.w_liftHeight.IsCalibrated == true)
            {
                this.StartCalibration();
            }
            else
            {
                this.SendCommand(Zalvazo.Devices.Sensors.PMW3310.LiftDetection.Commands.USEFactoryDefaults);
                RatProInterface.SendSaveToDevice(this.Device);
            }
        }

        /// <summary>
        /// Changes only the UI, and nothing reaches the device yet; the next Apply restores factory
        /// defaults because IsCalibrated is now false.
        /// </summary>
        public void Reset()
        {
            this.w_liftHeight.Value = this.Default.Value;
            this.w_liftHeight.IsCalibrated = false;
        }

        /// <summary>
        /// Starts with Cancel shown and OK hidden, and the polling thread swaps these when a
        /// calibration fails. The dialog is parented to the application's first window and centered
        /// on it.
        /// </summary>
        private void InitializeCalibrationDialog()
        {
            this.m_calibrationDialog.Title = "Calibrating sensor";
            this.m_calibrationDialog.Text = "The calibration process takes about 1 second.";

            this.m_calibrationDialog.CancelVisibility = Visibility.Visible;
            this.m_calibrationDialog.OkVisibility = Visibility.Collapsed;
            this.m_calibrationDialog.Visibility = Visibility.Collapsed;
            
            this.m_calibrationDialog.Owner = System.Windows.Application.Current.Windows[0];
            this.m_calibrationDialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
        }

        /// <summary>
        /// Pushes the device's stored height and On status into the slider. It touches UI elements,
        /// so the polling thread calls it only through the Dispatcher.
        /// </summary>
        private void GetLiftHeight()
        {
            double liftHeight;
            bool manualOn;

            this.GetLiftHeight(out liftHeight, out manualOn);
            
            this.w_liftHeight.Value = liftHeight;
            this.w_liftHeight.IsCalibrated = manualOn;
        }

        /// <summary>
        /// Reads the feature report: the height is decoded from offset 1 and the status from offset
        /// 2, and the setting counts as calibrated only when that status is On. With no report,
        /// both outputs stay at 0.0 and false.
        /// </summary>
        private void GetLiftHeight(out double value, out bool manualOn)
        {
            manualOn = false;
            value = 0.0;

            byte[] feature = this.Device.GetFeature(this.FeatureId);

            if (feature != null)
            {
                value = Zalvazo.Devices.Sensors.PMW3310.LiftDetection.Deserialize(feature, 1);

                if (Zalvazo.Devices.Sensors.PMW3310.LiftDetection.DeserializeStatus(feature, 2) == LiftDetection.Status.On)
                {
                    manualOn = true;
                }
            }
        }

        /// <summary>
        /// Builds a 2-byte packet (report id, then the serialized setting from offset 1) and saves
        /// to device memory only when SendDataToDevice returns 0.
        /// </summary>
        private void SetLiftHeight(double value, bool manualOn)
        {
            byte[] packet = new byte[2];

            packet[0] = this.FeatureId;
            this.SettingReference.Value = value;
            this.SettingReference.Serialize(ref packet, 1);

            if (RatProInterface.SendDataToDevice(this.Device, packet) == 0)
            {
                RatProInterface.SendSaveToDevice(this.Device);
            }
        }

        private Zalvazo.Devices.Sensors.PMW3310.LiftDetection.Status GetStatus()
        {
            // A device that gives no report during calibration counts as a failed calibration.
            byte[] feature = this.Device.GetFeature(this.FeatureId);
            if (feature == null)
            {
                return Zalvazo.Devices.Sensors.PMW3310.LiftDetection.Status.Failed;
            }
            // Side effect: the setting object's Value follows the device's reported height on
            // every poll.
            this.SettingReference.Value = Zalvazo.Devices.Sensors.PMW3310.LiftDetection.Deserialize(feature, 1);
            
            return Zalvazo.Devices.Sensors.PMW3310.LiftDetection.DeserializeStatus(feature, 2);
        }

        /// <summary>
        /// Sends a command at offset 1 straight through Device.SetFeature, with neither the
        /// return-code check nor the save that SetLiftHeight does; callers that need the change
        /// kept call SendSaveToDevice themselves.
        /// </summary>
        private void SendCommand(Zalvazo.Devices.Sensors.PMW3310.LiftDetection.Commands command)
        {
            byte[] packet = new byte[2];

            packet[0] = this.FeatureId;
            Zalvazo.Devices.Sensors.PMW3310.LiftDetection.SerializeCommand(ref packet, 1, command);
            
            this.Device.SetFeature(packet);
        }

        private void StartCalibration()
        {
            // A fresh dialog per run, so text and button state from an earlier calibration never
            // carry over.
            this.m_calibrationDialog = new Zalvazo.Branding.Mainstream.MessageBox();
            this.m_calibrationDialog.CancelClick += new System.Windows.RoutedEventHandler(this.Event_CalibrationDialog_CancelClick);

            this.InitializeCalibrationDialog();

            // A Cancel that came after the last calibration's thread ended must not end this one.
            this.m_cancelCalibration.Reset();

            // The thread must start before ShowDialog, because ShowDialog blocks this UI thread
            // until the dialog closes. The modal loop still pumps the Dispatcher, so the thread's
            // Invoke calls run in the meantime.
            new Thread(this.Thread_DetectCalibration).Start();

            this.m_calibrationDialog.ShowDialog();
            // Detaches the handler once the dialog has closed; a new delegate for the same target
            // and method compares equal, so the removal matches.
            this.m_calibrationDialog.CancelClick -= new System.Windows.RoutedEventHandler(this.Event_CalibrationDialog_CancelClick);
        }

        /// <summary>
        /// Polls until the device reports a result or Cancel is set. Each pass first waits up to
        /// 1000 ms on the cancel event, so the first status read comes about a second after
        /// Execute.
        /// </summary>
        private void Thread_DetectCalibration()
        {
            Zalvazo.Devices.Sensors.PMW3310.LiftDetection.Status status;
            Thread.CurrentThread.Name = "Thread_DetectCalibration";
            // Background, so an unfinished poll does not keep the process alive at exit.
            Thread.CurrentThread.IsBackground = true;

            bool threadComplete = false;

            this.SendCommand(Zalvazo.Devices.Sensors.PMW3310.LiftDetection.Commands.Execute);

            while (threadComplete == false)
            {
                // Cancel ends the loop without touching the dialog or the device; the click
                // handler has already restored and saved the factory defaults.
                if (this.m_cancelCalibration.WaitOne(1000) == true)
                {
                    break;
                }

                status = this.GetStatus();

                switch (status)
                {
                    case Zalvazo.Devices.Sensors.PMW3310.LiftDetection.Status.On:
                        {
                            // Invoke is synchronous, so the write, the save and Close all finish
                            // before threadComplete is set.
                            this.Dispatcher.Invoke
                            (
                                new Action
                                (
                                    delegate 
                                    {
                                        // Writes the slider's own value, not the one GetStatus
                                        // just read. SetLiftHeight already saves when its send
                                        // returns 0, and the next line saves once more regardless.
                                        this.SetLiftHeight(this.w_liftHeight.Value, this.w_liftHeight.IsCalibrated);
                                        RatProInterface.SendSaveToDevice(this.Device);
                                        // Closing ends ShowDialog in StartCalibration, which then
                                        // removes the Cancel handler.
                                        this.m_calibrationDialog.Close();
                                    }
                                )
                            );

                            threadComplete = true;
                            break;
                        }

                    // Also reached when GetFeature returns null. The dialog stays open with OK in
                    // place of Cancel, and the slider is refreshed from the device.
                    case Zalvazo.Devices.Sensors.PMW3310.LiftDetection.Status.Failed:
                        {
                            this.Dispatcher.Invoke
                            (
                                new Action
                                (
                                    delegate
                                    {
                                        this.m_calibrationDialog.Text = "Sensor calibration failed.";
                                        this.m_calibrationDialog.OkVisibility = Visibility.Visible;
                                        this.m_calibrationDialog.CancelVisibility = Visibility.Collapsed;
                                        this.GetLiftHeight();
                                    }
                                )
                            );

                            threadComplete = true;
                            break;
                        }

                    // Polling goes on about once a second for as long as the device keeps
                    // reporting this status.
                    case Zalvazo.Devices.Sensors.PMW3310.LiftDetection.Status.Executing:     // Nothing to do, keep checking
                        {
                            break;
                        }

                    // For any other status, the enum's name is appended to the failure message,
                    // and then factory defaults are restored, saved and read back into the slider.
                    default:
                        {
                            this.Dispatcher.Invoke
                            (
                                new Action
                                (
                                    delegate
                                    {
                                        this.m_calibrationDialog.Text = string.Format("Sensor calibration failed. {0}", status);
                                        this.m_calibrationDialog.OkVisibility = Visibility.Visible;
                                        this.m_calibrationDialog.CancelVisibility = Visibility.Collapsed;
                                        
                                        this.SendCommand(Zalvazo.Devices.Sensors.PMW3310.LiftDetection.Commands.USEFactoryDefaults);
                                        RatProInterface.SendSaveToDevice(this.Device);
                                        this.GetLiftHeight();
                                    }
                                )
                            );

                            threadComplete = true;
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Disables first, so a null device leaves the control disabled; otherwise it enables the
        /// control and loads the device's current height and status.
        /// </summary>
        private void ProfileDeviceUpdated()
        {
            this.IsEnabled = false;

            if (this.Device == null)
            {
                return;
            }

            this.IsEnabled = true;
            this.GetLiftHeight();
        }

        #region Events

        /// <summary>
        /// Runs on the UI thread: it wakes the polling thread's wait and restores and saves the
        /// factory defaults right away.
        /// </summary>
        private void Event_CalibrationDialog_CancelClick(object sender, RoutedEventArgs e)
        {
            this.m_cancelCalibration.Set();
            this.SendCommand(Zalvazo.Devices.Sensors.PMW3310.LiftDetection.Commands.USEFactoryDefaults);
            RatProInterface.SendSaveToDevice(this.Device);
        }

        private void Event_Apply_Click(object sender, RoutedEventArgs e)
        {
            this.Apply();
        }
        #endregion
    }
}
