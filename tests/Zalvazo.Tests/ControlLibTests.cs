/*
 * Finds the Zalvazo.WPF_ControlLib folder by walking up from the test's base directory, then maps
 * each top-level Style in Generic.xaml to the x:Name values inside it. It also scans every .cs
 * file under src for controls that override DefaultStyleKey, collecting the part names their code
 * uses. The test fails when the two sets of control names differ or a control uses a part its
 * style lacks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Xunit;

namespace Zalvazo.Tests
{
    /// <summary>
    /// Themes/Generic.xaml gives every control that overrides DefaultStyleKey a style, holding the
    /// parts its code names: its TemplatePart attributes and the names it looks up (a missing
    /// required part throws in OnApplyTemplate). Both are read from the sources, so no WPF type loads.
    /// </summary>
    public class ControlLibThemeTests
    {
        [Fact]
        public void EveryStyledControlHasAStyleWithItsParts()
        {
            DirectoryInfo dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!Directory.Exists(Path.Combine(dir.FullName, "Zalvazo.WPF_ControlLib")))
                dir = dir.Parent;
            string lib = Path.Combine(dir.FullName, "Zalvazo.WPF_ControlLib");
            XDocument theme = XDocument.Load(Path.Combine(lib, "Themes", "Generic.xaml"));
            XNamespace x = "http://schemas.microsoft.com/winfx/2006/xaml";
            // The key is the TargetType after its prefix colon; a second style for the same type
            // makes ToDictionary throw.
            Dictionary<string, string[]> styles = theme.Root.Elements()
                .Where(e => e.Name.LocalName == "Style")
                .ToDictionary(e => ((string)e.Attribute("TargetType")).Split(':')[1],
                              e => e.Descendants().Select(d => (string)d.Attribute(x + "Name")).Where(n => n != null).ToArray());

            Dictionary<string, string[]> parts = new Dictionary<string, string[]>();
            foreach (string file in Directory.GetFiles(Path.Combine(lib, "src"), "*.cs", SearchOption.AllDirectories))
            {
                string code = System.IO.File.ReadAllText(file);
                Match styled = Regex.Match(code, @"DefaultStyleKeyProperty\.OverrideMetadata\(\s*typeof\((\w+)\)");
                if (!styled.Success)
                    continue;
                // Maps each const string name in the file to its literal, so a part named through
                // a constant resolves to its text.
                Dictionary<string, string> consts = Regex.Matches(code, @"const string (\w+) = ""(\w*)""").Cast<Match>()
                    .ToDictionary(m => m.Groups[1].Value, m => m.Groups[2].Value);
                // Captures the argument of TemplatePart(Name = , GetTemplateChild( or FindName(,
                // dropping one leading qualifier such as a class name; a quoted literal keeps its
                // text, and an identifier is looked up in the constants.
                parts[styled.Groups[1].Value] = Regex.Matches(code, @"(?:TemplatePart\(Name = |GetTemplateChild\(|FindName\()(?:\w+\.)?(""\w+""|\w+)")
                    .Cast<Match>().Select(m => m.Groups[1].Value)
                    .Select(name => name.StartsWith("\"") ? name.Trim('"') : consts[name]).ToArray();
            }

            Assert.Equal(parts.Keys.OrderBy(k => k), styles.Keys.OrderBy(k => k));
            foreach (KeyValuePair<string, string[]> control in parts)
                Assert.Empty(control.Value.Except(styles[control.Key]).Select(part => control.Key + "." + part));
        }
    }
}
