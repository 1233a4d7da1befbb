/*
 * Tests the real-time clock panel end to end through the host. Each test opens the panel with
 * Start and reaches its presenter through the tree node. It then sets named controls with Find,
 * presses buttons with Click, and checks the presenter, the controls, a Device's clock or the
 * host's messages. Tests that need the shown time to stand still first clear SyncCheckBox. Tests
 * that watch the time move use Wait, which keeps the WinForms message loop running during the
 * pause.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Jalmenex.ExternalInterfaces;
using JalmenexHost;
using RealTimeClockModule.ApplicationLayer;
using Tests.Password;
using Xunit;

namespace Tests.Clock
{
    [Collection("WinForms")]
    public class ClockTests
    {
        /// <summary>
        /// Every test opens the same view through this helper. Each run is disposed at the end of
        /// its test: by using, or by hand in ClosedPanelStopsTheClock, which needs the presenter
        /// after disposal.
        /// </summary>
        private static HostRun Start(Device device) => new HostRun("RealTimeClockView", device);

        /// <summary>
        /// The node must be a TreeNodeEx whose NodeContainer is the presenter. If either cast
        /// fails, the test fails with InvalidCastException before any assertion runs.
        /// </summary>
        private static DateTimeSettingsPresenter Presenter(HostRun run) => (DateTimeSettingsPresenter)((TreeNodeEx)run.Node).NodeContainer;

        /// <summary>
        /// Picks the first zone whose base offset differs from the local one, so selecting it moves
        /// the shown time. First throws if every system zone has the local base offset. The zone is
        /// looked up again on every read, and the tests rely on two reads comparing equal.
        /// </summary>
        private static TimeZoneInfo OtherZone => TimeZoneInfo.GetSystemTimeZones().First(zone => zone.BaseUtcOffset != TimeZoneInfo.Local.BaseUtcOffset);

        /// <summary>
        /// Waits on the wall clock, calling Application.DoEvents about every 20 ms so queued UI
        /// messages are handled during the pause. Wait(1.5) gives about 75 rounds; a plain
        /// Thread.Sleep would leave those messages queued.
        /// </summary>
        private static void Wait(double seconds)
        {
            var end = DateTime.Now.AddSeconds(seconds);
            while (DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        /// <summary>
        /// Duration makes the difference absolute, so drift in either direction counts. For
        /// example, expected 12:00:00 and actual 11:59:58.5 differ by 1.5 s and pass, while a gap
        /// over 2 s fails.
        /// </summary>
        private static void AssertClose(DateTime expected, DateTime actual) =>
            Assert.InRange((actual - expected).Duration(), TimeSpan.Zero, TimeSpan.FromSeconds(2));

        /// <summary>
        /// A fresh panel follows the PC: local zone and the current time. After 1.5 s of pumped
        /// messages the presenter must be at least 1 s later.
        /// </summary>
        [Fact]
        public void PanelShowsThePcTimeAndTicks()
        {
            using (var run = Start(new Device()))
            {
                var presenter = Presenter(run);
                Assert.Equal("Часы", run.Node.Text);
                Assert.True(run.Content.Visible);
                Assert.Equal(TimeZoneInfo.Local, presenter.TimeZone);
                AssertClose(DateTime.Now, presenter.DateTime);

                var shown = presenter.DateTime;
                Wait(1.5);

                Assert.True(presenter.DateTime >= shown.AddSeconds(1));
                // Comparing long time strings checks that TimePicker was refreshed too. It works
                // at the resolution of that format, so sub-second parts are ignored.
                Assert.Equal(presenter.DateTime.ToLongTimeString(), run.Find<DateTimePicker>("TimePicker").Value.ToLongTimeString());
            }
        }

        [Fact]
        public void ChangingTheZoneShiftsTheTime()
        {
            using (var run = Start(new Device()))
            {
                var presenter = Presenter(run);
                // Sync is turned off first so that the PC time does not overwrite the shifted
                // value while it is checked.
                run.Find<CheckBox>("SyncCheckBox").Checked = false;
                var before = presenter.DateTime;

                run.Find<ComboBox>("TimeZoneBox").SelectedItem = OtherZone;

                Assert.Equal(OtherZone, presenter.TimeZone);
                // The shift is the difference of the two zones' current offsets. For example,
                // local +3 h and a zone at +1 h gives before minus 2 h.
                Assert.Equal(before + (OtherZone.GetUtcOffset(DateTime.UtcNow) - TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow)), presenter.DateTime);

                // First throws if no system zone is in daylight time at the moment the test runs.
                var summer = TimeZoneInfo.GetSystemTimeZones().First(zone => zone.IsDaylightSavingTime(DateTime.UtcNow));
                before = presenter.DateTime;
                run.Find<ComboBox>("TimeZoneBox").SelectedItem = summer;
                Assert.Equal(before + (summer.GetUtcOffset(DateTime.UtcNow) - OtherZone.GetUtcOffset(DateTime.UtcNow)), presenter.DateTime);

                var twin = TimeZoneInfo.GetSystemTimeZones().First(zone => zone.GetUtcOffset(DateTime.UtcNow) == summer.GetUtcOffset(DateTime.UtcNow) && !zone.Equals(summer));
                run.Find<ComboBox>("TimeZoneBox").SelectedItem = twin;
                Assert.Equal(twin, presenter.TimeZone);
                Assert.Equal(before + (summer.GetUtcOffset(DateTime.UtcNow) - OtherZone.GetUtcOffset(DateTime.UtcNow)), presenter.DateTime);
            }
        }

        [Fact]
        public void ReadTakesTheDeviceClock()
        {
            using (var run = Start(new Device()))
            {
                // Per this test, reading takes the device's zone and date as a whole: a new Device
                // gives UTC and 1 January 2000, in the presenter and in DatePicker alike.
                run.Click("ReadButton");

                var presenter = Presenter(run);
                Assert.Equal(TimeZoneInfo.Utc, presenter.TimeZone);
                Assert.Equal(new DateTime(2000, 1, 1), presenter.DateTime.Date);
                Assert.Equal(new DateTime(2000, 1, 1), run.Find<DateTimePicker>("DatePicker").Value.Date);
            }
        }

        [Fact]
        public void WriteSetsTheDeviceClock()
        {
            var device = new Device();
            using (var run = Start(device))
            {
                // Sync is off so the chosen date is kept instead of being replaced by the PC time
                // before Write.
                run.Find<CheckBox>("SyncCheckBox").Checked = false;
                run.Find<ComboBox>("TimeZoneBox").SelectedItem = OtherZone;
                run.Find<DateTimePicker>("DatePicker").Value = new DateTime(2024, 5, 6);
                var written = Presenter(run).DateTime;

                run.Click("WriteButton");

                // The clock is read back from the same Device instance the panel wrote to. The
                // zone must match exactly, and the time must be within 2 s of what the presenter
                // showed.
                var clock = device.ReadDateTime();
                Assert.Equal(OtherZone, clock.TimeZone);
                Assert.Equal(new DateTime(2024, 5, 6), written.Date);
                AssertClose(written, clock.Date);
            }
        }

        [Fact]
        public void FollowingThePcClockStopsAndRestarts()
        {
            using (var run = Start(new Device()))
            {
                var presenter = Presenter(run);
                var sync = run.Find<CheckBox>("SyncCheckBox");
                // With sync off, setting the date must freeze the value. It has to stay equal
                // through 1.5 s of pumped messages.
                sync.Checked = false;
                run.Find<DateTimePicker>("DatePicker").Value = new DateTime(2010, 1, 1);
                var stopped = presenter.DateTime;
                Wait(1.5);
                Assert.Equal(stopped, presenter.DateTime);

                // Turning sync back on must jump to the PC time at once and then tick again.
                sync.Checked = true;
                AssertClose(DateTime.Now, presenter.DateTime);
                var restarted = presenter.DateTime;
                Wait(1.5);
                Assert.True(presenter.DateTime >= restarted.AddSeconds(1));
            }
        }

        [Fact]
        public void PcTimeZoneIsAdopted()
        {
            using (var run = Start(new Device()))
            {
                var presenter = Presenter(run);
                run.Find<CheckBox>("SyncCheckBox").Checked = false;
                var before = presenter.DateTime;
                run.Find<ComboBox>("TimeZoneBox").SelectedItem = OtherZone;

                // The button selects the local zone in both the presenter and the combo box. The
                // time returns to its value from before OtherZone was chosen, so the offset shift
                // is undone as well.
                run.Click("PcTimeZoneButton");

                Assert.Equal(TimeZoneInfo.Local, presenter.TimeZone);
                Assert.Equal(TimeZoneInfo.Local, run.Find<ComboBox>("TimeZoneBox").SelectedItem);
                Assert.Equal(before, presenter.DateTime);
            }
        }

        [Fact]
        public void ClosedPanelStopsTheClock()
        {
            // No using here: the run is disposed by hand so the presenter can still be read
            // afterwards. Its time must not move once the panel is closed.
            var run = Start(new Device());
            var presenter = Presenter(run);
            run.Dispose();
            var closed = presenter.DateTime;

            Wait(1.5);

            Assert.Equal(closed, presenter.DateTime);
        }

        [Theory]
        [InlineData("ReadButton", "Не удалось прочитать дату и время из прибора. Убедитесь, что прибор подключен.")]
        [InlineData("WriteButton", "Не удалось записать дату и время в прибор. Убедитесь, что прибор подключен.")]
        public void OfflineDeviceGivesTheNoConnectionMessage(string button, string message)
        {
            // With Offline set, each button must leave exactly one message, the one for that
            // button, in the host's list.
            using (var run = Start(new Device { Offline = true }))
            {
                run.Click(button);

                Assert.Equal(new[] { message }, run.Host.Messages);
            }
        }
    }
}
