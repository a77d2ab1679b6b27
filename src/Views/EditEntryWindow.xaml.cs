/*
 * Creates or edits a workshop entry together with an optional replacement-car booking for the same
 * period. The constructor loads the active cars, then the entry (or a new one on the given date)
 * and its first booking. It fills the form from them and keeps only the ids and status values in
 * properties. Save validates, persists the entry first, and then saves, removes or skips the
 * booking using the entry's id. The date and car controls push a rebuilt booking into an open
 * calendar window, and closing stores the window size in Settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Werkstattplaner.Models;
using Werkstattplaner.Utilities;

namespace Werkstattplaner.Views
{
    /// <summary>
    /// Interaction logic for EditEntryWindow.xaml
    /// </summary>
    public partial class EditEntryWindow : Window
    {
        /// <summary>
        /// Set only by a fully successful Save; the Closing handler skips its prompt when it is
        /// true.
        /// </summary>
        private bool saved = false;
        /// <summary>
        /// Items for the car combo box: active cars plus a blank first item for choosing none, and
        /// possibly the booked car appended later.
        /// </summary>
        private List<ReplacementCar> replacementCars = new List<ReplacementCar>();

        /// <summary>
        /// The calendar window opened from this form, reused while it is still open.
        /// </summary>
        private ReplacementCarCalendarWindow replacementCarCalendarWindow = null;

        /// <summary>
        /// Stays 0 while the entry is new; Save sets it after the first successful persist.
        /// </summary>
        private int EntryId { get; set; }
        /// <summary>
        /// Status values cycled by the buttons: EntryStatus runs 0 to 2 and EntryCarStatus 0 to 1.
        /// </summary>
        private int EntryStatus { get; set; }
        private int EntryCarStatus { get; set; }
        /// <summary>
        /// Id of the loaded booking, 0 when the entry had none.
        /// </summary>
        private int ReplacementCarEntryId { get; set; }

        public EditEntryWindow(int id, DateTime date)
        {
            InitializeComponent();
            // Cars are loaded first because GetReplacementCarEntry may append the booked car to
            // that list.
            GetReplacementCars();

            Entry entry = GetEntry(id, date);
            ReplacementCarEntry replacementCarEntry = GetReplacementCarEntry(entry);

            SetEntryValues(entry);
            SetReplacementCarEntryValue(replacementCarEntry);

            // Called after SetEntryValues because the title depends on EntryId.
            SetWindowSettings();

            txtCustomer.Focus();
        }

        private void GetReplacementCars()
        {
            // Filters the query to cars not marked inactive.
            Dictionary<string, string> parameters = new Dictionary<string, string>()
            {
                { "inactive", "0" }
            };

            replacementCars = ReplacementCar.FindAll(parameters);

            if (replacementCars != null)
            {
                // Index 0 is the blank choice meaning "no replacement car".
                replacementCars.Insert(0, new ReplacementCar());

                cmbReplacementCar.ItemsSource = replacementCars;
            }
        }

        private Entry GetEntry(int id, DateTime date)
        {
            Entry entry = null;

            // An id of 0 and an id that is not found both lead to a new entry.
            if (id != 0)
            {
                entry = Entry.Find(id);
            }            

            if (entry == null)
            {
                entry = new Entry();

                // Default times from Settings are placed on the chosen day, e.g. 2024-05-06 with
                // 08:00 gives 2024-05-06 08:00.
                entry.DateOfDelivery = DateTimeHelper.CombineDateAndTime(date, Settings.DefaultDeliveryTime);
                entry.DateOfPickup = DateTimeHelper.CombineDateAndTime(date, Settings.DefaultPickupTime);

                entry.Status = 0;
                entry.CarStatus = 0;
            }

            return entry;
        }

        private ReplacementCarEntry GetReplacementCarEntry(Entry entry)
        {
            ReplacementCarEntry replacementCarEntry = null;

            // Skips the query for new entries and for entries that report no bookings.
            if (entry.Id != 0 && entry.ReplacementCarEntriesCount > 0)
            {
                List<ReplacementCarEntry> replacementCarEntries = ReplacementCarEntry.FindAll(
                    new Dictionary<string, string>() { { "entry-id", entry.Id.ToString() } }
                );

                if (replacementCarEntries.Count > 0)
                {
                    // Only the first booking for the entry is edited in this form.
                    replacementCarEntry = replacementCarEntries[0];

                    // A booked car that is now inactive is missing from the active-only list, so
                    // it is appended to let the combo box offer it.
                    if (!replacementCars.Exists(x => x.Id == replacementCarEntry.ReplacementCarId))
                    {
                        replacementCars.Add(replacementCarEntry.ReplacementCar);
                    }
                }                
            }
            
            // Returns an empty booking instead of null, so the callers need no null check.
            if (replacementCarEntry == null)
            {
                replacementCarEntry = new ReplacementCarEntry();
            }

            return replacementCarEntry;
        }

        /// <summary>
        /// The size comes from Settings, which the Closing handler updates.
        /// </summary>
        private void SetWindowSettings()
        {
            this.Width = Settings.EntryWindowSize.Width;
            this.Height = Settings.EntryWindowSize.Height;

            if (this.EntryId == 0)
            {
                winEditEntry.Title = "Eintrag erstellen";
                winEditEntry.Icon = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Resources/NewFile_32x.png"));
            }
            else
            {
                winEditEntry.Title = "Eintrag bearbeiten";
                winEditEntry.Icon = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Resources/EditPage_32x.png"));
            }
        }

        private void SetEntryValues(Entry entry)
        {
            EntryId = entry.Id;

            dtpDateOfDelivery.Value = entry.DateOfDelivery;
            dtpDateOfPickup.Value = entry.DateOfPickup;

            chbWaiting.IsChecked = entry.Waiting;

            EntryStatus = entry.Status;
            // The traffic-light image path is read from the entry, which derives it from the
            // status.
            imgStatus.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(entry.Trafficlight));

            EntryCarStatus = entry.CarStatus;
            imgCarStatus.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(entry.CarTrafficlight));

            txtCustomer.Text = entry.Customer;
            txtVehicle.Text = entry.Vehicle;
            txtRepairDescription.Text = entry.RepairDescription;

            chbInspection.IsChecked = entry.Inspection;
        }

        private Entry GetEntryValues()
        {
            Entry entry = new Entry();

            // Carries the kept id, so the object stands for the loaded entry rather than a new
            // one.
            entry.Id = EntryId;

            // Value.Value assumes both pickers hold a value; the callers check that first.
            entry.DateOfDelivery = dtpDateOfDelivery.Value.Value;
            entry.DateOfPickup = dtpDateOfPickup.Value.Value;
            
            entry.Waiting = chbWaiting.IsChecked.Value;

            entry.Status = EntryStatus;
            entry.CarStatus = EntryCarStatus;

            entry.Customer = txtCustomer.Text;
            entry.Vehicle = txtVehicle.Text;
            entry.RepairDescription = txtRepairDescription.Text;

            entry.Inspection = chbInspection.IsChecked.Value;
            return entry;
        }

        private void SetReplacementCarEntryValue(ReplacementCarEntry replacementCarEntry)
        {
            ReplacementCarEntryId = replacementCarEntry.Id;

            // Selects the combo item whose value matches the booked car's id.
            cmbReplacementCar.SelectedValue = replacementCarEntry.ReplacementCarId;
        }

        private ReplacementCarEntry GetReplacementCarEntryValue()
        {
            ReplacementCarEntry replacementCarEntry = new ReplacementCarEntry();

            // The booking runs from delivery to pickup, so it covers the entry's whole stay; both
            // pickers must hold a value.
            replacementCarEntry.Id = ReplacementCarEntryId;
            replacementCarEntry.EntryId = EntryId;
            // No selection counts as 0, which Check and Save treat as no car.
            replacementCarEntry.ReplacementCarId = (int)(cmbReplacementCar.SelectedValue ?? 0);
            replacementCarEntry.From = dtpDateOfDelivery.Value.Value;
            replacementCarEntry.To = dtpDateOfPickup.Value.Value;
            // Embeds a freshly built Entry and the selected car object alongside the ids.
            replacementCarEntry.Entry = GetEntryValues();
            replacementCarEntry.ReplacementCar = cmbReplacementCar.SelectedItem as ReplacementCar;

            return replacementCarEntry;
        }

        /// <summary>
        /// Both dates are needed to save the entry and to show its booking in the calendar.
        /// </summary>
        private bool CheckDates()
        {
            // Either empty picker stops the caller, which would otherwise fail when it reads
            // Value.Value.
            if (dtpDateOfDelivery.Value == null || dtpDateOfPickup.Value == null)
            {
                MessageBox.Show("Die Felder Termin Abgabe und Termin Abholung müssen gefüllt sein.", "Fehler!", MessageBoxButton.OK, MessageBoxImage.Hand);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Runs the checks in order and stops at the first failure, showing its message. Equal
        /// delivery and pickup times pass, since only a later delivery fails.
        /// </summary>
        private bool Check(Entry entry, ReplacementCarEntry replacementCarEntry)
        {
            if (entry.Customer == "" || entry.Customer == null)
            {
                MessageBox.Show("Das Feld Kunde muss gefüllt sein.", "Fehler!", MessageBoxButton.OK, MessageBoxImage.Hand);
                return false;
            }
            if (entry.Vehicle == "" || entry.Vehicle == null)
            {
                MessageBox.Show("Das Feld Fahrzeug muss gefüllt sein.", "Fehler!", MessageBoxButton.OK, MessageBoxImage.Hand);
                return false;
            }
            if (entry.DateOfDelivery > entry.DateOfPickup)
            {
                MessageBox.Show("Termin Abgabe muss vor Termin Abholung liegen.", "Fehler!", MessageBoxButton.OK, MessageBoxImage.Hand);
                return false;
            }

            if (replacementCarEntry.ReplacementCarId != 0)
            {
                bool conflict = false;
                // Times are sent without offset, e.g. "2024-05-06T08:00:00".
                Dictionary<string, string> parameters = new Dictionary<string, string>()
                {
                    { "replacement-car-id", replacementCarEntry.ReplacementCarId.ToString() },
                    { "datetime-start", replacementCarEntry.From.ToString("yyyy-MM-ddTHH:mm:ss") },
                    { "datetime-end", replacementCarEntry.To.ToString("yyyy-MM-ddTHH:mm:ss") },
                };

                foreach (ReplacementCarEntry rce in ReplacementCarEntry.FindAll(parameters))
                {
                    // Any returned booking other than this one's own counts as a clash, so editing
                    // a booking does not clash with itself, while a new booking (Id 0) clashes
                    // with any result.
                    if (replacementCarEntry.Id != rce.Id)
                    {
                        conflict = true;
                    }
                }

                if (conflict)
                {
                    // A clash only warns; answering Yes lets the save go ahead.
                    if (MessageBox.Show("Der Ersatzwagen ist in diesem Zeitraum schon belegt.\nWollen Sie wirklich fortfahren?",
                        "Warnung!", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No)
                    {
                        return false;
                    }
                }
            }

            return true;
        }
        
        private void OpenReplacementCarCalendarWindow()
        {
            // Opens a new window when none was opened yet or when no ReplacementCarCalendarWindow
            // is open anywhere in the application, e.g. after the user closed it.
            if (this.replacementCarCalendarWindow == null || 
                Application.Current.Windows.OfType<ReplacementCarCalendarWindow>().Count() == 0)
            {
                this.replacementCarCalendarWindow = new ReplacementCarCalendarWindow(GetReplacementCarEntryValue());
                // As owner, this form keeps the calendar window in front of it and closes it when
                // the form closes.
                this.replacementCarCalendarWindow.Owner = this;
                this.replacementCarCalendarWindow.Show();     
            }
            else
            {
                this.replacementCarCalendarWindow.Focus();
            }
        }

        private void UpdateReplacementCarCalendarWindow()
        {
            // Keeps an open calendar window in step with the dates and car currently chosen, even
            // before saving. While a picker is empty it keeps the last complete dates.
            if (this.replacementCarCalendarWindow != null && dtpDateOfDelivery.Value != null && dtpDateOfPickup.Value != null)
            {
                this.replacementCarCalendarWindow.CurrentReplacementCarEntry = GetReplacementCarEntryValue();
            }          
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // Dates are checked first because GetEntryValues and GetReplacementCarEntryValue read
            // both pickers' values.
            if (!CheckDates())
            {
                return;
            }

            Entry entry = GetEntryValues();
            ReplacementCarEntry replacementCarEntry = GetReplacementCarEntryValue();

            if (Check(entry, replacementCarEntry))
            {
                bool entrySaved = false;
                bool repSaved = false;
                string errorMessage = "";

                // The entry is saved first so that a new entry has an id before its booking is
                // written.
                entrySaved = entry.Persist();

                if (entrySaved)
                {
                    // EntryId is updated even if the booking step fails, so a repeated Save sends
                    // the entry with that id again.
                    EntryId = entry.Id;
                    replacementCarEntry.EntryId = EntryId;

                    // If a car is chosen, the booking is persisted. If no car is chosen but a
                    // booking exists, it is removed. If neither applies, nothing needs saving.
                    if (replacementCarEntry.ReplacementCarId != 0)
                    {
                        repSaved = replacementCarEntry.Persist();
                    }
                    else if (replacementCarEntry.Id != 0)
                    {
                        repSaved = replacementCarEntry.Remove();
                    }
                    else
                    {
                        repSaved = true;
                    }

                    if (!repSaved)
                    {
                        errorMessage = replacementCarEntry.LastErrorMessage;
                    }
                }
                else
                {
                    errorMessage = entry.LastErrorMessage;
                }

                // The window stays open unless both steps succeeded, and the message shows the
                // error of whichever step failed.
                this.saved = entrySaved && repSaved;

                if (this.saved)
                {
                    this.Close();
                }
                else
                {
                    MessageBox.Show("Änderung konnte nicht gespeichert werden.\n\nWeitere Informationen:\n" + errorMessage,
                        "Fehler aufgetreten!", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }
        }

        private void btnChangeStatus_Click(object sender, RoutedEventArgs e)
        {
            // Cycles 0 → 1 → 2 → 0.
            this.EntryStatus = (this.EntryStatus + 1) % 3;
            // A temporary Entry only supplies the image path for the new status.
            Entry entry = new Entry();
            entry.Status = this.EntryStatus;
            imgStatus.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(entry.Trafficlight));
        }

        private void btnChangeCarStatus_Click(object sender, RoutedEventArgs e)
        {
            // Toggles between 0 and 1.
            this.EntryCarStatus = (this.EntryCarStatus + 1) % 2;
            Entry entry = new Entry();
            entry.CarStatus = this.EntryCarStatus;
            imgCarStatus.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(entry.CarTrafficlight));
        }

        /// <summary>
        /// Each of the three change handlers pushes the current dates and car to an open calendar
        /// window.
        /// </summary>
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
            // The booking built for the calendar window reads both dates, so they are checked
            // first.
            if (CheckDates())
            {
                this.OpenReplacementCarCalendarWindow();
            }
        }

        private void winEditEntry_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (!saved && MessageBox.Show("Wollen Sie das Fenster wirklich schließen?\nDer Eintrag wird dann nicht gespeichert.",
                "Warnung!", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No)
            {
                e.Cancel = true;
            }

            // Stored even when the close is cancelled; SetWindowSettings applies it to the next
            // entry window.
            Settings.EntryWindowSize = new Size(this.Width, this.Height);
        }
    }
}
