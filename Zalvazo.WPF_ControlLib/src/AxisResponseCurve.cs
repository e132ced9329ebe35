/*
 * Builds a table that maps each integer input position of an axis to an output value, shaped by a
 * curve type, a curvature, a dead band and X and Y saturation. GetResponseCurve picks the S or J
 * builder from Curve. Each builder fills flat regions for saturation, and for the S curve a
 * central dead band at half the output range, then fills the remaining span with samples of a
 * cubic Bezier. CalibrateCenterPoint can then remap the table so that a chosen input index reads
 * the table's middle. GetResponseCurveData(bitCount) packs the result into big-endian bytes.
 */
using System;
using System.Windows;

namespace Zalvazo.WPF_ControlLib
{
    /// <summary>
    /// Holds only five settings, and nothing caches built tables, so every Get call rebuilds from
    /// the current settings.
    /// </summary>
    public class AxisResponseCurve
    {
        public enum CurveType : byte
        {
            SCurve = 0,
            JCurve = 1,
        };

        /// <summary>
        /// Bending in [-1, 1]; 0 places both Bezier control points on the midpoint, which gives a
        /// straight line.
        /// </summary>
        private Double m_curvature = 0;
        private CurveType m_curve = CurveType.SCurve;
        /// <summary>
        /// Fractions in [0, 1] of the input and output ranges that are cut off at the ends and held
        /// flat.
        /// </summary>
        private Double m_saturationX = 0;
        private Double m_saturationY = 0;
        /// <summary>
        /// Fraction in [0, 1] of the input range held at a fixed output: at the low end for the J
        /// curve, centred for the S curve.
        /// </summary>
        private Double m_deadBand = 0;

        public AxisResponseCurve()
        {
        }

        public AxisResponseCurve(AxisResponseCurve other)
        {
            m_curvature = other.m_curvature;
            m_curve = other.m_curve;
            m_saturationX = other.m_saturationX;
            m_saturationY = other.m_saturationY;
            m_deadBand = other.m_deadBand;
        }

        #region Accessors
        public CurveType Curve
        {
            get
            {
                return m_curve;
            }
            set
            {
                m_curve = value;
            }
        }
        public Double Curvature
        {
            get
            {
                return m_curvature;
            }
            set
            {
                // Out-of-range or NaN assignments are ignored silently and the previous value is
                // kept, so a caller can detect a rejection only by reading the property back. The
                // other setters behave the same way with [0, 1].
                if (value > 1d)
                    return;
                if (value < -1d)
                    return;
                if (Double.IsNaN(value))
                    return;
                m_curvature = value;
            }
        }
        public Double SaturationX
        {
            get
            {
                return m_saturationX;
            }
            set
            {
                if (value < 0d)
                    return;
                if (value > 1d)
                    return;
                if (Double.IsNaN(value))
                    return;
                m_saturationX = value;
            }
        }
        public Double SaturationY
        {
            get
            {
                return m_saturationY;
            }
            set
            {
                if (value < 0d)
                    return;
                if (value > 1d)
                    return;
                if (Double.IsNaN(value))
                    return;
                m_saturationY = value;
            }
        }
        public Double DeadBand
        {
            get
            {
                return m_deadBand;
            }
            set
            {
                if (value < 0d)
                    return;
                if (value > 1d)
                    return;
                if (Double.IsNaN(value))
                    return;
                m_deadBand = value;
            }
        }
        #endregion

