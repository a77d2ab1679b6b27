using Microsoft.Win32;
using System;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Werkstattplaner.Models;

namespace Werkstattplaner.Views
{
    /// <summary>
    /// Interaktionslogik für EditReplacementCarWindow.xaml
    /// </summary>
    public partial class EditReplacementCarWindow : Window
    {

        /// <summary>
        /// Zero means the car has not been stored yet. The title, icon and Persist all depend on
        /// this.
        /// </summary>
        private int Id { get; set; }

        private bool saved = false;

        /// <summary>
        /// Konstruktor der Klasse <see cref="EditReplacementCarWindow"/>
        /// </summary>
        /// <param name="id">Id des Ersatzwagens (0 für neuen Ersatzwagen)</param>
        public EditReplacementCarWindow(int id)
        {
            InitializeComponent();
            ReplacementCar replacementCar = GetReplacementCar(id);
            SetValues(replacementCar);
            SetWindowSettings();
        }

        /// <summary>
        /// Methode zum Abrufen eines Ersatzwagens
        /// </summary>
        /// <param name="id">Id des Ersatzwagens (0 für neuen Ersatzwagen)</param>
        /// <returns>Der Ersatzwagen</returns>
        private ReplacementCar GetReplacementCar(int id)
        {
            ReplacementCar replacementCar = null;

            if (id != 0)
            {
                replacementCar = ReplacementCar.Find(id);
            }

            // This covers a new car (id 0) and also an id that Find did not return. Both start as
            // a blank car with a default colour.
            if (replacementCar == null)
            {
                replacementCar = new ReplacementCar();

                string[] colors = new string[]
                {
                    "#FFFF3E3E",    // red
                    "#FF289FF7",    // blue
                    "#FF35C77E",    // green
                    "#FFFFF300",    // yellow
                };

                // The upper bound of Next is exclusive, so the index is 0 to 3 and always valid
                // for the four entries.
                replacementCar.CalendarColor = colors[new Random().Next(0, colors.Length)];
            }

            return replacementCar;
        }

        /// <summary>
        /// Methode setzt die Werte des Ersatzwagens in die Eingabefelder
        /// </summary>
        /// <param name="replacementCar">Ersatzwagen</param>
        private void SetValues(ReplacementCar replacementCar)
        {
            Id = replacementCar.Id;
            txtName.Text = replacementCar.Name;
            txtRegistrationNumber.Text = replacementCar.RegistrationNumber;
            // ConvertFromString throws on a malformed value, so every stored CalendarColor must be
            // a parseable colour string; a car without one shows transparent, as in the calendar.
            clpCalendarColor.SelectedColor = (Color)ColorConverter.ConvertFromString(replacementCar.CalendarColor ?? "Transparent");
            chbInactive.IsChecked = replacementCar.Inactive;
        }

        /// <summary>
        /// Methode setzt die Einstellungen des Fensters
        /// </summary>
        private void SetWindowSettings()
        {
            if (this.Id == 0)
            {
                winEditReplacementCar.Title = "Ersatzwagen erstellen";
                winEditReplacementCar.Icon = new BitmapImage(new Uri("pack://application:,,,/Resources/NewFile_32x.png"));
            }
            else
            {
                winEditReplacementCar.Title = "Ersatzwagen bearbeiten";
                winEditReplacementCar.Icon = new BitmapImage(new Uri("pack://application:,,,/Resources/EditPage_32x.png"));
            }
        }

        /// <summary>
        /// Methode gibt die Werte des Ersatzwagen aus den Eingabefeldern zurück
        /// </summary>
        /// <returns>Ersatzwagen</returns>
        private ReplacementCar GetValues()
        {
            // The colour is read back as ARGB hex, "#AARRGGBB", the same form as the defaults and
            // what SetValues parses. Inactive uses IsChecked.Value, so the checkbox must stay
            // two-state; a null state would throw.
            return new ReplacementCar
            {
                Id = this.Id,
                Name = txtName.Text,
                RegistrationNumber = txtRegistrationNumber.Text,
                CalendarColor = clpCalendarColor.SelectedColor.ToString(),
                Inactive = chbInactive.IsChecked.Value
            };
        }

        /// <summary>
        /// Methode zur Überprüfung der Eingaben
        /// </summary>
        /// <param name="replacementCar">zu überprüfender Ersatzwagen</param>
        /// <returns>true wenn alles gültig ist, ansonsten false</returns>
        private bool Check(ReplacementCar replacementCar)
        {
            // Only the name is required. Plate and colour may be left as they are.
            if (replacementCar.Name == "" || replacementCar.Name == null)
            {
                MessageBox.Show("Das Feld Name muss gefüllt sein.", "Fehler!", MessageBoxButton.OK, MessageBoxImage.Hand);
                return false;
            }

            return true;
        }

        #region Buttons
        /// <summary>
        /// Event-Handler des Click-Events vom Speichern-Button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            ReplacementCar replacementCar = GetValues();

            if (Check(replacementCar))
            {
                // Set the flag before Close so Window_Closing skips the discard prompt. A failed
                // save leaves it false, and closing then still warns.
                saved = replacementCar.Persist(null);
                if (saved)
                {
                    this.Close();
                }
                else
                {
                    MessageBox.Show("Änderung konnte nicht gespeichert werden." + "\n\n" + "Weitere Informationen:" + "\n" + replacementCar.LastErrorMessage, "Fehler aufgetreten!", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }
        }
        #endregion

        /// <summary>
        /// Beim Schließen des Fensters wird nachgefragt, ob die nicht gespeicherten Änderungen verworfen werden sollen (falls nicht gespeichert wurde)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if(!saved)
            {
                if (MessageBox.Show("Wollen Sie das Fenster wirklich schließen?" + "\n" + "Die Änderungen werden dann nicht gespeichert.", "Warnung!", MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.No)
                {
                    e.Cancel = true;
                }
            }
        }
    }
}
