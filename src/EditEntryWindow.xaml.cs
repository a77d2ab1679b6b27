/*
 * Dialog that creates or edits one workshop entry and its optional replacement-car booking. The
 * constructor loads active replacement cars, then either builds a new entry for the given date or
 * loads the entry and its booking by id. SetEntryValues and SetReplacementCarEntryValue copy these
 * into the controls and keep ids and status codes in private properties. On save, Check validates
 * the dates and warns about overlapping bookings; then the entry is persisted before the booking
 * is persisted or removed. A non-modal calendar window shows the booking and is kept current while
 * the dates or the car change.
 */
using Dapper;
using System.Data.SqlClient;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Werkstattplaner.Sql;
using Werkstattplaner.Utilities;

namespace Werkstattplaner
{
    /// <summary>
    /// Interaction logic for EditEntryWindow.xaml
    /// </summary>
    public partial class EditEntryWindow : Window
    {
        /// <summary>
        /// Set only after a successful save, so the closing handler stops asking for confirmation.
        /// </summary>
        private bool saved = false;
        /// <summary>
        /// The calendar window opened from this dialog. The reference stays non-null after that
        /// window is closed, which OpenReplacementCarCalendarWindow detects separately.
        /// </summary>
        private ReplacementCarCalendarWindow replacementCarCalendarWindow = null;
        private List<ReplacementCar> replacementCars = new List<ReplacementCar>();

        /// <summary>
        /// Ids and status codes have no input control of their own, so they are carried here
        /// between the Set and Get methods.
        /// </summary>
        private int EntryId { get; set; }
        private int EntryStatus { get; set; }
        private int EntryCarStatus { get; set; }

        private int ReplacementCarEntryId { get; set; }

        public EditEntryWindow(int id, DateTime date)
        {
            InitializeComponent();
            this.Width = Settings.EntryWindowSize.Width;
            this.Height = Settings.EntryWindowSize.Height;

            using (System.Data.IDbConnection dbConnection = new SqlConnection(Settings.SqlConnectionString))
                replacementCars = dbConnection.Query<ReplacementCar>("SELECT * FROM [replacement_car] WHERE [deleted] = 0 AND [inactive] = 0").ToList();

            // A blank ReplacementCar at the top of the list serves as the choice for no car. On
            // save, a selection that yields null or 0 counts as no booking.
            replacementCars.Insert(0, new ReplacementCar());
            cmbReplacementCar.ItemsSource = replacementCars;

            Entry entry = new Entry();
            ReplacementCarEntry replacementCarEntry = new ReplacementCarEntry();
            if (id == 0)
            {
                winEditEntry.Title = "Eintrag erstellen";
                winEditEntry.Icon = new BitmapImage(new Uri("pack://application:,,,/Resources/NewFile_32x.png"));

                entry.ID = id;
                // CombineDateAndTime pairs the clicked date with the configured default delivery
                // and pickup times.
                entry.Date_of_delivery = date.CombineDateAndTime(Settings.DefaultDeliveryTime);
                entry.Date_of_pickup = date.CombineDateAndTime(Settings.DefaultPickupTime);
                entry.Status = 0;
                entry.Car_status = 0;
            }
            else
            {
                winEditEntry.Title = "Eintrag bearbeiten";
                winEditEntry.Icon = new BitmapImage(new Uri("pack://application:,,,/Resources/EditPage_32x.png"));

                using (System.Data.IDbConnection dbConnection = new SqlConnection(Settings.SqlConnectionString))
                {
                    // QuerySingle throws unless exactly one entry has this id. A missing booking
                    // falls back to an empty ReplacementCarEntry, so the code below never sees
                    // null.
                    entry = dbConnection.QuerySingle<Entry>("SELECT * FROM [entry] WHERE [id] = @id", new { id });
                    replacementCarEntry = dbConnection.QueryFirstOrDefault<ReplacementCarEntry>("SELECT * FROM [replacement_car_entry] WHERE [entry_id] = @id", new { id }) ?? new ReplacementCarEntry();
                }

                // A booked car that is inactive or deleted is not in the loaded list, so it is
                // appended to let the combo box still show the current booking.
                if (replacementCarEntry != null && !replacementCars.Exists(x => x.ID == replacementCarEntry.Replacement_car_id))
                    replacementCars.Add(replacementCarEntry.Replacement_car);
            }

            SetEntryValues(entry);
            SetReplacementCarEntryValue(replacementCarEntry);

            txtCustomer.Focus();
        }

