/*
 * Pins down the byte and XML encodings of the sensor settings by building values, serializing them
 * and comparing the result with fixed expected bytes or reading it back. Most packet tests leave
 * index 0 alone and write at offset 1, which also checks that Serialize starts at the offset it is
 * given. The XML tests gather one child per setting under a shared root, and each setting finds
 * its node again by its XmlTag. A failed read must return false and leave the existing value
 * untouched.
 */
using System.Linq;
using System.Xml;
using Xunit;
using Zalvazo.Devices.Sensors;
using Zalvazo.Devices.Settings;

namespace Zalvazo.Tests
{
    /// <summary>
    /// 005's sensor settings: packet layouts as the 006 panels build them, the XML trio, and
    /// LedBrightness.
    /// </summary>
    public class SensorSettingsTests
    {
        [Fact]
        public void DpiPacketPacksEachModeInSensorStepUnits()
        {
            // 006 Dpi panel: [18, DpiValues.Size bytes].
            DpiValues dpi = new Zalvazo.Devices.Sensors.ADNS9800.Sensor().DpiValues;
            // Each mode takes five bytes: X and Y as big-endian two-byte counts, then a linked
            // flag. The expected bytes imply a step of 50, so 1600 becomes 32 (0, 32), and 800 and
            // 400 become 16 and 8.
            dpi.Add(new DpiValue(1600, 1600, true));
            dpi.Add(new DpiValue(800, 400, false));
            // Size is 10 for the two modes, and one extra byte in front holds the command 18.
            byte[] packet = new byte[dpi.Size + 1];
            packet[0] = 18;
            dpi.Serialize(ref packet, 1);

            Assert.Equal(new byte[] { 18, 0, 32, 0, 32, 1, 0, 16, 0, 8, 0 }, packet);
        }

        [Fact]
        public void DpiValuesLetEachValueWriteItsOwnEncoding()
        {
            // A PAW3204 mode is a code, not a step count.
            DpiValues dpi = new DpiValues(Zalvazo.Devices.Sensors.PAW3204.Sensor.DPI_STEP);
            // DpiValues.Serialize leaves the encoding to each value, so this PAW3204 value writes
            // 0, 3 per axis rather than a step count, still in five bytes per mode.
            dpi.Add(new Zalvazo.Devices.Sensors.PAW3204.DpiValue(1200, 1200, true));
            byte[] data = new byte[dpi.Size];
            dpi.Serialize(ref data, 0);

            Assert.Equal(new byte[] { 0, 3, 0, 3, 1 }, data);
        }

        [Fact]
        public void PollRateIsWrittenAsTwoBigEndianBytes()
        {
            byte[] packet = new byte[3];
            // 1000 is 0x03E8, written high byte first from offset 1, so byte 0 must stay zero.
            new PollRate { Value = PollRate.Hz.Hz1000 }.Serialize(ref packet, 1);

            Assert.Equal(new byte[] { 0, 0x03, 0xE8 }, packet);
        }

        [Fact]
        public void Pln2037LiftHeightIsMicrometresBigEndian()
        {
            byte[] packet = new byte[3];
            // 0.35 is written as 350 (0x015E), and reading it back must give 0.35 to nine
            // decimals.
            new Zalvazo.Devices.Sensors.PLN2037.LiftHeight { Value = 0.35 }.Serialize(ref packet, 1);

            Assert.Equal(new byte[] { 0, 0x01, 0x5E }, packet);
            Assert.Equal(0.35, Zalvazo.Devices.Sensors.PLN2037.LiftHeight.Deserialize(packet, 1), 9);
        }

        [Fact]
        public void Pln2037LiftHeightSnapsToStepAndClamps()
        {
            // A value below the range clamps up to 0.2 and one above clamps down to 1.0. In
            // between, the value rounds to the nearest thousandth, so 0.45678 gives 0.457 rather
            // than a truncated 0.456.
            Assert.Equal(0.2, Zalvazo.Devices.Sensors.PLN2037.LiftHeight.GetValidLiftHeightValue(0));
            Assert.Equal(1.0, Zalvazo.Devices.Sensors.PLN2037.LiftHeight.GetValidLiftHeightValue(1.7));
            Assert.Equal(0.457, Zalvazo.Devices.Sensors.PLN2037.LiftHeight.GetValidLiftHeightValue(0.45678));
        }

