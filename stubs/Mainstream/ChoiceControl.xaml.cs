// A stand-in for the branded shell's control library (assembly Mainstream), which is not part of this project.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Zalvazo.Branding.Mainstream
{
    /// <summary>
    /// Base of the pickers: an optional picture above one radio button per choice.
    /// The chosen value is kept even when no button matches it.
    /// </summary>
    public partial class ChoiceControl : UserControl
    {
        #region Fields

        private readonly List<Func<string>> m_texts = new List<Func<string>>();
        private object m_selectedValue;
        private bool m_toUpper;

        #endregion

        protected ChoiceControl()
        {
            InitializeComponent();
        }

        #region Properties

        public ImageSource Image
        {
            get { return w_image.Source; }
            set { w_image.Source = value; }
        }

        public Thickness ImageMargin
        {
            get { return w_image.Margin; }
            set { w_image.Margin = value; }
        }

        /// <summary>
        /// Gets or sets whether <see cref="ApplyLocalizationStrings"/> upper-cases the choices' texts.
        /// </summary>
        public bool ToUpper
        {
            get { return m_toUpper; }
            set { m_toUpper = value; }
        }

        /// <summary>
        /// Gets or sets the chosen value; setting it checks the matching button, or none.
        /// </summary>
        protected object SelectedValue
        {
            get { return m_selectedValue; }
            set
            {
                foreach (RadioButton choice in w_choices.Children)
                {
                    choice.IsChecked = Equals(choice.Tag, value);
                }
                SetSelectedValue(value);
            }
        }

        #endregion

        #region Methods

        public void ApplyLocalizationStrings()
        {
            for (int i = 0; i < m_texts.Count; i++)
            {
                string text = m_texts[i]();
                ((RadioButton)w_choices.Children[i]).Content = m_toUpper ? text.ToUpper() : text;
            }
        }

        /// <summary>
        /// Adds a button for <paramref name="value"/>, labelled with what <paramref name="text"/> returns.
        /// </summary>
        protected void AddChoice(object value, Func<string> text)
        {
            RadioButton choice = new RadioButton();
            choice.Tag = value;
            choice.Margin = new Thickness(0, 0, 16, 0);
            choice.Checked += Event_Choice_Checked;
            m_texts.Add(text);
            w_choices.Children.Add(choice);
        }

        /// <summary>
        /// Called after the chosen value has changed.
        /// </summary>
        protected virtual void OnSelectionChanged()
        {
        }

        private void SetSelectedValue(object value)
        {
            if (Equals(m_selectedValue, value))
            {
                return;
            }
            m_selectedValue = value;
            OnSelectionChanged();
        }

        #endregion

        #region Event Handlers

        private void Event_Choice_Checked(object sender, RoutedEventArgs e)
        {
            SetSelectedValue(((RadioButton)sender).Tag);
        }

        #endregion
    }

    /// <summary>
    /// A picker whose choices are values of the enum <typeparamref name="T"/>.
    /// </summary>
    public class ChoiceControl<T> : ChoiceControl where T : struct
    {
        /// <summary>
        /// Gets or sets the chosen value.
        /// </summary>
        public T Value
        {
            get { return (T)SelectedValue; }
            set { SelectedValue = value; }
        }

        /// <summary>
        /// Adds one button per value, then chooses the first and applies the texts.
        /// </summary>
        protected void AddChoices(IEnumerable<T> values, Func<T, string> text)
        {
            T? first = null;
            foreach (T value in values)
            {
                T item = value;
                AddChoice(item, delegate { return text(item); });
                first = first ?? item;
            }
            Value = first.GetValueOrDefault();
            ApplyLocalizationStrings();
        }
    }
}
