// Stand-in for the device the IDE talks to (not in the project): a password and a real-time clock kept in memory.
// When Offline is set, every access fails with DeviceOfflineException, as with a device that is not connected.
using System;
using System.Security.Cryptography;
using Jalmenex.ExternalInterfaces;

namespace JalmenexHost
{
    public class Device
    {
        public bool Offline { get; set; }

        public bool IsNotPasswordProtected()
        {
            ThrowIfOffline();
            return string.IsNullOrEmpty(_password);
        }

        /// <exception cref="CryptographicException">the old password is wrong</exception>
        public void SetPassword(string newPassword, string oldPassword)
        {
            ThrowIfOffline();
            if (!string.Equals(_password, oldPassword ?? string.Empty, StringComparison.Ordinal))
            {
                throw new CryptographicException("The old password is wrong.");
            }
            _password = newPassword ?? string.Empty;
        }

        /// <summary>The clock's date and time now, in its time zone: it runs on from when it was last set.</summary>
        public RealDateTime ReadDateTime()
        {
            ThrowIfOffline();
            return new RealDateTime(_clockSetTo + (DateTime.UtcNow - _clockSetAt), _timeZone);
        }

        public void WriteDateTime(RealDateTime dateTime)
        {
            ThrowIfOffline();
            _clockSetTo = dateTime.Date;
            _timeZone = dateTime.TimeZone;
            _clockSetAt = DateTime.UtcNow;
        }

        private void ThrowIfOffline()
        {
            if (Offline)
            {
                throw new DeviceOfflineException("The device is not connected.");
            }
        }

        private string _password = string.Empty;

        // A clock never set since the device was made starts at 2000-01-01 00:00 UTC.
        private DateTime _clockSetTo = new DateTime(2000, 1, 1);
        private DateTime _clockSetAt = DateTime.UtcNow;
        private TimeZoneInfo _timeZone = TimeZoneInfo.Utc;
    }
}
