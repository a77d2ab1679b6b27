/*
 * Shows a month as a grid of day cells, lets the user pick a day, and marks each day with the
 * replacement cars booked on it. PopulateGrids builds the grid once, and every later change goes
 * through MoveDisplayTo. MoveDisplayTo works out which 42 days the grid covers and calls
 * UpdateCellItems, which redraws the header, the weekday titles, the day cells and the car markers
 * in that order. The day cells are found by their index in PART_MonthGrid.Children, so the grid
 * layout must stay fixed. Car entries are fetched again only when the covered date range changes;
 * otherwise the cached list is reused.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Werkstattplaner.Models;
using Werkstattplaner.Utilities;

namespace Werkstattplaner.Controls
{
    public partial class MonthCalendarControl : UserControl
    {
        /// <summary>
        /// Bubbling routed event raised after a click on a day cell has updated SelectedDate, so
        /// handlers can read the new value.
        /// </summary>
        public static readonly RoutedEvent DateSelectedEvent = EventManager.RegisterRoutedEvent("DateSelected", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(MonthCalendarControl));

        public event RoutedEventHandler DateSelected
        {
            add { AddHandler(DateSelectedEvent, value); }
            remove { RemoveHandler(DateSelectedEvent, value); }
        }

        /// <summary>
        /// Row 0 of the grid holds the weekday titles and rows 1 to 6 hold 6 × 7 = 42 day cells.
        /// Children 0–6 are therefore the titles and children 7–48 are the cells.
        /// </summary>
        private const int COLS = 7;
        private const int ROWS = 7;
        private const int NUMBER_OF_DAYS_IN_WEEK = 7;

        private System.Globalization.Calendar _calendar = new GregorianCalendar();

        private DateTime _selectedDate;
        public DateTime SelectedDate
        {
            get { return _selectedDate; }
            // Time of day is dropped before the comparison, so setting the same day again does
            // nothing. A real change moves the display to the month of the new day, which also
            // repaints the selection highlight.
            set
            {
                if (_selectedDate != DateTimeHelper.DiscardTime(value).Value)
                {
                    _selectedDate = DateTimeHelper.DiscardTime(value).Value;
                    MoveDisplayTo(this.SelectedDate);
                }
            }
        }

        /// <summary>
        /// Keeps the full date, including the day, that was passed to MoveDisplayTo; the header
        /// text and month navigation use it.
        /// </summary>
        private DateTime DisplayDate { get; set; }

        /// <summary>
        /// Display date after DiscardDayTime; the offset arithmetic treats it as the first day of
        /// the shown month.
        /// </summary>
        internal DateTime DisplayDateInternal { get; private set; }

        /// <summary>
        /// First and last instant covered by the 42 cells; a change to either value triggers a new
        /// fetch of car entries.
        /// </summary>
        internal DateTime DisplayDateStartInternal { get; private set; }

        internal DateTime DisplayDateEndInternal { get; private set; }

        /// <summary>
        /// Entries from the last successful fetch; they are redrawn without querying again when the
        /// range has not changed.
        /// </summary>
        private List<ReplacementCarEntry> replacementCarEntries = new List<ReplacementCarEntry>();

        /// <summary>
        /// _selectedDate is set directly rather than through the setter because the grid does not
        /// exist yet. PopulateGrids must run before MoveDisplayTo, since the redraw methods look up
        /// cells by child index.
        /// </summary>
        public MonthCalendarControl()
        {
            _selectedDate = DateTimeHelper.DiscardTime(DateTime.Today).Value;
            InitializeComponent();

            this.PopulateGrids();
            this.MoveDisplayTo(this.SelectedDate);
        }

        private void RaiseDateSelectedEvent()
        {
            RoutedEventArgs args = new RoutedEventArgs(DateSelectedEvent);
            this.RaiseEvent(args);
        }

        private void PopulateGrids()
        {
            // Add in the day headers.
            for (int i = 0; i < COLS; i++)
            {
                TextBlock txtBlock = new TextBlock();
                txtBlock.Style = (Style)this.PART_CalendarItem.FindResource("DayTitleTextResourceKey");
                txtBlock.SetValue(Grid.RowProperty, 0);
                txtBlock.SetValue(Grid.ColumnProperty, i);

                this.PART_MonthGrid.Children.Add(txtBlock);
            }

            // Add in the day cells for the displayed month.
            for (int i = 1; i < ROWS; i++)
            {
                for (int j = 0; j < COLS; j++)
                {
                    MonthCalendarDayControl monthCalendarDayControl = new MonthCalendarDayControl();
                    monthCalendarDayControl.SetValue(Grid.RowProperty, i);
                    monthCalendarDayControl.SetValue(Grid.ColumnProperty, j);
                    // Day cells carry no date in their own event; the handler reads the date from
                    // the cell's DataContext.
                    monthCalendarDayControl.DateSelected += this.MonthCalendarDayControl_DateSelected;

                    this.PART_MonthGrid.Children.Add(monthCalendarDayControl);
                }
            }
        }


        /// <summary>
        /// On the first call the old range is the DateTime default, so the range always differs and
        /// entries are fetched.
        /// </summary>
        private void MoveDisplayTo(DateTime date)
        {
            DateTime old_DisplayDateStartInternal = DisplayDateStartInternal;
            DateTime old_DisplayDateEndInternal = DisplayDateEndInternal;

            this.DisplayDate = date;
            this.DisplayDateInternal = date.DiscardDayTime();

            int numberOfDaysFromPreviousMonth = GetNumberOfDisplayedDaysFromPreviousMonth(this.DisplayDateInternal);
            // The offset works out to -n, where n is the number of leading days from the previous
            // month. With n = 2 the grid starts two days before the first of the month.
            DisplayDateStartInternal = _calendar.AddDays(this.DisplayDateInternal, NUMBER_OF_DAYS_IN_WEEK - numberOfDaysFromPreviousMonth - COLS);
            // The offset is 42 − n days, minus 1 ms, which is the last instant of the final cell.
            // With n = 2 the range ends at the last millisecond of first + 39 days, so the cells
            // cover offsets −2 to 39.
            DisplayDateEndInternal = _calendar.AddDays(this.DisplayDateInternal, (ROWS * COLS) - numberOfDaysFromPreviousMonth - COLS).AddMilliseconds(-1);

            bool fetchReplacementCarEntries = old_DisplayDateStartInternal != DisplayDateStartInternal || old_DisplayDateEndInternal != DisplayDateEndInternal;
            this.UpdateCellItems(fetchReplacementCarEntries);
        }

        /// <summary>
        /// Public so callers can pass true and force a fresh fetch for an unchanged range.
        /// </summary>
        public void UpdateCellItems(bool fetchReplacementCarEntries)
        {
            this.SetHeaderText();
            this.SetDayTitles();
            this.SetDayGrids();
            AddReplacementCarMarkers(fetchReplacementCarEntries);
        }

        private void SetHeaderText()
        {
            this.PART_HeaderText.Text = DateTimeHelper.ToYearMonthPatternString(this.DisplayDate, CultureInfo.CurrentCulture);
        }

        private void SetDayTitles()
        {
            string[] dayTitles = DateTimeHelper.GetDateFormat(CultureInfo.CurrentCulture).ShortestDayNames;
            for (int i = 0; i < COLS; i++)
            {
                TextBlock childItem = this.PART_MonthGrid.Children[i] as TextBlock;

                if ((childItem != null) && (dayTitles != null) && (dayTitles.Length > 0))
                {
                    // ShortestDayNames starts at Sunday, so the array is rotated by
                    // FirstDayOfWeek. With a Monday start, column 0 gets index 1 (Monday) and
                    // column 6 gets (6+1) % 7 = 0 (Sunday).
                    childItem.Text = dayTitles[(i + (int)DateTimeHelper.GetDateFormat(CultureInfo.CurrentCulture).FirstDayOfWeek) % dayTitles.Length];
                }
            }
        }

        private void SetDayGrids()
        {
            DateTime dayInMonth = this.DisplayDate.DiscardDayTime();
            int numberOfDaysFromPreviousMonth = GetNumberOfDisplayedDaysFromPreviousMonth(dayInMonth);
            // In the first or last month DateTime can represent, cells outside that month are
            // hidden, because AddDays would go out of range for them.
            bool isMinMonth = dayInMonth.CompareYearMonth(DateTime.MinValue) <= 0;
            bool isMaxMonth = dayInMonth.CompareYearMonth(DateTime.MaxValue) >= 0;
            int numberOfDaysInMonth = _calendar.GetDaysInMonth(dayInMonth.Year, dayInMonth.Month);

            // Format the dates in the month grid.
            System.Globalization.CultureInfo culture = CultureInfo.CurrentCulture;

            // Skip the first row. It contains the column titles.
            for (int dayGridIndex = COLS; dayGridIndex < (ROWS * COLS); dayGridIndex++)
            {
                MonthCalendarDayControl childItem = this.PART_MonthGrid.Children[dayGridIndex] as MonthCalendarDayControl;
                // Cell index 7 minus n minus 7 gives offset −n. With n = 2, index 7 shows the
                // first − 2 days and index 9 shows the first.
                int offset = dayGridIndex - numberOfDaysFromPreviousMonth - COLS;
                if ((!isMinMonth || (offset >= 0)) && (!isMaxMonth || (offset < numberOfDaysInMonth)))
                {
                    DateTime date = _calendar.AddDays(dayInMonth, offset);

                    this.SetDayGridState(childItem, date);
                    childItem.DataContext = date;
                    childItem.DayText.Text = DateTimeHelper.ToDayString(date, culture);
                }
                else
                {
                    // Hidden cells get a null DataContext; AddReplacementCarMarkers uses that to
                    // clear their markers.
                    this.SetDayGridState(childItem, null);
                    childItem.DataContext = null;
                    childItem.DayText.Text = DateTimeHelper.ToDayString(null, culture);
                }
            }
        }

        /// <summary>
        /// Counts how many cells before the first of the month belong to the previous month. With
        /// the first on a Wednesday (3) and weeks starting Monday (1), (3 − 1 + 7) % 7 = 2.
        /// </summary>
        private int GetNumberOfDisplayedDaysFromPreviousMonth(DateTime firstOfMonth)
        {
            int numberOfDaysFromPreviousMonth = ((int)_calendar.GetDayOfWeek(firstOfMonth) - (int)DateTimeHelper.GetDateFormat(CultureInfo.CurrentCulture).FirstDayOfWeek + NUMBER_OF_DAYS_IN_WEEK) % NUMBER_OF_DAYS_IN_WEEK;
            // A result of 0 becomes 7, so when the month starts on the first weekday, the whole
            // first row shows the previous month.
            return (numberOfDaysFromPreviousMonth != 0) ? numberOfDaysFromPreviousMonth : NUMBER_OF_DAYS_IN_WEEK;
        }

        private void SetDayGridState(MonthCalendarDayControl childItem, DateTime? dateToAdd)
        {
            if (dateToAdd != null)
            {
                childItem.Visibility = Visibility.Visible;

                // Days from the neighbouring months get the out-of-month text style, compared
                // against the shown month rather than the selected date.
                if (dateToAdd.Value.CompareYearMonth(this.DisplayDateInternal) != 0)
                {
                    childItem.DayText.Style = (Style)childItem.FindResource("OutOfMonthTextResourceKey");
                }
                else
                {
                    childItem.DayText.Style = (Style)childItem.FindResource("DefaultTextResourceKey");
                }

                if (dateToAdd.Value.CompareDays(DateTime.Today) == 0)
                {
                    childItem.TodayBackground.Opacity = 1;
                }
                else
                {
                    childItem.TodayBackground.Opacity = 0;
                }

                if (dateToAdd.Value.CompareDays(SelectedDate) == 0)
                {
                    childItem.DayButton.Style = (Style)childItem.FindResource("SelectedDayButtonResourceKey");
                }
                else
                {
                    childItem.DayButton.Style = (Style)childItem.FindResource("DefaultButtonResourceKey");
                }
            }
            else
            {
                childItem.Visibility = Visibility.Hidden;
                childItem.DayText.Style = (Style)childItem.FindResource("DefaultTextResourceKey");
                childItem.TodayBackground.Opacity = 0;
                childItem.DayButton.Style = (Style)childItem.FindResource("DefaultButtonResourceKey");
            }
        }

        /// <summary>
        /// When the flag is false, markers are rebuilt from the cached entries; this is the case
        /// after a selection change within the same range.
        /// </summary>
        private void AddReplacementCarMarkers(bool fetchReplacementCarEntries)
        {
            if (fetchReplacementCarEntries)
            {
                try
                {
                    Dictionary<string, string> maps = new Dictionary<string, string>
                    {
                        { "datetime-start", DisplayDateStartInternal.ToString("yyyy-MM-ddTHH:mm:ss") },
                        { "datetime-end", DisplayDateEndInternal.ToString("yyyy-MM-ddTHH:mm:ss") }
                    };
                    // If FindAll throws, the previous list stays and its markers are drawn
                    // instead.
                    replacementCarEntries = ReplacementCarEntry.FindAll(maps);
                }
                catch
                {
                }
            }
            
            for (int dayGridIndex = COLS; dayGridIndex < (ROWS * COLS); dayGridIndex++)
            {
                if (this.PART_MonthGrid.Children[dayGridIndex] is MonthCalendarDayControl cell)
                {
                    if (cell.DataContext is DateTime dt)
                    {
                        cell.DayAppointments.Children.Clear();
                        // Holds the car ids already marked on this day, so a car with overlapping
                        // entries gets a single marker.
                        List<int> ids = new List<int>();
                        foreach (var entry in replacementCarEntries)
                        {
                            // From and To lose their time, so an entry marks every day from its
                            // start day to its end day, both inclusive.
                            if (DateTimeHelper.DiscardTime(entry.From) <= dt && dt <= DateTimeHelper.DiscardTime(entry.To) && !ids.Contains(entry.ReplacementCar.Id))
                            {
                                ids.Add(entry.ReplacementCar.Id);
                                var textblock = new TextBlock
                                {
                                    ToolTip = entry.ReplacementCar.Name,
                                    Foreground = (Brush)new BrushConverter().ConvertFromString(entry.ReplacementCar.CalendarColor ?? "Transparent"),
                                    Style = (Style)cell.FindResource("AppointmentTextResourceKey"),
                                };
                                cell.DayAppointments.Children.Add(textblock);
                            }
                        }
                    }
                    else
                    {
                        cell.DayAppointments.Children.Clear();
                    }
                }
            }
        }
        /// <summary>
        /// Only the shown month changes, not SelectedDate. AddMonths clamps the day, so 31 January
        /// becomes 28 or 29 February.
        /// </summary>
        private void PART_PreviousButton_Click(object sender, RoutedEventArgs e)
        {
            this.MoveDisplayTo(this.DisplayDate.AddMonths(-1));
        }

        private void PART_NextButton_Click(object sender, RoutedEventArgs e)
        {
            this.MoveDisplayTo(this.DisplayDate.AddMonths(1));
        }

        private void MonthCalendarDayControl_DateSelected(object sender, RoutedEventArgs e)
        {
            // Hidden cells have a null DataContext, but they are not clickable, so only dated
            // cells reach this cast. The setter runs before the event is raised, so listeners see
            // the new date.
            this.SelectedDate = (DateTime)((MonthCalendarDayControl)sender).DataContext;
            
            this.RaiseDateSelectedEvent();
        }
    }
}
