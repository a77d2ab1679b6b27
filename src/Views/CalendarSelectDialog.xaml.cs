/*
 * Modal date picker that starts on a given date and returns the date the user chose.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Werkstattplaner.Views
{
    /// <summary>
    /// Interaction logic for CalendarSelectDialog.xaml
    /// </summary>
    public partial class CalendarSelectDialog : Window
    {
        public CalendarSelectDialog(DateTime dateTime)
        {
            InitializeComponent();
            calSelect.SelectedDate = dateTime;
        }

        private void btnSelect_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window opened with ShowDialog, which then returns
            // true.
            DialogResult = true;
        }
        public DateTime SelectedDate
        {
            // Read after the dialog closes to get the chosen date.
            get { return (DateTime)calSelect.SelectedDate; }
        }
    }
}
