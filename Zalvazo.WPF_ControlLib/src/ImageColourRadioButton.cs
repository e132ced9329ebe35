/*
 * Stores an image, its alignment and margin, and five state brushes as dependency properties on a
 * radio button, and turns every value change into a bubbling routed event. Each property uses the
 * same chain. The wrapper calls SetValue. The property system calls the registered static callback
 * only when the effective value changes. That callback casts the owner and the boxed old and new
 * values. An instance method then packs them into RoutedPropertyChangedEventArgs and raises the
 * matching event from this control up through its ancestors. The dependency property store holds
 * all the state, so styles, bindings and animations can drive these values as readily as code.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Zalvazo.WPF_ControlLib
{
    /// <summary>
    /// Radio button whose look comes from its theme style; the brush and image properties hold
    /// per-state colours for that style to bind to, and each raises its own bubbling routed event
    /// when changed.
    /// </summary>
    public class ImageColourRadioButton : RadioButton
    {
        #region image data
        /// <summary>
        /// Null by default, so nothing is shown until a style, binding or caller supplies an image.
        /// </summary>
        [Category("Image Colour Radio Button")]
        public static readonly DependencyProperty ImageSourceProperty =
            DependencyProperty.Register("ImageSource", typeof(ImageSource), typeof(ImageColourRadioButton)
                , new PropertyMetadata(null, ImageSourcePropertyChanged));

        /// <summary>
        /// A plain wrapper over the property store. XAML, bindings and styles set the value through
        /// the property system directly and skip this getter and setter, so any extra logic belongs
        /// in ImageSourcePropertyChanged, not here.
        /// </summary>
        [Category("Image Colour Radio Button")]
        public ImageSource ImageSource
        {
            get
            {
                // Returns null when no image has been given, so callers that read this must allow
                // for a missing image.
                return ((ImageSource) (GetValue(ImageSourceProperty)));
            }

            set
            {
                // A real change here runs ImageSourcePropertyChanged and raises the bubbling event
                // synchronously, before SetValue returns. Assigning the same instance again raises
                // nothing.
                SetValue(ImageSourceProperty, value);
            }
        }

        /// <summary>
        /// Bubbles, so a parent panel can listen once for image changes from any of its image radio
        /// buttons.
        /// </summary>
        public static readonly RoutedEvent ImageSourcePropertyChangedEvent =
            EventManager.RegisterRoutedEvent("ImageSourceChanged",
                RoutingStrategy.Bubble,
                typeof(RoutedPropertyChangedEventHandler<ImageSource>),
                typeof(ImageColourRadioButton));

        public event RoutedEventHandler ImageSourceChanged
        {
            // Handlers go into this element's routed-event store rather than a delegate field, so
            // handlers attached in XAML and ones added in code share the same list.
            add { AddHandler(ImageSourcePropertyChangedEvent, value); }
            remove { RemoveHandler(ImageSourcePropertyChangedEvent, value); }
        }

        /// <summary>
        /// Fires after the value has been stored; the casts assume the owner is always an
        /// ImageColourRadioButton, which holds because the property is registered to this type.
        /// </summary>
        public static void ImageSourcePropertyChanged(DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs args)
        {
            ImageColourRadioButton source = (ImageColourRadioButton)dependencyObject;
            // OldValue is null on the first assignment away from the default. For example, setting
            // a first image gives oldValue null and newValue that image, so overrides of
            // OnImageSourceChange must accept a null oldValue.
            ImageSource oldValue = (ImageSource)args.OldValue;
            ImageSource newValue = (ImageSource)args.NewValue;
            source.OnImageSourceChange(oldValue, newValue);
        }

        /// <summary>
        /// Protected virtual so a subclass can act on the change. An override that skips the base
        /// call stops ImageSourceChanged from being raised at all.
        /// </summary>
        protected virtual void OnImageSourceChange(ImageSource oldValue, ImageSource newValue)
        {
            // Carries old and new values so handlers up the tree can tell what changed without
            // reading the property again.
            RoutedPropertyChangedEventArgs<ImageSource> eventArgs = new RoutedPropertyChangedEventArgs<ImageSource> (oldValue, newValue);
            // RaiseEvent throws if the args carry no RoutedEvent, so this assignment must stay
            // before the raise.
            eventArgs.RoutedEvent = ImageSourcePropertyChangedEvent;
            // The event starts at this control and moves to each ancestor in turn until a handler
            // marks it handled. All of this happens inside the original SetValue call.
            RaiseEvent (eventArgs);
        }
        #endregion

        //Margin
        #region margin data

        [Category("Image Colour Radio Button")]
        public static readonly DependencyProperty ImageHAlignProperty =
        DependencyProperty.Register("ImageHAlign", typeof(HorizontalAlignment), typeof(ImageColourRadioButton)
            , new PropertyMetadata(HorizontalAlignment.Center, ImageHAlignPropertyChanged));

        /// <summary>
        /// Defaults to Center. The enum is a value type, so the unboxing casts in the getter and
        /// callback never meet null.
        /// </summary>
        [Category("Image Colour Radio Button")]
        public HorizontalAlignment ImageHAlign
        {
            get
            {
                return ((HorizontalAlignment)(GetValue(ImageHAlignProperty)));
            }

            set
            {
                SetValue(ImageHAlignProperty, value);
            }
        }

        /// <summary>
        /// The name must be unique for this owner type. Registering the same event name twice for
        /// this type throws when the type is initialised.
        /// </summary>
        public static readonly RoutedEvent ImageHAlignPropertyChangedEvent =
            EventManager.RegisterRoutedEvent("ImageHAlignChanged",
                    RoutingStrategy.Bubble,
                    typeof(RoutedPropertyChangedEventHandler<HorizontalAlignment>),
                    typeof(ImageColourRadioButton));

        /// <summary>
        /// Runs only when the stored alignment actually differs; setting the same value again
        /// raises no event.
        /// </summary>
        private static void ImageHAlignPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ImageColourRadioButton source = (ImageColourRadioButton)d;
            // Moving from the default to Left gives oldValue Center and newValue Left. That pair
            // is what listeners up the tree receive.
            HorizontalAlignment oldValue = (HorizontalAlignment)e.OldValue;
            HorizontalAlignment newValue = (HorizontalAlignment)e.NewValue;
            source.OnImageHAlignChanged(oldValue, newValue);
        }

        /// <summary>
        /// Private, unlike the brush handlers, so a subclass cannot override this step and has to
        /// listen to ImageHAlignChanged instead. The vertical alignment and margin handlers are
        /// private in the same way.
        /// </summary>
        private void OnImageHAlignChanged(HorizontalAlignment oldValue, HorizontalAlignment newValue)
        {
            RoutedPropertyChangedEventArgs<HorizontalAlignment> eventArgs = new RoutedPropertyChangedEventArgs<HorizontalAlignment>(oldValue, newValue);
            eventArgs.RoutedEvent = ImageHAlignPropertyChangedEvent;
            RaiseEvent(eventArgs);
        }

        /// <summary>
        /// A parent can also listen without this wrapper by calling AddHandler with
        /// ImageHAlignPropertyChangedEvent on itself; the bubbling route is what brings the event
        /// to it.
        /// </summary>
        public event RoutedEventHandler ImageHAlignChanged
        {
            add { AddHandler(ImageHAlignPropertyChangedEvent, value); }
            remove { RemoveHandler(ImageHAlignPropertyChangedEvent, value); }
        }

        /// <summary>
        /// The vertical counterpart of ImageHAlign, with its own default, callback and event. The
        /// two are independent, so changing both raises two separate events.
        /// </summary>
        [Category("Image Colour Radio Button")]
        public static readonly DependencyProperty ImageVAlignProperty =
        DependencyProperty.Register("ImageVAlign", typeof(VerticalAlignment), typeof(ImageColourRadioButton)
        , new PropertyMetadata(VerticalAlignment.Center, ImageVAlignPropertyChanged));

        [Category("Image Colour Radio Button")]
        public VerticalAlignment ImageVAlign
        {
            get
            {
                return ((VerticalAlignment)(GetValue(ImageVAlignProperty)));
            }

            set
            {
                SetValue(ImageVAlignProperty, value);
            }
        }

        public static readonly RoutedEvent ImageVAlignPropertyChangedEvent =
            EventManager.RegisterRoutedEvent("ImageVAlignChanged",
                    RoutingStrategy.Bubble,
                    typeof(RoutedPropertyChangedEventHandler<VerticalAlignment>),
                    typeof(ImageColourRadioButton));

        private static void ImageVAlignPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ImageColourRadioButton source = (ImageColourRadioButton)d;
            VerticalAlignment oldValue = (VerticalAlignment)e.OldValue;
            VerticalAlignment newValue = (VerticalAlignment)e.NewValue;
            source.OnImageVAlignChanged(oldValue, newValue);
        }

        private void OnImageVAlignChanged(VerticalAlignment oldValue, VerticalAlignment newValue)
        {
            // Carries both alignments so a listener can compare them without reading ImageVAlign
            // again.
            RoutedPropertyChangedEventArgs<VerticalAlignment> eventArgs = new RoutedPropertyChangedEventArgs<VerticalAlignment>(oldValue, newValue);
            eventArgs.RoutedEvent = ImageVAlignPropertyChangedEvent;
            RaiseEvent(eventArgs);
        }

        public event RoutedEventHandler ImageVAlignChanged
        {
            add { AddHandler(ImageVAlignPropertyChangedEvent, value); }
            remove { RemoveHandler(ImageVAlignPropertyChangedEvent, value); }
        }

        /// <summary>
        /// Defaults to a zero thickness on every side, so the image sits flush unless a margin is
        /// given.
        /// </summary>
        [Category("Image Colour Radio Button")]
        public static readonly DependencyProperty ImageMarginProperty =
        DependencyProperty.Register("ImageMargin", typeof(Thickness), typeof(ImageColourRadioButton)
        , new PropertyMetadata(new Thickness(), ImageMarginPropertyChanged));

        /// <summary>
        /// Thickness is a struct, so the shared default cannot be altered through one control and
        /// seen in another. Changing a margin always means assigning a new Thickness.
        /// </summary>
        [Category("Image Colour Radio Button")]
        public Thickness ImageMargin
        {
            get
            {
                return ((Thickness)(GetValue(ImageMarginProperty)));
            }

            set
            {
                SetValue(ImageMarginProperty, value);
            }
        }

        public static readonly RoutedEvent ImageMarginPropertyChangedEvent =
            EventManager.RegisterRoutedEvent("ImageMarginChanged",
                    RoutingStrategy.Bubble,
                    typeof(RoutedPropertyChangedEventHandler<Thickness>),
                    typeof(ImageColourRadioButton));

        private static void ImageMarginPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ImageColourRadioButton source = (ImageColourRadioButton)d;
            // Going from the default to new Thickness(4) gives oldValue 0,0,0,0 and newValue
            // 4,4,4,4. Changing only one side still sends both whole thickness values.
            Thickness oldValue = (Thickness)e.OldValue;
            Thickness newValue = (Thickness)e.NewValue;
            source.OnImageMarginChanged(oldValue, newValue);
        }

        private void OnImageMarginChanged(Thickness oldValue, Thickness newValue)
        {
            RoutedPropertyChangedEventArgs<Thickness> eventArgs = new RoutedPropertyChangedEventArgs<Thickness>(oldValue, newValue);
            eventArgs.RoutedEvent = ImageMarginPropertyChangedEvent;
            RaiseEvent(eventArgs);
        }

        public event RoutedEventHandler ImageMarginChanged
        {
            add { AddHandler(ImageMarginPropertyChangedEvent, value); }
            remove { RemoveHandler(ImageMarginPropertyChangedEvent, value); }
        }
        #endregion

        #region default
        /// <summary>
        /// Only a change callback is passed, with no default value or option flags. DefaultBrush
        /// therefore starts null like the other state brushes, and no layout or render options are
        /// attached to it.
        /// </summary>
        [Category("Image Colour Radio Button")]
        public static readonly DependencyProperty DefaultBrushProperty =
            DependencyProperty.Register("DefaultBrush", typeof(Brush), typeof(ImageColourRadioButton)
                , new FrameworkPropertyMetadata(DefaultPropertyChanged));

        /// <summary>
        /// The event is named DefaultChanged, not DefaultBrushChanged, so XAML handlers must be
        /// attached under that name.
        /// </summary>
        public static readonly RoutedEvent DefaultChangedEvent =
           EventManager.RegisterRoutedEvent("DefaultChanged", RoutingStrategy.Bubble,
                               typeof(RoutedPropertyChangedEventHandler<Brush>), typeof(ImageColourRadioButton));

        /// <summary>
        /// Public, so other code can call it directly. Doing so raises DefaultChanged with whatever
        /// old and new values the args hold, even if the property itself did not change.
        /// </summary>
        public static void DefaultPropertyChanged(DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs args)
        {
            ImageColourRadioButton source = (ImageColourRadioButton)dependencyObject;
            Brush oldValue = (Brush)args.OldValue;
            Brush newValue = (Brush)args.NewValue;
            source.OnDefaultChanged(oldValue, newValue);
        }

        protected virtual void OnDefaultChanged(Brush oldValue, Brush newValue)
        {
            // OldValue is null when the first brush is set, since the property starts with no
            // brush.
            RoutedPropertyChangedEventArgs<Brush> eventArgs = new
                   RoutedPropertyChangedEventArgs<Brush>
                                          (oldValue, newValue);
            eventArgs.RoutedEvent = DefaultChangedEvent;
            // Bubbles like the image and layout events, so one handler on a shared parent can
            // follow the default brush of every button inside it.
            RaiseEvent(eventArgs);
        }

        public event RoutedEventHandler DefaultChanged
        {
            add { AddHandler(DefaultChangedEvent, value); }
            remove { RemoveHandler(DefaultChangedEvent, value); }
        }

        [Category("Image Colour Radio Button")]
        public Brush DefaultBrush
        {
            get
            {
                return (Brush)GetValue(DefaultBrushProperty);
            }

            set
            {
                // Brushes are compared by reference. Assigning a new brush with the same colour
                // still counts as a change and raises DefaultChanged.
                SetValue(DefaultBrushProperty, value);
            }
        }
        #endregion

        #region clicked
        /// <summary>
        /// Brush for the pressed state; null by default, which leaves that state to whatever the
        /// style falls back to.
        /// </summary>
        [Category("Image Colour Radio Button")]
        public static readonly DependencyProperty ClickedBrushProperty =
            DependencyProperty.Register("ClickedBrush", typeof(Brush), typeof(ImageColourRadioButton),
            new PropertyMetadata(null, ClickedBrushPropertyChanged));

        [Category("Image Colour Radio Button")]
        public Brush ClickedBrush
        {
            get
            {
                return (Brush)GetValue(ClickedBrushProperty);
            }

            set
            {
                SetValue(ClickedBrushProperty, value);
            }
        }

        /// <summary>
        /// ClickedBrush, MouseOver, DisabledBrush, CheckedBrush and DefaultBrush all raise
        /// RoutedPropertyChangedEventArgs&lt;Brush&gt;. One handler on a parent can serve every one
        /// of them by checking the RoutedEvent on the args.
        /// </summary>
        public static readonly RoutedEvent ClickedBrushChangedEvent =
           EventManager.RegisterRoutedEvent("ClickedBrushChanged", RoutingStrategy.Bubble,
                               typeof(RoutedPropertyChangedEventHandler<Brush>), typeof(ImageColourRadioButton));


        public event RoutedEventHandler ClickedBrushChanged
        {
            add { AddHandler(ClickedBrushChangedEvent, value); }
            remove { RemoveHandler(ClickedBrushChangedEvent, value); }
        }


        /// <summary>
        /// Private, while the other brush callbacks are public. It can therefore only be reached
        /// through a real change to ClickedBrush.
        /// </summary>
        private static void ClickedBrushPropertyChanged(DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs args)
        {
            ImageColourRadioButton source = (ImageColourRadioButton)dependencyObject;
            Brush oldValue = (Brush)args.OldValue;
            // A null newValue means the pressed-state brush has been cleared; listeners get it
            // unchanged.
            Brush newValue = (Brush)args.NewValue;
            source.OnClickedBrushChanged(oldValue, newValue);
        }


        /// <summary>
        /// An override that leaves out the base call means ClickedBrushChanged is never raised for
        /// this control.
        /// </summary>
        protected virtual void OnClickedBrushChanged(Brush oldValue, Brush newValue)
        {
            RoutedPropertyChangedEventArgs<Brush> eventArgs = new
                   RoutedPropertyChangedEventArgs<Brush>
                                          (oldValue, newValue);
            eventArgs.RoutedEvent = ClickedBrushChangedEvent;
            RaiseEvent(eventArgs);
        }
        #endregion

        #region mouse over
        /// <summary>
        /// Brush for the hover state; the name carries no Brush suffix, so bindings and XAML must
        /// use "MouseOver".
        /// </summary>
        [Category("Image Colour Radio Button")]
        public static readonly DependencyProperty MouseOverProperty =
                   DependencyProperty.Register("MouseOver", typeof(Brush), typeof(ImageColourRadioButton),
                   new PropertyMetadata(null, MouseOverPropertyChanged));

        /// <summary>
        /// Holds only a brush. Whether the pointer is over the control is still tracked by the
        /// inherited IsMouseOver, and setting this never changes that.
        /// </summary>
        [Category("Image Colour Radio Button")]
        public Brush MouseOver
        {
            get
            {
                return (Brush)GetValue(MouseOverProperty);
            }

            set
            {
                SetValue(MouseOverProperty, value);
            }
        }

        public static readonly RoutedEvent MouseOverChangedEvent =
           EventManager.RegisterRoutedEvent("MouseOverChanged", RoutingStrategy.Bubble,
                               typeof(RoutedPropertyChangedEventHandler<Brush>), typeof(ImageColourRadioButton));


        public event RoutedEventHandler MouseOverChanged
        {
            add { AddHandler(MouseOverChangedEvent, value); }
            remove { RemoveHandler(MouseOverChangedEvent, value); }
        }


        public static void MouseOverPropertyChanged(DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs args)
        {
            ImageColourRadioButton source = (ImageColourRadioButton)dependencyObject;
            Brush oldValue = (Brush)args.OldValue;
            Brush newValue = (Brush)args.NewValue;
            source.OnMouseOverChanged(oldValue, newValue);
        }


        /// <summary>
        /// Raises MouseOverChanged. Despite the name, it fires when the hover brush changes, not
        /// when the pointer enters or leaves.
        /// </summary>
        protected virtual void OnMouseOverChanged(Brush oldValue, Brush newValue)
        {
            RoutedPropertyChangedEventArgs<Brush> eventArgs = new
                   RoutedPropertyChangedEventArgs<Brush>
                                          (oldValue, newValue);
            eventArgs.RoutedEvent = MouseOverChangedEvent;
            RaiseEvent(eventArgs);
        }
        #endregion

        #region disabled
        /// <summary>
        /// Brush used while the control is disabled; null by default.
        /// </summary>
        [Category("Image Colour Radio Button")]
        public static readonly DependencyProperty DisabledBrushProperty =
                   DependencyProperty.Register("DisabledBrush", typeof(Brush), typeof(ImageColourRadioButton),
                   new PropertyMetadata(null, DisabledPropertyChanged));

        /// <summary>
        /// Holds only a colour. Whether the control is disabled still comes from IsEnabled, and
        /// setting this brush never enables or disables it.
        /// </summary>
        [Category("Image Colour Radio Button")]
        public Brush DisabledBrush
        {
            get
            {
                return (Brush)GetValue(DisabledBrushProperty);
            }

            set
            {
                SetValue(DisabledBrushProperty, value);
            }
        }

        public static readonly RoutedEvent DisabledChangedEvent =
           EventManager.RegisterRoutedEvent("DisabledChanged", RoutingStrategy.Bubble,
                               typeof(RoutedPropertyChangedEventHandler<Brush>), typeof(ImageColourRadioButton));


        public event RoutedEventHandler DisabledChanged
        {
            add { AddHandler(DisabledChangedEvent, value); }
            remove { RemoveHandler(DisabledChangedEvent, value); }
        }


        public static void DisabledPropertyChanged(DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs args)
        {
            ImageColourRadioButton source = (ImageColourRadioButton)dependencyObject;
            Brush oldValue = (Brush)args.OldValue;
            Brush newValue = (Brush)args.NewValue;
            // Passes the brushes on unchanged, so clearing the brush sends a null newValue to
            // every listener.
            source.OnDisabledChanged(oldValue, newValue);
        }


        protected virtual void OnDisabledChanged(Brush oldValue, Brush newValue)
        {
            RoutedPropertyChangedEventArgs<Brush> eventArgs = new
                   RoutedPropertyChangedEventArgs<Brush>
                                          (oldValue, newValue);
            eventArgs.RoutedEvent = DisabledChangedEvent;
            RaiseEvent(eventArgs);
        }
        #endregion

        #region checked
        /// <summary>
        /// Brush for the checked state; its event is CheckedChanged, which is separate from the
        /// Checked event inherited from the base radio button.
        /// </summary>
        [Category("Image Colour Radio Button")]
        public static readonly DependencyProperty CheckedBrushProperty =
                   DependencyProperty.Register("CheckedBrush", typeof(Brush), typeof(ImageColourRadioButton),
                   new PropertyMetadata(null, CheckedPropertyChanged));

        /// <summary>
        /// Holds a colour only. IsChecked still decides selection, and changing this brush never
        /// checks or unchecks the button.
        /// </summary>
        [Category("Image Colour Radio Button")]
        public Brush CheckedBrush
        {
            get
            {
                return (Brush)GetValue(CheckedBrushProperty);
            }

            set
            {
                SetValue(CheckedBrushProperty, value);
            }
        }

        public static readonly RoutedEvent CheckedChangedEvent =
           EventManager.RegisterRoutedEvent("CheckedChanged", RoutingStrategy.Bubble,
                               typeof(RoutedPropertyChangedEventHandler<Brush>), typeof(ImageColourRadioButton));


        /// <summary>
        /// Raised only when CheckedBrush is reassigned. Selecting or clearing the button raises the
        /// inherited Checked and Unchecked events, not this one.
        /// </summary>
        public event RoutedEventHandler CheckedChanged
        {
            add { AddHandler(CheckedChangedEvent, value); }
            remove { RemoveHandler(CheckedChangedEvent, value); }
        }


        public static void CheckedPropertyChanged(DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs args)
        {
            ImageColourRadioButton source = (ImageColourRadioButton)dependencyObject;
            Brush oldValue = (Brush)args.OldValue;
            Brush newValue = (Brush)args.NewValue;
            // For example, swapping a red brush for a blue one sends oldValue red and newValue
            // blue, while IsChecked stays as it was.
            source.OnCheckedChanged(oldValue, newValue);
        }


        protected virtual void OnCheckedChanged(Brush oldValue, Brush newValue)
        {
            RoutedPropertyChangedEventArgs<Brush> eventArgs = new
                   RoutedPropertyChangedEventArgs<Brush>
                                          (oldValue, newValue);
            eventArgs.RoutedEvent = CheckedChangedEvent;
            // Bubbles from this control upward, like the other brush events, and runs inside the
            // SetValue that changed CheckedBrush.
            RaiseEvent(eventArgs);
        }

        #endregion

        /// <summary>
        /// Points the default style key at this type so its own theme template is used instead of
        /// the plain radio button look.
        /// </summary>
        static ImageColourRadioButton()
        {
            // OverrideMetadata may be called only once per type, which running it in the static
            // constructor ensures. A subclass that wants its own template needs its own override
            // keyed to its own type.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ImageColourRadioButton), new FrameworkPropertyMetadata(typeof(ImageColourRadioButton)));
        }
        ////Call base constructor.
        public ImageColourRadioButton() : base()
        {
        }

    }
}
