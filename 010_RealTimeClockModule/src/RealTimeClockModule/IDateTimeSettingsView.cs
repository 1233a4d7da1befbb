/*
 * Lets the presenter push the current time and zone into a view.
 */
using System;

namespace RealTimeClockModule.ApplicationLayer
{
    public interface IDateTimeSettingsView
    {
        void UpdateDateTime(DateTime realDateTime);
        void UpdateTimeZone(TimeZoneInfo timeZone);
    }
}
