using System;
using UnityEngine;

public static class DateTimeExtensions
{
    // Extension methods must be defined in a static class
    public static DateTime StartOfWeek(this DateTime dt, DayOfWeek startOfWeek)
    {
        // The +7 keeps the result in 0..6. With Wednesday and a Monday start: (7 + (3 - 1)) % 7 =
        // 2 days back.
        int diff = (7 + (dt.DayOfWeek - startOfWeek)) % 7;
        return dt.AddDays(-1 * diff).Date;
    }

}
