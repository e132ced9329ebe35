/*
 * Plots values against time as a line that scrolls left over a fixed grid. AddPoint works on the
 * dispatcher: it maps seconds elapsed on the shared Stopwatch to x, and the value to y between Min
 * and Max, using the size recorded at the last redraw. ResetChart runs on every size change and at
 * the end of each scroll animation. It redraws the grid, rescales stored points to the new size,
 * drops points well past the left edge, and animates the line's TranslateTransform so the newest
 * point stays at the right edge.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Diagnostics;

namespace Zalvazo.WPF_ControlLib
{
    /// <summary>
    /// ScrollingGraph.xaml 的交互逻辑
    /// </summary>
    public partial class ScrollingGraph : UserControl
    {
        /// <summary>
        /// Started in the constructor. The time of every point and of every scroll animation is
        /// measured in seconds on this watch.
        /// </summary>
        Stopwatch time = new Stopwatch();
        public ScrollingGraph()
        {
            // These are plain auto-properties, so they can be set before InitializeComponent.
            // Later changes show only at the next ResetChart.
            GridThickness = 1;
            Min = 0;
            Max = 1;
            GridValueInterval = 0.1;
            Period = 10;
            GridTimeInterval = 1;
            InitializeComponent();

            time.Start();
            // w_line exists only after InitializeComponent, so Line and LineThickness cannot be
            // used before it.
            w_line.Stroke = Brushes.Black;
            w_line.StrokeThickness = 1;
            var trans = new TranslateTransform();
            trans.X = 0;
            w_line.RenderTransform = trans;
        }

        [Category("Appearance")]
        public double LineThickness
        {
            set
            {
                w_line.StrokeThickness = value;
            }
            get
            {
                return w_line.StrokeThickness;
            }
        }

        public Brush Line
        {
            set
            {
                w_line.Stroke = value;
            }
            get
            {
                return w_line.Stroke;
            }
        }

        /// <summary>
        /// Drawing size at the last ResetChart. AddPoint scales with it, and ResetChart uses it to
        /// turn old points back into time and value. The starting 300 by 200 serves points added
        /// before the first redraw.
        /// </summary>
        double lastWidth = 300;
        double lastHeight = 200;

        [Category("Appearance")]
        public double GridThickness
        {
            get;
            set;
        }

        /// <summary>
        /// Null by default, and then ResetChart draws no grid lines.
        /// </summary>
        public Brush Grid
        {
            get;
            set;
        }

        public double Min
        {
            get;
            set;
        }

        public double Max
        {
            get;
            set;
        }

        public double GridValueInterval
        {
            get;
            set;
        }

        public double Period
        {
            get;
            set;
        }

        public double GridTimeInterval
        {
            get;
            set;
        }

        public void AddPoint(double value)
        {
            // Lets AddPoint be called from any thread, and the time is read when the queued action
            // runs. Example: width 300, height 200, Period 10, Min 0, Max 1 and value 0.25 at 5 s
            // give x = 150.5 and y = 150.5.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                var width = lastWidth;
                var height = lastHeight;
                var timespan = time.ElapsedMilliseconds / 1000.0;
                var x = width * timespan / Period + 0.5;
                var y = height - height * (value - Min) / (Max - Min) + 0.5;
                w_line.Points.Add(new Point { X = x, Y = y });
            }));
        }

        public void Clear()
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                w_line.Points.Clear();
            }));
        }
        void ResetChart()
        {
            // While the graph is not visible, nothing is redrawn and no animation starts.
            if (w_graph.IsVisible)
            {
                var height = w_graph.ActualHeight - 1;
                var width = w_graph.ActualWidth - 1;
                var now = time.ElapsedMilliseconds / 1000.0;
                // Clearing also removes w_line, so it is added back last, above the grid lines.
                w_graph.Children.Clear();
                if (Grid != null)
                {
                    // The vertical lines are not under the animated transform, so they do not
                    // scroll.
                    for (double timeInterval = 0; timeInterval <= Period; timeInterval += GridTimeInterval)
                    {
                        var x = width * timeInterval / Period + 0.5;
                        var gridLine = new Line { X1 = x, Y1 = 0, X2 = x, Y2 = height };
                        gridLine.Stroke = Grid;
                        gridLine.StrokeThickness = GridThickness;
                        gridLine.SnapsToDevicePixels = true;
                        w_graph.Children.Add(gridLine);
                    }
                    for (double value = Min; value <= Max; value += GridValueInterval)
                    {
                        var y = height - height * (value - Min) / (Max - Min) + 0.5;
                        var gridLine = new Line { Y1 = y, X1 = 0, Y2 = y, X2 = width };
                        gridLine.Stroke = Grid;
                        gridLine.StrokeThickness = GridThickness;
                        gridLine.SnapsToDevicePixels = true;
                        w_graph.Children.Add(gridLine);
                    }
                }

                // Each point is turned back into time and value with the old size, then placed
                // with the new size. Points more than 1.1 periods old are dropped: with Period 10
                // at 25 s, only points from 14 s on remain.
                w_line.Points = new PointCollection(
                    from p in w_line.Points
                    let timespan = (p.X - 0.5) * Period / lastWidth
                    let value = Min + (Max - Min) * (lastHeight - (p.Y - 0.5)) / lastHeight
                    let x = width * timespan / Period + 0.5
                    let y = height - height * (value - Min) / (Max - Min) + 0.5
                    where x >= width * (now / Period - 1.1)
                    select new Point() { X = x, Y = y });
                lastWidth = width;
                lastHeight = height;
                var animate = new DoubleAnimation();
                animate.Duration = new Duration(TimeSpan.FromSeconds(Period));
                // At time t the offset is width - width*t/Period, so a point added at t sits at
                // width + 0.5, the right edge. With width 300, Period 10 and now 5 s, it runs from
                // 150 to -150 over 10 s.
                animate.From = width - width * now / Period;
                animate.To = width - width * (now + Period) / Period;
                // Restarts the cycle when one Period has scrolled by, so scrolling goes on without
                // any resize.
                animate.Completed += (sender2, e2) =>
                {
                    ResetChart();
                };
                var trans = this.w_line.RenderTransform as TranslateTransform;
                trans.BeginAnimation(TranslateTransform.XProperty, animate);
                w_graph.Children.Add(w_line);
            }
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Every resize re-runs ResetChart, which also starts the first scroll animation.
            ResetChart();
        }
    }
}
