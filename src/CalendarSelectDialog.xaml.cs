/*
 * A modal date picker opened on a given date; its select button closes it with a true dialog
 * result, and Answer returns the chosen date.
 */
using System;
using System.Windows;

namespace Werkstattplaner
{
    public partial class CalendarSelectDialog : Window
    {
        public CalendarSelectDialog(DateTime dateTime)
        {
            InitializeComponent();
            calSelect.SelectedDate = dateTime;
        }

        #region Properties
        public DateTime Answer 
        { 
            get 
            { 
                // With no date selected, Value throws InvalidOperationException.
                return calSelect.SelectedDate.Value; 
            } 
        }
        #endregion

        #region Events
        private void btnSelect_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
        #endregion
    }
}
