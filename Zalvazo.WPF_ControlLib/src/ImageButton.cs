/*
 * Extends Button with four image slots (Normal, ClickedImage, Over, Disabled) and a
 * CollapseWhenDisabled flag, all held as dependency properties so that styles and bindings can set
 * them. Each property's static change callback casts the sender and the values, then calls a
 * protected virtual On...Changed method. That method raises a matching bubbling routed event
 * carrying the old and new values, and subclasses can override it to react first. The images are
 * only stored and announced here. The flag is the one property with behaviour: together with the
 * IsEnabledChanged handler, it keeps Visibility in step with IsEnabled.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.ComponentModel;

namespace Zalvazo.WPF_ControlLib
{
    public class ImageButton : Button
    {
        #region DependencyProperties-

        /// <summary>Normal Dependency Property</summary>
        [Category("Common Properties")]
        public static readonly DependencyProperty NormalProperty =
            DependencyProperty.Register("Normal", typeof(ImageSource), typeof(ImageButton),
            new PropertyMetadata(null, NormalPropertyChanged));

        /// <summary>
        /// Bubbles from the button up through its ancestors, so one handler on a parent can hear
        /// image changes from many buttons. The args are
        /// RoutedPropertyChangedEventArgs&lt;ImageSource&gt;.
        /// </summary>
        public static readonly RoutedEvent NormalChangedEvent = EventManager.RegisterRoutedEvent(
                "NormalChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<ImageSource>), typeof(ImageButton));

        /// <summary>ClickedImage Dependency Property</summary>
        [Category("Common Properties")]
        public static readonly DependencyProperty ClickedImageProperty =
            DependencyProperty.Register("ClickedImage", typeof(ImageSource), typeof(ImageButton),
            new PropertyMetadata(null, ClickedImagePropertyChanged));

        public static readonly RoutedEvent ClickedImageChangedEvent = EventManager.RegisterRoutedEvent(
                "ClickedImageChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<ImageSource>), typeof(ImageButton));

        /// <summary>Over Dependency Property</summary>
        [Category("Common Properties")]
        public static readonly DependencyProperty OverProperty =
            DependencyProperty.Register("Over", typeof(ImageSource), typeof(ImageButton),
            new PropertyMetadata(null, OverPropertyChanged));

        public static readonly RoutedEvent OverChangedEvent = EventManager.RegisterRoutedEvent(
                "OverChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<ImageSource>), typeof(ImageButton));

        /// <summary>Disabled Dependency Property</summary>
        [Category("Common Properties")]
        public static readonly DependencyProperty DisabledProperty =
            DependencyProperty.Register("Disabled", typeof(ImageSource), typeof(ImageButton),
            new PropertyMetadata(null, DisabledPropertyChanged));

        public static readonly RoutedEvent DisabledChangedEvent = EventManager.RegisterRoutedEvent(
                "DisabledChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<ImageSource>), typeof(ImageButton));

        /// <summary>CollapseWhenDisabled Dependency Property</summary>
        [Category("Common Properties")]
        public static readonly DependencyProperty CollapseWhenDisabledProperty =
            DependencyProperty.Register("CollapseWhenDisabled", typeof(bool), typeof(ImageButton),
            new PropertyMetadata(false, CollapseWhenDisabledPropertyChanged));

        /// <summary>
        /// Carries bool old and new values, unlike the four image events, because it reports the
        /// flag rather than an image.
        /// </summary>
        public static readonly RoutedEvent CollapseWhenDisabledChangedEvent = EventManager.RegisterRoutedEvent(
                "CollapseWhenDisabledChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<bool>), typeof(ImageButton));

        #endregion

        static ImageButton()
        {
            // Without this override the control keeps Button's style key. It would then pick up
            // the plain Button style instead of one defined for ImageButton.
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(ImageButton),
                new FrameworkPropertyMetadata(typeof(ImageButton)));
        }

        public ImageButton()
        {
            // Subscribed once per instance. The handler only acts while CollapseWhenDisabled is
            // set, so toggling the flag needs no re-subscription.
            this.IsEnabledChanged += new DependencyPropertyChangedEventHandler(ImageButton_IsEnabledChanged);
        }

        #region Properties-

        private void ImageButton_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // When the flag is off, visibility is not touched here; clearing the flag shows a
            // button it collapsed (OnCollapseWhenDisabledChanged).
            if (CollapseWhenDisabled)
            {
                // IsEnabledChanged fires after the value has changed, so IsEnabled already holds
                // the new state. Collapsed also gives up the layout space, unlike Hidden.
                Visibility = IsEnabled ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>Normal Property</summary>
        [Category("Common Properties")]
        public ImageSource Normal
        {
            // Null until a local, styled or bound value is given, since the metadata default is
            // null.
            get { return (ImageSource)GetValue(NormalProperty); }
            set { SetValue(NormalProperty, value); }
        }

        /// <summary>
        /// Exposed as RoutedEventHandler. A handler attached here receives RoutedEventArgs and must
        /// cast them to RoutedPropertyChangedEventArgs&lt;ImageSource&gt; to read the old and new
        /// images.
        /// </summary>
        public event RoutedEventHandler NormalChanged
        {
            add { AddHandler(NormalChangedEvent, value); }
            remove { RemoveHandler(NormalChangedEvent, value); }
        }

        /// <summary>NormalPropertyChanged</summary>
        public static void NormalPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // WPF calls this only when the effective value changes, so assigning the same image
            // twice raises no NormalChanged.
            var imageButton = (ImageButton)d;
            var oldValue = (ImageSource)e.OldValue;
            var newValue = (ImageSource)e.NewValue;
            imageButton.OnNormalChanged(oldValue, newValue);
        }

        /// <summary>
        /// Virtual hook: an override that does not call base stops NormalChanged from being raised.
        /// </summary>
        protected virtual void OnNormalChanged(ImageSource oldValue, ImageSource newValue)
        {
            var newEventArgs = new RoutedPropertyChangedEventArgs<ImageSource>(oldValue, newValue);
            // RaiseEvent throws if the args carry no RoutedEvent, so the tag must be set first.
            newEventArgs.RoutedEvent = NormalChangedEvent;
            RaiseEvent(newEventArgs);
        }

        /// <summary>ClickedImage Property</summary>
        [Category("Common Properties")]
        public ImageSource ClickedImage
        {
            get { return (ImageSource)GetValue(ClickedImageProperty); }
            set { SetValue(ClickedImageProperty, value); }
        }

        public event RoutedEventHandler ClickedImageChanged
        {
            add { AddHandler(ClickedImageChangedEvent, value); }
            remove { RemoveHandler(ClickedImageChangedEvent, value); }
        }

        /// <summary>ClickedImagePropertyChanged</summary>
        public static void ClickedImagePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Same cast-and-forward step as NormalPropertyChanged, ending in ClickedImageChanged.
            var imageButton = (ImageButton)d;
            var oldValue = (ImageSource)e.OldValue;
            var newValue = (ImageSource)e.NewValue;
            imageButton.OnClickedImageChanged(oldValue, newValue);
        }

        protected virtual void OnClickedImageChanged(ImageSource oldValue, ImageSource newValue)
        {
            var newEventArgs = new RoutedPropertyChangedEventArgs<ImageSource>(oldValue, newValue);
            newEventArgs.RoutedEvent = ClickedImageChangedEvent;
            RaiseEvent(newEventArgs);
        }

        /// <summary>Over Property</summary>
        [Category("Common Properties")]
        public ImageSource Over
        {
            get { return (ImageSource)GetValue(OverProperty); }
            set { SetValue(OverProperty, value); }
        }

        public event RoutedEventHandler OverChanged
        {
            add { AddHandler(OverChangedEvent, value); }
            remove { RemoveHandler(OverChangedEvent, value); }
        }

        /// <summary>OverPropertyChanged</summary>
        public static void OverPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Same cast-and-forward step, ending in OverChanged.
            var imageButton = (ImageButton)d;
            var oldValue = (ImageSource)e.OldValue;
            var newValue = (ImageSource)e.NewValue;
            imageButton.OnOverChanged(oldValue, newValue);
        }

        protected virtual void OnOverChanged(ImageSource oldValue, ImageSource newValue)
        {
            var newEventArgs = new RoutedPropertyChangedEventArgs<ImageSource>(oldValue, newValue);
            newEventArgs.RoutedEvent = OverChangedEvent;
            RaiseEvent(newEventArgs);
        }

        /// <summary>Disabled Property</summary>
        [Category("Common Properties")]
        public ImageSource Disabled
        {
            get { return (ImageSource)GetValue(DisabledProperty); }
            set { SetValue(DisabledProperty, value); }
        }

        public event RoutedEventHandler DisabledChanged
        {
            add { AddHandler(DisabledChangedEvent, value); }
            remove { RemoveHandler(DisabledChangedEvent, value); }
        }

        /// <summary>DisabledPropertyChanged</summary>
        public static void DisabledPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Same cast-and-forward step, ending in DisabledChanged.
            var imageButton = (ImageButton)d;
            var oldValue = (ImageSource)e.OldValue;
            var newValue = (ImageSource)e.NewValue;
            imageButton.OnDisabledChanged(oldValue, newValue);
        }

        protected virtual void OnDisabledChanged(ImageSource oldValue, ImageSource newValue)
        {
            var newEventArgs = new RoutedPropertyChangedEventArgs<ImageSource>(oldValue, newValue);
            newEventArgs.RoutedEvent = DisabledChangedEvent;
            RaiseEvent(newEventArgs);
        }

        /// <summary>CollapseWhenDisabled Property</summary>
        [Category("Common Properties")]
        public bool CollapseWhenDisabled
        {
            get { return (bool)GetValue(CollapseWhenDisabledProperty); }
            set { SetValue(CollapseWhenDisabledProperty, value); }
        }

        /// <summary>
        /// Same pattern as the image events, but the args cast to
        /// RoutedPropertyChangedEventArgs&lt;bool&gt;.
        /// </summary>
        public event RoutedEventHandler CollapseWhenDisabledChanged
        {
            add { AddHandler(CollapseWhenDisabledChangedEvent, value); }
            remove { RemoveHandler(CollapseWhenDisabledChangedEvent, value); }
        }

        /// <summary>CollapseWhenDisabledPropertyChanged</summary>
        public static void CollapseWhenDisabledPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var imageButton = (ImageButton)d;
            // The property is typed bool with a default of false, so neither value can be null and
            // these casts do not need a null check.
            var oldValue = (bool)e.OldValue;
            var newValue = (bool)e.NewValue;
            imageButton.OnCollapseWhenDisabledChanged(oldValue, newValue);
        }

        /// <summary>
        /// The new flag takes effect at once on a disabled button: setting it collapses the
        /// button, clearing it shows the button again.
        /// </summary>
        protected virtual void OnCollapseWhenDisabledChanged(bool oldValue, bool newValue)
        {
            // Visibility changes here only while the button is disabled. On an enabled button the
            // flag is just stored and waits for the next IsEnabledChanged.
            if (!IsEnabled)
                Visibility = newValue ? Visibility.Collapsed : Visibility.Visible;
            // Raised after the visibility update, so handlers already see the new Visibility.
            var newEventArgs = new RoutedPropertyChangedEventArgs<bool>(oldValue, newValue);
            newEventArgs.RoutedEvent = CollapseWhenDisabledChangedEvent;
            RaiseEvent(newEventArgs);
        }
        #endregion
    }
}
