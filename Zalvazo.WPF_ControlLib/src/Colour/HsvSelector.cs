/*
 * A templated control that edits SelectedColour through a hue slider and an SvSelection part. When
 * SelectedColour is set from outside, it is converted to HSV and pushed into both parts. During
 * that push m_fillingParts is set, so the parts' change events do not rebuild the colour from
 * half-updated parts. When the SvSelection reports a change, the colour is rebuilt from its hue,
 * saturation and value and written back with m_localChange set, which raises
 * OnSelectedColourPropertyChanged. The parts are first filled from SelectedColour on their Loaded
 * events.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Zalvazo.WPF_ControlLib.Colour
{
    [TemplatePart(Name = HsvSelector.m_HueSliderName, Type = typeof (Slider))]
    [TemplatePart(Name = HsvSelector.m_SvSelectionName, Type = typeof (SvSelection))]
    public class HsvSelector : Control
    {
        /// <summary>
        /// True only while EventSvselectionColourChange writes SelectedColour. This makes
        /// OnSelectedColourChanged raise the routed event instead of pushing the colour back into
        /// the parts.
        /// </summary>
        private bool m_localChange = false;
        /// <summary>
        /// Set while the parts are filled from SelectedColour, so their change events do not
        /// rebuild the colour from half-updated parts.
        /// </summary>
        private bool m_fillingParts = false;
        /// <summary>
        /// Defaults to white. Every change runs the static callback below.
        /// </summary>
        public static readonly DependencyProperty SelectedColourProperty =
            DependencyProperty.Register("SelectedColour", typeof (Color), typeof (HsvSelector),new UIPropertyMetadata(Colors.White, OnSelectedColourChanged));

        /// <summary>
        /// Bubbles, carrying the old and new colour as RoutedPropertyChangedEventArgs&lt;Color&gt;.
        /// </summary>
        public static readonly RoutedEvent OnSelectedColourPropertyChangedEvent =
        EventManager.RegisterRoutedEvent("OnSelectedColourPropertyChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<Color>), typeof(HsvSelector));
        public event RoutedEventHandler OnSelectedColourPropertyChanged
        {
            add { AddHandler(OnSelectedColourPropertyChangedEvent, value); }
            remove { RemoveHandler(OnSelectedColourPropertyChangedEvent, value); }
        }

        private const string m_HueSliderName = "PART_HueSlider";
        private const string m_SvSelectionName = "PART_SvSelection";
        private Slider m_hueSlider;
        private SvSelection m_svselection;

        static HsvSelector()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(HsvSelector), new FrameworkPropertyMetadata(typeof(HsvSelector)));
        }

        public Color SelectedColour
        {
            get { return (Color)GetValue(SelectedColourProperty); }
            set { SetValue(SelectedColourProperty, value); }
        }


        /// <summary>
        /// Handlers are removed from the previous parts before the new ones are looked up, so a
        /// re-applied template does not leave old parts wired. A missing or wrongly typed part
        /// leaves its field null.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            if (m_hueSlider != null)
            {
                m_hueSlider.Loaded -= Event_HueSlider_Loaded;
                m_hueSlider.ValueChanged -= Event_HueSlider_OnValueChanged;
            }
            m_hueSlider = GetTemplateChild(m_HueSliderName) as Slider;
            if (m_hueSlider != null)
            {
                m_hueSlider.ValueChanged += Event_HueSlider_OnValueChanged;
                m_hueSlider.Loaded += Event_HueSlider_Loaded;

            }

            if (m_svselection != null)
            {
                m_svselection.Loaded -= Event_SvSelection_Loaded;
                m_svselection.OnSaturationChanged -= EventSvselectionColourChange;
                m_svselection.OnHuePropertyChanged -= EventSvselectionColourChange;
                m_svselection.OnValuePropertyChanged -= EventSvselectionColourChange;
            }
            m_svselection = GetTemplateChild(m_SvSelectionName) as SvSelection;
            if (m_svselection != null)
            {
                m_svselection.Loaded += Event_SvSelection_Loaded;
                m_svselection.OnSaturationChanged += EventSvselectionColourChange;
                m_svselection.OnHuePropertyChanged += EventSvselectionColourChange;
                m_svselection.OnValuePropertyChanged += EventSvselectionColourChange;
            }
        }

        private void Event_HueSlider_Loaded(object sender, EventArgs e)
        {
            var hsv = SelectedColour.ToHsv();
            m_fillingParts = true;
            // Setting the slider also runs its ValueChanged handler, which copies the hue into
            // SvSelection. The flag stops that from rebuilding the colour.
            m_hueSlider.Value = hsv.Hue;
            m_fillingParts = false;
        }

        private void Event_SvSelection_Loaded(object sender, EventArgs e)
        {
            var hsv = SelectedColour.ToHsv();
            m_fillingParts = true;
            // Hue, value and saturation are copied while the flag is set, so SvSelection's change
            // events return early in EventSvselectionColourChange.
            m_svselection.Hue = hsv.Hue;
            m_svselection.Value = hsv.Value;
            m_svselection.SaturationValue = hsv.Saturation;
            m_fillingParts = false;
        }

        protected virtual void OnSelectedColourChanged(Color oldValue, Color newValue)
        {
            // An outside change with both parts present is pushed into the parts and raises no
            // event. Any other change raises the routed event: a change made by
            // EventSvselectionColourChange, or any change while a part is missing.
            if (!m_localChange && m_hueSlider != null && m_svselection != null)
            {
                var hsv = SelectedColour.ToHsv();
                m_fillingParts = true;
                // This slider set goes on to SvSelection.Hue through
                // Event_HueSlider_OnValueChanged.
                m_hueSlider.Value = hsv.Hue;
                m_svselection.SaturationValue = hsv.Saturation;
                m_svselection.Value = hsv.Value;
                m_fillingParts = false;
            }
            else
            {
                var args = new RoutedPropertyChangedEventArgs<Color>(oldValue, newValue);
                args.RoutedEvent = OnSelectedColourPropertyChangedEvent;
                RaiseEvent(args);
            }
        }

        /// <summary>
        /// Routes the dependency-property callback to the instance method with typed old and new
        /// colours.
        /// </summary>
        private static void OnSelectedColourChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            var ctrl = dependencyObject as HsvSelector;
            if (ctrl != null)
            {
                ctrl.OnSelectedColourChanged((Color)dependencyPropertyChangedEventArgs.OldValue, (Color)dependencyPropertyChangedEventArgs.NewValue);
            }
        }


        void EventSvselectionColourChange(object sender, RoutedEventArgs e)
        {
            if (m_fillingParts) return;
            Color input = new Color();
            // The result always has alpha 255, because FromHsv fixes it.
            input = input.FromHsv(m_svselection.Hue, m_svselection.SaturationValue, m_svselection.Value);
            m_localChange = true;
            SelectedColour = input;
            m_localChange = false;
     

        }

        /// <summary>
        /// Only forwards the hue. SelectedColour changes only through the SvSelection handlers
        /// wired in OnApplyTemplate.
        /// </summary>
        void Event_HueSlider_OnValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
           m_svselection.Hue = e.NewValue;
 
        }
    }
}
