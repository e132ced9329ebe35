using System.Windows;

namespace Zalvazo.Branding.Mainstream
{
    /// <summary>
    /// The branded shell's shared state: whether its explorer pane is visible, with an event raised when that changes.
    /// </summary>
    public class Mainstream : DependencyObject
    {
        #region Fields

        private static readonly Mainstream s_instance = new Mainstream();

        /// <summary>
        /// Identifies the <see cref="Explorer_IsVisible"/> property.
        /// </summary>
        public static readonly DependencyProperty Explorer_IsVisibleProperty = DependencyProperty.Register(
            "Explorer_IsVisible", typeof(bool), typeof(Mainstream), new PropertyMetadata(false, Event_Explorer_IsVisible_Changed));

        #endregion

        #region Properties

        /// <summary>
        /// Gets the single instance.
        /// </summary>
        public static Mainstream Instance
        {
            get { return s_instance; }
        }

        /// <summary>
        /// Gets or sets whether the explorer pane is visible.
        /// </summary>
        public bool Explorer_IsVisible
        {
            get { return (bool)GetValue(Explorer_IsVisibleProperty); }
            set { SetValue(Explorer_IsVisibleProperty, value); }
        }

        #endregion

        #region Events

        /// <summary>
        /// Raised when <see cref="Explorer_IsVisible"/> changes.
        /// </summary>
        public event DependencyPropertyChangedEventHandler Explorer_IsVisible_Changed;

        private static void Event_Explorer_IsVisible_Changed(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            Mainstream mainstream = (Mainstream)sender;
            if (mainstream.Explorer_IsVisible_Changed != null)
            {
                mainstream.Explorer_IsVisible_Changed(mainstream, e);
            }
        }

        #endregion
    }
}