        [Fact]
        public void OtherLiftHeightConversions()
        {
            // Every conversion below reuses this one-byte buffer, and each one overwrites data[0].
            byte[] data = new byte[1];
            Zalvazo.Devices.Sensors.ADNS9800.LiftHeight.Serialize(ref data, 0, 3.0);
            Assert.Equal(10, data[0]);

            // PMW3310: 0..1 maps onto 100..0; 0.9 lies just below a whole step in binary.
            Zalvazo.Devices.Sensors.PMW3310.LiftDetection.Serialize(ref data, 0, 0.9);
            // Because the product lands just under 10 in doubles, expecting 10 rather than 9
            // requires the conversion to round rather than truncate.
            Assert.Equal(10, data[0]);
            Zalvazo.Devices.Sensors.PMW3310.LiftDetection.Serialize(ref data, 0, 0.75);
            Assert.Equal(25, data[0]);
            // 0.75 maps to 25 and reads back as exactly 0.75.
            Assert.Equal(0.75, Zalvazo.Devices.Sensors.PMW3310.LiftDetection.Deserialize(data, 0));

            // PMW3360 shares PMW3330's one-byte distance; 0xFF reads back as Unset.
            Assert.Equal(Zalvazo.Devices.Sensors.PMW3330.LiftHeight.Distance.Unset,
                         Zalvazo.Devices.Sensors.PMW3360.LiftHeight.Deserialize(new byte[] { 0xFF }, 0));
        }

        /// <summary>
        /// -90 in two's complement is 256 - 90 = 166 = 0xA6. 91 is outside the accepted angles, so
        /// it is written as 0 and reads back as 0 instead of wrapping.
        /// </summary>
        [Theory]
        [InlineData(-90.0, 0xA6, -90)]
        [InlineData(91.0, 0, 0)]
        public void Pln2037RotaxIsOneTwosComplementByte(double angle, byte raw, int back)
        {
            // Only index 1 is checked; the rest of the nine-byte packet is spare.
            byte[] packet = new byte[9];
            new Zalvazo.Devices.Sensors.PLN2037.Rotax { Angle = angle }.Serialize(ref packet, 1);

            Assert.Equal(raw, packet[1]);
            Assert.Equal(back, Zalvazo.Devices.Sensors.PLN2037.Rotax.Deserialize(packet, 1));
        }

        [Fact]
        public void Pmw3310RotaxKeepsThePmwRange()
        {
            byte[] packet = new byte[2];
            var rotax = new Zalvazo.Devices.Sensors.PMW3310.Rotax { Angle = -30 };
            rotax.Serialize(ref packet, 1);
            // -30 encodes as 256 - 30 = 226 = 0xE2.
            Assert.Equal(0xE2, packet[1]);
            Assert.Equal(-30, Zalvazo.Devices.Sensors.PMW3310.Rotax.Deserialize(packet, 1));

            // The PLN2037 Rotax accepts -90, but -45 is outside this sensor's range, so the same
            // instance now writes 0 over the earlier 0xE2.
            rotax.Angle = -45;
            rotax.Serialize(ref packet, 1);
            Assert.Equal(0, packet[1]);
        }

