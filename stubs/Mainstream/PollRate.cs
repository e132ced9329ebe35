// A stand-in for the branded shell's control library (assembly Mainstream), which is not part of this project.
using System;
using System.Linq;
using System.Windows;
using Hz = Zalvazo.Devices.Sensors.PollRate.Hz;

namespace Zalvazo.Branding.Mainstream
{
    /// <summary>
    /// A poll rate picker, one choice per rate.
    /// </summary>
    public class PollRate : ChoiceControl<Hz>
    {
        /// <summary>
        /// Identifies the <see cref="PollRateChanged"/> routed event.
        /// </summary>
        public static readonly RoutedEvent PollRateChangedEvent = EventManager.RegisterRoutedEvent(
            "PollRateChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(PollRate));

        public PollRate()
        {
            AddChoices(Enum.GetValues(typeof(Hz)).Cast<Hz>(), rate => string.Format(Strings.Get("Hz"), (ushort)rate));
        }

        /// <summary>
        /// Raised when <see cref="ChoiceControl{T}.Value"/> changes.
        /// </summary>
        public event RoutedEventHandler PollRateChanged
        {
            add { AddHandler(PollRateChangedEvent, value); }
            remove { RemoveHandler(PollRateChangedEvent, value); }
        }

        protected override void OnSelectionChanged()
        {
            RaiseEvent(new RoutedEventArgs(PollRateChangedEvent, this));
        }
    }
}
