/*
 * Extends Slider with a header string and a tick spacing worked out from a requested number of
 * separators. The spacing is stored in CalculatedTickFrequency. It is recomputed by
 * NumFrequencyTicksChanged, which runs when NumberOfFrequencySeperators changes (through the
 * static callback) and again when the template is applied.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Zalvazo.WPF_ControlLib
{
    public class LabelledSlider : Slider
    {
        /// <summary>
        /// Static constructor override the default style key to ensure 
        /// that theme support is correct for derived controls.
        /// </summary>
        static LabelledSlider()
        {
            // Points the default style lookup at this type, so a theme style keyed to
            // LabelledSlider is used instead of the plain Slider style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(LabelledSlider),
                new FrameworkPropertyMetadata(typeof(LabelledSlider)));
        }

        #region Dependency Properties


        /// <summary>
        /// Defaults to 0, which NumFrequencyTicksChanged treats as a single interval spanning the
        /// whole range. Every change runs the callback below.
        /// </summary>
        public static readonly DependencyProperty NumberOfFrequencySeperatorsProperty =
            DependencyProperty.Register("NumberOfFrequencySeperators", typeof(UInt16), typeof(LabelledSlider),
            new UIPropertyMetadata((UInt16)0, Event_NumFreqSeperatorsChanged));

        public static readonly DependencyProperty HeaderStringProperty =
            DependencyProperty.Register("HeaderString", typeof(String), typeof(LabelledSlider),
            new UIPropertyMetadata(String.Empty));

        /// <summary>
        /// The tick freq calculated from the number of frequencies
        /// </summary>
        public static readonly DependencyProperty CalculatedTickFrequencyProperty =
            DependencyProperty.Register("CalculatedTickFrequency", typeof(double), typeof(LabelledSlider),
            new UIPropertyMetadata((double)0));



        #endregion



        #region Event Callbacks
        static void Event_NumFreqSeperatorsChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            // The as cast gives null for any other DependencyObject, so the check below skips
            // recalculation in that case.
            LabelledSlider slider = (dependencyObject as LabelledSlider);

            if (slider != null)
            {
                slider.NumFrequencyTicksChanged();
            }
        }


        #endregion

        public UInt16 NumberOfFrequencySeperators
        {
            get { return (UInt16)GetValue(NumberOfFrequencySeperatorsProperty); }
            set { SetValue(NumberOfFrequencySeperatorsProperty, value); }
        }

        public String HeaderString
        {
            get { return (String)GetValue(HeaderStringProperty); }
            set { SetValue(HeaderStringProperty, value); }
        }

        public double CalculatedTickFrequency
        {
            get { return (double)GetValue(CalculatedTickFrequencyProperty); }
            set { SetValue(CalculatedTickFrequencyProperty, value); }
        }


        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Recalculates here because Minimum and Maximum may have been set after the last
            // separator-count change.
            NumFrequencyTicksChanged();
        }

        protected void NumFrequencyTicksChanged()
        {
            // Dividing by zero in double arithmetic would give infinity or NaN, so zero instead
            // yields the full range as one tick step.
            if (NumberOfFrequencySeperators == 0)
            {
                CalculatedTickFrequency = Maximum - Minimum;
            }
            else
            {
                // The UInt16 count is promoted to double. For example, Minimum 0, Maximum 100 and
                // 4 separators give 100 / 4 = 25.
                CalculatedTickFrequency = (Maximum - Minimum) / NumberOfFrequencySeperators;
            }
        }


        ////Call base constructor.
        public LabelledSlider() : base()
        {
        }

    }
}
