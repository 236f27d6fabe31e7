using System;

namespace meldaRel
{
    /// <summary>
    /// Offset of this machine's local time from UTC, as MobileDataSet stamps it on an uploaded
    /// chart.
    /// </summary>
    internal static class TimeZoneTools
    {
        public static long UtcOffsetTicks
        {
            get { return TimeZoneInfo.Local.GetUtcOffset(DateTime.Now).Ticks; }
        }
    }
}