        [Fact]
        public void XmlTrioRoundTripsEverySetting()
        {
            XmlDocument doc = new XmlDocument();
            XmlNode root = doc.AppendChild(doc.CreateElement("Profile"));
            // A non-default step of 50 lets the read-back prove the step travels in the XML, since
            // dpiBack starts from the parameterless constructor.
            DpiValues dpi = new DpiValues(50) { new DpiValue(1600, 1600, true), new DpiValue(800, 400, false) };
            new PollRate { Value = PollRate.Hz.Hz250 }.Serialize(doc, root);
            new PowerConsumption { Value = PowerConsumption.PowerLevel._2W }.Serialize(doc, root);
            // The PLN2037 damping uses the base DampingLevel enum, so its value compares against
            // SensorDamping.DampingLevel.
            new Zalvazo.Devices.Sensors.PLN2037.SensorDamping { Value = SensorDamping.DampingLevel.Level3 }.Serialize(doc, root);
            new AngleSnap { Value = true }.Serialize(doc, root);
            dpi.Serialize(doc, root);

            var pollRate = new PollRate();
            var power = new PowerConsumption();
            var damping = new Zalvazo.Devices.Sensors.PLN2037.SensorDamping();
            var angleSnap = new AngleSnap();
            var dpiBack = new DpiValues();
            // The XmlNode indexer returns the first child element with that name, so each setting
            // finds the node it wrote under its own XmlTag.
            Assert.True(pollRate.Deserialize(root[pollRate.XmlTag()]));
            Assert.True(power.Deserialize(root[power.XmlTag()]));
            Assert.True(damping.Deserialize(root[damping.XmlTag()]));
            Assert.True(angleSnap.Deserialize(root[angleSnap.XmlTag()]));
            Assert.True(dpiBack.Deserialize(root[dpiBack.XmlTag()]));

            Assert.Equal(PollRate.Hz.Hz250, pollRate.Value);
            Assert.Equal(PowerConsumption.PowerLevel._2W, power.Value);
            Assert.Equal(SensorDamping.DampingLevel.Level3, damping.Value);
            Assert.True(angleSnap.Value);
            // The lists compare entry by entry using DpiValue equality, so the order and the
            // linked flags must survive the round trip.
            Assert.Equal(dpi.ToList(), dpiBack.ToList());
            Assert.Equal(50, dpiBack.DpiStep);
        }

        [Fact]
        public void XmlDeserializeFailsOnAMissingOrBadNodeAndKeepsTheValue()
        {
            XmlDocument doc = new XmlDocument();
            // Hz7 is not a Hz member, there is no AngleSnap node, and the second DpiValue has a
            // non-numeric X and no Y or Linked.
            doc.LoadXml("<Profile><PollRate>Hz7</PollRate><DpiValues Step=\"50\"><DpiValue X=\"800\" Y=\"800\" Linked=\"True\"/><DpiValue X=\"x\"/></DpiValues></Profile>");
            var pollRate = new PollRate { Value = PollRate.Hz.Hz500 };
            var dpi = new DpiValues(100) { new DpiValue(400, 400, true) };

            Assert.False(pollRate.Deserialize(doc.DocumentElement["PollRate"]));
            // The indexer yields null for the missing element, so Deserialize must accept null and
            // return false.
            Assert.False(new AngleSnap().Deserialize(doc.DocumentElement["AngleSnap"]));
            // The first entry is valid, yet the read fails as a whole: neither the 800 entry nor
            // Step 50 may replace the existing list or step.
            Assert.False(dpi.Deserialize(doc.DocumentElement["DpiValues"]));
            Assert.Equal(PollRate.Hz.Hz500, pollRate.Value);
            Assert.Equal(new[] { new DpiValue(400, 400, true) }, dpi.ToList());
            Assert.Equal(100, dpi.DpiStep);
        }

        [Fact]
        public void LedBrightnessReadsCountBytesFromStart()
        {
            byte[] data = { 9, 9, 10, 20, 30, 9, 9 };
            // Reads three bytes starting at index 2, so the surrounding 9s are left out.
            LedBrightness leds = LedBrightness.Deserialize(data, 2, 3);

            Assert.Equal(new byte[] { 10, 20, 30 }, leds.ToArray());
            // Size equals the three bytes read, so this buffer exactly fits what Serialize writes.
            byte[] back = new byte[leds.Size];
            leds.Serialize(ref back, 0);
            Assert.Equal(new byte[] { 10, 20, 30 }, back);
        }
    }
}
