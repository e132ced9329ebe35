/*
 * Shows one news item at a time from an RSS or Atom feed downloaded from Url. Setting Url starts a
 * background thread that checks for a connection, downloads and parses the feed, and passes the
 * XmlDocument (or null) through m_threadHelp to RssFeedDocumentLoaded. That method picks out the
 * item elements and sets HasNewsItems. OnApplyTemplate finds the LabelTitle, LabelPublishDate and
 * ButtonLink parts, hides the control and starts a timer; each tick goes through the same helper
 * to ShowNextNewsItem, which advances, fills the labels and makes the control visible. Clicking
 * ButtonLink opens the current item's link when it is an absolute http or https address.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Xml;
using System.Diagnostics;
using System.Timers;
using System.Net;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Threading;

namespace Zalvazo.WPF_ControlLib
{
    /// <summary>
    /// The feed fields m_rssDocument, m_newsList and m_currentNewsItem are read and written only in
    /// RssFeedDocumentLoaded, ShowNextNewsItem and Link_Click. The first two of these run through
    /// m_threadHelp.MakeThreadSafe.
    /// </summary>
    public class RssFeedDisplay : Control
    {
        /// <summary>
        /// Set only from RssFeedDocumentLoaded, and the CLR wrapper has no setter. It is true when
        /// a loaded feed has at least one item, and false after a failed load or an empty list. It
        /// does not change Visibility itself.
        /// </summary>
        public static readonly DependencyProperty HasNewsItemsProperty =
            DependencyProperty.Register("HasNewsItems", typeof(Boolean), typeof(RssFeedDisplay), new PropertyMetadata(false));

        /// <summary>
        /// LoadRssFeed checks only the return value of this call and ignores the flags written to
        /// connectionDescription.
        /// </summary>
        [DllImport("wininet.dll")]
        public extern static bool InternetGetConnectedState(out int connectionDescription, int reservedValue);

        /// <summary>
        /// Default of 5000 ms. Zero stops cycling and values under MinimumDisplayTime are raised to
        /// it.
        /// </summary>
        public static readonly DependencyProperty DisplayTimeProperty =
            DependencyProperty.Register
            (
            "DisplayTime", typeof(double), typeof(RssFeedDisplay),
            new PropertyMetadata(5000.0, DisplayTimePropertyChanged)
            );

        public static readonly DependencyProperty RssUrlProperty =
            DependencyProperty.Register("Url", typeof(string), typeof(RssFeedDisplay),
            new PropertyMetadata("http://", RssUrlPropertyChanged));

        /// <summary>
        /// Chooses the tag names searched: item and pubDate for RSS, entry and published for Atom.
        /// It also decides how a link is read. It is read when a feed finishes loading and again on
        /// every tick and click, and changing it triggers nothing, since OnFeedTypeChanged is
        /// empty.
        /// </summary>
        public static readonly DependencyProperty RssFeedProperty =
           DependencyProperty.Register("RssFeed", typeof(FeedType), typeof(RssFeedDisplay),
           new PropertyMetadata(FeedType.RSS, RssFeedPropertyChanged));

        const string RssNodeTagNewsItem = "item";
        const string AtomNodeTagNewsItem = "entry";
        const string RssNodeTagPublishedDate = "pubDate";
        const string AtomNodeTagPublishedDate = "published";
        /// <summary>
        /// Floor for the timer interval in milliseconds.
        /// </summary>
        const int MinimumDisplayTime = 500;

        static RssFeedDisplay()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RssFeedDisplay),
            new FrameworkPropertyMetadata(typeof(RssFeedDisplay)));
        }

        public enum FeedType
        {
            RSS,
            Atom
        }

        const string NodeTagTitle = "title";
        const string NodeTagLink = "link";

        /// <summary>
        /// Template parts: null until OnApplyTemplate, and null if the template lacks them. Every
        /// use checks for null.
        /// </summary>
        ContentControl m_title;
        ContentControl m_publishDate;
        ButtonBase m_link;
        /// <summary>
        /// Item now on screen. Null means the next tick starts from the first item, and it is reset
        /// on every load.
        /// </summary>
        XmlNode m_currentNewsItem;
        XmlNodeList m_newsList;
        XmlDocument m_rssDocument;
        System.Timers.Timer m_timerNewsChange;
        Zalvazo.Helpers.Threading m_threadHelp = new Zalvazo.Helpers.Threading();
        /// <summary>
        /// Non-null only while a download thread runs. The thread clears it on exit, which lets the
        /// next Url change start a new load.
        /// </summary>
        Thread m_loadRssFeedThread = null;

        #region Properties

        [Description("Time to display each news element (milliseconds)\n" +
            "0 = Do not display next item\n" +
            "Minimum = 500")]
        [Category("RSS Feed")]
        public double DisplayTime
        {
            get { return (double)GetValue(DisplayTimeProperty); }
            set { SetValue(DisplayTimeProperty, value); }
        }

        [Category("RSS Feed")]
        public string Url
        {
            get { return (string)GetValue(RssUrlProperty); }
            set { SetValue(RssUrlProperty, value); }
        }

        public bool HasNewsItems
        {
            get { return (bool)GetValue(HasNewsItemsProperty); }
        }

        [Category("RSS Feed")]
        public FeedType RssFeed
        {
            get { return (FeedType)GetValue(RssFeedProperty); }
            set { SetValue(RssFeedProperty, value); }
        }


        public static void DisplayTimePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var o = (RssFeedDisplay)d;
            var oldValue = (double)e.OldValue;
            var newValue = (double)e.NewValue;
            o.OnDisplayTimeChanged(oldValue, newValue);
        }

        public static void RssFeedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var o = (RssFeedDisplay)d;
            var oldValue = (FeedType)e.OldValue;
            var newValue = (FeedType)e.NewValue;
            o.OnFeedTypeChanged(oldValue, newValue);
        }

        public static void RssUrlPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var o = (RssFeedDisplay)d;
            var oldValue = (string)e.OldValue;
            var newValue = (string)e.NewValue;
            o.OnUrlChanged(oldValue, newValue);
        }
        #endregion

        #region Overrides
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The control stays collapsed until ShowNextNewsItem shows an item. An unloaded,
            // failed or empty feed therefore leaves it hidden.
            Visibility = Visibility.Collapsed;

            // FindName returns null for a missing part. The direct cast throws if a part with that
            // name has another type.
            m_title = (ContentControl)Template.FindName("LabelTitle", this);
            m_publishDate = (ContentControl)Template.FindName("LabelPublishDate", this);

            m_link = (ButtonBase)Template.FindName("ButtonLink", this);
            if (m_link != null) m_link.Click += new RoutedEventHandler(Link_Click);

            // Setup timer to change labels
            m_timerNewsChange = new System.Timers.Timer();
            // AutoReset keeps the timer firing every interval until OnDisplayTimeChanged stops it.
            m_timerNewsChange.AutoReset = true;
            m_timerNewsChange.Elapsed += new ElapsedEventHandler(TimerNewsChange_Elapsed);
            // The zero and minimum rules of OnDisplayTimeChanged apply here too.
            OnDisplayTimeChanged(DisplayTime, DisplayTime);
        }
        #endregion

        #region OnEventOverrides
        /// <summary>
        /// Any change lands here, including an empty string. StartRssFeed drops empty values, and
        /// it ignores a new Url while a download is still running.
        /// </summary>
        protected virtual void OnUrlChanged(string oldValue, string newValue)
        {
            StartRssFeed();
        }

        protected virtual void OnFeedTypeChanged(FeedType oldValue, FeedType newValue)
        {
        }

        protected virtual void OnDisplayTimeChanged(double oldValue, double newValue)
        {
            // Returns early until OnApplyTemplate has created the timer, which is why that method
            // replays the current value.
            if (m_timerNewsChange == null) return;

            if (newValue == 0)
            {
                m_timerNewsChange.Stop();
            }
            else
            {
                // Example: 5000 stays 5000, while 120 and any negative value become 500.
                m_timerNewsChange.Interval = newValue < MinimumDisplayTime ? MinimumDisplayTime : newValue;
                m_timerNewsChange.Start();
            }
        }
        #endregion

        #region RssFeed
        /// <summary>
        /// Runs on the worker thread. It returns null when there is no connection or on any
        /// download or parse error, so the caller only tests for null.
        /// </summary>
        private XmlDocument LoadRssFeed(string url)
        {
            int conn;
            if (!InternetGetConnectedState(out conn, 0))
            {
                // Internet Not Available, disable the Rss Feed
                return null;
            }

            XmlDocument document = new XmlDocument();
            // With no resolver, LoadXml does not fetch external DTDs or entities that the feed
            // refers to.
            document.XmlResolver = null;

            try
            {
                string xml;
                using (WebClient client = new WebClient())
                {
                    xml = client.DownloadString(url);
                }
                // Leading whitespace before an XML declaration makes LoadXml fail, so the text is
                // trimmed first.
                xml = xml.Trim();
                document.LoadXml(xml);
            }
            catch (Exception ex)
            {
                PR("LoadRssFeed_Thread: " + ex.Message);
                return null;
            }

            return document;
        }

        private void StartRssFeed()
        {
            if (String.IsNullOrEmpty(Url)) return;

            if (m_loadRssFeedThread != null) return; // Already started - should never happen, just for safety

            // Url is read here on the UI thread and passed in as the start argument. Reading a
            // dependency property from the worker thread would throw.
            m_loadRssFeedThread = new Thread(LoadRssFeedThread);
            m_loadRssFeedThread.IsBackground = true; // So this thread doesnt block exit of app
            m_loadRssFeedThread.Start(Url);
        }

        private void LoadRssFeedThread(object urlObject)
        {
            var url = urlObject as string;
            if (String.IsNullOrEmpty(url)) return;

            // Each load gets a new thread, so Name, which can be set only once per thread, is set
            // only once.
            Thread.CurrentThread.Name = "LoadRssFeedThread: " + url;

            // Any exception is swallowed so that the thread always reaches the line that clears
            // m_loadRssFeedThread.
            try
            {
                // Get feed on non GUI thread
                var rssDocument = LoadRssFeed(url);

                // Update GUI thread
                m_threadHelp.MakeThreadSafe(RssFeedDocumentLoaded, rssDocument);
            }
            catch (Exception)
            {
                // Loading rss feed failure
            }

            // Cleared last, after the result has been handed on. Only from then on can
            // StartRssFeed launch another load.
            m_loadRssFeedThread = null;
        }

        private void RssFeedDocumentLoaded(object[] args)
        {
            // args[0] is the document or null from LoadRssFeed.
            m_rssDocument = args[0] as XmlDocument;
            m_currentNewsItem = null;
            if (m_rssDocument == null)
            {
                // Error loading rss document, disable control
                m_newsList = null;
                SetValue(HasNewsItemsProperty, false);
            }
            else
            {
                switch (RssFeed)
                {
                    case FeedType.RSS:
                        // GetElementsByTagName searches the whole document by qualified name, so a
                        // prefixed element such as atom:entry is not matched.
                        m_newsList = m_rssDocument.GetElementsByTagName(RssNodeTagNewsItem);
                        break;

                    case FeedType.Atom:
                        m_newsList = m_rssDocument.GetElementsByTagName(AtomNodeTagNewsItem);
                        break;
                }

                // An empty list keeps the control hidden, because ShowNextNewsItem returns early
                // for it.
                if (m_newsList.Count == 0)
                {
                    // No news items, disable the Rss Feed
                    SetValue(HasNewsItemsProperty, false);
                }
                else
                {
                    SetValue(HasNewsItemsProperty, true);
                }
            }
        }


        private void TimerNewsChange_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Elapsed runs on a thread-pool thread, so the update is routed through m_threadHelp
            // rather than called directly.
            m_threadHelp.MakeThreadSafe(ShowNextNewsItem);
        }

        private void ShowNextNewsItem()
        {
            if (m_newsList == null) return;
            if (m_newsList.Count == 0) return;

            // Starts at the first item, then walks siblings, skipping any that are not items.
            if (m_currentNewsItem == null)
            {
                m_currentNewsItem = m_newsList[0];
            }
            else
            {
                // Only siblings of the first item are visited. Example: with channel children
                // title, link, item A and item B, stepping on from B reaches null and wraps to A
                // below. Comment nodes between items are skipped because their Name differs.
                do m_currentNewsItem = m_currentNewsItem.NextSibling;
                while (m_currentNewsItem != null && m_currentNewsItem.Name != m_newsList[0].Name);
            }

            if (m_currentNewsItem == null)
            {
                m_currentNewsItem = m_newsList[0];
            }

            // Set title label
            var newsTitle = FindChildNode(m_currentNewsItem, NodeTagTitle);
            // The title is set only when one is found, so an item without one leaves the previous
            // title on screen.
            if (m_title != null && newsTitle != null)
            {
                m_title.Content = newsTitle.InnerText;
            }

            // Set Pubdate label
            XmlNode pubDate = null;
            switch (RssFeed)
            {
                case FeedType.RSS:
                    pubDate = FindChildNode(m_currentNewsItem, RssNodeTagPublishedDate);
                    break;

                case FeedType.Atom:
                    pubDate = FindChildNode(m_currentNewsItem, AtomNodeTagPublishedDate);
                    break;
            }
            if (m_publishDate != null && pubDate != null)
            {
                // An unreadable date comes back as DateTime.MinValue and is still displayed.
                var theDate = ParseDate(pubDate.InnerText);
                // The short date and short time formats follow the current culture.
                m_publishDate.Content = theDate.ToShortDateString() + " " + theDate.ToShortTimeString();
            }

            // Show labels
            Visibility = Visibility.Visible;
        }

        /// <summary>
        /// TryParse uses the current culture and does not throw.
        /// </summary>
        private DateTime ParseDate(string date)
        {
            DateTime theDate;
            if (DateTime.TryParse(date, out theDate))
                return theDate;
            else
                return DateTime.MinValue;
        }

        /// <summary>
        /// Looks only at direct children and compares Name ignoring case. It returns the first
        /// match or null: "Title" matches "title", but "media:title" does not.
        /// </summary>
        private XmlNode FindChildNode(XmlNode parent, string nodeName)
        {
            XmlNode foundChild = null;
            foreach (XmlNode child in parent.ChildNodes)
            {
                if (String.Compare(child.Name, nodeName, true) == 0)
                {
                    foundChild = child;
                    break;
                }
            }
            return foundChild;
        }


        void Link_Click(object sender, RoutedEventArgs e)
        {
            // Before the first item has been shown, a click does nothing.
            if (m_currentNewsItem == null) return;

            string theLinkText = null;
            // Only the first link child is used. For RSS the address is the element text; for Atom
            // it is the href attribute.
            var link = FindChildNode(m_currentNewsItem, NodeTagLink);
            if (link != null)
            {
                switch (RssFeed)
                {
                    case FeedType.RSS:
                        theLinkText = link.InnerText;
                        break;

                    case FeedType.Atom:
                        var attrib = link.Attributes["href"];
                        if (attrib != null)
                        {
                            theLinkText = attrib.Value;
                        }
                        break;
                }
            }

            if (String.IsNullOrEmpty(theLinkText))
            {
                PR("Link_Click: m_currentNewsItem.link is null or empty");
            }
            else if (!IsWebLink(theLinkText))
            {
                PR("Link_Click: m_currentNewsItem.link is not a web address");
            }
            else Process.Start(theLinkText);
        }

        /// <summary>
        /// Accepts only absolute http or https URIs. File paths, relative links and other schemes
        /// never reach Process.Start.
        /// </summary>
        private bool IsWebLink(string linkText)
        {
            Uri linkUri;
            if (!Uri.TryCreate(linkText, UriKind.Absolute, out linkUri)) return false;
            return linkUri.Scheme == Uri.UriSchemeHttp || linkUri.Scheme == Uri.UriSchemeHttps;
        }
        #endregion

        private void PR(string msg)
        {
        }
    }
}
