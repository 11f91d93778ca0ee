/*
 * Hosts a grid of email filters bound to the EmailFilters dependency property, with buttons to
 * add, edit and remove entries. Adding and editing open a modal EmailFilterEditor owned by the
 * containing window, and only a dialog that returns true with IsValid set changes the collection.
 * Edit passes the editor a copy of the selected filter, so cancelling leaves the original
 * untouched. The grid's selection handler and the remove handler enable or disable the edit and
 * remove buttons, depending on whether the first selected cell holds an EmailFilter.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using AutoMate.Constructs.v11;

namespace AutoMate.Triggers.Email.UI.Controls
{
    /// <summary>
    ///     Interaction logic for EmailFilterControl.xaml
    /// </summary>
    public partial class EmailFilterControl : UserControl
    {
        
        #region - Ctors -

        public EmailFilterControl()
        {
            InitializeComponent();

            // Edit and remove start disabled until the selection handler sees a selected
            // EmailFilter.
            if (EmailFilters == null && dataGrid.SelectedCells.Count == 0)
            {
                btnEditFilter.IsEnabled = false;
                btnRemoveFilter.IsEnabled = false;
            }
        }

        #endregion

        #region - Dependency Properties -

        /// <summary>
        /// Defaults to null, so the collection may not exist until the add handler creates one.
        /// </summary>
        public static readonly DependencyProperty EmailFiltersProperty =
            DependencyProperty.Register("EmailFilters", typeof(ObservableCollection<EmailFilter>), typeof(EmailFilterControl), new PropertyMetadata(null));

        public ObservableCollection<EmailFilter> EmailFilters
        {
            get { return (ObservableCollection<EmailFilter>) GetValue(EmailFiltersProperty); }
            set { SetValue(EmailFiltersProperty, value); }
        }

        #endregion

        #region - Event Handlers -

        private void BtnAddFilter_Click(object sender, RoutedEventArgs args)
        {
            // Marks the click handled so the routed event does not keep bubbling to parent
            // elements.
            args.Handled = true;

            var emailFilterEditor = new EmailFilterEditor
            {
                Owner = Window.GetWindow(this),
                EmailFilter = new EmailFilter()
            };

            // ShowDialog returns a nullable bool, so comparing to true treats both false and null
            // as cancelled.
            var emailFilterWasCreated = emailFilterEditor.ShowDialog();

            if (emailFilterWasCreated == true && emailFilterEditor.IsValid)
            {
                // Creates the collection on first add and assigns it through the dependency
                // property, so the grid and any binding receive the new instance.
                if(EmailFilters == null)
                    EmailFilters = new ObservableCollection<EmailFilter>();

                EmailFilters.Add(emailFilterEditor.EmailFilter);
            }
        }

        private void BtnEditFilter_Click(object sender, RoutedEventArgs e)
        {
            if(dataGrid.SelectedCells.Count > 0) {
                // Only the first selected cell is used, even when several are selected.
                var cell = dataGrid.SelectedCells[0];
                var filter = cell.Item as EmailFilter;

                if (filter != null) {
                
                    //For the EmailFilterEditor popup
                    //We need to convert the valueType
                    //from equality, !equality, greater, >=, etc to proper human language
                
                    var conversionDictionary = new Dictionary<string, string>();

                    conversionDictionary.Add("Equal", "=");
                    conversionDictionary.Add("NotEqual", "!=");
                    conversionDictionary.Add("NotContains", "!Contains");
                    conversionDictionary.Add("Greater", ">");
                    conversionDictionary.Add("GreaterOrEqual", ">=");
                    conversionDictionary.Add("Less", "<");
                    conversionDictionary.Add("LessOrEqual", "<=");
                
                    var convertedOperator = string.Empty;

                    // Keys not in the table pass through unchanged, for example "GreaterOrEqual"
                    // becomes ">=" while "Contains" stays "Contains".
                    if (!conversionDictionary.TryGetValue(filter.Operator, out convertedOperator)) {
                        //Assign the original value if its not part of the dictionary
                        convertedOperator = filter.Operator;
                    }

                    // The editor works on this copy, so the grid's item is untouched unless the
                    // dialog is accepted.
                    var copy = new EmailFilter() {
                        FieldName = filter.FieldName,
                        Operator = convertedOperator,
                        FieldValue = filter.FieldValue
                    };
                        
                    var emailFilterEditor = new EmailFilterEditor {
                        Owner = Window.GetWindow(this),
                        EmailFilter = copy
                    };

                    var emailFilterWasEdited = emailFilterEditor.ShowDialog();

                    if (emailFilterWasEdited == true && emailFilterEditor.IsValid) {
                        //Find the index of the filter were editing, remove it, then insert it at that same index
                        //This method preserves the index the filter was originally intended to be placed at
                        var index = EmailFilters.IndexOf(filter);
                    
                        // Remove then insert at the same index keeps the filter's position, and
                        // the collection raises a change for each step so the grid refreshes.
                        EmailFilters.RemoveAt(index);
                        EmailFilters.Insert(index, copy);
                    }
                }
            }
        }

        private void BtnRemoveFilter_Click(object sender, RoutedEventArgs e)
        {
            if(dataGrid.SelectedCells.Count > 0) {
                var cell = dataGrid.SelectedCells[0];
                EmailFilters.Remove(cell.Item as EmailFilter);

                // With no filters left nothing can be selected, so both buttons are turned off.
                if (EmailFilters.Count == 0) {
                    btnEditFilter.IsEnabled = false;
                    btnRemoveFilter.IsEnabled = false;
                }
            }
        }

        private void dataGrid_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e) {
            // Both the selection and the collection must be non-empty before the selected item is
            // inspected.
            if(dataGrid.SelectedCells.Count > 0 && EmailFilters.Count > 0) {
                var cell = dataGrid.SelectedCells[0];
                var filter = cell.Item as EmailFilter;

                // A selected item that is not an EmailFilter gives null here and disables both
                // buttons.
                if (filter != null) {
                    btnEditFilter.IsEnabled = true;
                    btnRemoveFilter.IsEnabled = true;
                }
                else {
                    btnEditFilter.IsEnabled = false;
                    btnRemoveFilter.IsEnabled = false;
                }
            } else {
                btnEditFilter.IsEnabled = false;
                btnRemoveFilter.IsEnabled = false;
            }
            
        }
        #endregion

    }
}
