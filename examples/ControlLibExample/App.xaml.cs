using System.Windows;

namespace ControlLibExample
{
    /// <summary>
    /// Example application for the control library: opens MainWindow.
    /// </summary>
    public partial class App : Application
    {
    }
}
