/*
 * An edit dialog for one replacement car: an id of 0 starts a new car with a random calendar
 * colour, and any other id loads that row from the database. SetValues copies the car into the
 * controls and keeps its id. GetValues builds a car from the controls with that id, and the save
 * button persists it before closing. Closing without saving asks for confirmation and can be
 * cancelled.
 */
using Dapper;
using System.Data.SqlClient;
using System;
using System.ComponentModel;
using System.Data;
using System.Windows;
using System.Windows.Media;
using Werkstattplaner.Sql;
using Werkstattplaner.Utilities;

namespace Werkstattplaner
{
    /// <summary>
    /// Interaktionslogik für EditReplacementCarWindow.xaml
    /// </summary>
    public partial class EditReplacementCarWindow : Window
    {
        /// <summary>
        /// Set by the save button before it calls Close, so Window_Closing skips its confirmation.
        /// </summary>
        bool saved = false;

        #region Constructors
        public EditReplacementCarWindow(int id)
        {
            InitializeComponent();

            ReplacementCar replacementCar = new ReplacementCar();

            if (id == 0)
            {
                winEditReplacementCar.Title = "Ersatzwagen erstellen";
                winEditReplacementCar.Icon = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Resources/NewFile_32x.png"));

                replacementCar.ID = id;

                String[] colors =
                {
                    "#FFFF3E3E", //red
                    "#FF289FF7", //blue
                    "#FF35C77E", //green
                    "#FFFFF300"  //yellow
                };

                // The upper bound of Next is exclusive, so the index runs from 0 to 3 and each of
                // the four colours can be picked.
                replacementCar.Calendar_color = colors[new Random().Next(0, colors.Length)];
            }
            else
            {
                winEditReplacementCar.Title = "Ersatzwagen bearbeiten";
                winEditReplacementCar.Icon = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Resources/EditPage_32x.png"));

                using (IDbConnection connection = new SqlConnection(Settings.SqlConnectionString))
                {
                    // QuerySingle throws unless exactly one row has this id.
                    replacementCar = connection.QuerySingle<ReplacementCar>("SELECT * FROM [replacement_car] WHERE [id] = @id", new { id });
                }
            }

            SetValues(replacementCar);
        }
        #endregion

        #region Properties
        /// <summary>
        /// Holds the loaded car's id while editing, since no control shows it; GetValues writes it
        /// back.
        /// </summary>
        private int Id { get; set; }
        #endregion

        #region Methods
        private void SetValues(ReplacementCar replacementCar)
        {
            Id = replacementCar.ID;
            txtName.Text = replacementCar.Name;
            txtRegistrationNumber.Text = replacementCar.Registration_number;
            // The stored colour must be a string ColorConverter can parse, such as "#FFFF3E3E"; a
            // car without one shows transparent, as in the calendar.
            clpCalendarColor.SelectedColor = (Color)ColorConverter.ConvertFromString(replacementCar.Calendar_color ?? "Transparent");
            chbInactive.IsChecked = replacementCar.Inactive;
        }

        /// <summary>
        /// Builds a new car from the controls with the kept id; the colour is stored in its text
        /// form, e.g. #FFFF3E3E, which SetValues can parse back.
        /// </summary>
        private ReplacementCar GetValues()
        {
            return new ReplacementCar
            {
                ID = Id,
                Name = txtName.Text,
                Registration_number = txtRegistrationNumber.Text,
                Calendar_color = clpCalendarColor.SelectedColor.ToString(),
                Inactive = chbInactive.IsChecked.Value,
            };
        }
        #endregion

        #region Events
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            GetValues().Persist();
            saved = true;

            Close();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Cancelling the Closing event keeps the window open; answering Yes lets it close
            // without persisting.
            if(!saved && MessageBox.Show("Wollen Sie das Fenster wirklich schließen?\nDie Änderungen werden dann nicht gespeichert.", "Warnung!", MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.No) 
                e.Cancel = true;
        }
        #endregion
    }
}
