/*
 * Settings dialog that shows the refresh time, the default delivery and pickup times and the SQL
 * Server connection values from Settings, and writes them back on save. Save collects every
 * validation error first, so the user sees all problems in one message box. A test connection is
 * opened only when a connection value changed. Nothing is stored unless every check passes.
 */
using System.Data.SqlClient;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using Werkstattplaner.Utilities;

namespace Werkstattplaner
{
    /// <summary>
    /// Interaction logic for SettingsWindow.xaml
    /// </summary>
    public partial class SettingsWindow : Window
    {
        public SettingsWindow()
        {
            InitializeComponent();

            // The password box is not filled from Settings, so any text typed into it later counts
            // as a connection change on save.
            intRefreshTime.Value = Settings.RefreshTime;

            timDefaultDeliveryTime.Value = Settings.DefaultDeliveryTime;
            timDefaultPickupTime.Value = Settings.DefaultPickupTime;

            txtSqlServer.Text = Settings.SqlServer;
            txtSqlDatabase.Text = Settings.SqlDatabase;

            chbSqlTrusedConnection.IsChecked = Settings.SqlTrustedConnection;
            txtSqlUsername.Text = Settings.SqlUsername;
        }

        /// <summary>
        /// With Windows authentication, user name and password are disabled and cleared, so no
        /// leftover credentials are saved with a trusted connection.
        /// </summary>
        private void chbSqlTrusedConnection_Changed(object sender, RoutedEventArgs e)
        {
            lblSqlUsername.IsEnabled = chbSqlTrusedConnection.IsChecked == false;
            txtSqlUsername.IsEnabled = chbSqlTrusedConnection.IsChecked == false;
            lblSqlPassword.IsEnabled = chbSqlTrusedConnection.IsChecked == false;
            txtSqlPassword.IsEnabled = chbSqlTrusedConnection.IsChecked == false;

            if (chbSqlTrusedConnection.IsChecked == true)
            {
                txtSqlUsername.Text = "";
                txtSqlPassword.Password = "";
            }
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // Every failed check clears noError and adds exactly one message, so the two always
            // agree.
            bool noError = true;
            List<string> errorMessages = new List<string>();

            // A null value means the field is empty, and the refresh time must be at least 1.
            if (intRefreshTime.Value == null || intRefreshTime.Value <= 0)
            {
                noError = false;
                errorMessages.Add("Die Aktualisierungszeit darf nicht leer oder kleiner als 1 sein.");
            }

            if (timDefaultDeliveryTime.Value == null)
            {
                noError = false;
                errorMessages.Add("Die Standard Abgabezeit darf nicht leer sein.");
            }

            if (timDefaultPickupTime.Value == null)
            {
                noError = false;
                errorMessages.Add("Die Standard Abholungszeit darf nicht leer sein.");
            }

            bool changedSql = false;
            // A change to server, database, authentication mode or user name, or a password typed
            // in (the box starts empty), triggers a test connection.
            if (txtSqlServer.Text != Settings.SqlServer || txtSqlDatabase.Text != Settings.SqlDatabase || chbSqlTrusedConnection.IsChecked != Settings.SqlTrustedConnection || txtSqlUsername.Text != Settings.SqlUsername || txtSqlPassword.Password != "")
            {
                changedSql = true;
                try
                {
                    SqlConnectionStringBuilder sqlConnectionStringBuilder = new SqlConnectionStringBuilder();
                    sqlConnectionStringBuilder["Server"] = txtSqlServer.Text;
                    sqlConnectionStringBuilder["Database"] = txtSqlDatabase.Text;
                    // Trusted_Connection selects Windows authentication. User id and password are
                    // added only for SQL Server authentication.
                    sqlConnectionStringBuilder["Trusted_Connection"] = chbSqlTrusedConnection.IsChecked.Value;
                    if (chbSqlTrusedConnection.IsChecked.Value == false)
                    {
                        sqlConnectionStringBuilder["User Id"] = txtSqlUsername.Text;
                        sqlConnectionStringBuilder["Password"] = txtSqlPassword.Password;
                    }

                    using (System.Data.IDbConnection dbConnection = new SqlConnection(sqlConnectionStringBuilder.ConnectionString))
                    {
                        // Opening and closing right away only proves that server, database and
                        // credentials are reachable. Any exception becomes an error message
                        // instead of ending the dialog.
                        dbConnection.Open();
                        dbConnection.Close();
                    }
                }
                catch(Exception ex)
                {
                    noError = false;
                    errorMessages.Add("Es konnte keine Verbindung zum SQL-Server hergestellt werden: " + ex.Message);
                }
            }

            if (noError == true)
            {
                // Only values that differ from the current Settings are written back.
                if (intRefreshTime.Value != Settings.RefreshTime)
                    Settings.RefreshTime = intRefreshTime.Value.Value;

                if (timDefaultDeliveryTime.Value != Settings.DefaultDeliveryTime)
                    Settings.DefaultDeliveryTime = timDefaultDeliveryTime.Value.Value;

                if (timDefaultPickupTime.Value != Settings.DefaultPickupTime)
                    Settings.DefaultPickupTime = timDefaultPickupTime.Value.Value;

                // Connection values are written together, and only after the test connection
                // succeeded. An empty password or user name is stored as typed.
                if (changedSql == true)
                {
                    Settings.SqlServer = txtSqlServer.Text;
                    Settings.SqlDatabase = txtSqlDatabase.Text;
                    Settings.SqlTrustedConnection = chbSqlTrusedConnection.IsChecked.Value;
                    Settings.SqlUsername = txtSqlUsername.Text;
                    Settings.SqlPassword = txtSqlPassword.Password;
                }

                Close();
            }
            else
            {
                // Each message goes below the heading, separated by a blank line.
                string errorMessage = "Folgende Fehler sind aufgetreten:";

                foreach (string message in errorMessages)
                    errorMessage += "\n\n" + message;

                MessageBox.Show(errorMessage, "Fehler", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
