/*
 * Formats and compares dates for display. Each string formatter takes its pattern from the
 * Gregorian DateTimeFormatInfo that GetDateFormat derives from a culture, and returns an empty
 * string for a null date. The other helpers drop or combine day and time parts.
 */
using System;
using System.Globalization;

namespace Werkstattplaner.Utilities
{
    static class DateTimeHelper
    {
        /// <summary>
        /// Formats year and month only, e.g. "March 2024" under en-US, using the Gregorian format
        /// info as the provider.
        /// </summary>
        public static string ToYearMonthPatternString(DateTime? date, CultureInfo culture)
        {
            string s = string.Empty;
            DateTimeFormatInfo info = GetDateFormat(culture);

            if (date.HasValue && info != null)
            {
                s = date.Value.ToString(info.YearMonthPattern, info);
            }

            return s;
        }

        /// <summary>
        /// Picks a Gregorian format. It uses the culture's own format if its default calendar is
        /// Gregorian. Otherwise it prefers a clone with a Localized Gregorian optional calendar,
        /// then the first Gregorian optional calendar, and as a last resort the invariant culture
        /// with a new GregorianCalendar. It never returns null for a non-null culture.
        /// </summary>
        internal static DateTimeFormatInfo GetDateFormat(CultureInfo culture)
        {
            if (culture.Calendar is GregorianCalendar)
            {
                // The default calendar for the user's culture is already a GregorianCalendar.
                // Just return it.
                return culture.DateTimeFormat;
            }

            GregorianCalendar foundCalendar = null;
            DateTimeFormatInfo info = null;

            // Search the current optional calendar for a possible GregorianCalendar.
            foreach (System.Globalization.Calendar optionalCalendar in culture.OptionalCalendars)
            {
                if (optionalCalendar is GregorianCalendar)
                {
                    if (foundCalendar == null)
                    {
                        // We found a GregorianCalendar.
                        foundCalendar = optionalCalendar as GregorianCalendar;
                    }
                    if (((GregorianCalendar)optionalCalendar).CalendarType == GregorianCalendarTypes.Localized)
                    {
                        // We found a GregorianCalendarType.Localized calendar. 
                        // This is the best to use - break!
                        foundCalendar = optionalCalendar as GregorianCalendar;
                        break;
                    }
                }
            }

            if (foundCalendar == null)
            {
                // No appropriate calendar found? Use the invariant culture and
                // replace its calendar with the GregorianCalendar:
                info = ((CultureInfo)CultureInfo.InvariantCulture.Clone()).DateTimeFormat;
                // The clone is writable, whereas setting Calendar on the read-only invariant
                // format would throw InvalidOperationException.
                info.Calendar = new GregorianCalendar();
            }
            else
            {
                // A usable calendar was found. Clone the user's culture and use it:
                info = ((CultureInfo)culture.Clone()).DateTimeFormat;
                // Changing the clone leaves the caller's culture and its calendar untouched.
                info.Calendar = foundCalendar;
            }
            return info;
        }

        /// <summary>
        /// Keeps only year and month: 2024-03-17 14:30 becomes 2024-03-01 00:00.
        /// </summary>
        public static DateTime DiscardDayTime(this DateTime d)
        {
            return new DateTime(d.Year, d.Month, 1, 0, 0, 0);
        }

        public static DateTime? DiscardTime(DateTime? d)
        {
            if (!d.HasValue)
            {
                return null;
            }

            return d.Value.Date;
        }

        /// <summary>
        /// Compares whole days only: 2024-03-17 23:59 and 2024-03-17 00:01 give 0, and a negative
        /// or positive result shows the order.
        /// </summary>
        public static int CompareDays(this DateTime dt1, DateTime dt2)
        {
            return DateTime.Compare(DateTimeHelper.DiscardTime(dt1).Value, DateTimeHelper.DiscardTime(dt2).Value);
        }

        /// <summary>
        /// Returns the signed number of months between the two, not just -1/0/1: 2024-01 against
        /// 2023-11 gives 12 + (1 - 11) = 2.
        /// </summary>
        public static int CompareYearMonth(this DateTime dt1, DateTime dt2)
        {
            return (dt1.Year - dt2.Year) * 12 + (dt1.Month - dt2.Month);
        }

        /// <summary>
        /// Gives the day of the month as a number without leading zero, e.g. "7".
        /// </summary>
        public static string ToDayString(DateTime? date, CultureInfo culture)
        {
            string s = string.Empty;
            DateTimeFormatInfo info = GetDateFormat(culture);

            if (date.HasValue && info != null)
            {
                s = date.Value.Day.ToString(info);
            }

            return s;
        }
        
        /// <summary>
        /// The pattern comes from the given culture, but no provider is passed, so separators and
        /// AM/PM designators come from the current thread culture.
        /// </summary>
        public static string ToTimeString(DateTime? date, CultureInfo culture)
        {
            string s = string.Empty;
            DateTimeFormatInfo info = GetDateFormat(culture);

            if (date.HasValue && info != null)
            {
                s = date.Value.ToString(info.ShortTimePattern);
            }

            return s;
        }

        public static string ToMonthDayPatternString(DateTime? date, CultureInfo culture)
        {
            string s = string.Empty;
            DateTimeFormatInfo info = GetDateFormat(culture);

            if (date.HasValue && info != null)
            {
                s = date.Value.ToString(info.MonthDayPattern, info);
            }

            return s;
        }

        /// <summary>
        /// Takes the day from the first value and hour, minute and second from the second, dropping
        /// milliseconds: 2024-05-06 with 08:30:15 gives 2024-05-06 08:30:15, with Kind Unspecified.
        /// </summary>
        public static DateTime CombineDateAndTime(this DateTime date, DateTime Time)
        {
            return new DateTime(date.Year, date.Month, date.Day, Time.Hour, Time.Minute, Time.Second);
        }
    }
}
