/*
 * Lists the replacement cars not marked deleted in a data grid and lets the user add, edit or
 * delete them. Each button opens a modal dialog or a confirmation and then reloads the whole grid
 * from the database, so after each change the grid shows what is stored.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Dapper;
using Werkstattplaner.Sql;
using Werkstattplaner.Utilities;

namespace Werkstattplaner
{
    public partial class ReplacementCarsWindow : Window
    {
        public ReplacementCarsWindow()
        {
            InitializeComponent();
            UpdateReplacementCars();
        }

        private void UpdateReplacementCars()
        {
            // Cleared first, because each reload adds all rows again.
            dgrReplacementCars.Items.Clear();
            using (System.Data.IDbConnection dbConnection = new SqlConnection(Settings.SqlConnectionString))
            {
                var replacementCars = new List<ReplacementCar>();
                replacementCars = dbConnection.Query<ReplacementCar>("SELECT * FROM [replacement_car] WHERE [deleted] = 0").ToList();

                foreach (var replacementCar in replacementCars)
                {
                    dgrReplacementCars.Items.Add(replacementCar);
                }
            }
        }

        // This function will try to hide the Toolbar overflow button from the UI
        // By the way it hides this button through its Template
        private void ToolBar_Loaded(object sender, RoutedEventArgs e)
        {
            // Hides the toolbar's overflow part by looking up named template parts; when the
            // template has no part of that name, the lookup gives null and that step is skipped.
            var toolBar = sender as ToolBar;
            if (toolBar != null)
            {
                var overflowGrid = toolBar.Template.FindName("OverflowGrid", toolBar) as FrameworkElement;
                if (overflowGrid != null)
                {
                    overflowGrid.Visibility = System.Windows.Visibility.Collapsed;
                }

                var mainPanelBorder = toolBar.Template.FindName("MainPanelBorder", toolBar) as FrameworkElement;
                if (mainPanelBorder != null)
                {
                    // The main panel border's margin is reset to zero.
                    mainPanelBorder.Margin = new Thickness();
                }
            }
        }

        private void btnNewReplacementCar_Click(object sender, RoutedEventArgs e)
        {
            // Passes 0 as the id for a new car; ShowDialog blocks until the dialog closes, so the
            // reload sees its changes.
            var editReplacementCarWindow = new EditReplacementCarWindow(0) {Owner = this};
            editReplacementCarWindow.ShowDialog();
            UpdateReplacementCars();
        }

        private void btnEditReplacementCar_Click(object sender, RoutedEventArgs e)
        {
            // The button's Tag must hold the car's id as a boxed int, otherwise the cast throws.
            var editReplacementCarWindow = new EditReplacementCarWindow((int)((Button)sender).Tag) {Owner = this};
            editReplacementCarWindow.ShowDialog();

            UpdateReplacementCars();
        }

        private void btnDeleteReplacementCar_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBox.Show("Soll der Ersatzwagen wirklich gelöscht werden?", "Ersatzwagen löschen?", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
            {
                var id = (int)((Button)sender).Tag;
                // Only the id is set before Remove is called, and the grid is reloaded whatever
                // Remove reports.
                var replacementCar = new ReplacementCar{ID = id};
                replacementCar.Remove();

                UpdateReplacementCars();
            }
        }
    }
}
