/*
 * A templated control with three buttons, each opening the URL held in a string property. When the
 * template is applied, it finds buttons named ButtonFacebook, ButtonYoutube and ButtonTwitter. It
 * sets their visibility from the current URLs and wires their Click handlers. Each URL change
 * callback shows its button when the string is non-empty and collapses it when null or empty. A
 * click passes the current URL to Process.Start, and any exception is caught and handed to PR.
 */
using System;
using System.Diagnostics;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows;
using System.ComponentModel;
using System.Windows.Automation;
using System.Windows.Automation.Peers;

namespace Zalvazo.WPF_ControlLib
{
    public class SocialNetworkingLinks : Control
    {
        /// <summary>
        /// These stay null until OnApplyTemplate runs. The visibility methods return early while
        /// they are null.
        /// </summary>
        private System.Windows.Controls.Primitives.ButtonBase m_facebook = null;
        private System.Windows.Controls.Primitives.ButtonBase m_youtube = null;
        private System.Windows.Controls.Primitives.ButtonBase m_twitter = null;
        
        public static readonly DependencyProperty YouTubeUrlProperty =
        DependencyProperty.Register("YouTubeUrl", typeof(string), typeof(SocialNetworkingLinks), new PropertyMetadata("http://", YouTubeUrlPropertyChanged));

        [Category("Social Networking")]
        public string YouTubeUrl
        {
            get { return (string)GetValue(YouTubeUrlProperty); }
            set { SetValue(YouTubeUrlProperty, value); }
        }
        /// <summary>
        /// The callback is registered only on this type, so the hard cast holds.
        /// </summary>
        static void YouTubeUrlPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SocialNetworkingLinks links = (SocialNetworkingLinks)d;
            string oldValue = (string)e.OldValue;
            string newValue = (string)e.NewValue;
            links.OnYouTubeChanged(oldValue, newValue);
        }

         public static readonly DependencyProperty TwitterUrlProperty =
        DependencyProperty.Register("TwitterUrl", typeof(string), typeof(SocialNetworkingLinks), new PropertyMetadata("http://", TwitterUrlPropertyChanged));

        [Category("Social Networking")]
        public string TwitterUrl
        {
            get { return (string)GetValue(TwitterUrlProperty); }
            set { SetValue(TwitterUrlProperty, value); }
        }
        static void TwitterUrlPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SocialNetworkingLinks links = (SocialNetworkingLinks)d;
            string oldValue = (string)e.OldValue;
            string newValue = (string)e.NewValue;
            links.OnTwitterChanged(oldValue, newValue);
        }

         public static readonly DependencyProperty FacebookUrlProperty =
        DependencyProperty.Register("FacebookUrl", typeof(string), typeof(SocialNetworkingLinks), new PropertyMetadata("http://", FacebookUrlPropertyChanged));

        [Category("Social Networking")]
        public string FacebookUrl
        {
            get { return (string)GetValue(FacebookUrlProperty); }
            set { SetValue(FacebookUrlProperty, value); }
        }
        static void FacebookUrlPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SocialNetworkingLinks links = (SocialNetworkingLinks)d;
            string oldValue = (string)e.OldValue;
            string newValue = (string)e.NewValue;
            links.OnFacebookChanged(oldValue, newValue);
        }

        static SocialNetworkingLinks()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SocialNetworkingLinks), new FrameworkPropertyMetadata(typeof(SocialNetworkingLinks)));
        }

        /// <summary>
        /// The template must contain all three named elements as ButtonBase. A missing one leaves a
        /// null field that the Click wiring below dereferences, and an element of another type
        /// fails the cast.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            m_facebook = (ButtonBase)Template.FindName("ButtonFacebook", this);
            m_youtube = (ButtonBase)Template.FindName("ButtonYoutube", this);
            m_twitter = (ButtonBase)Template.FindName("ButtonTwitter", this);
                        
            // Re-runs the visibility rules for URLs set before the template existed, because the
            // change callbacks returned early then.
            OnYouTubeChanged(null,YouTubeUrl);
            OnFacebookChanged(null, FacebookUrl);
            OnTwitterChanged(null, TwitterUrl);

            m_facebook.Click +=new RoutedEventHandler(Handler_facebookClick);
            m_twitter.Click += new RoutedEventHandler(Handler_twitterClick);
            m_youtube.Click += new RoutedEventHandler(Handler_youtubeClick);



        }

        /// <summary>
        /// The property is read at click time, so the latest URL is launched.
        /// </summary>
        private void Handler_youtubeClick(object sender, RoutedEventArgs e)
        {
            LaunchUrl(YouTubeUrl);
        }

        private void Handler_twitterClick(object sender, RoutedEventArgs e)
        {
            LaunchUrl(TwitterUrl);
        }

        private void Handler_facebookClick(object sender, RoutedEventArgs e)
        {
            LaunchUrl(FacebookUrl);
        }

        private void OnYouTubeChanged(string oldValue, string newValue)
        {
            if (m_youtube == null) return;

            // String.IsNullOrEmpty lets a whitespace-only URL keep the button visible.
            if (String.IsNullOrEmpty(newValue))
                m_youtube.Visibility = Visibility.Collapsed;
            else
                m_youtube.Visibility = Visibility.Visible;
        }
        private void OnFacebookChanged(string oldValue, string newValue)
        {
            if (m_facebook == null) return;

            if (String.IsNullOrEmpty(newValue))
                m_facebook.Visibility = Visibility.Collapsed;
            else
                m_facebook.Visibility = Visibility.Visible;
        }
        private void OnTwitterChanged(string oldValue, string newValue)
        {
            if (m_twitter == null) return;

            if (String.IsNullOrEmpty(newValue))
                m_twitter.Visibility = Visibility.Collapsed;
            else
                m_twitter.Visibility = Visibility.Visible;
        }


        /// <summary>
        /// Hands the string to Process.Start. An exception, for example for a string that cannot be
        /// opened, is caught so it does not escape the click handler.
        /// </summary>
        private void LaunchUrl(string url)
        {
            try
            {
                Process.Start(url);
            }
            catch (Exception e)
            {
                PR("LaunchUrl: " + e.Message);
            }

        }

        /// <summary>
        /// The body is empty, so the message from a failed launch is discarded.
        /// </summary>
        private void PR(string msg)
        {
        }

    }
}
