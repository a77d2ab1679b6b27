/*
 * Shows one month of replacement car bookings as a six-week grid, with a legend of the replacement
 * cars beside it. The constructor builds the grid cells once, fills the legend and moves to the
 * booking's start date or to today. MoveDisplayTo fixes the 42-day range, then UpdateCellItems
 * sets the header, day titles and cells and reloads from the SQL database the bookings that
 * overlap that range. The child order of PART_MonthGrid is state that every fill step indexes
 * into: seven title blocks, then 42 day controls row by row. Setting CurrentReplacementCarEntry
 * redraws everything, with that booking taken from memory and highlighted.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using Dapper;
using Werkstattplaner.Controls;
using Werkstattplaner.Sql;
using Werkstattplaner.Utilities;

namespace Werkstattplaner
{
    public partial class ReplacementCarCalendarWindow : Window
    {
        /// <summary>
        /// The date the user navigated to, with its day and time kept; the header and the month
        /// buttons work from it, while the range fields below use the trimmed value.
        /// </summary>
        private DateTime DisplayDate { get; set; }
        //Temporal boundaries of the *entire* display of a Month within a
        //Calendar, *NOT* for the current displayed Month:
        //
        //Normally a month contains between 28 and 31 days, but the calendar UI
        //by design always displays start (end) of the  current month FROM (TO)
        //the first (last) Day(s)-Of-Week which precede(s) the Month's first day
        //and which follow the Month's last day respectively.
        //
        //See MoveDisplayTo for details about the concrete values.
        internal DateTime DisplayDateInternal { get; private set; }
        /// <summary>
        /// First day of the shown range, n days before DisplayDateInternal, where n (1 to 7) comes
        /// from GetNumberOfDisplayedDaysFromPreviousMonth.
        /// </summary>
        internal DateTime DisplayDateStartInternal { get; private set; }
        /// <summary>
        /// One millisecond before the day after the last cell, so the inclusive comparison in the
        /// booking query covers the whole last day.
        /// </summary>
        internal DateTime DisplayDateEndInternal { get; private set; }
        /// <summary>
        /// Backing field, written directly by the constructor so the setter's redraw does not run
        /// before the grid exists.
        /// </summary>
        private ReplacementCarEntry _currentReplacementCarEntry;
        public ReplacementCarEntry CurrentReplacementCarEntry
        {
            get
            {
                return _currentReplacementCarEntry;
            }
            set
            {
                _currentReplacementCarEntry = value;
                // Redraws the month and reloads bookings so the new booking is shown and
                // highlighted; MoveDisplayTo must already have set the range.
                UpdateCellItems();
            }
        }

        private const int COLS = 7;
        /// <summary>
        /// Seven rows: row 0 holds the day names and rows 1 to 6 hold the 42 day cells.
        /// </summary>
        private const int ROWS = 7;
        private const int NUMBER_OF_DAYS_IN_WEEK = 7;

        private readonly System.Globalization.Calendar _calendar = new GregorianCalendar();

        public ReplacementCarCalendarWindow(ReplacementCarEntry currentReplacementCarEntry = null)
        {
            // Assigned to the field, not the property, because the setter would call
            // UpdateCellItems and index grid children that PopulateGrids has not created yet.
            _currentReplacementCarEntry = currentReplacementCarEntry;
            InitializeComponent();
            // Must run before MoveDisplayTo, whose fill steps look up cells by child index.
            PopulateGrids();
            AddReplacementCars();

            // If currentReplacementCarEntry = null, open current date
            if (CurrentReplacementCarEntry != null)
            {
                MoveDisplayTo(CurrentReplacementCarEntry.From);
            }
            else
            {
                MoveDisplayTo(DateTime.Today);
            }
        }

        //Create and populate the various grids used to display the contents of
        //the calendar.
        private void PopulateGrids()
        {
            // Create day name dataTemplates
            for (var col = 0; col < COLS; col++)
            {
                // Title blocks are added first, so they become children 0 to 6, which SetDayTitles
                // reads by column.
                var dayTitleTemplate = new TextBlock();
                dayTitleTemplate.Style = (Style)this.PART_CalendarItem.FindResource("DayTitleTextResourceKey");
                dayTitleTemplate.SetValue(Grid.RowProperty, 0);
                dayTitleTemplate.SetValue(Grid.ColumnProperty, col);
                PART_MonthGrid.Children.Add(dayTitleTemplate);
            }

            // Create dayTemplates
            for (var row = 1; row < ROWS; row++)
            {
                for (var col = 0; col < COLS; col++)
                {
                    // Day controls follow row by row, so the cell at row r and column c is child
                    // 7*r + c, the index that SetDayGrids and AddReplacementCarEntries loop over.
                    var calendarTemplate = new ReplacementCarCalendarDayControl();
                    calendarTemplate.SetValue(Grid.RowProperty, row);
                    calendarTemplate.SetValue(Grid.ColumnProperty, col);
                    PART_MonthGrid.Children.Add(calendarTemplate);
                }
            }
        }

        public void MoveDisplayTo(DateTime date)
        {
            DisplayDate = date;
            // Day and time are discarded; the code below treats the result as the first of the
            // month.
            DisplayDateInternal = DateTimeHelper.DiscardDayTime(date);
            var numberOfDisplayedDaysFromPreviousMonth = GetNumberOfDisplayedDaysFromPreviousMonth(DisplayDateInternal);
            // Reduces to the first minus n days. Example: the first is a Wednesday and weeks start
            // on Monday, so n is 2 and the range starts on the Monday two days before.
            DisplayDateStartInternal = _calendar.AddDays(DisplayDateInternal, NUMBER_OF_DAYS_IN_WEEK - numberOfDisplayedDaysFromPreviousMonth - NUMBER_OF_DAYS_IN_WEEK);
            // Reduces to the first plus 42 minus n days, minus one millisecond. With n = 2 that is
            // the last moment of day first+39, so exactly the 42 days from first-2 are covered.
            DisplayDateEndInternal = _calendar.AddDays(DisplayDateInternal, (ROWS * NUMBER_OF_DAYS_IN_WEEK) - numberOfDisplayedDaysFromPreviousMonth - NUMBER_OF_DAYS_IN_WEEK).AddMilliseconds(-1);

            UpdateCellItems();
        }

        private void UpdateCellItems()
        {
            SetHeaderText();
            SetDayTitles();
            SetDayGrids();
            AddReplacementCarEntries();
        }

        private void SetHeaderText()
        {
            // Uses DisplayDate rather than the trimmed value; the helper formats year and month
            // only.
            PART_HeaderText.Text = DateTimeHelper.ToYearMonthPatternString(DisplayDate, CultureInfo.CurrentCulture);
        }

        private void SetDayTitles()
        {
            var dayNames = DateTimeHelper.GetDateFormat(CultureInfo.CurrentCulture).DayNames;
            for (var col = 0; col < COLS; col++)
            {
                var dayTitle = PART_MonthGrid.Children[col] as TextBlock;
                // Skips the column when the child is not a TextBlock or the culture gives no day
                // names, leaving its text as it was.
                if (dayTitle == null || (dayNames == null) || (dayNames.Length == 0)) continue;
                // DayNames is indexed from Sunday (0), so the column is shifted by the culture's
                // first weekday. Example: with Monday (1) first, column 0 gets DayNames[1] and
                // column 6 wraps to DayNames[0], Sunday.
                dayTitle.Text = dayNames[(col + (int) DateTimeHelper.GetDateFormat(CultureInfo.CurrentCulture).FirstDayOfWeek)%dayNames.Length];
            }
        }

        //Fill each day cell of the grid with its date and state:
        private void SetDayGrids()
        {
            var firstOfMonth = DateTimeHelper.DiscardDayTime(DisplayDate);
            var numberOfDisplayedDaysFromPreviousMonth = GetNumberOfDisplayedDaysFromPreviousMonth(firstOfMonth);
            // True only when the shown month is January of year 1; cells before the first are then
            // hidden, since their dates would fall below DateTime.MinValue.
            var beforeFirstOfMonth = DateTimeHelper.CompareYearMonth(firstOfMonth, DateTime.MinValue) <= 0;
            // Likewise true only for December of year 9999, where cells past the month's last day
            // are hidden.
            var afterLastOfMonth = DateTimeHelper.CompareYearMonth(firstOfMonth, DateTime.MaxValue) >= 0;
            var numberOfDaysInMonth = _calendar.GetDaysInMonth(firstOfMonth.Year, firstOfMonth.Month);
            var culture = CultureInfo.CurrentCulture;

            for (var child = COLS; child < (ROWS * COLS); child++)
            {
                var childItem = PART_MonthGrid.Children[child] as ReplacementCarCalendarDayControl;
                // Offset of the cell from the first of the month. With n = 2, child 7 gives -2
                // (two days into the previous month) and child 9 gives 0.
                var index = child - numberOfDisplayedDaysFromPreviousMonth - (COLS);
                if (!beforeFirstOfMonth || index >= 0)
                {
                    if (!(afterLastOfMonth) || (index < numberOfDaysInMonth))
                    {
                        var dateToAdd = _calendar.AddDays(firstOfMonth, index);
                        SetDayGridState(childItem, dateToAdd);
                        childItem.DataContext = dateToAdd;
                        // The first day of a month shows month and day, so a month change inside
                        // the grid is visible; other days show only the day.
                        if(dateToAdd.Day == 1)
                        {
                            childItem.DayText.Text = DateTimeHelper.ToMonthDayPatternString(dateToAdd, culture);
                        }
                        else
                        {
                            childItem.DayText.Text = DateTimeHelper.ToDayString(dateToAdd, culture);
                        }
                        continue;
                    }
                }
                // Hidden cells get a null DataContext, which AddReplacementCarEntries checks so
                // that it clears them instead of filling them.
                SetDayGridState(childItem, null);
                childItem.DataContext = null;
                childItem.DayText.Text = DateTimeHelper.ToDayString(null, culture);
            }
        }

        //Get the number of days displayed from the previous month.
        private int GetNumberOfDisplayedDaysFromPreviousMonth(DateTime firstOfMonth)
        {
            // Days between the week's first day and the first of the month, kept in 0 to 6 by
            // adding 7 before the modulo. Example: first on a Sunday (0), weeks from Monday (1):
            // (0 - 1 + 7) % 7 = 6.
            var numberOfDisplayedDaysFromPreviousMonth = ((int)_calendar.GetDayOfWeek(firstOfMonth) - (int)DateTimeHelper.GetDateFormat(CultureInfo.CurrentCulture).FirstDayOfWeek + (NUMBER_OF_DAYS_IN_WEEK)) % NUMBER_OF_DAYS_IN_WEEK;
            // Zero becomes 7, so when the month starts on the first weekday, a full week of the
            // previous month fills row 1 and the month begins in row 2.
            return numberOfDisplayedDaysFromPreviousMonth == 0 ? (NUMBER_OF_DAYS_IN_WEEK) : numberOfDisplayedDaysFromPreviousMonth;
        }

        private void SetDayGridState(ReplacementCarCalendarDayControl childItem, DateTime? dateToAdd)
        {
            if (dateToAdd != null)
            {
                childItem.Visibility = Visibility.Visible;

                //Highlight days that are not in the current month:
                if (DateTimeHelper.CompareYearMonth((DateTime)dateToAdd, DisplayDateInternal) != 0)
                {
                    childItem.OutOfMonthBackground.Opacity = 1;
                }
                else
                {
                    childItem.OutOfMonthBackground.Opacity = 0;
                }

                //Highlight today:
                if (DateTimeHelper.CompareDays((DateTime) dateToAdd, DateTime.Today) == 0)
                {
                    childItem.TodayBackground.Opacity = 1;
                }
                else
                {
                    childItem.TodayBackground.Opacity = 0;
                }

                return;
            }

            // Hidden cells also drop both highlights, so a reused cell keeps none from its
            // previous date.
            childItem.Visibility = Visibility.Hidden;
            childItem.OutOfMonthBackground.Opacity = 0;
            childItem.TodayBackground.Opacity = 0;
        }


        private void AddReplacementCarEntries()
        {
            var replacementCarEntries = new List<ReplacementCarEntry>();
            using (System.Data.IDbConnection dbConnection = new SqlConnection(Settings.SqlConnectionString))
            {
                if (CurrentReplacementCarEntry != null)
                {
                    // Bookings overlapping the range, meaning they start before its end and end
                    // after its start. The current booking's row is left out because the in-memory
                    // object is added below instead, so its unsaved edits are shown.
                    replacementCarEntries = dbConnection.Query<ReplacementCarEntry>("SELECT * FROM [replacement_car_entry] WHERE [from] <= @DisplayDateEndInternal AND [to] >= @DisplayDateStartInternal AND [id] <> @ID ORDER BY [from]", new { DisplayDateStartInternal, DisplayDateEndInternal, CurrentReplacementCarEntry.ID }).ToList();
                }
                else
                {
                    replacementCarEntries = dbConnection.Query<ReplacementCarEntry>("SELECT * FROM [replacement_car_entry] WHERE [from] <= @DisplayDateEndInternal AND [to] >= @DisplayDateStartInternal ORDER BY [from]", new { DisplayDateStartInternal, DisplayDateEndInternal }).ToList();
                }
            }

            if (CurrentReplacementCarEntry != null)
            {
                replacementCarEntries.Add(CurrentReplacementCarEntry);
                // Sorted again by From because the added booking was appended at the end, and the
                // list order sets the stacking of labels within each day.
                replacementCarEntries.Sort(delegate(ReplacementCarEntry x, ReplacementCarEntry y)
                {
                    return x.From.CompareTo(y.From);
                });
            }

            for (var i = COLS; i < (ROWS * COLS); i++)
            {
                var childItem = PART_MonthGrid.Children[i] as ReplacementCarCalendarDayControl;
                if (childItem.DataContext is DateTime)
                {
                    var currentDay = (DateTime) childItem.DataContext;
                    // Labels from the previous redraw are removed before new ones are added.
                    childItem.DayAppointments.Children.Clear();

                    foreach (var replacementCarEntry in replacementCarEntries)
                    {
                        // Only dates count, so a booking covers every day from its start day to
                        // its end day. Example: Monday 08:00 to Wednesday 17:00 puts a label on
                        // Monday, Tuesday and Wednesday.
                        if (DateTimeHelper.DiscardTime(replacementCarEntry.From) <= currentDay && currentDay <= DateTimeHelper.DiscardTime(replacementCarEntry.To))
                        {
                            var textBlock = new TextBlock();
                            // The start day gets an "ab" time and the end day a "bis" time; a
                            // one-day booking gets both, and the days in between show only the
                            // customer.
                            if (DateTimeHelper.DiscardTime(replacementCarEntry.From) == currentDay)
                            {
                                textBlock.Text += "ab " + DateTimeHelper.ToTimeString(replacementCarEntry.From, CultureInfo.CurrentCulture) + " ";
                            }

                            if (DateTimeHelper.DiscardTime(replacementCarEntry.To) == currentDay)
                            {
                                textBlock.Text += "bis " + DateTimeHelper.ToTimeString(replacementCarEntry.To, CultureInfo.CurrentCulture) + " ";
                            }

                            textBlock.Text += replacementCarEntry.Entry.Customer;
                            // Cars without a calendar colour get a transparent background.
                            textBlock.Background = (Brush)new BrushConverter().ConvertFromString(replacementCarEntry.Replacement_car.Calendar_color ?? "Transparent");

                            // The booking being edited is matched by ID and wrapped in a border
                            // with the highlight styles.
                            if (CurrentReplacementCarEntry != null && replacementCarEntry.ID == CurrentReplacementCarEntry.ID)
                            {
                                textBlock.Style = (Style) childItem.FindResource("CurrentDayAppointmentTextResourceKey");

                                var border = new Border();
                                border.Style = (Style) childItem.FindResource("CurrentDayAppointmentBorderResourceKey");

                                border.Child = textBlock;
                                childItem.DayAppointments.Children.Add(border);
                            }
                            else
                            {
                                textBlock.Style = (Style) childItem.FindResource("DayAppointmentTextResourceKey");

                                childItem.DayAppointments.Children.Add(textBlock);
                            }
                        }
                    }
                }
                else
                {
                    // Cells hidden by SetDayGrids are emptied.
                    childItem.DayAppointments.Children.Clear();
                }
            }
        }

        private void AddReplacementCars()
        {
            using (System.Data.IDbConnection dbConnection = new SqlConnection(Settings.SqlConnectionString))
            {
                var replacementCars = new List<ReplacementCar>();
                // Loads only cars not marked deleted; the car list window uses the same query.
                replacementCars = dbConnection.Query<ReplacementCar>("SELECT * FROM [replacement_car] WHERE [deleted] = 0").ToList();

                foreach (var replacementCar in replacementCars)
                {
                    var textBlock = new TextBlock();
                    textBlock.Style = (Style)stpReplacementCars.FindResource("ReplacementCarTextResourceKey");
                    textBlock.Text = replacementCar.Name;
                    // Inactive cars stay in the legend with a suffix.
                    if (replacementCar.Inactive)
                    {
                        textBlock.Text += " (Inaktiv)";
                    }
                    textBlock.Background = (Brush)new BrushConverter().ConvertFromString(replacementCar.Calendar_color ?? "Transparent");
                    stpReplacementCars.Children.Add(textBlock);
                }
            }
        }

        // These event handlers are for the movement buttons. See the xaml file for
        // details.
        private void PART_PreviousButton_Click(object sender, RoutedEventArgs e)
        {
            // Steps from DisplayDate, so AddMonths keeps the day where it can and otherwise clamps
            // it; for example, 31 January goes to the last day of February.
            MoveDisplayTo(DisplayDate.AddMonths(-1));
        }

        private void PART_NextButton_Click(object sender, RoutedEventArgs e)
        {
            MoveDisplayTo(DisplayDate.AddMonths(1));
        }
    }
}
