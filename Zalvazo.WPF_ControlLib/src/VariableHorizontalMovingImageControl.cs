/*
 * Slides a template image back and forth horizontally inside its container in a repeating
 * three-step margin animation, and dims it while the control is disabled. OnApplyTemplate looks up
 * the two template parts, builds one storyboard with three timed ThicknessAnimations, and hooks
 * IsEnabledChanged, Loaded and the storyboard's Completed event. IsAnimationRunning acts as the
 * switch. Turning it on calls RunAnimation, which sets the travel distance from the current widths
 * and starts the storyboard, and each Completed restarts it while the switch stays on. Turning it
 * off lets the running cycle finish.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Zalvazo.WPF_ControlLib
{
    /// <summary>
    /// Both parts are required: OnApplyTemplate throws a XamlParseException when either is missing
    /// or of the wrong type.
    /// </summary>
    [TemplatePart(Name = m_imageName, Type = typeof(Image))]
    [TemplatePart(Name = m_containerName, Type = typeof(Panel))]
    public class VariableHorizontalMovingImageControl : Control
    {
        private const string m_imageName = "PART_MovingImage";
        private const string m_containerName = "PART_Container";

        private Image m_movingImage;
        private Panel m_container;

        /// <summary>
        /// Backing flag for IsAnimationRunning; it changes only through that property, so a
        /// false-to-true change starts the loop.
        /// </summary>
        private bool s_runAnimation = false;

        /// <summary>
        /// Target margins for the steps. RunAnimation fills only Left of the first two, and Step3
        /// stays at 0, so each cycle ends back at a zero margin.
        /// </summary>
        private Thickness m_imageThickness_Step1 = new Thickness(0);
        private Thickness m_imageThickness_Step2 = new Thickness(0);
        private Thickness m_imageThickness_Step3 = new Thickness(0);

        private ThicknessAnimation m_animation_Step1;
        private ThicknessAnimation m_animation_Step2;
        private ThicknessAnimation m_animation_Step3;

        private Storyboard m_animationStoryboard;

        static VariableHorizontalMovingImageControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(VariableHorizontalMovingImageControl), new FrameworkPropertyMetadata(typeof(VariableHorizontalMovingImageControl)));
        }

        /// <summary>
        /// The share of the free width the image does not travel: 0 swings across the full free
        /// width, 100 not at all. It is read on every run.
        /// </summary>
        public static readonly DependencyProperty DistancePercentProperty = DependencyProperty.Register
        (
           "DistancePercent",
           typeof(int),
           typeof(VariableHorizontalMovingImageControl),
           new UIPropertyMetadata(0));

        /// <summary>
        /// Step length in milliseconds. It is read only when OnApplyTemplate builds the storyboard,
        /// so later changes take effect only after the template is re-applied.
        /// </summary>
        public static readonly DependencyProperty AnimationSpeedProperty = DependencyProperty.Register
        (
           "AnimationSpeed",
           typeof(int),
           typeof(VariableHorizontalMovingImageControl),
           new UIPropertyMetadata(0));

        public int AnimationSpeed
        {
            get
            {
                return (int)GetValue(AnimationSpeedProperty);
            }

            set
            {
                SetValue(AnimationSpeedProperty, value);
            }
        }

        public int DistancePercent
        {
            get
            {
                return (int)GetValue(DistancePercentProperty);
            }

            set
            {
                SetValue(DistancePercentProperty, value);
            }
        }

        /// <summary>
        /// Setting an unchanged value does nothing. So the loop starts only on a false-to-true
        /// change, and Loaded cannot start a second loop. Setting false does not stop the
        /// storyboard.
        /// </summary>
        bool IsAnimationRunning
        {
            get
            {
                return s_runAnimation;
            }
            set
            {
                if (s_runAnimation == value)
                    return;

                s_runAnimation = value;

                if (s_runAnimation)
                    RunAnimation();
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            m_movingImage = GetTemplateChild(m_imageName) as Image;
            if (m_movingImage == null)
            {
                throw new System.Windows.Markup.XamlParseException(string.Format("Cannot find {0}. Make sure is part of template and of type {1}.",
                                                                    m_imageName,
                                                                    typeof(Image)
                                                                   )
                                                                  );
            }

            m_container = GetTemplateChild(m_containerName) as Panel;
            if (m_container == null)
            {
                throw new System.Windows.Markup.XamlParseException(string.Format("Cannot find {0}. Make sure is part of template and of type {1}.",
                                                                    m_containerName,
                                                                    typeof(Panel)
                                                                   )
                                                                  );
            }

            IsEnabledChanged += new DependencyPropertyChangedEventHandler(Event_IsEnabledChanged);

            m_animation_Step1 = new ThicknessAnimation();
            m_animation_Step2 = new ThicknessAnimation();
            m_animation_Step3 = new ThicknessAnimation();
            m_animationStoryboard = new Storyboard();

            // One cycle for AnimationSpeed s: step 1 runs from 0 to s, step 2 from s to 3s, step 3
            // from 3s to 4s. For example, 250 gives a one-second cycle.
            m_animation_Step1.Duration = new Duration(TimeSpan.FromMilliseconds(AnimationSpeed));
            // FillBehavior.Stop drops the animated margin when the storyboard ends, so the image
            // falls back to its base margin.
            m_animationStoryboard.FillBehavior = FillBehavior.Stop;
            // Each step targets the part by its name, so Begin(this, Template) can resolve it
            // inside the template's namescope.
            Storyboard.SetTargetName(m_animation_Step1, m_movingImage.Name);
            Storyboard.SetTargetProperty(m_animation_Step1, new PropertyPath(Image.MarginProperty));

            m_animation_Step2.BeginTime = TimeSpan.FromMilliseconds(AnimationSpeed);
            m_animation_Step2.Duration = new Duration(TimeSpan.FromMilliseconds(AnimationSpeed * 2));
            m_animationStoryboard.FillBehavior = FillBehavior.Stop;
            Storyboard.SetTargetName(m_animation_Step2, m_movingImage.Name);
            Storyboard.SetTargetProperty(m_animation_Step2, new PropertyPath(Image.MarginProperty));

            m_animation_Step3.BeginTime = TimeSpan.FromMilliseconds(AnimationSpeed * 3);
            m_animation_Step3.Duration = new Duration(TimeSpan.FromMilliseconds(AnimationSpeed));
            m_animationStoryboard.FillBehavior = FillBehavior.Stop;
            Storyboard.SetTargetName(m_animation_Step3, m_movingImage.Name);
            Storyboard.SetTargetProperty(m_animation_Step3, new PropertyPath(Image.MarginProperty));

            m_animationStoryboard.Children.Add(m_animation_Step1);
            m_animationStoryboard.Children.Add(m_animation_Step2);
            m_animationStoryboard.Children.Add(m_animation_Step3);
            // Completed drives the loop, restarting the cycle while IsAnimationRunning stays true.
            m_animationStoryboard.Completed += new EventHandler(Event_Animation_Completed);

            Loaded += new RoutedEventHandler(Event_OnControlLoaded);

            //start this play-loop for when caller's initial value for IsEnabled is true; a disabled
            //control shows the image dimmed instead.
            IsAnimationRunning = IsEnabled;
            if (!IsEnabled) m_movingImage.Opacity = 0.25;
        }

        private void RunAnimation()
        {
            // Each run shows the image at full opacity, undoing the dimming.
            m_movingImage.Opacity = 1;

            // Before the template is applied there is no storyboard, so the image just gets a zero
            // margin.
            if (m_animation_Step1 == null)
            {
                m_movingImage.Margin = new Thickness(0);
                return;
            }

            //get the moving margins

            //container_width - movingImage_width = movingMargin
            double actualMargin = (m_container.ActualWidth - m_movingImage.ActualWidth);
            //then multiply moving margin by percentage of spectrum to actually travel
            double rightMargin = (100 - DistancePercent) * actualMargin / 100;
            // Example: a 300-wide container and a 100-wide image leave 200 free pixels.
            // DistancePercent 25 gives 150, so the image swings to Left 150, then to -150, then
            // back to 0. Widths are read fresh each run, so every cycle uses the current sizes.
            m_imageThickness_Step1.Left = rightMargin;
            m_imageThickness_Step2.Left = rightMargin * -1;

            m_animation_Step1.To = m_imageThickness_Step1;
            // Step 1 starts from the current margin, which after FillBehavior.Stop is the base
            // margin.
            m_animation_Step1.From = m_movingImage.Margin;
            m_animation_Step2.From = m_imageThickness_Step1;
            m_animation_Step2.To = m_imageThickness_Step2;
            m_animation_Step3.From = m_imageThickness_Step2;
            m_animation_Step3.To = m_imageThickness_Step3;


            //start storyboard
            m_animationStoryboard.Begin(this, Template);
        }

        /// <summary>
        /// Converts the new IsEnabled value and switches the loop. Disabling dims the image at once
        /// while the current cycle plays out.
        /// </summary>
        private void Event_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            //true=play animation but using the enabled/disable
            //false=disable animation. will still play until animation slides to left then stop.

            try
            {
                //run animation or not based on IsEnabled state
                bool newValue = Convert.ToBoolean(args.NewValue);

                if (newValue)
                {
                    IsAnimationRunning = true;
                    m_movingImage.Opacity = 1;
                }
                else
                {
                    IsAnimationRunning = false;
                    m_movingImage.Opacity = 0.25;
                }


            }
            catch (Exception)
            {
                // Any conversion failure surfaces as an ArgumentException.
                throw new ArgumentException("Event_IsEnabledChanged: Argument cannot be converted to boolean");
            }
        }

        /// <summary>
        /// Runs at the end of every cycle, either starting the next one or leaving the image
        /// dimmed.
        /// </summary>
        private void Event_Animation_Completed(object sender, EventArgs e)
        {
            if (IsAnimationRunning)
            {
                //loop until FALSE
                RunAnimation();
            }
            else
            {
                //animation stopped, show the image as disabled.
                m_movingImage.Opacity = 0.25;
            }
        }

        /// <summary>
        /// The setter ignores an unchanged value, so this only starts the loop if OnApplyTemplate
        /// did not already.
        /// </summary>
        private void Event_OnControlLoaded(object sender, RoutedEventArgs e)
        {

            //when control is loaded make it start animation by itself, if enabled
            IsAnimationRunning = IsEnabled;

        }
    }
}
