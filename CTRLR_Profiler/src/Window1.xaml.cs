/*
 * Runs as a hidden window whose only job is to let a single instance start a profiler control. The
 * constructor forces the window handle to exist, so OnSourceInitialized fires without the window
 * ever being shown. That handler checks a named mutex and closes the window if another instance
 * holds it. Otherwise it registers the supported GUIDs and two plugins on the control and starts
 * it. Closing the window closes the control, if one was created.
 */
using System;
using System.Windows;
using System.Threading;
using System.Runtime.InteropServices;

using Zalvazo.Profiler;
using Zalvazo.Profiler.Plugins;
using Zalvazo.ProfileLinking;


namespace CTRLR_Profiler
{
    /// <summary>
    /// Interaction logic for Window1.xaml
    /// </summary>
    public partial class Window1
    {
        private static readonly string ControllerProfileDirectory = Zalvazo.Folders.MadCatzRoot + "\\C.T.R.L.R";
        private static readonly string ProfileLinksFilename = ControllerProfileDirectory + "\\ProgramLinks.xml";
        private static readonly string StFilename = Zalvazo.Folders.MadCatzProgramsRoot + "\\C.T.R.L.R\\A.P.P..exe";
        private const string CTRLR_Balias = "d0fe6afe-1f22-42ca-950e-1c86f18575d8";

        /// <summary>
        /// Requests initial ownership, but if another process already created this named mutex,
        /// this thread does not own it, so the later WaitOne decides.
        /// </summary>
        Mutex m_singleInstanceMutex = new Mutex(true, "{302ABB75-D5FE-41f1-93BE-C9973501948E}");
        TorontoProfilerControl m_profilerControl;

        public Window1()
        {
            InitializeComponent();

            // Hide window to ensure no flashing.
            Visibility = Visibility.Hidden;
            // With Visibility set, Application never shows the window, so its handle (and
            // OnSourceInitialized) is created here.
            new System.Windows.Interop.WindowInteropHelper(this).EnsureHandle();
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);

            // A zero timeout makes this a non-blocking check: it succeeds when this process
            // already owns the mutex and fails while another instance holds it.
            if (!m_singleInstanceMutex.WaitOne(TimeSpan.Zero, true))
            {
                Close();
                return;
            }

            // Create the profiler control that uses all plugins.
            m_profilerControl = new TorontoProfilerControl();

            m_profilerControl.AddSupportedAlias(new Guid("5a55f078-0c13-4f80-a54f-60390ee14166"));
            m_profilerControl.AddSupportedAlias(new Guid("EB8743AA-8674-4d4d-AD98-23E575238A57"));
            m_profilerControl.AddSupportedAlias(new Guid("E01E6DA4-FC93-4a69-AFC7-35DD00C3018D"));
            m_profilerControl.AddSupportedAlias(new Guid("D458D8C9-4B34-4e58-89AC-3CDE25405C47"));
            m_profilerControl.AddSupportedBalias(new Guid(CTRLR_Balias));
            m_profilerControl.AddPlugin(new DeviceProfiler(string.Empty, Properties.Resources.Unprofiled,
                            Properties.Resources.Profiled, StFilename, ControllerProfileDirectory));
            m_profilerControl.AddPlugin(new ProfileLinker(ProfileLinksFilename));
            // Start is called only after every alias and plugin has been registered.
            m_profilerControl.Start();
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);

            // This is null when the window closed as a duplicate instance before the control was
            // created.
            if (m_profilerControl != null)
            {
                m_profilerControl.Close();
            }
        }
    }
}