        #region Interface
        public byte[] GetResponseCurveData(Int32 bitCount)
        {
            return GetResponseCurveData(bitCount, 0);
        }
        /// <summary>
        /// range becomes 2^bitCount - 1 with all low bits set. Example: bitCount 10 gives 1023, so
        /// the table has 1024 entries for inputs 0..1023 and outputs in 0..1023.
        /// </summary>
        public byte[] GetResponseCurveData(Int32 bitCount, UInt16 centerIndex)
        {
            Int32 range = 0;
            for (Int32 i = bitCount; i > 0; i--)
            {
                range <<= 1;
                range |= 1;
            }

            // Bytes per entry: bitCount 10 gives ceil(1.25) = 2.
            Int32 bytes = (Int32)Math.Ceiling(bitCount / 8f);
            Int32[] data = GetResponseCurve(0, range, 0, range, centerIndex);
            byte[] final = new byte[data.Length * bytes];
            // mask selects an entry's most significant byte: 0xff shifted left by 8 * (bytes - 1),
            // which is 0xff00 for 2 bytes.
            Int32 mask = 0xff;
            for (Int32 j = bytes; j > 1; j--)
            {
                mask <<= 8;
            }
            // Each entry is written most significant byte first, so with 2 bytes the value 0x03FF
            // becomes 0x03, 0xFF. The result has data.Length * bytes bytes.
            for (Int32 i = 0, fIndex = 0; i < data.Length; i++)
            {
                Int32 d = data[i];
                Int32 m = mask;
                Int32 r = (bytes - 1) * 8;
                for (Int32 j = bytes; j > 0; j--)
                {
                    final[fIndex++] = (byte)((d & m) >> r);
                    r -= 8;
                    m = m >> 8;
                }
            }
            return final;
        }
        public Int32[] GetResponseCurve(Int32 xMin, Int32 xMax, Int32 yMin, Int32 yMax)
        {
            return GetResponseCurve(xMin, xMax, yMin, yMax, 0);
        }
        /// <summary>
        /// A centerIndex of 0, or one at or past the end of the table, returns the table as built.
        /// </summary>
        public Int32[] GetResponseCurve(Int32 xMin, Int32 xMax, Int32 yMin, Int32 yMax, UInt16 centerIndex)
        {
            Int32[] data = null;
            switch (m_curve)
            {
                case CurveType.SCurve:
                    data = GetResponseSCurve(xMin, xMax, yMin, yMax);
                    break;

                case CurveType.JCurve:
                    data = GetResponseJCurve(xMin, xMax, yMin, yMax);
                    break;
            }
            data = CalibrateCenterPoint(data, centerIndex);
            return data;
        }
        #endregion

