using System;

namespace Zalvazo.Devices
{
    /// <summary>
    /// Progress of a long device operation: Value between Minimum and Maximum.
    /// </summary>
    public class ProgressInfoEventArgs : EventArgs
    {
        public int Minimum { get; set; }
        public int Maximum { get; set; }
        public int Value { get; set; }
    }
}
