// A stand-in for the branded shell's control library (assembly Mainstream), which is not part of this project.
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Zalvazo.Devices.Sensors;

namespace Zalvazo.Branding.Mainstream
{
    /// <summary>
    /// An editor for the DPI modes: one row per mode with its X and Y DPI and whether they are linked.
    /// It edits copies, so the values handed in stay untouched until read back from <see cref="DpiValues"/>.
    /// </summary>
    public partial class DpiControl : UserControl
    {
        #region Fields

        private readonly List<DpiValue> m_values = new List<DpiValue>();
        private readonly List<TextBlock> m_modeLabels = new List<TextBlock>();
        private uint m_dpiModes;

        #endregion

        public DpiControl()
        {
            InitializeComponent();
            ApplyLocalizationStrings();
        }

        #region Properties

        /// <summary>
        /// Gets or sets the number of modes shown; the values are cut or padded with empty ones to it.
        /// 0 shows as many as <see cref="SetValues"/> gave.
        /// </summary>
        public uint DpiModes
        {
            get { return m_dpiModes; }
            set
            {
                m_dpiModes = value;
                FitToModes();
                BuildRows();
            }
        }

        /// <summary>
        /// Gets copies of the edited values, one per mode.
        /// </summary>
        public IEnumerable<DpiValue> DpiValues
        {
            get { return m_values.Select(value => value.Clone()).ToList(); }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Shows copies of <paramref name="values"/> for editing.
        /// </summary>
        public void SetValues(DpiValue[] values)
        {
            m_values.Clear();
            m_values.AddRange(values.Select(value => value.Clone()));
            FitToModes();
            BuildRows();
        }

        public void ApplyLocalizationStrings()
        {
            w_xHeader.Text = Strings.Get("XAxis");
            w_yHeader.Text = Strings.Get("YAxis");
            w_linkedHeader.Text = Strings.Get("Linked");
            for (int i = 0; i < m_modeLabels.Count; i++)
            {
                m_modeLabels[i].Text = string.Format(Strings.Get("Mode"), i + 1);
            }
        }

        private void FitToModes()
        {
            if (m_dpiModes == 0)
            {
                return;
            }
            if (m_values.Count > m_dpiModes)
            {
                m_values.RemoveRange((int)m_dpiModes, m_values.Count - (int)m_dpiModes);
            }
            while (m_values.Count < m_dpiModes)
            {
                m_values.Add(new DpiValue());
            }
        }

        /// <summary>
        /// Replaces the rows under the header with one row per value.
        /// </summary>
        private void BuildRows()
        {
            w_grid.Children.RemoveRange(3, w_grid.Children.Count - 3);
            w_grid.RowDefinitions.RemoveRange(1, w_grid.RowDefinitions.Count - 1);
            m_modeLabels.Clear();

            for (int i = 0; i < m_values.Count; i++)
            {
                w_grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                TextBlock label = new TextBlock { Margin = new Thickness(4, 2, 4, 2) };
                m_modeLabels.Add(label);
                AddCell(label, i + 1, 0);
                AddCell(CreateBox(m_values[i], "XAxis"), i + 1, 1);
                AddCell(CreateBox(m_values[i], "YAxis"), i + 1, 2);
                CheckBox linked = new CheckBox { Margin = new Thickness(4, 2, 4, 2), VerticalAlignment = VerticalAlignment.Center };
                linked.SetBinding(CheckBox.IsCheckedProperty, new Binding("Linked") { Source = m_values[i] });
                AddCell(linked, i + 1, 3);
            }
            ApplyLocalizationStrings();
        }

        private static TextBox CreateBox(DpiValue value, string axis)
        {
            TextBox box = new TextBox { Margin = new Thickness(4, 2, 4, 2) };
            box.SetBinding(TextBox.TextProperty, new Binding(axis) { Source = value });
            return box;
        }

        private void AddCell(UIElement element, int row, int column)
        {
            Grid.SetRow(element, row);
            Grid.SetColumn(element, column);
            w_grid.Children.Add(element);
        }

        #endregion
    }
}