        private void SetEntryValues(Entry entry)
        {
            this.EntryId = entry.ID;
            dtpDateOfDelivery.Value = entry.Date_of_delivery;
            dtpDateOfPickup.Value = entry.Date_of_pickup;
            chbWaiting.IsChecked = entry.Waiting;
            EntryStatus = entry.Status;
            imgStatus.Source = new BitmapImage(new Uri(entry.Trafficlight));
            EntryCarStatus = entry.Car_status;
            imgCarStatus.Source = new BitmapImage(new Uri(entry.Car_trafficlight));
            txtCustomer.Text = entry.Customer;
            txtVehicle.Text = entry.Vehicle;
            txtRepairDescription.Text = entry.Repair_description;
            chbInspection.IsChecked = entry.Inspection;
        }
        private Entry GetEntryValues()
        {
            Entry entry = new Entry();
            entry.ID = EntryId;
            // Value.Value throws when a picker is empty, so CheckDates must pass before this runs.
            // Check and btnSave_Click keep that order.
            entry.Date_of_delivery = dtpDateOfDelivery.Value.Value;
            entry.Date_of_pickup = dtpDateOfPickup.Value.Value;
            entry.Waiting = chbWaiting.IsChecked.Value;
            entry.Status = EntryStatus;
            entry.Car_status = EntryCarStatus;
            entry.Customer = txtCustomer.Text;
            entry.Vehicle = txtVehicle.Text;
            entry.Repair_description = txtRepairDescription.Text;
            entry.Inspection = chbInspection.IsChecked.Value;
            return entry;
        }

        private void SetReplacementCarEntryValue(ReplacementCarEntry replacementCarEntry)
        {
            this.ReplacementCarEntryId = replacementCarEntry.ID;
            cmbReplacementCar.SelectedValue = replacementCarEntry.Replacement_car_id;
        }
        private ReplacementCarEntry GetReplacementCarEntryValue()
        {
            ReplacementCarEntry replacementCarEntry = new ReplacementCarEntry();
            replacementCarEntry.ID = ReplacementCarEntryId;
            replacementCarEntry.Entry_id = EntryId;
            // A null selection is stored as car id 0, which Check and btnSave_Click treat as no
            // replacement car.
            replacementCarEntry.Replacement_car_id = (int)(cmbReplacementCar.SelectedValue ?? 0);
            // The booking covers the same period as the entry, from delivery to pickup.
            replacementCarEntry.From = dtpDateOfDelivery.Value.Value;
            replacementCarEntry.To = dtpDateOfPickup.Value.Value;
            return replacementCarEntry;
        }

