using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation; 

namespace Zalvazo.WPF_ControlLib
{
    /// <summary>
    /// Lays children out left to right and wraps to a new line when the width runs out. Each child
    /// is arranged at 0,0 and then moved into place by an animated TranslateTransform, so layout
    /// changes slide rather than jump.
    /// </summary>
    public class AnimatedWrapPanel : Panel
    {
        #region Fields & Props
        /// <summary>
        /// The length of the animations
        /// </summary>
        private TimeSpan s_animationLength = TimeSpan.FromMilliseconds(200);
        /// <summary>
        /// The child count last reported by ChildrenCountChanged
        /// </summary>
        private int m_childrenCount = 0;

        public static readonly RoutedEvent ChildrenCountChangedEvent = EventManager.RegisterRoutedEvent("ChildrenCountChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<int>), typeof(AnimatedWrapPanel));
        public event RoutedEventHandler ChildrenCountChanged
        {
            add { this.AddHandler(ChildrenCountChangedEvent, value); }
            remove { this.RemoveHandler(ChildrenCountChangedEvent, value); }
        }
        #endregion
        #region Methods
        /// <summary>
        /// Content calculations are done here
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            // Children are measured without limits, so each reports its natural size. A child
            // wider than the panel still gets its own line and overflows it.
            Size infiniteSize = new Size(double.PositiveInfinity, double.PositiveInfinity);

            double curX = 0;
            double curY = 0;
            double curLineHeight = 0;

            #region Measure children
            foreach (UIElement child in Children)
            {
                //Have the child measure how big it wants to be.
                child.Measure(infiniteSize);

                //Wrap to the next line
                if (curX + child.DesiredSize.Width > availableSize.Width) //need to wrap line 
                {
                    curY += curLineHeight;
                    curX = 0; //don't go any futher to the right than nothing
                    curLineHeight = 0; //just wrapped, set our line height nice and tiny for now.
                }
                //record being able to fit in the x coord
                curX += child.DesiredSize.Width;

                if (child.DesiredSize.Height > curLineHeight)
                    curLineHeight = child.DesiredSize.Height;   //we're as tall as the tallest object in our row.

            }
            #endregion
            //add the height of the last line
            curY += curLineHeight;

            Size measureSize = new Size();

            // An infinite available size means the content size is reported. Otherwise the panel
            // claims all the space it was offered. The width reported is that of the last line
            // only.
            measureSize.Width = double.IsPositiveInfinity(availableSize.Width) ? curX : availableSize.Width;
            measureSize.Height = double.IsPositiveInfinity(availableSize.Height) ? curY : availableSize.Height;

            // The event fires on a measure pass that finds the child count changed.
            SendChildrenCountChanged();

            #region Return this control's size
            //tell this control how big we want it to be.
            return measureSize;
            #endregion
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            if (Children == null || Children.Count == 0)
                return finalSize;

            // Arrange has to wrap by the same rule as Measure so the line breaks agree. Here it
            // uses finalSize instead of availableSize.
            TranslateTransform t = null;
            double curX = 0;
            double curY = 0;
            double curLineHeight = 0;

            foreach (UIElement child in Children)
            {
                #region Check if tranform created
                // Any other RenderTransform a child already has is replaced by a
                // TranslateTransform.
                t = child.RenderTransform as TranslateTransform;
                if (t == null)
                {
                    //if not already inserted a TranslateTransform, put one there.
                    child.RenderTransformOrigin = new Point(0, 0);
                    t = new TranslateTransform();
                    child.RenderTransform = t;
                }
                #endregion

                if ((curX + child.DesiredSize.Width) > finalSize.Width) //need to wrap line
                {
                    //calculate Y for this row
                    curY += curLineHeight;
                    curX = 0;
                    curLineHeight = 0;
                }

                //have the child arrange itself
                #region Arrange children

                child.Arrange(new Rect(0, 0, child.DesiredSize.Width, child.DesiredSize.Height));
                //animate placing the child in the proper spot
                        t.BeginAnimation(TranslateTransform.XProperty,
                                        new DoubleAnimation(curX, s_animationLength),
                                        HandoffBehavior.Compose);
                        t.BeginAnimation(TranslateTransform.YProperty,
                                        new DoubleAnimation(curY, s_animationLength),
                                        HandoffBehavior.Compose);

                #endregion
                curX += child.DesiredSize.Width;
                if (child.DesiredSize.Height > curLineHeight)
                    curLineHeight = child.DesiredSize.Height;
            }

            //for good citizenry, return the size we were allotted.
            return finalSize;
        }

        private void SendChildrenCountChanged()
        {
            if (Children.Count == m_childrenCount) return;
            m_childrenCount = Children.Count;
            this.RaiseEvent(new RoutedEventArgs(ChildrenCountChangedEvent));
        }

        #endregion
    }
}
