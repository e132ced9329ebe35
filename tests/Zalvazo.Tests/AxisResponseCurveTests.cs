/*
 * Checks the tables AxisResponseCurve builds. GetResponseCurve gives one Int32 output per input of
 * its first range, so 0..1023 gives 1024 entries, shaped by DeadBand, SaturationX/Y, Curve and an
 * optional centre index. GetResponseCurveData packs the default table for a bit count into bytes.
 */
using System;
using System.Linq;
using Xunit;
using Zalvazo.WPF_ControlLib;

namespace Zalvazo.Tests
{
    /// <summary>
    /// The response table rules of 002's AxisResponseCurve (no WPF type is loaded: Point is in WindowsBase).
    /// </summary>
    public class AxisResponseCurveTests
    {
        [Fact]
        public void DefaultSCurveIsNearlyLinearAndEndsOnTheRange()
        {
            Int32[] data = new AxisResponseCurve().GetResponseCurve(0, 1023, 0, 1023);

            Assert.Equal(1024, data.Length);
            Assert.Equal(0, data[0]);
            Assert.Equal(1023, data[1023]);
            for (Int32 i = 0; i < data.Length; i++)
                Assert.InRange(data[i] - i, -1, 1);
        }

        [Fact]
        public void DeadBandHoldsTheCentreAtTheMidpoint()
        {
            AxisResponseCurve curve = new AxisResponseCurve { DeadBand = 0.25 };
            Int32[] data = curve.GetResponseCurve(0, 1023, 0, 1023);

            // A dead band of 0.25 of 1024 inputs is 256 entries centred on 512, so inputs 384 to
            // 639 all give the midpoint 511.
            Assert.All(data.Skip(384).Take(256), v => Assert.Equal(511, v));
            Assert.NotEqual(511, data[383]);

            // The table measures its output from 0 whatever the minimum, the dead band too.
            data = curve.GetResponseCurve(0, 255, 100, 355);
            Assert.Equal(0, data[0]);
            Assert.Equal(255, data[255]);
            Assert.Equal(127, data[128]);
        }

        [Fact]
        public void SaturationHoldsBothEnds()
        {
            AxisResponseCurve curve = new AxisResponseCurve { SaturationX = 0.1, SaturationY = 0.1 };
            Int32[] data = curve.GetResponseCurve(0, 1023, 0, 1023);

            // Saturation 0.1 covers about 102 of the 1024 inputs at each end: the low end holds at
            // 102, and inputs 922 to 1023 hold at 1023 − 102 = 921.
            Assert.All(data.Take(102), v => Assert.Equal(102, v));
            Assert.All(data.Skip(922), v => Assert.Equal(921, v));
        }

        [Fact]
        public void DataIsBigEndianWithTheBytesTheBitCountNeeds()
        {
            AxisResponseCurve curve = new AxisResponseCurve();

            byte[] ten = curve.GetResponseCurveData(10);
            // Ten bits need two bytes per entry, so 1024 entries make 2048 bytes and the last
            // entry, 1023, is 0x03 0xFF; eight bits fit one byte, 256 entries in 256 bytes.
            Assert.Equal(2048, ten.Length);
            Assert.Equal(new byte[] { 0x03, 0xFF }, ten.Skip(2046).ToArray());
            Assert.Equal(256, curve.GetResponseCurveData(8).Length);
        }

        [Fact]
        public void CentreIndexMovesTheMidpointAndKeepsTheEnds()
        {
            AxisResponseCurve curve = new AxisResponseCurve();
            Int32[] plain = curve.GetResponseCurve(0, 1023, 0, 1023);
            Int32[] moved = curve.GetResponseCurve(0, 1023, 0, 1023, 300);

            // The midpoint output moves to input 300 while both end values stay; a centre index of
            // 1024, outside the input range, leaves the plain table.
            Assert.Equal(510, moved[300]);
            Assert.Equal(plain[0], moved[0]);
            Assert.Equal(plain[1023], moved[1023]);
            Assert.Equal(plain, curve.GetResponseCurve(0, 1023, 0, 1023, 1024));
        }

        [Fact]
        public void JCurveSpansFromTheDeadBandToSaturation()
        {
            // With no dead band and no saturation the table rises over the whole range.
            AxisResponseCurve curve = new AxisResponseCurve { Curve = AxisResponseCurve.CurveType.JCurve };
            Int32[] data = curve.GetResponseCurve(0, 1023, 0, 1023);
            for (Int32 i = 0; i < data.Length; i++)
                Assert.InRange(data[i] - i, -1, 1);

            // The dead band holds the low end at 0; saturation, as in the S curve, holds the top.
            curve.DeadBand = 0.1;
            curve.SaturationX = 0.1;
            curve.SaturationY = 0.1;
            data = curve.GetResponseCurve(0, 1023, 0, 1023);
            Assert.All(data.Take(102), v => Assert.Equal(0, v));
            Assert.All(data.Skip(921), v => Assert.Equal(921, v));
            // Between the held ends the J curve still lies strictly inside 0 and 921.
            Assert.InRange(data[512], 1, 920);
        }
    }
}
