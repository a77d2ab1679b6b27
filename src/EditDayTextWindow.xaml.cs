/*
 * Dialog that edits the text and colour for one calendar date. The constructor loads the day_text
 * row for that date, or starts from an empty DayText with ID 0, and SetValues copies it into the
 * text box and colour picker. Saving builds a fresh DayText from the controls in GetValues and
 * hands it to DayText.Persist, which decides between insert and update. Closing without saving
 * asks for confirmation.
 */
using Dapper;
using System.Data.SqlClient;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Werkstattplaner.Sql;
using Werkstattplaner.Utilities;

namespace Werkstattplaner
{
    /// <summary>
    /// Interaction logic for EditDayTextWindow.xaml
    /// </summary>
    public partial class EditDayTextWindow : Window
    {

        /// <summary>
        /// Set only after a successful save, so the closing handler skips its confirmation prompt.
        /// </summary>
        private bool saved = false;

        private int Id { get; set; }
        private DateTime Date { get; set; }


        public EditDayTextWindow(DateTime date)
        {
            InitializeComponent();

            DayText dayText = new DayText();
            using (System.Data.IDbConnection dbConnection = new SqlConnection(Settings.SqlConnectionString))
                dayText = dbConnection.QueryFirstOrDefault<DayText>("SELECT * FROM [day_text] WHERE [date] = @date", new { date });

            // No row exists yet for this date, so only the date is kept and a later save inserts a
            // new row.
            if (dayText == null)
                dayText = new DayText() { ID = 0, Date = date };

            SetValues(dayText);
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            this.GetValues().Persist();
            saved = true;
            Close();
        }

        private void SetValues(DayText dayText)
        {
            Id = dayText.ID;
            Date = dayText.Date;

            txtText.Text = dayText.Text;
            txtText.CaretIndex = txtText.Text.Length;

            // Stored colour strings are parsed by ColorConverter. Without a stored colour the
            // picker keeps its default.
            if (dayText.Color != "" && dayText.Color != null)
                clpColor.SelectedColor = (Color)ColorConverter.ConvertFromString(dayText.Color);
        }
        private DayText GetValues()
        {
            DayText newDayText = new DayText();
            newDayText.ID = Id;
            newDayText.Date = Date;
            newDayText.Text = txtText.Text;
            newDayText.Color = clpColor.SelectedColor.ToString();
            return newDayText;
        }

        private void winEditDayText_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if(saved == false && MessageBox.Show("Wollen Sie das Fenster wirklich schließen?\nDie Änderung wird dann nicht gespeichert.", "Warnung!", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No)
                e.Cancel = true;
        }
    }
}