        #region Private
        /// <summary>
        /// Samples a cubic Bezier at each integer X from start.X up to end.X - 1, so the array has
        /// end.X - start.X entries and the width must be positive. The control points sit around
        /// the midpoint, displaced in opposite directions by curvature times half the span, and for
        /// a J curve both are the outer point. Example: start (0,0), end (100,200) and curvature
        /// 0.5 give inner (25,150) and outer (75,50).
        /// </summary>
        private static Int32[] GetResponseCurveData(Point start, Point end, Double curvature, CurveType curve)
        {
            Int32 range = (start.X < end.X) ? (Int32)(end.X - start.X) : (Int32)(start.X - end.X);
            Int32[] data = new Int32[range];
            Int32 x = (Int32)start.X;
            Double dX = end.X - start.X;
            Double dY = end.Y - start.Y;
            Double hX = dX / 2;
            Double hY = dY / 2;
            Double hXC = hX * curvature;
            Double hYC = hY * curvature;
            Point inner = new Point(start.X + hX - hXC, hY + start.Y + hYC);
            Point outer = new Point(start.X + hX + hXC, hY + start.Y - hYC);
            switch (curve)
            {
                case CurveType.SCurve:
                    break;
                case CurveType.JCurve:
                    inner = outer;
                    break;
            }
            for (Int32 i = 0; i < range; i++)
            {
                data[i] = GetBezierYPoint(start, inner, outer, end, x + i);
            }
            // Sampling stops one short of end.X and results are truncated, so the last entry is
            // set to end.Y exactly.
            data[range - 1] = (Int32)end.Y;
            return data;
        }
        /// <summary>
        /// Searches for y at an integer x by moving t: t advances by step while the truncated x is
        /// below the target, and on overshooting it steps back and halves step. The loop ends when
        /// x equals targetX or step has halved down to 0, and then returns the y from the last
        /// evaluated t.
        /// </summary>
        private static Int32 GetBezierYPoint(Point start, Point p1, Point p2, Point end, Int32 targetX)
        {
            Double step = 0.5d;
            Double t = 0;
            Int32 x;
            Int32 y = 0;
            do
            {
                GetBezierIntPoint(t, start, p1, p2, end, out x, out y);
                if (x == targetX)
                {
                    break;
                }
                else if (x < targetX)
                {
                    t += step;
                }
                else if (x > targetX)
                {
                    t -= step;
                    step /= 2;
                }
            } while ((step > 0) && (step < 1));
            return y;
        }
        /// <summary>
        /// Evaluates the cubic Bezier in power form, a t^3 + b t^2 + c t + start, with coefficients
        /// derived from the four points, and truncates both coordinates toward zero.
        /// </summary>
        private static void GetBezierIntPoint(Double t, Point start, Point p1, Point p2, Point end, out Int32 x, out Int32 y)
        {
            Double xC = 3d * (p1.X - start.X);
            Double xB = 3d * (p2.X - p1.X) - xC;
            Double xA = end.X - start.X - xC - xB;

            Double yC = 3d * (p1.Y - start.Y);
            Double yB = 3d * (p2.Y - p1.Y) - yC;
            Double yA = end.Y - start.Y - yC - yB;

            Double ttt = t * t * t;
            Double tt = t * t;

            Double fX = xA * ttt + xB * tt + xC * t + start.X;
            Double fY = yA * ttt + yB * tt + yC * t + start.Y;
            x = (Int32)fX;
            y = (Int32)fY;
        }
        /// <summary>
        /// Resamples the table so that index centerIndex reads the entry at c = Length / 2 - 1,
        /// stretching one side and compressing the other. Example: with 1024 entries and
        /// centerIndex 400, c = 511 and the left stride is 511 / 400 = 1.2775, so temp[400] =
        /// data[511]. After that the stride is 511 / 623 ≈ 0.82, which carries the read index to
        /// about 1022.
        /// </summary>
        private Int32[] CalibrateCenterPoint(Int32[] data, UInt16 centerIndex)
        {
            if (centerIndex >= data.Length)
                return data;
            if (centerIndex == 0)
                return data;

            Int32 c = (data.Length / 2) - 1;
            Int32 f = data.Length - 1;

            Int32[] temp = new Int32[data.Length];
            Double step = ((Double)c / centerIndex);
            Double i = 0;
            for (Int32 j = 0; j <= f; j++)
            {
                temp[j] = data[(Int32)Math.Floor(i)];
                // The stride changes only after temp[centerIndex] has been taken, so the read
                // index moves on from c with the right-side stride.
                if (j == centerIndex)
                {
                    step = ((Double)c / (f - centerIndex));
                }
                i += step;
            }
            // The accumulated floating-point steps can floor one index short, so the final entry
            // is copied directly.
            temp[f] = data[f];
            return temp;
        }


