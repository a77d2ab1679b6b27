/*
 * Edits the note and colour stored for one calendar day. The constructor loads the stored DayText
 * for the date, or a blank one, and keeps its Id and Date. Save builds a fresh DayText from those
 * and the form, then persists it, removes it or does nothing. The Closing handler asks before
 * discarding unsaved changes.
 */
using System;
using System.Windows;
using Werkstattplaner.Models;

namespace Werkstattplaner.Views
{
    /// <summary>
    /// Interaction logic for EditDayTextWindow.xaml
    /// </summary>
    public partial class EditDayTextWindow : Window
    {
        /// <summary>
        /// Set only by Save; lets the Closing handler skip its prompt after a successful save or
        /// removal.
        /// </summary>
        private bool saved = false;

        private int Id { get; set; }

        private DateTime Date { get; set; }

        public EditDayTextWindow(DateTime date)
        {
            InitializeComponent();

            DayText dt = GetDayText(date);
            SetValues(dt);
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            DayText dt = GetValues();

            // Empty text with no colour means the note is cleared: an existing record (Id not 0)
            // is removed, and a new one is simply not created.
            if (dt.Text != "" || dt.Color != "")
            {
                saved = dt.Persist();
            }
            else if (dt.Id != 0)
            {
                saved = dt.Remove();
            }
            else
            {
                saved = true;
            }

            if (saved)
            {
                this.Close();
            }
            else
            {
                MessageBox.Show("Änderung konnte nicht gespeichert werden.\n\nWeitere Informationen:\n" + dt.LastErrorMessage,
                    "Fehler aufgetreten!", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        private DayText GetDayText(DateTime date)
        {
            DayText dt = DayText.Find(date);

            if (dt == null)
            {
                dt = new DayText();
                dt.Date = date;
            }

            return dt;
        }

        private void SetValues(DayText dayText)
        {
            Id = dayText.Id;
            Date = dayText.Date;

            txtText.Text = dayText.Text;
            // Puts the caret at the end so typing continues the stored text.
            txtText.CaretIndex = txtText.Text.Length;

            // A null or empty stored colour leaves the picker without a selection.
            if (dayText.Color != "" && dayText.Color != null)
            {
                clpColor.SelectedColor = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(dayText.Color);
            }
        }

        private DayText GetValues()
        {
            DayText dt = new DayText();

            dt.Id = Id;
            dt.Date = Date;

            dt.Text = txtText.Text;

            // With no colour picked, SelectedColor is null and ToString on an empty Color? yields
            // "", which Save treats as no colour; a picked colour gives a string such as
            // "#FFFF0000".
            dt.Color = clpColor.SelectedColor.ToString();

            return dt;
        }

        private void winEditDayText_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Runs on every close, including the Close() call after saving, which is why saved
            // must be set before Close is called.
            if (!saved && MessageBox.Show("Wollen Sie das Fenster wirklich schließen?\nDie Änderung wird dann nicht gespeichert.",
                "Warnung!", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No)
            {
                e.Cancel = true;
            }
        }

        private void btnClearColorPicker_Click(object sender, RoutedEventArgs e)
        {
            clpColor.SelectedColor = null;
        }
    }
}
