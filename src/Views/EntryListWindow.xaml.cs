using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Werkstattplaner.Models;

namespace Werkstattplaner.Views
{
    /// <summary>
    /// Interaktionslogik für EntryListWindow.xaml
    /// </summary>
    public partial class EntryListWindow : Window
    {
        private string SortColumn;
        private bool Descending;
        private string Search;
        private int Page;
        private int MaxPage;
        private const int PAGE_SIZE = 20;
        
        /// <summary>
        /// Konstruktor der Klasse <see cref="EntryListWindow"/>
        /// </summary>
        public EntryListWindow()
        {
            InitializeComponent();
            // Defaults are highest id first, no filter, page 1. MaxPage is corrected by the first
            // load.
            SortColumn = "id";
            Descending = true;
            Search = "";
            Page = 1;
            MaxPage = 1;
            UpdateEntries();
            txtSearch.Focus();
        }

        #region Events
        /// <summary>
        /// Methode zur Aktualisierung der Einträge
        /// </summary>
        private void UpdateEntries()
        {
            // Clear first, because entries are appended to Items one by one below.
            dgrEntries.Items.Clear();
            Dictionary<string, string> options = new Dictionary<string, string>();
            // An empty search sends no search key, so all entries are listed.
            if(Search != "")
            {
                options.Add("search", Search);
            }
            options.Add("sort", SortColumn);
            if(Descending)
            {
                // Ascending is requested by leaving out the order key, not by sending "asc".
                options.Add("order", "desc");
            }

            if (Page < 1)
                Page = 1;

            EntryPage entryPage = EntryPage.FindAll(Page, PAGE_SIZE, options);
            // MaxPage comes from the server on every load. Buttons are enabled by equality only,
            // so the prev/next handlers recheck the bounds themselves.
            this.MaxPage = entryPage.LastPage;
            // A page past the last, e.g. after its only entry was deleted, becomes the last.
            if (this.Page > this.MaxPage)
            {
                this.Page = this.MaxPage;
                entryPage = EntryPage.FindAll(Page, PAGE_SIZE, options);
            }
            foreach (Entry entry in entryPage.Data)
            {
                dgrEntries.Items.Add(entry);
            }

            this.lblPage.Content = "Seite " + this.Page + " von " + this.MaxPage;
            btnPrevPage.IsEnabled = (this.Page != 1);
            btnNextPage.IsEnabled = (this.Page != this.MaxPage);
        }

        /// <summary>
        /// Event-Handler des Click-Events eines Buttons um den Eintrag zu bearbeiten
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnEditEntry_Click(object sender, RoutedEventArgs e)
        {
            // The button Tag carries the entry id. ShowDialog blocks, so the refresh runs after
            // the editor closes.
            new EditEntryWindow((int)((Button)sender).Tag, DateTime.Now) { Owner = this }.ShowDialog();
            UpdateEntries();
        }

        /// <summary>
        /// Event-Handler des Click-Events der Spaltenüberschriften der Werkstatteinträge
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void colHeader_Click(object sender, RoutedEventArgs e)
        {
            bool sortAndUpdate = true;
            string sortColumn = null;

            switch (((DataGridColumnHeader)sender).Content as string)
            {
                // This column and any unknown header text are not sortable, so the click leaves
                // sort and page unchanged.
                case "Ersatzwagen":
                    sortAndUpdate = false;
                    break;
                case "Erstellt am":
                    sortColumn = "created_at";
                    break;
                case "Geändert am":
                    sortColumn = "updated_at";
                    break;
                case "Status":
                    sortColumn = "status";
                    break;
                case "Termin Abgabe":
                    sortColumn = "date_of_delivery";
                    break;
                case "Termin Abholung":
                    sortColumn = "date_of_pickup";
                    break;
                case "Kunde":
                    sortColumn = "customer";
                    break;
                case "Fahrzeug / Kennzeichen":
                    sortColumn = "vehicle";
                    break;
                case "Reparatur":
                    sortColumn = "repair_description";
                    break;
                case "HU / AU":
                    sortColumn = "inspection";
                    break;
                default:
                    sortAndUpdate = false;
                    break;
            }

            if(sortAndUpdate)
            {
                // A new column always starts ascending. Clicking the same column again flips the
                // direction.
                if (SortColumn != sortColumn)
                {
                    SortColumn = sortColumn;
                    Descending = false;
                }
                else
                {
                    Descending = !Descending;
                }
                // Jump back to page 1, because a new order or search changes which entries fall on
                // the current page number.
                Page = 1;
                UpdateEntries();
            }
        }

