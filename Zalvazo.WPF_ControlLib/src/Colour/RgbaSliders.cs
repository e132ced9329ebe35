/*
 * Keeps a nullable Colour and four byte properties for red, green, blue and alpha in step. Setting
 * Colour copies its channels into the bytes with m_surpressChanges set, so the byte callbacks do
 * not write Colour back, and then raises ColourChanged. Setting a single byte, for example from a
 * bound slider, rebuilds Colour with that channel replaced. That in turn runs the Colour path and
 * raises the event. A null Colour is ignored both ways: it leaves the bytes alone, and byte
 * changes do nothing while Colour is null.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System;

namespace Zalvazo.WPF_ControlLib.Colour
{
    [TemplatePart(Name = RgbaSliders.m_RedSliderName, Type = typeof (Slider))]
    [TemplatePart(Name = RgbaSliders.m_GreenSliderName, Type = typeof(Slider))]
    [TemplatePart(Name = RgbaSliders.m_BlueSliderName, Type = typeof(Slider))]
    [TemplatePart(Name = RgbaSliders.m_AlphaSliderName, Type = typeof(Slider))]
    public class RgbaSliders : Control
    {
        /// <summary>
        /// True only while OnColourChanged copies channels into the byte properties.
        /// </summary>
        private bool m_surpressChanges = false;
        /// <summary>
        /// The property type is Color? so it can be null, but the default is white.
        /// </summary>
        public static readonly DependencyProperty ColourProperty =
            DependencyProperty.Register("Colour", typeof (Color?), typeof (RgbaSliders),
                                        new PropertyMetadata(Colors.White, OnColourChanged));

        /// <summary>
        /// Each channel defaults to 255, matching the white default of Colour.
        /// </summary>
        public static readonly DependencyProperty RValueProperty =
            DependencyProperty.Register("RValue", typeof(byte), typeof(RgbaSliders),
                                        new PropertyMetadata((byte)255, OnRedChanged));
        
        public static readonly DependencyProperty GValueProperty =
            DependencyProperty.Register("GValue", typeof(byte), typeof(RgbaSliders),
                                        new PropertyMetadata((byte)255, OnGreenChanged));
        
        public static readonly DependencyProperty BValueProperty =
            DependencyProperty.Register("BValue", typeof(byte), typeof(RgbaSliders),
                                        new PropertyMetadata((byte)255, OnBlueChanged));
        
        public static readonly DependencyProperty AValueProperty =
            DependencyProperty.Register("AValue", typeof(byte), typeof(RgbaSliders),
                                        new PropertyMetadata((byte)255, OnAlphaChanged));

        /// <summary>
        /// Bubbles, carrying the old and new nullable colour.
        /// </summary>
        public static readonly RoutedEvent ColourChangedEvent =
            EventManager.RegisterRoutedEvent("ColourChanged", RoutingStrategy.Bubble, typeof (RoutedPropertyChangedEventHandler<Color?>), typeof (RgbaSliders));

        private const string m_RedSliderName = "PART_RedSlider";
        private const string m_GreenSliderName = "PART_GreenSlider";
        private const string m_BlueSliderName = "PART_BlueSlider";
        private const string m_AlphaSliderName = "PART_AlphaSlider";

        static RgbaSliders()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RgbaSliders), new FrameworkPropertyMetadata(typeof(RgbaSliders)));
        }

        public event RoutedPropertyChangedEventHandler<Color?> ColourChanged
        {
            add { AddHandler(ColourChangedEvent, value); }
            remove { RemoveHandler(ColourChangedEvent, value); }
        }

        public Color? Colour
        {
            get { return (Color?)GetValue(ColourProperty); }
            set { SetValue(ColourProperty, value); }
        }

        public byte RValue
        {
            get { return (byte)GetValue(RValueProperty); }
            set { SetValue(RValueProperty, value); }
        }
        
        public byte GValue
        {
            get { return (byte)GetValue(GValueProperty); }
            set { SetValue(GValueProperty, value); }
        }
        
        public byte BValue
        {
            get { return (byte)GetValue(BValueProperty); }
            set { SetValue(BValueProperty, value); }
        }
        
        public byte AValue
        {
            get { return (byte)GetValue(AValueProperty); }
            set { SetValue(AValueProperty, value); }
        }
        
        protected virtual void OnColourChanged(Color? oldValue, Color? newValue)
        {
            // Could have been set to null!
            if (!newValue.HasValue)
            {
                // A null Colour leaves the byte values as they were and raises no ColourChanged.
                return;
            }

            // With the flag set, the four byte callbacks return early instead of each rebuilding
            // Colour mid-update.
            m_surpressChanges = true;
            
            // Set the values and don't force the colour to be changed.
            AValue = newValue.Value.A;
            RValue = newValue.Value.R;
            GValue = newValue.Value.G;
            BValue = newValue.Value.B;
            
            m_surpressChanges = false;


            // Raised after all four bytes are updated, so handlers read bytes that match the new
            // colour.
            var eArg = new RoutedPropertyChangedEventArgs<Color?>(oldValue, newValue);
            eArg.RoutedEvent = ColourChangedEvent;
            RaiseEvent(eArg);
        }

        /// <summary>
        /// Rebuilds Colour with only red replaced. Example: Colour A255 R16 G32 B48 and RValue set
        /// to 200 gives A255 R200 G32 B48. OnColourChanged then copies the channels back, which are
        /// already equal, and raises ColourChanged.
        /// </summary>
        protected virtual void OnRedChanged(byte oldValue, byte newValue)
        {
            if (!m_surpressChanges && oldValue != newValue && Colour.HasValue)
            {
                Colour = Color.FromArgb(Colour.Value.A, newValue, Colour.Value.G, Colour.Value.B);
            }
        }

        /// <summary>
        /// Same as red, replacing only green.
        /// </summary>
        protected virtual void OnGreenChanged(byte oldValue, byte newValue)
        {
            if (!m_surpressChanges && oldValue != newValue && Colour.HasValue)
            {
                Colour = Color.FromArgb(Colour.Value.A, Colour.Value.R, newValue, Colour.Value.B);
            }
        }

        /// <summary>
        /// Same as red, replacing only blue.
        /// </summary>
        protected virtual void OnBlueChanged(byte oldValue, byte newValue)
        {
            if (!m_surpressChanges && oldValue != newValue && Colour.HasValue)
            {
                Colour = Color.FromArgb(Colour.Value.A, Colour.Value.R, Colour.Value.G, newValue);
            }
        }

        /// <summary>
        /// Same as red, replacing only alpha.
        /// </summary>
        protected virtual void OnAlphaChanged(byte oldValue, byte newValue)
        {
            if (!m_surpressChanges && oldValue != newValue && Colour.HasValue)
            {
                Colour = Color.FromArgb(newValue, Colour.Value.R, Colour.Value.G, Colour.Value.B);
            }
        }

        /// <summary>
        /// The static callbacks cast the boxed old and new values and forward them to the matching
        /// instance method.
        /// </summary>
        private static void OnColourChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var rgbaSliders = d as RgbaSliders;
            if (rgbaSliders != null)
            {
                rgbaSliders.OnColourChanged((Color?)e.OldValue, (Color?)e.NewValue);
            }
        }

        private static void OnRedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var rgbaSliders = d as RgbaSliders;
            if (rgbaSliders != null)
            {
                rgbaSliders.OnRedChanged((byte)e.OldValue, (byte)e.NewValue);
            }
        }
        
        private static void OnGreenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var rgbaSliders = d as RgbaSliders;
            if (rgbaSliders != null)
            {
                rgbaSliders.OnGreenChanged((byte)e.OldValue, (byte)e.NewValue);
            }
        }

        private static void OnBlueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var rgbaSliders = d as RgbaSliders;
            if (rgbaSliders != null)
            {
                rgbaSliders.OnBlueChanged((byte)e.OldValue, (byte)e.NewValue);
            }
        }
        
        private static void OnAlphaChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var rgbaSliders = d as RgbaSliders;
            if (rgbaSliders != null)
            {
                rgbaSliders.OnAlphaChanged((byte)e.OldValue, (byte)e.NewValue);
            }
        }
    }
}
