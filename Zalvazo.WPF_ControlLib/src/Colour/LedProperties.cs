/*
 * A templated colour editor that holds a CurrentColour and a NewColour. When the template is
 * applied, it seeds the HsvSelector part with CurrentColour and copies that selector's colour into
 * NewColour each time the selector raises its change event. Each edit of the hex text box is
 * parsed. When the text parses, it sets NewColour and the selector's colour and marks the box
 * valid. When it does not, it only marks the box invalid.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Zalvazo.WPF_ControlLib.Colour
{
    [TemplatePart(Name = LedProperties.m_RgbaSliderName, Type = typeof(RgbaSliders))]
    [TemplatePart(Name = LedProperties.m_HsvSelectorName, Type = typeof(HsvSelector))]
    [TemplatePart(Name = LedProperties.m_HexTextBoxName, Type = typeof(ValidatedTextBox))]

    public class LedProperties : Control
    {
        /// <summary>
        /// CurrentColour and NewColour both default to white and have no change callbacks.
        /// </summary>
        public static readonly DependencyProperty CurrentColourProperty =
            DependencyProperty.Register("CurrentColour", typeof(Color), typeof(LedProperties), new UIPropertyMetadata(Colors.White));

        public static readonly DependencyProperty NewColourProperty =
            DependencyProperty.Register("NewColour", typeof(Color), typeof(LedProperties), new UIPropertyMetadata(Colors.White));

        private const string m_RgbaSliderName = "PART_RgbaSlider";
        private const string m_HsvSelectorName = "PART_HsvSelector";
        private const string m_HexTextBoxName = "PART_HexTextBox";

        private HsvSelector m_hsvSelector;
        private ValidatedTextBox m_hexTextBox;

        static LedProperties()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(LedProperties), new FrameworkPropertyMetadata(typeof(LedProperties)));
        }

        #region Properties
        public Color NewColour
        {
            get { return (Color)GetValue(NewColourProperty); }
            set { SetValue(NewColourProperty, value); }
        }
        public Color CurrentColour
        {
            get { return (Color)GetValue(CurrentColourProperty); }
            set { SetValue(CurrentColourProperty, value); }
        }
        #endregion

        /// <summary>
        /// Each part is unhooked from the previous template before the new one is wired. The
        /// selector is seeded after subscribing, so if that set raises the selector's change event,
        /// NewColour follows.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (m_hsvSelector != null)
            {
                m_hsvSelector.OnSelectedColourPropertyChanged -= Event_HsvSelector_SelectedColourChanged;
            }

            m_hsvSelector = GetTemplateChild(m_HsvSelectorName) as HsvSelector;
            if (m_hsvSelector != null)
            {
                m_hsvSelector.OnSelectedColourPropertyChanged += Event_HsvSelector_SelectedColourChanged;
                m_hsvSelector.SelectedColour = CurrentColour;
            }

            if (m_hexTextBox != null)
            {
                m_hexTextBox.TextChanged -= Event_HexTextBox_TextChanged;

            }
            m_hexTextBox = GetTemplateChild(m_HexTextBoxName) as ValidatedTextBox;
            if (m_hexTextBox != null)
            {
                m_hexTextBox.TextChanged += Event_HexTextBox_TextChanged;
            }
        }

        /// <summary>
        /// ColorConverter accepts forms such as "#RRGGBB", "#AARRGGBB" or a colour name. Any text
        /// it cannot parse throws, which lands in the catch and marks the box invalid, leaving the
        /// text as typed.
        /// </summary>
        private void Event_HexTextBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            try
            {
                var color = (Color)ColorConverter.ConvertFromString(m_hexTextBox.Text);
                m_hexTextBox.ValidInput = true;

                // The typed text is written back after NewColour is set, and the caret is moved to
                // the end, so the box keeps what was typed even if setting NewColour changes it.
                string newText = m_hexTextBox.Text;
                NewColour = color;
                m_hexTextBox.Text = newText;
                m_hexTextBox.CaretIndex = m_hexTextBox.Text.Length;
                // Also moves the HSV selector to the typed colour.
                m_hsvSelector.SelectedColour = NewColour;
            }
            catch
            {
                m_hexTextBox.ValidInput = false;
            }
        }

        /// <summary>
        /// Runs for each OnSelectedColourPropertyChanged raised by the selector.
        /// </summary>
        private void Event_HsvSelector_SelectedColourChanged(object sender, RoutedEventArgs e)
        {
            NewColour = m_hsvSelector.SelectedColour;
        }
    }
}
