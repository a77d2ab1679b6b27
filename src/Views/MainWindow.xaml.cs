/*
 * Main window that signs the user in and makes sure a workshop is chosen when it loads. It then
 * shows the selected day's date, day text and entries. Settings.Token and Settings.Workshop, which
 * SignIn keeps current, are what the models read for every request. After loading, the view
 * reloads on a DispatcherTimer tick and after each modal dialog. The settings dialog stops the
 * timer and may force a new sign-in. On closing, the window bounds are saved to Settings for the
 * constructor of the next start.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Werkstattplaner.Models;
using Werkstattplaner.Utilities;

namespace Werkstattplaner.Views
{
    /// <summary>
    /// Interaktionslogik für MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// A DispatcherTimer ticks on the UI thread, so Refresh can touch the controls directly;
        /// StartRefreshTimer sets the interval.
        /// </summary>
        private readonly DispatcherTimer refreshTimer = new DispatcherTimer();

        /// <summary>
        /// Konstruktor der Klasse <see cref="MainWindow"/>
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();

            if (Settings.WindowSettingsSaved)
            {
                // The bounds are set before the state, so a window saved as maximized opens
                // maximized and still restores to the saved normal bounds.
                this.Left = Settings.WindowLocation.X;
                this.Top = Settings.WindowLocation.Y;
                this.Width = Settings.WindowSize.Width;
                this.Height = Settings.WindowSize.Height;
                this.WindowState = Settings.WindowState;
            }

            // The handler is attached only once, so repeated StartRefreshTimer calls never double
            // the refreshes.
            this.refreshTimer.Tick += (sender, e) => this.Refresh();
        }

        #region Methods
        /// <summary>
        /// Anmeldung und Auswahl der Werkstatt
        /// </summary>
        /// <returns>false, wenn eines davon abgebrochen wurde</returns>
        private bool SignIn()
        {
            // The login dialog opens only when the stored token gives no user: there is no token,
            // it is invalid, or the request failed. Cancelling the dialog aborts.
            if (User.GetCurrentUser() == null && Auth.Authenticate() == null)
            {
                return false;
            }

            // The stored workshop is kept as long as the user still has it.
            List<Workshop> workshops = Workshop.FindAll();
            // If the workshop request fails, the list is empty and the selection dialog opens with
            // nothing to choose.
            if (workshops.Exists(workshop => workshop.Id == Settings.Workshop))
            {
                return true;
            }

            SelectWorkshopWindow selectWorkshopWindow = new SelectWorkshopWindow(workshops) { Owner = this };
            // Cancelling and confirming without a choice both count as aborting.
            if (selectWorkshopWindow.ShowDialog() != true || selectWorkshopWindow.SelectedWorkshop == null)
            {
                return false;
            }
            Settings.Workshop = selectWorkshopWindow.SelectedWorkshop.Id;
            return true;
        }

        /// <summary>
        /// Zeigt Datum, Tagestext und Einträge des gewählten Tages
        /// </summary>
        private void ShowDay()
        {
            DateTime day = this.calMonth.SelectedDate;
            this.txtDate.Text = day.ToString("D");

            DayText dayText = DayText.Find(day);
            this.txtDayText.Text = dayText?.Text;
            // A null or empty colour gives a transparent background; otherwise BrushConverter
            // parses the string, for example "#FF0000" or "Red".
            this.brdDayText.Background = string.IsNullOrEmpty(dayText?.Color) ? Brushes.Transparent : (Brush)new BrushConverter().ConvertFromString(dayText.Color);

            this.dgrEntries.ItemsSource = Entry.FindAll(new Dictionary<string, string>() { { "date", day.ToString("yyyy-MM-dd") } });
        }

        /// <summary>
        /// Lädt den Tag und die Ersatzwagen-Markierungen des Kalenders neu
        /// </summary>
        private void Refresh()
        {
            this.ShowDay();
            this.calMonth.UpdateCellItems(true);
        }

        private void StartRefreshTimer()
        {
            // RefreshTime is read again on each start, so a value changed in the settings dialog
            // applies once btnSettings_Click restarts the timer; a value of 30 means one refresh
            // every 30 seconds.
            this.refreshTimer.Interval = TimeSpan.FromSeconds(Settings.RefreshTime);
            this.refreshTimer.Start();
        }

        /// <summary>
        /// Zeigt ein Fenster modal und aktualisiert danach die Anzeige
        /// </summary>
        private void ShowDialogAndRefresh(Window window)
        {
            window.Owner = this;
            // The dialog result is ignored, so the view reloads even after a cancelled dialog.
            window.ShowDialog();
            this.Refresh();
        }
        #endregion

        #region Events
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Returning after Close keeps Refresh and the timer from running in a window that is
            // closing.
            if (!this.SignIn())
            {
                this.Close();
                return;
            }
            // Refreshing first fills the view at once; the first tick comes only after a whole
            // interval.
            this.Refresh();
            this.StartRefreshTimer();
        }

        /// <summary>
        /// Speichert Position, Größe und Zustand des Fensters für den nächsten Start
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // When the window is maximized or minimized, RestoreBounds gives its normal-state
            // bounds, so the screen size is not saved as the window size.
            Rect bounds = this.WindowState == WindowState.Normal ? new Rect(this.Left, this.Top, this.Width, this.Height) : this.RestoreBounds;
            Settings.WindowLocation = bounds.Location;
            Settings.WindowSize = bounds.Size;
            // A minimized window is saved as Normal, so the next start is not hidden.
            Settings.WindowState = this.WindowState == WindowState.Minimized ? WindowState.Normal : this.WindowState;
            Settings.WindowSettingsSaved = true;
        }

        private void calMonth_DateSelected(object sender, RoutedEventArgs e)
        {
            this.ShowDay();
        }

        private void NewEntryCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.ShowDialogAndRefresh(new EditEntryWindow(0, this.calMonth.SelectedDate));
        }

        private void RefreshCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.Refresh();
        }

        private void rowEntry_DoubleClick(object sender, MouseButtonEventArgs e)
        {
            // The row's Tag must hold a boxed int, because the cast throws for any other type.
            this.ShowDialogAndRefresh(new EditEntryWindow((int)((DataGridRow)sender).Tag, this.calMonth.SelectedDate));
        }

        private void btnEditDayText_Click(object sender, RoutedEventArgs e)
        {
            this.ShowDialogAndRefresh(new EditDayTextWindow(this.calMonth.SelectedDate));
        }

        private void btnSelectDate_Click(object sender, RoutedEventArgs e)
        {
            CalendarSelectDialog calendarSelectDialog = new CalendarSelectDialog(this.calMonth.SelectedDate) { Owner = this };
            if (calendarSelectDialog.ShowDialog() == true)
            {
                // The date is taken only on OK, and Refresh also updates the calendar markings
                // that ShowDay leaves alone.
                this.calMonth.SelectedDate = calendarSelectDialog.SelectedDate;
                this.Refresh();
            }
        }

        private void btnEntryList_Click(object sender, RoutedEventArgs e)
        {
            this.ShowDialogAndRefresh(new EntryListWindow());
        }

        private void btnReplacementCars_Click(object sender, RoutedEventArgs e)
        {
            this.ShowDialogAndRefresh(new ReplacementCarsWindow());
        }

        private void btnReplacementCarCalendar_Click(object sender, RoutedEventArgs e)
        {
            this.ShowDialogAndRefresh(new ReplacementCarCalendarWindow());
        }

        private void btnInfo_Click(object sender, RoutedEventArgs e)
        {
            this.ShowDialogAndRefresh(new InfoWindow());
        }

        /// <summary>
        /// Nach einer Abmeldung wird neu angemeldet, nach einem Benutzerwechsel die Werkstatt
        /// geprüft; ein Abbruch beendet das Programm.
        /// </summary>
        private void btnSettings_Click(object sender, RoutedEventArgs e)
        {
            // No refresh while signed out: the REST client refuses an empty token.
            this.refreshTimer.Stop();
            SettingsWindow settingsWindow = new SettingsWindow() { Owner = this };
            settingsWindow.ShowDialog();

            if (settingsWindow.LoggedOut)
            {
                // Clearing the token makes GetCurrentUser return null at once, so SignIn shows the
                // login dialog.
                Settings.Token = "";
            }
            // After a user change, SignIn checks the stored token and whether the stored workshop
            // still belongs to that user. With neither flag set there is no sign-in. Aborting
            // closes the window and leaves the timer stopped.
            if ((settingsWindow.LoggedOut || settingsWindow.UserChanged) && !this.SignIn())
            {
                this.Close();
                return;
            }
            // The timer restarts with the current RefreshTime before the immediate reload.
            this.StartRefreshTimer();
            this.Refresh();
        }
        #endregion
    }
}
