namespace Zalvazo.Devices
{
    /// <summary>
    /// A control (button, axis) of a HID device; the sender of HidControlEventArgs.
    /// </summary>
    public class HidControl
    {
    }
}
