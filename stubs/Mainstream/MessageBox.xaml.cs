// A stand-in for the branded shell's control library (assembly Mainstream), which is not part of this project.
using System.Windows;

namespace Zalvazo.Branding.Mainstream
{
    /// <summary>
    /// The branded message dialog: a text with OK and Cancel buttons, either of which can be hidden.
    /// Both buttons close it; Cancel first raises <see cref="CancelClick"/>.
    /// </summary>
    public partial class MessageBox : Window
    {
        public MessageBox()
        {
            InitializeComponent();
            ApplyLocalizationStrings();
        }

        #region Properties

        public string Text
        {
            get { return w_text.Text; }
            set { w_text.Text = value; }
        }

        public Visibility OkVisibility
        {
            get { return w_ok.Visibility; }
            set { w_ok.Visibility = value; }
        }

        public Visibility CancelVisibility
        {
            get { return w_cancel.Visibility; }
            set { w_cancel.Visibility = value; }
        }

        #endregion

        #region Events

        /// <summary>
        /// Raised when Cancel is pressed, before the dialog closes.
        /// </summary>
        public event RoutedEventHandler CancelClick;

        #endregion

        #region Methods

        /// <summary>
        /// Shows a modal message with OK and Cancel.
        /// </summary>
        public static void Show(string title, string text)
        {
            Show(title, text, Visibility.Visible);
        }

        /// <summary>
        /// Shows a modal message with OK, and Cancel shown as <paramref name="cancelVisibility"/> says.
        /// </summary>
        public static void Show(string title, string text, Visibility cancelVisibility)
        {
            MessageBox box = new MessageBox();
            box.Title = title;
            box.Text = text;
            box.CancelVisibility = cancelVisibility;
            box.ShowDialog();
        }

        private void ApplyLocalizationStrings()
        {
            w_ok.Content = Strings.Get("Ok");
            w_cancel.Content = Strings.Get("Cancel");
        }

        #endregion

        #region Event Handlers

        private void Event_Ok_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Event_Cancel_Click(object sender, RoutedEventArgs e)
        {
            if (CancelClick != null)
            {
                CancelClick(this, e);
            }
            Close();
        }

        #endregion
    }
}