        /// <summary>
        /// Both dates are needed to save the entry and to show its booking in the calendar.
        /// </summary>
        private bool CheckDates()
        {
            if (dtpDateOfDelivery.Value == null || dtpDateOfPickup.Value == null)
            {
                MessageBox.Show("Die Felder Termin Abgabe und Termin Abholung müssen gefüllt sein.", "Fehler!", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }

            return true;
        }

        private bool Check()
        {
            if (!CheckDates())
                return false;

            Entry entry = GetEntryValues();

            if(entry.Date_of_delivery > entry.Date_of_pickup)
            {
                MessageBox.Show("Termin Abgabe muss vor Termin Abholung liegen.", "Fehler!", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }

            ReplacementCarEntry replacementCarEntry = GetReplacementCarEntryValue();

            if(replacementCarEntry.Replacement_car_id != 0)
            {
                int dbResult = 0;

                // Two bookings of the same car overlap when each starts before the other ends, and
                // the booking's own row is excluded by id. Example: an existing booking from 08:00
                // to 12:00 and a new one from 12:00 to 16:00 give 08:00 < 16:00 true but 12:00 >
                // 12:00 false, so back-to-back bookings do not count.
                using (System.Data.IDbConnection dbConnection = new SqlConnection(Settings.SqlConnectionString))
                    dbResult = dbConnection.ExecuteScalar<int>("SELECT COUNT(*) FROM [replacement_car_entry] WHERE [id] <> @ID AND [replacement_car_id] = @Replacement_car_id AND [from] < @To AND [to] > @From", replacementCarEntry);

                // An overlap only warns; answering Yes saves the double booking anyway.
                if (dbResult > 0 && MessageBox.Show("Der Ersatzwagen ist in diesem Zeitraum schon belegt.\nWollen Sie wirklich fortfahren?", "Warnung!", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No)
                    return false;
            }

            return true;
        }

        private void OpenReplacementCarCalendarWindow()
        {
            // The stored reference is not cleared when the calendar closes, so the application's
            // open-window list decides whether a new calendar must be created.
            if(replacementCarCalendarWindow == null || Application.Current.Windows.OfType<ReplacementCarCalendarWindow>().Count() == 0)
            {
                // The calendar receives the current booking values as a snapshot. Later edits
                // reach it through UpdateReplacementCarCalendarWindow.
                replacementCarCalendarWindow = new ReplacementCarCalendarWindow(GetReplacementCarEntryValue());
                replacementCarCalendarWindow.Owner = this;
                replacementCarCalendarWindow.Show();
            }
            else
            {
                replacementCarCalendarWindow.Focus();
            }
        }
        private void UpdateReplacementCarCalendarWindow()
        {
            // While a picker is empty the calendar keeps the last complete dates.
            if (replacementCarCalendarWindow != null && dtpDateOfDelivery.Value != null && dtpDateOfPickup.Value != null)
                replacementCarCalendarWindow.CurrentReplacementCarEntry = GetReplacementCarEntryValue();
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            if(Check() == true)
            {
                Entry entry = GetEntryValues();
                // SetEntryValues reloads EntryId from the persisted entry before
                // GetReplacementCarEntryValue reads it, so the booking is built with whatever id
                // Persist left on the entry.
                entry.Persist();
                SetEntryValues(entry);

                ReplacementCarEntry replacementCarEntry = GetReplacementCarEntryValue();
                // A chosen car creates or updates the booking. If no car is chosen but a booking
                // id exists, the user cleared the car and the booking row is removed. With
                // neither, nothing is written.
                if (replacementCarEntry.Replacement_car_id != 0)
                {
                    replacementCarEntry.Persist();
                }
                else if(replacementCarEntry.ID != 0)
                {
                    replacementCarEntry.Remove();
                }

                saved = true;
                Close();
            }
        }


        private void btnChangeStatus_Click(object sender, RoutedEventArgs e)
        {
            // Status cycles 0, 1, 2, 0 and car status below cycles 0, 1, 0. The throwaway Entry
            // only supplies the traffic-light image URI for the new value.
            EntryStatus = (EntryStatus + 1) % 3;

            Entry tmpEntry = new Entry();
            tmpEntry.Status = EntryStatus;
            imgStatus.Source = new BitmapImage(new Uri(tmpEntry.Trafficlight));
        }
        private void btnChangeCarStatus_Click(object sender, RoutedEventArgs e)
        {
            EntryCarStatus = (EntryCarStatus + 1) % 2;

            Entry tmpEntry = new Entry();
            tmpEntry.Car_status = EntryCarStatus;
            imgCarStatus.Source = new BitmapImage(new Uri(tmpEntry.Car_trafficlight));
        }

        private void dtpDateOfDelivery_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            this.UpdateReplacementCarCalendarWindow();
        }
        private void dtpDateOfPickup_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            this.UpdateReplacementCarCalendarWindow();
        }
        private void cmbReplacementCar_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.UpdateReplacementCarCalendarWindow();
        }
        private void btnReplacementCarCalendar_Click(object sender, RoutedEventArgs e)
        {
            if (CheckDates())
                OpenReplacementCarCalendarWindow();
        }


        private void winEditEntry_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if(saved == false && MessageBox.Show("Wollen Sie das Fenster wirklich schließen?\nDer Eintrag wird dann nicht gespeichert.", "Warnung!", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No)
                e.Cancel = true;
            
            // The window size is stored on every close attempt, even when the user cancels the
            // close.
            Settings.EntryWindowSize = new Size(this.Width, this.Height);
        }
    }
}
