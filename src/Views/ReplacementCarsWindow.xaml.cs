/*
 * Lists all replacement cars in a data grid and offers creating, editing and deleting them. After
 * each modal edit dialog closes or a deletion is confirmed, the grid is reloaded from
 * ReplacementCar.FindAll.
 */
using System.Windows;
using System.Windows.Controls;
using Werkstattplaner.Models;

namespace Werkstattplaner.Views
{
    public partial class ReplacementCarsWindow : Window
    {
        public ReplacementCarsWindow()
        {
            InitializeComponent();
            GetReplacementCars();
        }

        private void GetReplacementCars()
        {
            // Items are cleared first so that a reload does not duplicate rows.
            this.dgrReplacementCars.Items.Clear();
            foreach (ReplacementCar replacementCar in ReplacementCar.FindAll())
                this.dgrReplacementCars.Items.Add(replacementCar);
        }

        /// <summary>
        /// Hides the toolbar's overflow area and removes the main panel's margin by looking up
        /// these named parts in the control template; either part is skipped if it is not found.
        /// </summary>
        private void ToolBar_Loaded(object sender, RoutedEventArgs e)
        {
            ToolBar toolBar = sender as ToolBar;
            FrameworkElement overflow = toolBar.Template.FindName("OverflowGrid", toolBar) as FrameworkElement;
            if (overflow != null)
                overflow.Visibility = Visibility.Collapsed;

            FrameworkElement mainPanelBorder = toolBar.Template.FindName("MainPanelBorder", toolBar) as FrameworkElement;
            if (mainPanelBorder != null)
                mainPanelBorder.Margin = new Thickness();
        }

        private void btnNewReplacementCar_Click(object sender, RoutedEventArgs e)
        {
            // Id 0 opens the edit dialog for a new car. ShowDialog blocks until it closes, so the
            // reload sees any saved change.
            new EditReplacementCarWindow(0) { Owner = this }.ShowDialog();
            GetReplacementCars();
        }

        private void btnEditReplacementCar_Click(object sender, RoutedEventArgs e)
        {
            // Each row's edit button carries the car id in its Tag.
            new EditReplacementCarWindow((int)((Button)sender).Tag) { Owner = this }.ShowDialog();
            GetReplacementCars();
        }

        private void btnDeleteReplacementCar_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBox.Show("Soll der Ersatzwagen wirklich gelöscht werden?", "Ersatzwagen löschen?",
                MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
            {
                // Only the Id is set on this instance, which is all Remove gets to identify the
                // car to delete.
                ReplacementCar replacementCar = new ReplacementCar() { Id = (int)((Button)sender).Tag };
                replacementCar.Remove();
                GetReplacementCars();
            }
        }
    }
}
