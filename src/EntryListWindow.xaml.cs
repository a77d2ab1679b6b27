/*
 * Shows the entry table as a paged, sortable, searchable grid of 20 rows per page. The sort
 * column, direction, search text and page are kept in fields. Every handler changes them and then
 * calls UpdateEntries, which rebuilds the SQL, counts matching rows, clamps the page and refills
 * the grid. Row buttons carry the entry id in their Tag; they reload that entry, change one value
 * or delete it, and then refresh. Edits open a modal window and refresh after it closes.
 */
using Dapper;
using System.Data.SqlClient;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Werkstattplaner.Sql;
using Werkstattplaner.Utilities;

namespace Werkstattplaner
{
    public partial class EntryListWindow : Window
    {
        /// <summary>
        /// An ORDER BY fragment of bracketed column names, set only to a literal from the
        /// constructor or colHeader_Click.
        /// </summary>
        private string SortColumn;
        private bool Descending;
        private string Search;
        /// <summary>
        /// One-based; UpdateEntries keeps it between 1 and MaxPage.
        /// </summary>
        private int Page;
        /// <summary>
        /// The number of pages for the current search, recomputed on each refresh; it is 0 when
        /// nothing matches.
        /// </summary>
        private int MaxPage;

        private const int PAGE_SIZE = 20;

        #region Constructors
        public EntryListWindow()
        {
            InitializeComponent();

            SortColumn = "[id]";
            Descending = true;
            Search = "";
            Page = 1;
            MaxPage = 1;

            UpdateEntries();

            txtSearch.Focus();
        }
        #endregion

        #region Methods
        private void UpdateEntries()
        {
            // Clears first because rows are added to Items directly rather than through a bound
            // source.
            dgrEntries.Items.Clear();

            using (IDbConnection connection = new SqlConnection(Settings.SqlConnectionString))
            {
                String queryString = "SELECT * FROM [entry]";
                String countString = "SELECT COUNT(*) FROM [entry]";
                object parameters = null;

                // Both queries get the same WHERE clause and parameter, so the page count follows
                // the filtered list. Both sides are lowercased, and the term is wrapped in % so it
                // matches anywhere: "Bus" becomes %bus%, which also finds "Kleinbus".
                if (Search != "")
                {
                    String whereString = " WHERE LOWER([customer]) LIKE @search OR LOWER([vehicle]) LIKE @search";
                    parameters = new { search = $"%{Search.ToLower()}%" };

                    queryString += whereString;
                    countString += whereString;
                }

                int count = connection.ExecuteScalar<int>(countString, parameters);
                // 45 matching rows give ceil(45 / 20.0) = 3 pages; dividing as a double keeps the
                // partial last page.
                MaxPage = (int)Math.Ceiling(count / (double)PAGE_SIZE);

                String sortColumn = SortColumn;
                // Marks every listed column as descending: [status], [car_status] becomes [status]
                // DESC, [car_status] DESC.
                if (Descending) sortColumn = sortColumn.Replace("]", "] DESC");

                queryString += $" ORDER BY {sortColumn}";

                // OFFSET must not go negative. Page 3 skips 40 rows and fetches the next 20;
                // OFFSET/FETCH needs the ORDER BY added above. A page past the last, e.g. after its
                // only entry was deleted, becomes the last.
                if (Page > MaxPage) Page = MaxPage;
                // Clamping to MaxPage first and then to 1 handles an empty result: MaxPage 0 makes
                // Page 0, then 1, so OFFSET is 0.
                if (Page < 1) Page = 1;
                queryString += $" OFFSET {PAGE_SIZE * (Page - 1)} ROWS FETCH NEXT {PAGE_SIZE} ROWS ONLY";

                // Dapper maps each row's columns to Entry properties by name.
                foreach (Entry entry in connection.Query<Entry>(queryString, parameters).ToList())
                {
                    dgrEntries.Items.Add(entry);
                }
            }

            lblPage.Content = $"Seite {Page} von {MaxPage}";

            // Each button is disabled on its boundary page; the click handlers repeat the range
            // check.
            btnPrevPage.IsEnabled = Page == 1 ? false : true;
            btnNextPage.IsEnabled = Page == MaxPage ? false : true;
        }
        #endregion

        #region Events
        #region ListView
        private void btnEditEntry_Click(object sender, RoutedEventArgs e)
        {
            // The button's Tag holds the entry id as a boxed int, and the cast throws for any
            // other type. The grid is refreshed after the modal window closes, whatever it did.
            EditEntryWindow srw = new EditEntryWindow((int)((Button)sender).Tag, DateTime.Now);
            srw.Owner = this;
            srw.ShowDialog();

            UpdateEntries();
        }

