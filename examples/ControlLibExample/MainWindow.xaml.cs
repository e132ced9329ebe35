using System;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Zalvazo.WPF_ControlLib;

namespace ControlLibExample
{
    /// <summary>
    /// Shows the library's controls with sample values; a timer feeds the live ones.
    /// </summary>
    public partial class MainWindow : Window
    {
        private readonly DispatcherTimer m_timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(100) };
        private double m_time;
        private bool m_appliedOption;

        public MainWindow()
        {
            InitializeComponent();

            // OpaqueImage needs a bitmap: crossing lines on a transparent ground (colours are 0xRRGGBBAA).
            var bitmap = new EditableBitmap(48, 48);
            bitmap.Lock();
            for (int i = 0; i < 48; i += 6)
            {
                bitmap.DrawLine(new Point(0, i), new Point(47, 47 - i), 0x3070C0FF);
            }
            bitmap.Unlock();
            Opaque.Source = bitmap.Source;

            Feed.Url = new Uri(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ExampleFeed.xml")).AbsoluteUri;

            m_timer.Tick += delegate
            {
                m_time += 0.1;
                Graph.AddPoint(0.5 + 0.4 * Math.Sin(m_time));
                Bar.Value = 100 * Math.Sin(m_time);
                Box.X = Math.Cos(m_time);
                Box.Y = Math.Sin(m_time);
            };
            m_timer.Start();
        }

        // The settings frame's buttons act on its option: Apply keeps it, Reset puts it back, Factory clears it.
        private void Apply_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            m_appliedOption = Option.IsChecked == true;
        }

        private void Reset_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Option.IsChecked = m_appliedOption;
        }

        private void Factory_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            m_appliedOption = false;
            Option.IsChecked = false;
        }
    }
}
