using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;
using Zalvazo.Helpers;
using Zalvazo.WPF_ControlLib;
using Zalvazo.WPF_ControlLib.Colour;
using Zalvazo.WPF_ControlLib.MVVM;

namespace Zalvazo.Tests
{
    /// <summary>
    /// Hsv keeps hue in [0, 360) and saturation and value in 0..1.
    /// </summary>
    public class ControlLibHsvTests
    {
        [Fact]
        public void HueWrapsIntoOneTurn()
        {
            Hsv hsv = new Hsv();
            hsv.Hue = 400; Assert.Equal(40, hsv.Hue, 9);
            hsv.Hue = 800; Assert.Equal(80, hsv.Hue, 9);
            hsv.Hue = -30; Assert.Equal(330, hsv.Hue, 9);
            hsv.Hue = 360; Assert.Equal(0, hsv.Hue, 9);
        }

        [Fact]
        public void SaturationAndValueOutsideTheUnitRangeThrowAndTinyChangesAreIgnored()
        {
            Hsv hsv = new Hsv { Saturation = 0.5, Value = 0.5 };
            Assert.Throws<ArgumentOutOfRangeException>(() => hsv.Saturation = 1.5);
            Assert.Throws<ArgumentOutOfRangeException>(() => hsv.Value = -0.1);
            hsv.Value = 0.5 + 1e-8;
            Assert.Equal(0.5, hsv.Value);
        }
    }

    /// <summary>
    /// BindableBase.Set stores and notifies only on a change.
    /// </summary>
    public class ControlLibBindableBaseTests
    {
        private class Model : BindableBase
        {
            private int m_value;
            public int Value { get { return m_value; } set { Set("Value", ref m_value, value); } }
        }

        [Fact]
        public void SetRaisesOnceOnAChangeAndNotForAnEqualValue()
        {
            Model model = new Model();
            List<string> raised = new List<string>();
            model.PropertyChanged += (s, e) => raised.Add(e.PropertyName);

            model.Value = 5;
            model.Value = 5;

            Assert.Equal(5, model.Value);
            Assert.Equal(new[] { "Value" }, raised);
        }
    }

    /// <summary>
    /// Threading runs a callback at once on the owning thread, with loose or packed arguments.
    /// </summary>
    public class ControlLibThreadingTests
    {
        [Fact]
        public void SameThreadCallsRunSynchronouslyWithTheirArguments()
        {
            Threading threading = new Threading();
            object[] received = null;
            bool ranNoArgs = false;

            threading.MakeThreadSafe(args => received = args, "item", 2);
            Assert.Equal(new object[] { "item", 2 }, received);

            object[] packed = { "one" };
            threading.MakeThreadSafe(args => received = args, packed);
            Assert.Same(packed, received);

            threading.MakeThreadSafe(() => ranNoArgs = true);
            Assert.True(ranNoArgs);
        }
    }

    /// <summary>
    /// Themes/Generic.xaml gives every control that overrides DefaultStyleKey a style, holding the
    /// parts its code looks up (a missing required part throws in OnApplyTemplate).
    /// </summary>
    public class ControlLibThemeTests
    {
        private static readonly Dictionary<string, string[]> s_parts = new Dictionary<string, string[]>
        {
            { "AxisBar", new[] { "Bar", "DeadbandMarker" } }, { "AxisBox", new[] { "Pointer" } },
            { "DoubleSlider", new[] { "Left", "Middle", "Right" } },
            { "SettingsContentControl", new[] { "PART_Apply", "PART_Reset", "PART_ResetToFactoryDefaults" } },
            { "SocialNetworkingLinks", new[] { "ButtonFacebook", "ButtonYoutube", "ButtonTwitter" } },
            { "VariableHorizontalMovingImageControl", new[] { "PART_MovingImage", "PART_Container" } },
            { "RssFeedDisplay", new[] { "LabelTitle", "LabelPublishDate", "ButtonLink" } },
            { "LabelledSlider", new[] { "PART_Track" } }, { "DpiControl", new string[0] },
            { "ImageButton", new string[0] }, { "ImageCheckBox", new string[0] }, { "ImageColourButton", new string[0] },
            { "ImageColourRadioButton", new string[0] }, { "ImageRadioButton", new string[0] },
            { "ModeSelectionComponent", new string[0] }, { "ObjectRadioButton", new string[0] },
            { "PollRateControl", new string[0] }, { "RgbaSliders", new string[0] }, { "SvSelection", new string[0] },
        };

        [Fact]
        public void EveryStyledControlHasAStyleWithItsParts()
        {
            DirectoryInfo dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!Directory.Exists(Path.Combine(dir.FullName, "002_ZalvazoWPFControlLib")))
                dir = dir.Parent;
            XDocument theme = XDocument.Load(Path.Combine(dir.FullName, "002_ZalvazoWPFControlLib", "Themes", "Generic.xaml"));
            XNamespace x = "http://schemas.microsoft.com/winfx/2006/xaml";
            Dictionary<string, string[]> styles = theme.Root.Elements()
                .Where(e => e.Name.LocalName == "Style")
                .ToDictionary(e => ((string)e.Attribute("TargetType")).Split(':')[1],
                              e => e.Descendants().Select(d => (string)d.Attribute(x + "Name")).Where(n => n != null).ToArray());

            Assert.Equal(s_parts.Keys.OrderBy(k => k), styles.Keys.OrderBy(k => k));
            foreach (KeyValuePair<string, string[]> control in s_parts)
                Assert.Empty(control.Value.Except(styles[control.Key]));
        }
    }
}