        private Int32[] GetResponseJCurve(Int32 xMin, Int32 xMax, Int32 yMin, Int32 yMax)
        {
            Int32 xRange = (xMin < xMax) ? xMax - xMin : xMin - xMax;
            Int32 yRange = (yMin < yMax) ? yMax - yMin : yMin - yMax;
            // Turns the span into an inclusive count: inputs 0..1023 give 1024 entries.
            xRange += 1;
            Int32[] data = new Int32[xRange];

            // The dead band is measured from the low end and, as in the S curve, the saturation
            // from the high end. The region below the lower bound and the one above the upper
            // bound are held flat, and the J curve spans the gap.
            Int32 deadBand = (Int32)(xRange * m_deadBand);
            Int32 saturation = xRange - (Int32)(xRange * m_saturationX);

            // Outputs are relative to 0, not yMin; they run from 0 up to yRange minus the Y
            // saturation.
            Int32 sX = 0;
            Int32 sY = yRange - (Int32)(yRange * m_saturationY);
            // Example: 1024 entries, yRange 1023, dead band 0.1 and both saturations 0.2 give
            // deadBand 102, saturation 820 and sY 819. Entries 0..101 are 0, entries 820..1023 are
            // 819, and 718 curve samples fill 102..819. If the dead band passes the saturation
            // point, the bounds and the held values swap, so the table descends.
            Int32 min = (deadBand < saturation) ? deadBand : saturation;
            Int32 max = (deadBand < saturation) ? saturation : deadBand;
            Int32 valMin = (deadBand < saturation) ? sX : sY;
            Int32 valMax = (deadBand < saturation) ? sY : sX;

            for (Int32 i = 0; i < min; )
            {
                data[i++] = valMin;
            }
            for (Int32 i = xRange; i > max; )
            {
                data[--i] = valMax;
            }

            // When the bounds meet or cross, nothing is sampled, because the Bezier sampler needs
            // a positive width.
            Int32 curveRange = max - min;
            if (curveRange > 0)
            {
                Int32[] cData = GetResponseCurveData(new Point(0, valMin), new Point(curveRange, valMax), m_curvature, CurveType.JCurve);
                for (Int32 i = 0, d = min; d < max; i++, d++)
                {
                    data[d] = cData[i];
                }
            }

            return data;
        }
        private Int32[] GetResponseSCurve(Int32 xMin, Int32 xMax, Int32 yMin, Int32 yMax)
        {
            Int32 xRange = (xMin < xMax) ? xMax - xMin : xMin - xMax;
            Int32 yRange = (yMin < yMax) ? yMax - yMin : yMin - yMax;
            // yC, half the output range, is the value held across the central dead band.
            Int32 yC = yRange / 2;
            xRange += 1;
            Int32[] data = new Int32[xRange];

            Int32 xSat = (Int32)(xRange * m_saturationX);
            Int32 xSat2 = xRange - xSat;
            Int32 ySat = (Int32)(yRange * m_saturationY);
            Int32 ySat2 = yRange - ySat;

            // The dead band is centred: it is deadBand * xRange wide and starts halfway into what
            // remains. Example: with 1024 entries and dead band 0.1, xDB = (1024 - 102) / 2 = 461
            // and xDB2 = 563, so entries 461..562 hold yC = 511.
            Int32 xDB = (xRange - (Int32)(xRange * m_deadBand)) / 2;
            Int32 xDB2 = xRange - xDB;

            Int32 min = (xSat < xSat2) ? xSat : xSat2;
            Int32 max = (xSat < xSat2) ? xSat2 : xSat;
            Int32 valMin = (xSat < xSat2) ? ySat : ySat2;
            Int32 valMax = (xSat < xSat2) ? ySat2 : ySat;

            // The dead band is written before the saturated ends, so where they overlap the
            // saturation values win.
            for (Int32 i = xDB; i < xDB2;)
            {
                data[i++] = yC;
            }
            for (Int32 i = 0; i < min;)
            {
                data[i++] = valMin;
            }
            for (Int32 i = xRange; i > max;)
            {
                data[--i] = valMax;
            }

            // One curve covers both sloped parts, and its width is the span between the saturation
            // points minus the dead band. Example: saturation 0.1 on both axes gives min 102, max
            // 922 and held values 102 and 921, so with the dead band above the width is 718. The
            // first 359 samples fill 102..460 and the rest fill 563..921, and the two halves meet
            // the plateau near yC.
            Int32 curveRange = max - min - (xDB2 - xDB);
            if (curveRange > 0)
            {
                Int32[] cData = GetResponseCurveData(new Point(0, valMin), new Point(curveRange, valMax), m_curvature, CurveType.SCurve);
                Int32 k = 0;
                for (Int32 i = min; i < xDB; i++, k++)
                {
                    data[i] = cData[k];
                }
                for (Int32 i = xDB2; i < max; i++, k++)
                {
                    data[i] = cData[k];
                }
            }

            return data;
        }
        #endregion
    }
}
