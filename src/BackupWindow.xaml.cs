/*
 * Backs up the configured SQL Server database to a .bak file, or restores it from one, depending
 * on the flag given to the constructor. The user picks a path with a save or open dialog, and that
 * path fills the text box. The action button checks the path, builds an SMO server connection and
 * runs the backup or restore on a worker task. SMO progress events update the progress bar through
 * the dispatcher. After a success message the window closes; on failure it shows the error and
 * stays open for another try.
 */
using Microsoft.Data.SqlClient;
using Microsoft.SqlServer.Management.Common;
using Microsoft.SqlServer.Management.Smo;
using Microsoft.Win32;
using System;
using System.Threading.Tasks;
using System.Windows;

namespace Werkstattplaner
{
    public partial class BackupWindow : Window
    {
        /// <summary>
        /// Set once by the constructor; every handler reads it to choose restore mode (open dialog,
        /// restore) over backup mode (save dialog, backup).
        /// </summary>
        private bool restore;

        #region Constructors
        public BackupWindow(bool restore)
        {
            this.restore = restore;

            InitializeComponent();

            if (restore)
            {
                Title = "Sicherung wiederherstellen";
                btnBackup.Content = "Wiederh.";
            }
            else
            {
                Title = "Sicherung erstellen";
                btnBackup.Content = "Erstellen";
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Rejects only an empty path; whether the file exists or can be written is left to the
        /// dialog and to SQL Server.
        /// </summary>
        private bool Check()
        {
            if (txtFile.Text == "")
            {
                MessageBox.Show("Bitte wählen Sie eine Datei aus.", "Fehler", MessageBoxButton.OK, MessageBoxImage.Hand);
                return false;
            }

            return true;
        }

        private void CompletionStatusInPercent(object sender, PercentCompleteEventArgs args)
        {
            // Raised on the worker thread that runs the backup or restore.
            Dispatcher.Invoke(() => prbProgress.Value = args.Percent);
        }
        #endregion

        #region Events
        private void btnSelectFile_Click(object sender, RoutedEventArgs e)
        {
            if(restore)
            {
                OpenFileDialog dialog = new OpenFileDialog
                {
                    DefaultExt = ".bak",
                    Filter = "Backup Datei (*.bak)|*.bak"
                };

                if (dialog.ShowDialog() == true)
                    txtFile.Text = dialog.FileName;
            }
            else
            {
                SaveFileDialog dialog = new SaveFileDialog
                {
                    Filter = "Backup Datei (*.bak)|*.bak"
                };

                if (dialog.ShowDialog() == true)
                    txtFile.Text = dialog.FileName;
            }
            
        }

        private async void btnBackup_Click(object sender, RoutedEventArgs e)
        {
            if (Check())
            {
                try
                {
                    prbProgress.Value = 0;
                    // Disabled while the operation runs, so it is not started twice; an error enables it.
                    btnBackup.IsEnabled = false;

                    // Uses the server-level connection string from the settings, not the one
                    // naming the database.
                    Server server = new Server(new ServerConnection(new SqlConnection(Utilities.Settings.SqlConnectionStringWithoutDatabase)));



                    if (restore)
                    {
                        // Ends every session on the target database first; a restore that replaces
                        // a database needs it free of other connections.
                        server.KillAllProcesses(Utilities.Settings.SqlDatabase);

                        // Inside this block, this local hides the field of the same name; the if
                        // above still read the field.
                        Restore restore = new Restore
                        {
                            Action = RestoreActionType.Database,
                            Database = Utilities.Settings.SqlDatabase
                        };

                        restore.Devices.AddDevice(txtFile.Text, DeviceType.File);
                        // Lets the restore overwrite the existing database of that name.
                        restore.ReplaceDatabase = true;
                        restore.PercentComplete += CompletionStatusInPercent;

                        // Off the UI thread, so the window keeps repainting the progress bar.
                        await Task.Run(() => restore.SqlRestore(server));

                        MessageBox.Show("Sicherung erfolgreich wiederhergestellt.", "Erfolg", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    }
                    else
                    {
                        Backup backup = new Backup
                        {
                            Action = BackupActionType.Database,
                            Database = Utilities.Settings.SqlDatabase
                        };

                        backup.Devices.AddDevice(txtFile.Text, DeviceType.File);
                        backup.BackupSetName = "Werkstattplaner Sicherung";
                        // Overwrites any backup sets already in the chosen file, so the file holds
                        // only this backup.
                        backup.Initialize = true;
                        backup.PercentComplete += CompletionStatusInPercent;

                        await Task.Run(() => backup.SqlBackup(server));

                        MessageBox.Show("Sicherung erfolgreich erstellt.", "Erfolg", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    }

                    Close();

                }
                catch(Exception ex)
                {
                    // Appends the inner exception's message when there is one; otherwise the
                    // second part is empty.
                    MessageBox.Show($"{ex.Message}\n\n{ex.InnerException?.Message}", "Fehler", MessageBoxButton.OK, MessageBoxImage.Hand);
                    btnBackup.IsEnabled = true;
                }


            }
        }
        #endregion
    }
}
