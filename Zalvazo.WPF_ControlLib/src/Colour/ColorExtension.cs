/*
 * Converts between WPF Color values and HSV. FromHsv turns a hue in degrees and a saturation and
 * value in 0..1 into an opaque Color. ToHsv goes the other way and returns an Hsv object. Hsv
 * stores the three numbers and ignores any set that is within FaultTolerance of the stored value.
 * It moves an out-of-range hue by one full turn and throws for a saturation or value outside 0..1.
 */
using System;
using System.Linq;
using System.Windows.Media;

namespace Zalvazo.WPF_ControlLib.Colour
{
    public static class ColorExtension
    {
        /// <summary>
        /// Two doubles closer than this are treated as equal by the Hsv setters. Each read returns
        /// the same constant.
        /// </summary>
        public static double FaultTolerance { get { return 0.0000001; } }
        /// <summary>
        /// The receiving colour is not read, and the result always has alpha 255. Hue may be any
        /// real number. Saturation and value are not range-checked here; out-of-range channels are
        /// clamped at the end.
        /// </summary>
        public static Color FromHsv(this Color thisItem, double hue, double saturation, double value)
        {
            var rValue = new Color { A = 255 };

            // Standardise values
            while (hue < 0.0) { hue += 360.0; }
            // After these loops hue lies in [0, 360). Examples: -30 becomes 330, and 725 becomes
            // 5.
            while (hue >= 360.0) { hue -= 360.0; }


            double R, G, B;
            // A value of zero or less gives black, whatever the hue and saturation.
            if (value <= 0.0)
            {
                R = G = B = 0.0;
            }
            else if (saturation <= 0.0)
            {
                // Zero saturation gives a grey whose level is value.
                R = G = B = value;
            }
            else
            {
                // Hue splits into six 60-degree sectors; i picks the sector and f is the position
                // within it. Example: hue 90, s 1, v 1 gives i 1, f 0.5, qv 0.5, so R 0.5, G 1, B
                // 0, which is 128, 255, 0.
                var hf = hue / 60.0;
                // Cases 6 and -1 below repeat the channels of sectors 0 and 5, so an index one
                // step past either end wraps to its neighbour.
                var i = (int)Math.Floor(hf);
                var f = hf - i;
                // pv is the lowest channel of the sector. qv falls from value to pv across the
                // sector, and tv rises from pv to value.
                var pv = value * (1 - saturation);
                var qv = value * (1 - saturation * f);
                var tv = value * (1 - saturation * (1 - f));
                switch (i)
                {


                    case 0:

                        R = value;
                        G = tv;
                        B = pv;
                        break;

                    case 1:

                        R = qv;
                        G = value;
                        B = pv;
                        break;

                    case 2:

                        R = pv;
                        G = value;
                        B = tv;
                        break;


                    case 3:

                        R = pv;
                        G = qv;
                        B = value;
                        break;


                    case 4:

                        R = tv;
                        G = pv;
                        B = value;
                        break;

                    case 5:

                        R = value;
                        G = pv;
                        B = qv;
                        break;

                    case 6:

                        R = value;
                        G = tv;
                        B = pv;
                        break;

                    case -1:

                        R = value;
                        G = pv;
                        B = qv;
                        break;

                    default:
                        // Any other sector index falls back to a grey at the given value.
                        R = G = B = value; // Just hold the value
                        break;

                }

            }

            // Rounds to the nearest byte, so a colour read by ToHsv comes back unchanged, and clamps
            // values above 1 or below 0 into 0..255.
            rValue.R = (byte)(Clamp((int)Math.Round(R * 255.0)));
            rValue.G = (byte)(Clamp((int)Math.Round(G * 255.0)));
            rValue.B = (byte)(Clamp((int)Math.Round(B * 255.0)));
            return rValue;
        }

        /// <summary>
        /// Alpha is dropped. Channels are scaled to 0..1, hue comes from whichever channel is
        /// largest (ties go to R, then G), and V is that largest channel. Example: (255, 128, 0)
        /// gives C 1, H about 0.502 times 60, which is 30.1, S 1 and V 1.
        /// </summary>
        public static Hsv ToHsv(this Color input)
        {
            double H, S, V;
            float R, G, B;
            R = input.R;
            G = input.G;
            B = input.B;
            R = R / 255;//RGB from 0 to 255
            G = G / 255;
            B = B / 255;

            float max = Math.Max(Math.Max(R, G), B);
            float min = Math.Min(Math.Min(R, G), B);
            float C = max - min;
            // All three channels are equal (a grey), so hue is undefined and set to 0.
            if (C == 0)
                H = 0;
            else if (max == R)
                H = (((G - B) / C) % 6);
            else if (max == G)
                H = (((B - R) / C) + 2);
            else
                H = (((R - G) / C) + 4);
            H *= 60;
            // A red-max colour with B above G gives a negative hue. Example: (255, 0, 128) gives
            // -30.1, which becomes 329.9.
            if (H < 0.0)
                H += 360;
            V = max;
            // Black gets saturation 0, which also avoids dividing by zero.
            if (V == 0)
                S = 0;
            else
                S = C / V;
            // The values pass through the Hsv setters. H is in [0, 360), and S and V are in 0..1,
            // so none of the setters throws.
            return new Hsv
            {
                Hue = H,
                Saturation = S,
                Value = V
            };
        }

        /// <summary>
        /// Limits an int to the byte range 0..255.
        /// </summary>
        private static int Clamp(int i)
        {
            if (i < 0) return 0;
            if (i > 255) return 255;
            return i;
        }
    }

    /// <summary>
    /// Holds one HSV colour. All three fields start at 0, and each setter returns early for a value
    /// within FaultTolerance of the stored one.
    /// </summary>
    public class Hsv
    {
        private double m_hue;
        private double m_saturation;
        private double m_value;

        public double Hue
        {
            get
            {
                return m_hue;
            }
            set
            {

                //Check if the two values are within the fault tolerance
                if (Math.Abs(m_hue - value) < ColorExtension.FaultTolerance)
                {
                    return; //Value is the same, do nothing    
                }
                else if (value < 0.0)
                {
                    // Only one turn is added, so -30 becomes 330 but -400 becomes -40.
                    m_hue = value + 360.0;
                }
                else if (value > 360.0)
                {
                    // A hue of exactly 360 is kept as it is, because the test is strictly greater.
                    // 400 becomes 40.
                    m_hue = value - 360.0;
                }
                else
                {
                    m_hue = value;
                }

            }
        }
        public double Saturation
        {


            get
            {
                return m_saturation;
            }
            set
            {
                // If the values are the same do nothing
                if (Math.Abs(m_saturation - value) < ColorExtension.FaultTolerance)
                {
                    return; //Value is the same, do nothing    
                }
                else
                {
                    // The range check runs only after the tolerance test, so a rejected value
                    // never changes the stored saturation.
                    if (value < 0.0 || value > 1.0)
                    {
                        throw new ArgumentOutOfRangeException("value", "Saturation must be between 0 and 1");
                    }
                    // Set the value 
                    m_saturation = value;
                }
            }
        }
        public double Value
        {

            get
            {
                return m_value;
            }
            set
            {
                // If the values are the same do nothing
                if (Math.Abs(m_value - value) < ColorExtension.FaultTolerance)
                {
                    return; //Value is the same, do nothing    
                }

                else
                {
                    if (value < 0.0 || value > 1.0)
                    {
                        throw new ArgumentOutOfRangeException("value", "Value must be between 0 and 1");
                    }
                    // Set the value 
                    m_value = value;
                }
            }
        }
    }
}
