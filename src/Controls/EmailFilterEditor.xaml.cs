/*
 * Provides a dialog that edits one EmailFilter, which is held as the window's DataContext through
 * the EmailFilter property. The constructor fills the field list with enum member names paired
 * with resource labels, and fills the operator list with eight fixed strings. OK_Click runs
 * Validate, which stops at the first missing input. If validation passes, it copies the selected
 * field and operator values into the filter and closes with DialogResult true. Choosing a field
 * shows a format hint for some fields, and F1 opens a help topic.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using AutoMate.Constructs.v11;
using AutoMate.Resources.Triggers.Email;
using AutoMate.Triggers.Email.Enums;
using AutoMate.Triggers.Email.UI.Converters;
using AutoMate.Triggers.UI.WPF.Controls;
using AutoMate.Utilities.v11;

namespace AutoMate.Triggers.Email.UI.Controls
{
    /// <summary>
    /// Interaction logic for EmailFilterEditor.xaml
    /// </summary>
    public partial class EmailFilterEditor : Window
    {
        public EmailFilterEditor()
        {
            InitializeComponent();
            // The hint stays hidden until a field is chosen, and cmbFieldName_SelectionChanged
            // shows it only for fields that have a hint.
            this.EmailFilterText.Visibility = Visibility.Hidden;

            // Each field is listed as (member name, label): the name is stored in FieldName, and
            // cmbFieldName_SelectionChanged reads the label as Value.
            var labels = new EnumToResourceStringConverter(typeof(EmailFilterField));
            cmbFieldName.ItemsSource = Enum.GetNames(typeof(EmailFilterField))
                .Select(name => new KeyValuePair<string, string>(name, labels.Convert(name, typeof(string), null, CultureInfo.CurrentCulture) as string))
                .ToList();
            cmbOperator.ItemsSource = new[] { "=", "!=", "Contains", "!Contains", ">", ">=", "<", "<=" };
        }

        public EmailFilter EmailFilter
        {
            // Returns null whenever DataContext holds anything other than an EmailFilter, and
            // IsValid then reports false.
            get { return DataContext as EmailFilter; }
            set { DataContext = value;}
        }

        public bool IsValid
        {
            get
            {
                // Checks the values already stored on the filter, while Validate checks what the
                // controls currently show.
                return EmailFilter != null && !string.IsNullOrWhiteSpace(EmailFilter.FieldName) && !string.IsNullOrWhiteSpace(EmailFilter.FieldValue) && !string.IsNullOrWhiteSpace(EmailFilter.Operator);
            }
        }

        /// <summary>
        /// Checks the field, then the value, then the operator, and reports only the first one that
        /// is missing; before marking that control failed, the window is brought into view and its
        /// layout updated.
        /// </summary>
        public bool Validate()
        {
            if (cmbFieldName.SelectedItem == null)
            {
                BringIntoView();
                UpdateLayout();
                ((IValidatingControl) cmbFieldName).FailValidation(R.ErrorMissingFieldName);
                return false;
            }
            if (string.IsNullOrWhiteSpace(txtFieldValue.Text))
            {
                BringIntoView();
                UpdateLayout();
                ((IValidatingControl) txtFieldValue).FailValidation(R.ErrorMissingFieldValue);
                return false;
            }
            if (cmbOperator.SelectedItem == null)
            {
                BringIntoView();
                UpdateLayout();
                ((IValidatingControl) cmbOperator).FailValidation(R.ErrorMissingOperator);
                return false;
            }
            return true;
        }

        public void OK_Click(object sender, RoutedEventArgs e)
        {
            if (Validate())
            {
                // Validate has already ensured both selections are non-null; FieldValue is not
                // assigned here.
                EmailFilter.FieldName = cmbFieldName.SelectedValue.ToString();
                EmailFilter.Operator = cmbOperator.SelectedValue.ToString();
                // For a modal window, a true DialogResult makes ShowDialog return true, so the
                // caller knows the filter was accepted.
                DialogResult = true;
                Close();
            }
        }

        public void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // Closing without a DialogResult makes ShowDialog return false, and FieldName and
            // Operator are not assigned.
            Close();
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F1)
            {
                DisplayBrowserHelp();
            }
        }

        public void DisplayBrowserHelp()
        {
            // Any exception while opening help is swallowed, so pressing F1 cannot throw out of
            // the key handler.
            try
            {
                // InfoManager.IsBPA chooses between the email trigger editing topic and the filter
                // editing topic.
                if (InfoManager.IsBPA)
                {
                    HelpManager.OpenTopic(HelpTopics.TriggerEdit_EmailTrigger);
                }
                else
                {
                    HelpManager.OpenTopic(HelpTopics.EmailEditFilter);
                }
            }
            catch
            {

            }
        }

        private void cmbFieldName_SelectionChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            try
            {
                if (cmbFieldName.SelectedItem != null)
                {
                    // The item is a KeyValuePair<string, string>, and dynamic lets Value be read
                    // without a cast.
                    dynamic selectedValue = cmbFieldName.SelectedItem;
                    this.EmailFilterText.Visibility = Visibility.Visible;

                    // Matches the label, not the member name: a label of "Date" shows "Date in
                    // (MM/dd/yyyy) Format", while "Attachment Count" or any other label leaves the
                    // hint hidden.
                    if (selectedValue.Value.Equals("Attachment Size"))
                    {
                        this.EmailFilterText.Text = "Attachment Size in KB";
                    }
                    else if (selectedValue.Value.Equals("Attachment Count"))
                    {
                        this.EmailFilterText.Visibility = Visibility.Hidden;
                    }
                    else if (selectedValue.Value.Equals("Date"))
                    {
                        this.EmailFilterText.Text = "Date in (MM/dd/yyyy) Format";
                    }
                    else if (selectedValue.Value.Equals("Time"))
                    {
                        this.EmailFilterText.Text = "Time in (HH:mm:ss) Format";
                    }
                    else
                    {
                        this.EmailFilterText.Visibility = Visibility.Hidden;
                    }
                }
            }
            catch
            {
                // Any error while reading the selected item also hides the hint.
                this.EmailFilterText.Visibility = Visibility.Hidden;
            }
        }
    }
}
