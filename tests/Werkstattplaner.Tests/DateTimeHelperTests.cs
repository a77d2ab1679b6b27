using System;
using System.Globalization;
using Werkstattplaner.Utilities;
using Xunit;

namespace Werkstattplaner.Tests
{
    /// <summary>
    /// The date rules that the month calendar, the replacement car calendar and the entry editor
    /// rest on, called as those callers call them.
    /// </summary>
    public class DateTimeHelperTests
    {
        [Fact]
        public void CombineDateAndTime_takes_the_day_from_the_date_and_the_time_from_the_setting()
        {
            // The entry editor: the chosen day with the default delivery time of the settings.
            DateTime combined = new DateTime(2026, 12, 14, 23, 59, 0).CombineDateAndTime(new DateTime(1753, 1, 1, 8, 30, 15, 500));

            Assert.Equal(new DateTime(2026, 12, 14, 8, 30, 15), combined);
        }

        [Fact]
        public void DiscardDayTime_gives_the_first_of_the_month_at_midnight()
        {
            Assert.Equal(new DateTime(2020, 3, 1), new DateTime(2020, 3, 17, 14, 5, 0).DiscardDayTime());
        }

        [Fact]
        public void CompareYearMonth_counts_months_across_years_and_ignores_the_day()
        {
            Assert.Equal(3, new DateTime(2021, 2, 1).CompareYearMonth(new DateTime(2020, 11, 30)));
            Assert.Equal(-3, new DateTime(2020, 11, 30).CompareYearMonth(new DateTime(2021, 2, 1)));
            Assert.Equal(0, new DateTime(2021, 2, 28).CompareYearMonth(new DateTime(2021, 2, 1)));
            // The calendars hide the cells before the first month a DateTime can hold.
            Assert.True(new DateTime(1, 1, 1).CompareYearMonth(DateTime.MinValue) <= 0);
        }

        [Fact]
        public void CompareDays_ignores_the_time_of_day()
        {
            Assert.Equal(0, new DateTime(2026, 12, 14, 23, 59, 0).CompareDays(new DateTime(2026, 12, 14)));
            Assert.True(new DateTime(2026, 12, 13, 23, 59, 0).CompareDays(new DateTime(2026, 12, 14)) < 0);
        }

        [Fact]
        public void GetDateFormat_uses_a_gregorian_calendar_where_the_culture_has_another()
        {
            CultureInfo thai = new CultureInfo("th-TH");
            Assert.IsNotType<GregorianCalendar>(thai.Calendar);

            Assert.IsType<GregorianCalendar>(DateTimeHelper.GetDateFormat(thai).Calendar);
            // So the calendar headers show the Gregorian year, not the Buddhist one (2569).
            Assert.Contains("2026", DateTimeHelper.ToYearMonthPatternString(new DateTime(2026, 12, 1), thai));
        }

        [Fact]
        public void ToMonthDayPatternString_formats_in_the_given_culture_not_the_threads()
        {
            // The calendar windows pass the culture of their language, which may differ from the
            // thread's.
            CultureInfo threadCulture = CultureInfo.CurrentCulture;
            try
            {
                CultureInfo.CurrentCulture = new CultureInfo("th-TH");

                Assert.Equal("14. Dezember", DateTimeHelper.ToMonthDayPatternString(new DateTime(2026, 12, 14), new CultureInfo("de-DE")));
            }
            finally
            {
                CultureInfo.CurrentCulture = threadCulture;
            }
        }

        [Fact]
        public void Text_helpers_give_empty_text_without_a_date()
        {
            // Hidden calendar cells have no date and show no day number.
            Assert.Equal("", DateTimeHelper.ToDayString(null, CultureInfo.InvariantCulture));
            Assert.Equal("", DateTimeHelper.ToYearMonthPatternString(null, CultureInfo.InvariantCulture));
            Assert.Null(DateTimeHelper.DiscardTime(null));
            Assert.Equal("7", DateTimeHelper.ToDayString(new DateTime(2026, 12, 7), CultureInfo.InvariantCulture));
        }
    }
}