        /// <summary>
        /// Event-Handler des DoubleClick-Events einer Reihe der Werkstatteinträge
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void rowEntry_DoubleClick(object sender, MouseButtonEventArgs e)
        {
            new EditEntryWindow((int)((DataGridRow)sender).Tag, DateTime.Now) { Owner = this }.ShowDialog();
            UpdateEntries();
        }

        /// <summary>
        /// Event-Handler des Click-Events eines Buttons um die Werkstattreparatur abzuhaken
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCheckEntry_Click(object sender, RoutedEventArgs e)
        {
            Entry entry = Entry.Find((int)((Button)sender).Tag);

            bool update = false;

            if (!entry.Done)
            {
                if (MessageBox.Show("Ist die Reparatur abgeschlossen?", "Fertig?", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    entry.Done = true;
                    update = true;
                }
            }
            else
            {
                if (MessageBox.Show("Ist die Reparatur doch noch nicht abgeschlossen?", "Doch nicht fertig?", MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.Yes)
                {
                    entry.Done = false;
                    update = true;
                }
            }

            if (update == true)
            {
                if (!entry.Persist(null))
                {
                    MessageBox.Show("Änderung konnte nicht gespeichert werden." + "\n\n" + "Weitere Informationen:" + "\n" + entry.LastErrorMessage, "Fehler aufgetreten!", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
                // Reload even after a failed save, so the list shows the stored state.
                UpdateEntries();
            }
        }

        /// <summary>
        /// Event-Handler des Click-Events eines Buttons um die Werkstattreparatur zu löschen
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnDeleteEntry_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBox.Show("Soll der Eintrag wirklich gelöscht werden?", "Eintrag löschen?", MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.Yes)
            {
                int id = (int)((Button)sender).Tag;
                // Remove only needs the Id here, so the entry is not fetched first.
                Entry entry = new Entry();
                entry.Id = id;
                if (!entry.Remove())
                {
                    MessageBox.Show("Änderung konnte nicht gespeichert werden." + "\n\n" + "Weitere Informationen:" + "\n" + entry.LastErrorMessage, "Fehler aufgetreten!", MessageBoxButton.OK, MessageBoxImage.Hand);
                }

                UpdateEntries();
            }
        }

        /// <summary>
        /// Event-Handler des Click-Events eines Buttons um den Status der Werkstattreparatur zu ändern
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnChangeStatus_Click(object sender, RoutedEventArgs e)
        {
            // Reload from the server so the step applies to the stored status, not the row shown.
            Entry entry = Entry.Find((int)((Button)sender).Tag);
            // The status cycles through three values: 0→1, 1→2, 2→0.
            entry.Status = (entry.Status + 1) % 3;
            if(!entry.Persist(null))
            {
                MessageBox.Show("Änderung konnte nicht gespeichert werden." + "\n\n" + "Weitere Informationen:" + "\n" + entry.LastErrorMessage, "Fehler aufgetreten!", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            UpdateEntries();
        }

        /// <summary>
        /// Event-Handler des Click-Events eines Buttons um den Status des Fahrzeuges der Werkstattreparatur zu ändern
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnChangeCarStatus_Click(object sender, RoutedEventArgs e)
        {
            Entry entry = Entry.Find((int)((Button)sender).Tag);
            // The vehicle status toggles between two values: 0→1, 1→0.
            entry.CarStatus = (entry.CarStatus + 1) % 2;
            if (!entry.Persist(null))
            {
                MessageBox.Show("Änderung konnte nicht gespeichert werden." + "\n\n" + "Weitere Informationen:" + "\n" + entry.LastErrorMessage, "Fehler aufgetreten!", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            UpdateEntries();
        }

        /// <summary>
        /// Event-Handler des Click-Events eines Buttons zum suchen
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSeatch_Click(object sender, RoutedEventArgs e)
        {
            Search = txtSearch.Text;
            Page = 1;
            UpdateEntries();
        }

        /// <summary>
        /// Event-Handler des Click-Events eines Buttons zur vorherigen Seite
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnPrevPage_Click(object sender, RoutedEventArgs e)
        {
            if (Page - 1 >= 1)
            {
                Page--;
                UpdateEntries();
            }
        }

        /// <summary>
        /// Event-Handler des Click-Events eines Buttons zur nächsten Seite
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnNextPage_Click(object sender, RoutedEventArgs e)
        {
            if (Page + 1 <= MaxPage)
            {
                Page++;
                UpdateEntries();
            }
        }

        /// <summary>
        /// Event-Handler des KeyDown-Events einer Textbox zum Suchen
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtSearch_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter || e.Key == Key.Return)
            {
                Search = txtSearch.Text;
                Page = 1;
                UpdateEntries();
            }
        }

        #endregion
    }
}
