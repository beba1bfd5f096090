using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Manager of the school calendar screen; holds only what its callers use.
/// </summary>
public class CalendarManager : MonoBehaviour
{
    /// <summary>
    /// Time of the last calendar build; DateTime.MinValue makes the calendar rebuild.
    /// </summary>
    public static DateTime lastRefresh = DateTime.MinValue;

    public class Calendar
    {
        /// <summary>
        /// Turns an all-day event's date, "yyyy-MM-dd" as Google Calendar gives it, into a DateTime.
        /// </summary>
        public static DateTime ConvertToDateTime(string date) => DateTime.ParseExact(date, "yyyy-MM-dd", CultureInfo.InvariantCulture);
    }
}
