/*
 * Edits the refresh interval and the default delivery and pickup times stored in
 * Utilities.Settings, and shows the logged-in user. The user can switch to another account or log
 * out. Those outcomes are reported through the public UserChanged and LoggedOut flags.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Werkstattplaner.Models;

namespace Werkstattplaner.Views
{
    public partial class SettingsWindow : Window
    {
        User CurrentUser;
        public bool UserChanged;
        public bool LoggedOut;

        public SettingsWindow()
        {
            InitializeComponent();
            this.intRefreshTime.Value = Utilities.Settings.RefreshTime;
            this.timDefaultDeliveryTime.Value = Utilities.Settings.DefaultDeliveryTime;
            this.timDefaultPickupTime.Value = Utilities.Settings.DefaultPickupTime;
            this.SetUser(User.GetCurrentUser());
        }

        private void SetUser(User user)
        {
            this.CurrentUser = User.GetCurrentUser();
            this.lblUser.Content = user.Name + " (" + user.Email + ")";
        }

        /// <summary>
        /// Collects every validation error first and shows them together in one message; the window
        /// stays open until all three fields are valid. On success, only values that differ from
        /// the current settings are written back, then the window closes.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            bool AllFieldsFilled = true;
            List<String> errors = new List<String>();
            // The refresh time must be a positive number; zero, negative or empty values are
            // rejected.
            if (this.intRefreshTime.Value == null || this.intRefreshTime.Value <= 0)
            {
                AllFieldsFilled = false;
                errors.Add("Die Aktualisierungszeit darf nicht leer oder kleiner als 1 sein.");
            }
            if (this.timDefaultDeliveryTime.Value == null)
            {
                AllFieldsFilled = false;
                errors.Add("Die Standard Abgabezeit darf nicht leer sein.");
            }
            if (this.timDefaultPickupTime.Value == null)
            {
                AllFieldsFilled = false;
                errors.Add("Die Standard Abholungszeit darf nicht leer sein.");
            }
            if (AllFieldsFilled)
            {
                if (this.intRefreshTime.Value != Utilities.Settings.RefreshTime)
                    Utilities.Settings.RefreshTime = (int)this.intRefreshTime.Value;
                if (this.timDefaultDeliveryTime.Value != Utilities.Settings.DefaultDeliveryTime)
                    Utilities.Settings.DefaultDeliveryTime = (DateTime)this.timDefaultDeliveryTime.Value;
                if (this.timDefaultPickupTime.Value != Utilities.Settings.DefaultPickupTime)
                    Utilities.Settings.DefaultPickupTime = (DateTime)this.timDefaultPickupTime.Value;

                this.Close();
            }
            else
            {
                string errorMessage = "Folgende Fehler sind aufgetreten:";
                foreach (String error in errors)
                    errorMessage += "\n\n" + error;
                MessageBox.Show(errorMessage, "Fehler", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Starts a new authentication. The old token is logged out and the displayed user is
        /// replaced only when a different user signs in; a cancelled login or the same user leaves
        /// everything unchanged.
        /// </summary>
        private void btnChangeUser_Click(object sender, RoutedEventArgs e)
        {
            Auth currentAuthentication = new Auth(Utilities.Settings.Token);
            Auth newAuthentication = Auth.Authenticate();
            if (newAuthentication != null && newAuthentication.User.Id != CurrentUser.Id)
            {
                currentAuthentication.Logout();
                this.SetUser(newAuthentication.User);
                this.UserChanged = true;
            }
        }

        /// <summary>
        /// Logs out the current token, records it in LoggedOut and closes without saving any edited
        /// fields.
        /// </summary>
        private void btnLogout_Click(object sender, RoutedEventArgs e)
        {
            Auth currentAuthentication = new Auth(Utilities.Settings.Token);
            currentAuthentication.Logout();
            this.LoggedOut = true;
            this.Close();
        }
    }
}
