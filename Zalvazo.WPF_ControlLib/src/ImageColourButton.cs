/*
 * Extends the WPF Button with eight dependency properties: an image source, its horizontal and
 * vertical alignment and its margin, plus default, clicked, mouse-over and disabled brushes. Each
 * property follows the same chain. Setting it stores the value in the dependency property system,
 * and WPF then calls the static change callback. That callback casts the sender and passes the old
 * and new values to an instance method, which raises a bubbling routed event carrying both values.
 * Nothing in the class draws with these values; it only stores them and reports their changes,
 * leaving their use to the control's style.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.ComponentModel;

namespace Zalvazo.WPF_ControlLib
{

    /// <summary>
    /// Subclasses Button, so click, command and content behaviour come from the base class
    /// unchanged.
    /// </summary>
    public class ImageColourButton : Button
	{
		
        ///////////////////////////////////////////////////////////////////////////////
		// Image Source
		///////////////////////////////////////////////////////////////////////////////
        [Category("Image Colour Button")]
        public static readonly DependencyProperty ImageSourceProperty =
            DependencyProperty.Register("ImageSource", 
                typeof(ImageSource),
                typeof(ImageColourButton),
                new PropertyMetadata(null, ImageSourcePropertyChanged));

        /// <summary>
        /// Bubbling means the event starts at this button and then climbs through its ancestors, so
        /// a container can handle changes for many buttons with one AddHandler call on this field.
        /// </summary>
        public static readonly RoutedEvent ImageSourcePropertyChangedEvent = EventManager.RegisterRoutedEvent("ImageSourceChanged",
            RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<ImageSource>), typeof(ImageColourButton));

        /// <summary>
        /// A static constructor runs once for the type before its first use, so the style override
        /// below covers every instance.
        /// </summary>
        static ImageColourButton()
        {
            // Makes WPF look up the theme style keyed by this type instead of Button's; without it
            // the control would render as a plain Button and ignore any template built for these
            // properties.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ImageColourButton), new FrameworkPropertyMetadata(typeof(ImageColourButton)));
        }


        /// <summary>
        /// The wrapper only forwards to GetValue and SetValue; XAML, bindings and styles reach the
        /// dependency property directly, so logic added inside this getter or setter would be
        /// bypassed.
        /// </summary>
        [Category("Image Colour Button")]
        public ImageSource ImageSource
        {
            get { return (ImageSource)GetValue(ImageSourceProperty); }
            set { SetValue(ImageSourceProperty, value); }
        }

        /// <summary>
        /// Declared as RoutedEventHandler although the event is registered with
        /// RoutedPropertyChangedEventHandler&lt;ImageSource&gt;; WPF accepts a RoutedEventHandler
        /// for any routed event, so handlers must cast the args to
        /// RoutedPropertyChangedEventArgs&lt;ImageSource&gt; to read OldValue and NewValue.
        /// </summary>
        public event RoutedEventHandler ImageSourceChanged
        {
            add { AddHandler(ImageSourcePropertyChangedEvent, value); }
            remove { RemoveHandler(ImageSourcePropertyChangedEvent, value); }
        }

        /// <summary>
        /// WPF calls this only after the effective value has actually changed, so assigning the
        /// same value again raises no event.
        /// </summary>
        public static void ImageSourcePropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
        {
            // The cast holds because the property is registered with ImageColourButton as its
            // owner type.
            var imageColourButton = (ImageColourButton)dependencyObject;
            // The registered default is null, so the first change reports a null oldValue and
            // handlers must allow for it.
            var oldValue = (ImageSource)args.OldValue;
            var newValue = (ImageSource)args.NewValue;
            imageColourButton.OnImageSourceChange(oldValue, newValue);
        }

        /// <summary>
        /// Virtual, so a subclass can override it; an override that skips the base call stops
        /// ImageSourceChanged from being raised.
        /// </summary>
        protected virtual void OnImageSourceChange(ImageSource oldValue, ImageSource newValue)
        {
            var args = new RoutedPropertyChangedEventArgs<ImageSource>(oldValue, newValue);
            // RaiseEvent needs the args to name their routed event, so this assignment must come
            // before the call.
            args.RoutedEvent = ImageSourcePropertyChangedEvent;
            // Handlers run synchronously inside the property change, so an exception thrown by a
            // handler propagates out of the ImageSource setter.
            RaiseEvent(args);
        }



        ///////////////////////////////////////////////////////////////////////////////
        // Image Horizontal Align
        ///////////////////////////////////////////////////////////////////////////////
        [Category("Image Colour Button")]
        public static readonly DependencyProperty ImageHAlignProperty =
            DependencyProperty.Register("ImageHAlign",
                typeof(HorizontalAlignment),
                typeof(ImageColourButton),
                new PropertyMetadata(HorizontalAlignment.Center, ImageHAlignPropertyChanged));

        /// <summary>
        /// Same bubbling pattern as the image source event, typed for HorizontalAlignment values.
        /// </summary>
        public static readonly RoutedEvent ImageHAlignPropertyChangedEvent = EventManager.RegisterRoutedEvent("ImageHAlignChanged",
            RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<HorizontalAlignment>), typeof(ImageColourButton));

        [Category("Image Colour Button")]
        public HorizontalAlignment ImageHAlign
        {
            // The unboxing cast never meets null because the registration supplies Center as the
            // default, so an unset button reads Center.
            get { return (HorizontalAlignment)GetValue(ImageHAlignProperty); }
            set { SetValue(ImageHAlignProperty, value); }
        }

        private static void ImageHAlignPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (ImageColourButton)d;
            // Both values arrive boxed; changing an unset button to Left passes Center as oldValue
            // and Left as newValue.
            var oldValue = (HorizontalAlignment)e.OldValue;
            var newValue = (HorizontalAlignment)e.NewValue;
            control.OnImageHAlignChanged(oldValue, newValue);
        }

        /// <summary>
        /// Private and not virtual, so subclasses cannot override this and must subscribe to
        /// ImageHAlignChanged to observe the change.
        /// </summary>
        private void OnImageHAlignChanged(HorizontalAlignment oldValue, HorizontalAlignment newValue)
        {
            var args = new RoutedPropertyChangedEventArgs<HorizontalAlignment>(oldValue, newValue);
            args.RoutedEvent = ImageHAlignPropertyChangedEvent;
            RaiseEvent(args);
        }

        /// <summary>
        /// As with ImageSourceChanged, handlers cast the args to
        /// RoutedPropertyChangedEventArgs&lt;HorizontalAlignment&gt; to read the values.
        /// </summary>
        public event RoutedEventHandler ImageHAlignChanged
        {
            add { AddHandler(ImageHAlignPropertyChangedEvent, value); }
            remove { RemoveHandler(ImageHAlignPropertyChangedEvent, value); }
        }


        ///////////////////////////////////////////////////////////////////////////////
        // Image Vertical Align
        ///////////////////////////////////////////////////////////////////////////////
        [Category("Image Colour Button")]
        public static readonly DependencyProperty ImageVAlignProperty =
            DependencyProperty.Register("ImageVAlign",
                typeof(VerticalAlignment),
                typeof(ImageColourButton),
                new PropertyMetadata(VerticalAlignment.Center, ImageVAlignPropertyChanged));

        /// <summary>
        /// Mirrors the horizontal event, carrying VerticalAlignment values.
        /// </summary>
        public static readonly RoutedEvent ImageVAlignPropertyChangedEvent = EventManager.RegisterRoutedEvent("ImageVAlignChanged",
            RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<VerticalAlignment>), typeof(ImageColourButton));

        [Category("Image Colour Button")]
        public VerticalAlignment ImageVAlign
        {
            // Defaults to Center when unset, so the unboxing cast never sees null.
            get { return (VerticalAlignment)GetValue(ImageVAlignProperty); }
            set { SetValue(ImageVAlignProperty, value); }
        }

        private static void ImageVAlignPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (ImageColourButton)d;
            var oldValue = (VerticalAlignment)e.OldValue;
            var newValue = (VerticalAlignment)e.NewValue;
            control.OnImageVAlignChanged(oldValue, newValue);
        }

        /// <summary>
        /// Private like its horizontal counterpart, so there is no override point.
        /// </summary>
        private void OnImageVAlignChanged(VerticalAlignment oldValue, VerticalAlignment newValue)
        {
            var args = new RoutedPropertyChangedEventArgs<VerticalAlignment>(oldValue, newValue);
            args.RoutedEvent = ImageVAlignPropertyChangedEvent;
            RaiseEvent(args);
        }

        public event RoutedEventHandler ImageVAlignChanged
        {
            add { AddHandler(ImageVAlignPropertyChangedEvent, value); }
            remove { RemoveHandler(ImageVAlignPropertyChangedEvent, value); }
        }

        ///////////////////////////////////////////////////////////////////////////////
        // Image Margin
        ///////////////////////////////////////////////////////////////////////////////
        [Category("Image Colour Button")]
        public static readonly DependencyProperty ImageMarginProperty =
            DependencyProperty.Register("ImageMargin",
                typeof(Thickness),
                typeof(ImageColourButton),
                new PropertyMetadata(new Thickness(), ImageMarginPropertyChanged));

        /// <summary>
        /// Handlers cast the args to RoutedPropertyChangedEventArgs&lt;Thickness&gt; to read the
        /// margins.
        /// </summary>
        public static readonly RoutedEvent ImageMarginPropertyChangedEvent = EventManager.RegisterRoutedEvent("ImageMarginChanged",
            RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<Thickness>), typeof(ImageColourButton));

        [Category("Image Colour Button")]
        public Thickness ImageMargin
        {
            // The default is new Thickness(), with all four sides zero, so an unset image has no
            // margin.
            get { return (Thickness)GetValue(ImageMarginProperty); }
            set { SetValue(ImageMarginProperty, value); }
        }

        private static void ImageMarginPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (ImageColourButton)d;
            // Thickness is compared by value, so assigning new Thickness(0) to an unset button
            // equals the default and raises no event.
            var oldValue = (Thickness)e.OldValue;
            var newValue = (Thickness)e.NewValue;
            control.OnImageMarginChanged(oldValue, newValue);
        }

        /// <summary>
        /// Private, so subclasses observe margin changes only through ImageMarginChanged.
        /// </summary>
        private void OnImageMarginChanged(Thickness oldValue, Thickness newValue)
        {
            var args = new RoutedPropertyChangedEventArgs<Thickness>(oldValue, newValue);
            args.RoutedEvent = ImageMarginPropertyChangedEvent;
            RaiseEvent(args);
        }


        public event RoutedEventHandler ImageMarginChanged
        {
            add { AddHandler(ImageMarginPropertyChangedEvent, value); }
            remove { RemoveHandler(ImageMarginPropertyChangedEvent, value); }
        }
   

    
        ///////////////////////////////////////////////////////////////////////////////
		// Default Brush
		///////////////////////////////////////////////////////////////////////////////

        [Category("Image Colour Button")]
        public static readonly DependencyProperty DefaultBrushProperty =
			DependencyProperty.Register("DefaultBrush",
				typeof(Brush),
				typeof(ImageColourButton), 
				new FrameworkPropertyMetadata(DefaultPropertyChanged));

        /// <summary>
        /// The event name drops the word Brush, so DefaultBrush changes are handled through
        /// DefaultChanged.
        /// </summary>
        public static readonly RoutedEvent DefaultChangedEvent = EventManager.RegisterRoutedEvent("DefaultChanged", 
			RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<Brush>), typeof(ImageColourButton));

		/// <summary>
		/// Public, so other code can call it directly; it must then pass an ImageColourButton and
		/// values that are Brush or null, or the casts throw.
		/// </summary>
		public static void DefaultPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
		{
			var imageColourButton = (ImageColourButton)dependencyObject;
			// The FrameworkPropertyMetadata registration gives no default, so the first change
			// reports a null oldValue.
			var oldValue = (Brush)args.OldValue;
			var newValue = (Brush)args.NewValue;
            imageColourButton.OnDefaultChanged(oldValue, newValue);
        }

        /// <summary>
        /// Virtual; where an override calls the base method decides whether its own work runs
        /// before or after the routed event.
        /// </summary>
        protected virtual void OnDefaultChanged(Brush oldValue, Brush newValue)
        {
            var args = new RoutedPropertyChangedEventArgs<Brush>(oldValue, newValue);
            args.RoutedEvent = DefaultChangedEvent;
            RaiseEvent(args);
        }

		public event RoutedEventHandler DefaultChanged
		{
			add { AddHandler(DefaultChangedEvent, value); }
			remove { RemoveHandler(DefaultChangedEvent, value); }
		}

		/// <summary>
		/// Stays null until code, a style or a binding sets it; nothing here substitutes a fallback
		/// brush.
		/// </summary>
		[Category("Image Colour Button")]
		public Brush DefaultBrush
		{
			get { return (Brush)GetValue(DefaultBrushProperty); }
			set { SetValue(DefaultBrushProperty, value); }
		}

		///////////////////////////////////////////////////////////////////////////////
		// Clicked Brush
		///////////////////////////////////////////////////////////////////////////////
        [Category("Image Colour Button")]
        public static readonly DependencyProperty ClickedBrushProperty =
			DependencyProperty.Register("ClickedBrush", 
			typeof(Brush), typeof(ImageColourButton), 
			new PropertyMetadata(null, ClickedBrushPropertyChanged));
        
        /// <summary>
        /// Bubbles with Brush values, like the default brush event.
        /// </summary>
        public static readonly RoutedEvent ClickedBrushChangedEvent = EventManager.RegisterRoutedEvent("ClickedBrushChanged",
			RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<Brush>), typeof(ImageColourButton));

		/// <summary>
		/// Null until set, from the null default in the registration.
		/// </summary>
		[Category("Image Colour Button")]
		public Brush ClickedBrush
		{
			get { return (Brush)GetValue(ClickedBrushProperty); }
			set { SetValue(ClickedBrushProperty, value); }
		}

		public event RoutedEventHandler ClickedBrushChanged
		{
			add { AddHandler(ClickedBrushChangedEvent, value); }
			remove { RemoveHandler(ClickedBrushChangedEvent, value); }
		}

		/// <summary>
		/// Private, unlike the default and mouse-over callbacks, so only the dependency property
		/// system invokes it.
		/// </summary>
		private static void ClickedBrushPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
		{
			var control = (ImageColourButton)dependencyObject;
			var oldValue = (Brush)args.OldValue;
			var newValue = (Brush)args.NewValue;
			control.OnClickedBrushChanged(oldValue, newValue);
		}

		/// <summary>
		/// Virtual, so a subclass can react to a new clicked brush without subscribing to its own
		/// event.
		/// </summary>
		protected virtual void OnClickedBrushChanged(Brush oldValue, Brush newValue)
		{
			var args = new RoutedPropertyChangedEventArgs<Brush>(oldValue, newValue);
			args.RoutedEvent = ClickedBrushChangedEvent;
			RaiseEvent(args);
		}


        ///////////////////////////////////////////////////////////////////////////////
        // Mouse Over
        ///////////////////////////////////////////////////////////////////////////////
        [Category("Image Colour Button")]
        public static readonly DependencyProperty MouseOverProperty =
            DependencyProperty.Register("MouseOver",
            typeof(Brush), typeof(ImageColourButton),
            new PropertyMetadata(null, MouseOverPropertyChanged));

        /// <summary>
        /// Reports changes of the MouseOver brush property, not the pointer entering or leaving;
        /// Button's own IsMouseOver is a separate property.
        /// </summary>
        public static readonly RoutedEvent MouseOverChangedEvent = EventManager.RegisterRoutedEvent("MouseOverChanged",
            RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<Brush>), typeof(ImageColourButton));

        /// <summary>
        /// Holds a Brush; reading it says nothing about where the pointer is.
        /// </summary>
        [Category("Image Colour Button")]
        public Brush MouseOver
        {
            get { return (Brush)GetValue(MouseOverProperty); }
            set { SetValue(MouseOverProperty, value); }
        }

        public event RoutedEventHandler MouseOverChanged
        {
            add { AddHandler(MouseOverChangedEvent, value); }
            remove { RemoveHandler(MouseOverChangedEvent, value); }
        }

        /// <summary>
        /// Public static like the default brush callback, with the same cast rules for direct
        /// callers.
        /// </summary>
        public static void MouseOverPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
        {
            var control = (ImageColourButton)dependencyObject;
            var oldValue = (Brush)args.OldValue;
            var newValue = (Brush)args.NewValue;
            control.OnMouseOverChanged(oldValue, newValue);
        }

        /// <summary>
        /// Raises MouseOverChanged with both brushes, either of which may be null.
        /// </summary>
        protected virtual void OnMouseOverChanged(Brush oldValue, Brush newValue)
        {
            var args = new RoutedPropertyChangedEventArgs<Brush>(oldValue, newValue);
            args.RoutedEvent = MouseOverChangedEvent;
            RaiseEvent(args);
        }


        ///////////////////////////////////////////////////////////////////////////////
        // Disabled Brush
        ///////////////////////////////////////////////////////////////////////////////

        [Category("Image Colour Button")]
        public static readonly DependencyProperty DisabledBrushProperty =
            DependencyProperty.Register("DisabledBrush",
                typeof(Brush),
                typeof(ImageColourButton),
                new PropertyMetadata(null, DisabledPropertyChanged));


        /// <summary>
        /// Null until set, from the registration's default.
        /// </summary>
        [Category("Image Colour Button")]
        public Brush DisabledBrush
        {
            get { return (Brush)GetValue(DisabledBrushProperty); }
            set { SetValue(DisabledBrushProperty, value); }
        }

        /// <summary>
        /// Declared after the property whose callback uses it; the order of the static initializers
        /// does not matter here because the field is only read when a change happens, after type
        /// initialization has finished.
        /// </summary>
        public static readonly RoutedEvent DisabledChangedEvent = EventManager.RegisterRoutedEvent("DisabledChanged",
            RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<Brush>), typeof(ImageColourButton));

        public event RoutedEventHandler DisabledChanged
        {
            add { AddHandler(DisabledChangedEvent, value); }
            remove { RemoveHandler(DisabledChangedEvent, value); }
        }

        /// <summary>
        /// Named DisabledPropertyChanged although the property is DisabledBrush; it follows the
        /// same cast-and-forward chain as the other brushes.
        /// </summary>
        public static void DisabledPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
        {
            var control = (ImageColourButton)dependencyObject;
            var oldValue = (Brush)args.OldValue;
            var newValue = (Brush)args.NewValue;
            control.OnDisabledChanged(oldValue, newValue);
        }

        /// <summary>
        /// Raised from the change callback, so handlers see DisabledBrush already holding
        /// newValue.
        /// </summary>
        protected virtual void OnDisabledChanged(Brush oldValue, Brush newValue)
        {
            // The args keep both brushes, so a handler can compare them or restore the previous
            // one.
            var args = new RoutedPropertyChangedEventArgs<Brush>(oldValue, newValue);
            args.RoutedEvent = DisabledChangedEvent;
            RaiseEvent(args);
        }

    }
}
