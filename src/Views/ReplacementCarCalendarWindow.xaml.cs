/*
 * Shows one month of replacement-car bookings as a fixed 6×7 grid of day cells below a row of
 * weekday titles, with a legend of all replacement cars. The constructor builds the grid once and
 * fills the legend. Then MoveDisplayTo computes the 42-day window around the chosen month and
 * calls UpdateCellItems. That call rewrites the header, the titles and each cell's date, then
 * loads the bookings in that window into the cells. The grid's child order (7 titles first, then
 * 42 day cells row by row) is relied on by every method that indexes PART_MonthGrid.Children.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Werkstattplaner.Controls;
using Werkstattplaner.Models;
using Werkstattplaner.Utilities;

namespace Werkstattplaner.Views
{
    public partial class ReplacementCarCalendarWindow : Window
    {
        /// <summary>
        /// The grid dimensions: ROWS includes the title row, so 6 rows of 7 day cells remain, 42
        /// cells in total.
        /// </summary>
        private const int COLS = 7;
        private const int ROWS = 7;
        private const int NUMBER_OF_DAYS_IN_WEEK = 7;

        private System.Globalization.Calendar _calendar = new GregorianCalendar();

        /// <summary>
        /// The date the user navigated to, kept with its day so that month stepping and the header
        /// start from it.
        /// </summary>
        private DateTime DisplayDate { get; set; }
        /// <summary>
        /// DisplayDate reduced by DiscardDayTime; it is the month anchor used for the window bounds
        /// and for deciding which cells are out of month.
        /// </summary>
        internal DateTime DisplayDateInternal { get; private set; }
        /// <summary>
        /// First instant of the 42-day window, the date shown in the top-left cell.
        /// </summary>
        internal DateTime DisplayDateStartInternal { get; private set; }
        /// <summary>
        /// Last instant of the window: one millisecond before the day after the bottom-right cell.
        /// </summary>
        internal DateTime DisplayDateEndInternal { get; private set; }
        private ReplacementCarEntry _currentReplacementCarEntry;
        internal ReplacementCarEntry CurrentReplacementCarEntry
        {
            get { return _currentReplacementCarEntry; }
            // Setting the entry re-renders the cells so that its possibly edited times show at
            // once; this requires the grid to have been built already.
            set
            {
                _currentReplacementCarEntry = value;
                UpdateCellItems();
            }
        }

        /// <summary>
        /// The field is assigned directly rather than through the property, because the setter
        /// would call UpdateCellItems before PopulateGrids has created any cells.
        /// </summary>
        internal ReplacementCarCalendarWindow(ReplacementCarEntry currentReplacementCarEntry = null)
        {
            _currentReplacementCarEntry = currentReplacementCarEntry;
            InitializeComponent();
            PopulateGrids();
            AddReplacementCars();
            if (CurrentReplacementCarEntry != null)
                MoveDisplayTo(CurrentReplacementCarEntry.From);
            else
                MoveDisplayTo(DateTime.Today);
        }

        /// <summary>
        /// Adds the 7 weekday title TextBlocks to row 0 first, so they occupy Children[0..6]. It
        /// then adds 42 day controls for rows 1–6, which occupy Children[7..48] in row-major order.
        /// </summary>
        private void PopulateGrids()
        {
            for (int i = 0; i < NUMBER_OF_DAYS_IN_WEEK; i++)
            {
                TextBlock day = new TextBlock();
                day.Style = (Style)PART_CalendarItem.FindResource("DayTitleTextResourceKey");
                day.SetValue(Grid.RowProperty, 0);
                day.SetValue(Grid.ColumnProperty, i);

                PART_MonthGrid.Children.Add(day);
            }

            for (int row = 1; row < ROWS; row++)
            {
                for (int col = 0; col < COLS; col++)
                {
                    ReplacementCarCalendarDayControl PART_DayControl = new ReplacementCarCalendarDayControl();
                    PART_DayControl.SetValue(Grid.RowProperty, row);
                    PART_DayControl.SetValue(Grid.ColumnProperty, col);

                    PART_MonthGrid.Children.Add(PART_DayControl);
                }
            }
        }

        /// <summary>
        /// Recomputes the visible window from the date and redraws everything. The window starts N
        /// days before the month anchor, where N (1–7) counts the preceding-month days in the first
        /// row. It spans 42 days: with N = 2, the start is anchor − 2 and the end is just before
        /// anchor + 40.
        /// </summary>
        public void MoveDisplayTo(DateTime date)
        {
            this.DisplayDate = date;

            this.DisplayDateInternal = DateTimeHelper.DiscardDayTime(date);

            int numberOfDisplayedDaysFromPreviousMonth = GetNumberOfDisplayedDaysFromPreviousMonth(this.DisplayDateInternal);

            // NUMBER_OF_DAYS_IN_WEEK minus itself cancels out, so this is simply anchor − N.
            this.DisplayDateStartInternal = _calendar.AddDays(this.DisplayDateInternal, NUMBER_OF_DAYS_IN_WEEK - numberOfDisplayedDaysFromPreviousMonth - NUMBER_OF_DAYS_IN_WEEK);
            // 7*7 − 7 − N = 42 − N days after the anchor, minus 1 ms, ends on the last moment of
            // the bottom-right cell's day.
            this.DisplayDateEndInternal = _calendar.AddDays(this.DisplayDateInternal, NUMBER_OF_DAYS_IN_WEEK * 7 - NUMBER_OF_DAYS_IN_WEEK - numberOfDisplayedDaysFromPreviousMonth).AddMilliseconds(-1);

            UpdateCellItems();
        }

        /// <summary>
        /// The order matters: SetDayGrids stores each cell's date in its DataContext, and
        /// AddReplacementCarEntries reads those DataContexts to place the bookings.
        /// </summary>
        private void UpdateCellItems()
        {
            SetHeaderText();
            SetDayTitles();
            SetDayGrids();

            AddReplacementCarEntries();
        }

        private void SetHeaderText()
        {
            this.PART_HeaderText.Text = DateTimeHelper.ToYearMonthPatternString(this.DisplayDate, CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// DayNames starts with Sunday, so each column index is shifted by the culture's
        /// FirstDayOfWeek and wrapped. With Monday first (1), column 0 gets DayNames[1] and column
        /// 6 gets DayNames[0].
        /// </summary>
        private void SetDayTitles()
        {
            string[] dayNames = DateTimeHelper.GetDateFormat(CultureInfo.CurrentCulture).DayNames;

            for (int day = 0; day < NUMBER_OF_DAYS_IN_WEEK; day++)
            {
                TextBlock childItem = PART_MonthGrid.Children[day] as TextBlock;

                if (childItem != null && dayNames != null && dayNames.Length > 0)
                    childItem.Text = dayNames[(day + (int)DateTimeHelper.GetDateFormat(CultureInfo.CurrentCulture).FirstDayOfWeek) % dayNames.Length];
            }
        }

        /// <summary>
        /// Assigns each of the 42 cells its date, offset from the month anchor, and its label. The
        /// first day of any month is labelled with month and day so that month changes inside the
        /// grid stay visible.
        /// </summary>
        private void SetDayGrids()
        {
            DateTime firstOfMonth = DateTimeHelper.DiscardDayTime(this.DisplayDate);

            int numberOfDisplayedDaysFromPreviousMonth = GetNumberOfDisplayedDaysFromPreviousMonth(firstOfMonth);
            // In the first and last representable months, cells that would fall outside the
            // DateTime range are hidden instead of computed, which keeps AddDays from overflowing.
            bool isMinMonth = DateTimeHelper.CompareYearMonth(firstOfMonth, DateTime.MinValue) <= 0;
            bool isMaxMonth = DateTimeHelper.CompareYearMonth(firstOfMonth, DateTime.MaxValue) >= 0;
            int numberOfDaysInMonth = _calendar.GetDaysInMonth(firstOfMonth.Year, firstOfMonth.Month);

            CultureInfo culture = CultureInfo.CurrentCulture;

            for (int i = ROWS * COLS, childIndex = COLS; childIndex < i; childIndex++)
            {
                ReplacementCarCalendarDayControl childItem = PART_MonthGrid.Children[childIndex] as ReplacementCarCalendarDayControl;

                // For childIndex 7 (top-left cell) with N = 2, dayDiff is 7 − 2 − 7 = −2, two days
                // before the anchor.
                int dayDiff = childIndex - numberOfDisplayedDaysFromPreviousMonth - NUMBER_OF_DAYS_IN_WEEK;

                if (isMinMonth && dayDiff < 0 || isMaxMonth && dayDiff >= numberOfDaysInMonth)
                {
                    SetDayGridState(childItem, null);

                    childItem.DataContext = null;
                    childItem.DayText.Text = DateTimeHelper.ToDayString(null, culture);
                }
                else
                {
                    DateTime newDate = _calendar.AddDays(firstOfMonth, dayDiff);
                    SetDayGridState(childItem, newDate);

                    childItem.DataContext = newDate;
                    if (newDate.Day == 1)
                        childItem.DayText.Text = DateTimeHelper.ToMonthDayPatternString(newDate, culture);
                    else
                        childItem.DayText.Text = DateTimeHelper.ToDayString(newDate, culture);
                }
            }
        }

        /// <summary>
        /// Returns how many previous-month days fill the start of the first row, always 1–7. For a
        /// month starting Wednesday (3) with Monday first (1), the result is 2. When the month
        /// starts exactly on the first weekday, 0 becomes 7, so a full week of the previous month
        /// is shown.
        /// </summary>
        private int GetNumberOfDisplayedDaysFromPreviousMonth(DateTime firstOfMonth)
        {
            int result = (int)this._calendar.GetDayOfWeek(firstOfMonth) - (int)DateTimeHelper.GetDateFormat(CultureInfo.CurrentCulture).FirstDayOfWeek;
            // Normalises a negative difference into 0–6, e.g. Sunday (0) − Monday (1) = −1 becomes
            // 6.
            result = ((result % 7) + 7) % 7;
            return (result == 0 ? 7 : result);
        }

        /// <summary>
        /// A null date hides the cell and clears both highlights. Otherwise the cell is shown,
        /// shaded when it lies outside the displayed month, and marked when it is today.
        /// </summary>
        private void SetDayGridState(ReplacementCarCalendarDayControl childItem, DateTime? dateToAdd)
        {
            if (dateToAdd != null)
            {
                childItem.Visibility = Visibility.Visible;

                childItem.OutOfMonthBackground.Opacity = DateTimeHelper.CompareYearMonth(dateToAdd.Value, this.DisplayDateInternal) != 0 ? 1 : 0;
                childItem.TodayBackground.Opacity = DateTimeHelper.CompareDays(dateToAdd.Value, DateTime.Today) == 0 ? 1 : 0;
            }
            else
            {
                childItem.Visibility = Visibility.Hidden;
                childItem.OutOfMonthBackground.Opacity = 0;
                childItem.TodayBackground.Opacity = 0;
            }
        }

        /// <summary>
        /// Loads the bookings overlapping the 42-day window, queried with ISO-like start and end
        /// strings. Each booking is rendered as a line in every visible cell whose day lies between
        /// the booking's start day and end day inclusive.
        /// </summary>
        private void AddReplacementCarEntries()
        {
            List<ReplacementCarEntry> replacementCarEntries = new List<ReplacementCarEntry>();
            replacementCarEntries = ReplacementCarEntry.FindAll(new Dictionary<string, string> {
                { "datetime-start", this.DisplayDateStartInternal.ToString("yyyy-MM-ddTHH:mm:ss") },
                { "datetime-end", this.DisplayDateEndInternal.ToString("yyyy-MM-ddTHH:mm:ss") }
            });

            // spetial handling of editing a ReplacementCar entry
            if (CurrentReplacementCarEntry != null)
            {
                // The stored copy of the entry being edited is swapped for the in-memory one, so
                // unsaved changes show. The list is then re-sorted by start, so lines stay in
                // chronological order within each cell.
                replacementCarEntries.RemoveAll(x => x.Id == CurrentReplacementCarEntry.Id);
                replacementCarEntries.Add(CurrentReplacementCarEntry);
                replacementCarEntries.Sort((x, y) => x.From.CompareTo(y.From));
            }

            for (int i = ROWS * COLS, childIndex = COLS; childIndex < i; childIndex++)
            {
                ReplacementCarCalendarDayControl childItem = ((ReplacementCarCalendarDayControl)PART_MonthGrid.Children[childIndex]);
                if (childItem.DataContext is DateTime)
                {
                    DateTime date = (DateTime)childItem.DataContext;
                    // The cell is cleared before refilling because UpdateCellItems runs again on
                    // each navigation and each change of the current entry.
                    childItem.DayAppointments.Children.Clear();

                    foreach (ReplacementCarEntry replacementCarEntry in replacementCarEntries)
                    {
                        if (DateTimeHelper.DiscardTime(replacementCarEntry.From) <= date && date <= DateTimeHelper.DiscardTime(replacementCarEntry.To))
                        {
                            TextBlock content = new TextBlock();
                            // The start day gets "ab <time>" and the end day gets "bis <time>". A
                            // single-day booking gets both prefixes, and middle days show only the
                            // customer.
                            if (DateTimeHelper.DiscardTime(replacementCarEntry.From) == date)
                                content.Text += "ab " + DateTimeHelper.ToTimeString(replacementCarEntry.From, CultureInfo.CurrentCulture) + " ";
                            if (DateTimeHelper.DiscardTime(replacementCarEntry.To) == date)
                                content.Text += "bis " + DateTimeHelper.ToTimeString(replacementCarEntry.To, CultureInfo.CurrentCulture) + " ";
                            content.Text += replacementCarEntry.Entry.Customer;

                            // set style spetial if it is current replacement car entry
                            content.Background = (Brush)new BrushConverter().ConvertFromString(replacementCarEntry.ReplacementCar.CalendarColor ?? "Transparent");
                            // The entry being edited is wrapped in a Border with its own styles to
                            // set it apart; every other entry is added as a plain TextBlock.
                            if (this.CurrentReplacementCarEntry != null && replacementCarEntry.Id == this.CurrentReplacementCarEntry.Id)
                            {
                                content.Style = (Style)childItem.FindResource("CurrentDayAppointmentTextResourceKey");
                                Border childContent = new Border();
                                childContent.Style = (Style)childItem.FindResource("CurrentDayAppointmentBorderResourceKey");
                                childContent.Child = content;
                                childItem.DayAppointments.Children.Add(childContent);
                            }
                            else
                            {
                                content.Style = (Style)childItem.FindResource("DayAppointmentTextResourceKey");
                                childItem.DayAppointments.Children.Add(content);
                            }
                        }
                    }
                }
                else
                    childItem.DayAppointments.Children.Clear();
            }
        }

        /// <summary>
        /// Builds the legend: one coloured TextBlock per replacement car, with inactive cars
        /// marked. The colour falls back to Transparent when no calendar colour is set.
        /// </summary>
        private void AddReplacementCars()
        {
            foreach (ReplacementCar replacementCar in ReplacementCar.FindAll())
            {
                TextBlock childItem = new TextBlock();
                childItem.Style = (Style)stpReplacementCars.FindResource("ReplacementCarTextResourceKey");
                childItem.Text = replacementCar.Name;
                if (replacementCar.Inactive)
                    childItem.Text += " (Inaktiv)";
                childItem.Background = (Brush)new BrushConverter().ConvertFromString(replacementCar.CalendarColor ?? "Transparent");

                stpReplacementCars.Children.Add(childItem);
            }
        }

        private void PART_PreviousButton_Click(object sender, RoutedEventArgs e)
        {
            // The step is taken from DisplayDate, and AddMonths clamps the day, e.g. 31 March
            // minus one month gives 28 or 29 February.
            MoveDisplayTo(this.DisplayDate.AddMonths(-1));
        }

        private void PART_NextButton_Click(object sender, RoutedEventArgs e)
        {
            MoveDisplayTo(this.DisplayDate.AddMonths(1));
        }
    }
}
