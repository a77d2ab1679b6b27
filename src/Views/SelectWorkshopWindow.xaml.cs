/*
 * Modal dialog for choosing a workshop from a given list. The stored setting is preselected, and
 * closing without choosing asks for confirmation.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using Werkstattplaner.Models;

namespace Werkstattplaner.Views
{
    public partial class SelectWorkshopWindow : Window
    {
        internal Workshop SelectedWorkshop { get; private set; }

        internal SelectWorkshopWindow(List<Workshop> workshops)
        {
            InitializeComponent();

            this.cmbWorkshop.ItemsSource = workshops;
            // If the stored workshop is not in the list (FindIndex gives −1), the first entry is
            // preselected instead.
            int selectedWorkshop = workshops.FindIndex(workshop => { return workshop.Id == Utilities.Settings.Workshop; });
            this.cmbWorkshop.SelectedIndex = selectedWorkshop >= 0 ? selectedWorkshop : 0;
        }

        private void btnSelect_Click(object sender, RoutedEventArgs e)
        {
            // SelectedWorkshop is set before closing, so the Closing handler sees a choice and
            // skips its confirmation prompt.
            this.SelectedWorkshop = this.cmbWorkshop.SelectedItem as Workshop;
            this.DialogResult = true;
            this.Close();
        }

        /// <summary>
        /// Runs on every close. When nothing was chosen, answering No cancels the close and keeps
        /// the dialog open.
        /// </summary>
        private void winSelectWorkshop_Closing(object sender, CancelEventArgs e)
        {
            if (this.SelectedWorkshop == null && MessageBox.Show("Wollen Sie die Auswahl wirklich abbrechen?", 
                "Warnung!", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No)
                e.Cancel = true;
        }
    }
}