        private void colHeader_Click(object sender, RoutedEventArgs e)
        {
            // Sorting is keyed on the header's text, so renaming a column header in the layout
            // needs the matching case here.
            string headerClicked = ((System.Windows.Controls.Primitives.DataGridColumnHeader)sender).Content as string;

            string sortColumn;

            if (headerClicked != null)
            {
                switch (headerClicked)
                {
                    case "Status":
                        // Sorts by status, then by car status within each status.
                        sortColumn = "[status], [car_status]";
                        break;
                    case "Termin Abgabe":
                        sortColumn = "[date_of_delivery]";
                        break;
                    case "Termin Abholung":
                        sortColumn = "[date_of_pickup]";
                        break;
                    case "Kunde":
                        sortColumn = "[customer]";
                        break;
                    case "Fahrzeug / Kennzeichen":
                        sortColumn = "[vehicle]";
                        break;
                    case "Reparatur":
                        sortColumn = "[repair_description]";
                        break;
                    case "HU / AU":
                        sortColumn = "[inspection]";
                        break;
                    case "Erstellt am":
                        sortColumn = "[created_at]";
                        break;
                    case "Erstellt von":
                        sortColumn = "[created_from]";
                        break;
                    case "Geändert am":
                        sortColumn = "[updated_at]";
                        break;
                    case "Geändert von":
                        sortColumn = "[updated_from]";
                        break;

                    default:
                        // Headers not listed here leave the sort unchanged and do not refresh.
                        return;
                }

                // A new column starts ascending; clicking the same column again flips the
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

                // Goes back to the first page, since the old page number points into a different
                // ordering.
                Page = 1;
                UpdateEntries();
            }
        }

        private void rowEntry_DoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Double-clicking a row opens the same editor as the edit button, with the id taken
            // from the row's Tag.
            EditEntryWindow srw = new EditEntryWindow((int)((DataGridRow)sender).Tag, DateTime.Now);
            srw.Owner = this;
            srw.ShowDialog();

            UpdateEntries();
        }

        private void btnCheckEntry_Click(object sender, RoutedEventArgs e)
        {
            int id = (int)((Button)sender).Tag;
            Entry entry = new Entry();

            using (IDbConnection connection = new SqlConnection(Settings.SqlConnectionString))
            {
                // Reloads the current row so the change is made to fresh values, not to the grid's
                // copy.
                entry = connection.QuerySingle<Entry>("SELECT * FROM [entry] WHERE [id] = @id", new { id });
            }

            if (!entry.Done)
            {
                if (MessageBox.Show("Ist die Reparatur abgeschlossen?", "Fertig?", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    entry.Done = true;
                }
            }
            else
            {
                if (MessageBox.Show("Ist die Reparatur doch noch nicht abgeschlossen?", "Doch nicht fertig?", MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.Yes)
                {
                    entry.Done = false;
                }
            }

            // Persist runs after either answer; with No, Done keeps its loaded value.
            entry.Persist();

            UpdateEntries();
        }

        private void btnChangeStatus_Click(object sender, RoutedEventArgs e)
        {
            int id = (int)((Button)sender).Tag;
            Entry entry = new Entry();

            using (IDbConnection connection = new SqlConnection(Settings.SqlConnectionString))
            {
                entry = connection.QuerySingle<Entry>("SELECT * FROM [entry] WHERE [id] = @id", new { id });
            }

            // Cycles the status 0, 1, 2, then back to 0.
            entry.Status = (entry.Status + 1) % 3;
            entry.Persist();

            UpdateEntries();
        }

        private void btnChangeCarStatus_Click(object sender, RoutedEventArgs e)
        {
            int id = (int)((Button)sender).Tag;
            Entry entry = new Entry();

            using (IDbConnection connection = new SqlConnection(Settings.SqlConnectionString))
            {
                entry = connection.QuerySingle<Entry>("SELECT * FROM [entry] WHERE [id] = @id", new { id });
            }

            // Toggles the car status between 0 and 1.
            entry.Car_status = (entry.Car_status + 1) % 2;
            entry.Persist();

            UpdateEntries();
        }

        private void btnDeleteEntry_Click(object sender, RoutedEventArgs e)
        {
            if(MessageBox.Show("Soll der Eintrag wirklich gelöscht werden?", "Eintrag löschen?", MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.Yes)
            {
                int id = (int)((Button)sender).Tag;

                // Only the id is set; the entry is not loaded first.
                Entry entry = new Entry { ID = id };
                entry.Remove();

                UpdateEntries();
            }
        }
        #endregion

        private void btnSeatch_Click(object sender, RoutedEventArgs e)
        {
            // Takes the text as typed; an empty box clears the filter, because UpdateEntries then
            // adds no WHERE clause.
            Search = txtSearch.Text;
            Page = 1;

            UpdateEntries();
        }

        private void btnPrevPage_Click(object sender, RoutedEventArgs e)
        {
            if(Page - 1 >= 1)
            {
                Page--;
                UpdateEntries();
            }
        }

        private void btnNextPage_Click(object sender, RoutedEventArgs e)
        {
            if (Page + 1 <= MaxPage)
            {
                Page++;
                UpdateEntries();
            }
        }

        private void txtSearch_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                // Pressing Enter in the search box does the same as the search button.
                Search = txtSearch.Text;
                Page = 1;

                UpdateEntries();
            }
        }
        #endregion
    }
}
