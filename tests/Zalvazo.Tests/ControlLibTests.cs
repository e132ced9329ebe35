using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace Zalvazo.Tests
{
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
