using System;
using System.Threading;
using System.Windows;
using Zalvazo.Devices;
using Zalvazo.Profiler;

namespace FPP_Profiler
{
    /// <summary>
    /// Interaction logic for Window1.xaml
    /// </summary>
    public partial class Window1 : System.Windows.Window
    {
        // Vendor and product IDs of the supported device
        private const int VendorID = 1848;
        private const int ProductID = 33360;

        // Profiler control object
        private FightProfilerControl m_profilerControl;

        // Constructor
        public Window1()
        {
            InitializeComponent();
            // Collapsed keeps the window hidden for the whole run; it serves only to hook start-up
            // and closing.
            Visibility = Visibility.Collapsed;
            // With Visibility set, Application never shows the window, so its handle (and
            // OnSourceInitialized) is created here.
            new System.Windows.Interop.WindowInteropHelper(this).EnsureHandle();
        }
        
        /// <summary>
        /// The mutex was created already owned by this thread, so WaitOne succeeds at once; it
        /// fails only when another process created and holds it.
        /// </summary>
        protected override void OnSourceInitialized(System.EventArgs e)
        {
            base.OnSourceInitialized( e );
            
            // Check for another instance of the profiler
            if (!m_singleInstanceMutex.WaitOne(TimeSpan.Zero, true))
            {
                // Close this instance if another is already running
                Close();
                // Returning here leaves m_profilerControl null, which OnClosing checks so it skips
                // Close.
                return;
            }

            Zalvazo.Profiler.Plugins.FightDeviceProfiler fightplugin = 
                new Zalvazo.Profiler.Plugins.FightDeviceProfiler(FPP_Profiler.Properties.Resources.Profiled);

            // Create profiler control object
            m_profilerControl = new FightProfilerControl(IsFPPDevice);

            // Add the plugin
            m_profilerControl.AddPlugin(fightplugin);

            // Start the control and begin polling for devices
            m_profilerControl.Start();

        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);

            //If there is a profiler control object - process closing
            if (m_profilerControl != null)
            {
                m_profilerControl.Close();
            }
        }

        // Function to check if the device attached is an FPP
        private static bool IsFPPDevice(Device device)
        {
            // Matching Vid and Pid is not enough; only the entry with InterfaceColumn 1 is
            // accepted.
            return device.Vid == VendorID && device.Pid == ProductID && device.InterfaceColumn == 1;
        }

        // Define unique mutex to ensure only a single instance of the profiler runs
        private Mutex m_singleInstanceMutex = new Mutex(true, "{055D13D6-48D9-4587-86DF-EB31FB3C7BD8}");
        
    }
}
