/*
 * Holds a clock's date, time and time zone in a model, advances it locally once per second, and
 * mirrors changes to a settings view. The constructor builds the view through a factory, adopts
 * the machine's local zone and current time, then starts the timer. Changing zone shifts the
 * stored time by the difference in UTC offsets. Reading from and writing to the device go through
 * the host, which also shows any failure as a message.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Forms;


using Nevron.UI.WinForm.Controls;

using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.General;

using RealTimeClockModule.DomainLayer;
using RealTimeClockModule.Properties;

namespace RealTimeClockModule.ApplicationLayer
{
    public class DateTimeSettingsPresenter : INodeContainer, IDisposable
    {
        private readonly DateTimeSettingsModel _dateTimeModel;

        private readonly IDateTimeSettingsView _mainControl;
        private readonly NTreeNode _treeNode;

        private readonly IDateTimeContainerHost _host;

        /// <summary>
        /// Each tick adds one second to the stored time instead of re-reading a clock, so counting
        /// continues from whatever value was last set or read.
        /// </summary>
        private readonly Timer _dateTimeTimer = new Timer { Interval = 1000 };

        public DateTimeSettingsPresenter(DateTimeSettingsModel dateTimeModel,
            IDateTimeContainerHost host, IDateTimeSettingsViewFactory viewFactory)
        {
            _dateTimeModel = dateTimeModel;

            _host = host;

            _treeNode = new TreeNodeEx(this, new NCommand[0]) { Text = Resources.Clock };

            // Content and Dispose later cast this view to Control and IDisposable, so the factory
            // must return an object that is both.
            _mainControl = viewFactory.CreateDateTimeSettingsView(this);

            _dateTimeTimer.Tick += delegate
            {
                _dateTimeModel.DateTime = _dateTimeModel.DateTime.AddSeconds(1);
                _mainControl.UpdateDateTime(_dateTimeModel.DateTime);
            };

            // SyncTimeZone runs first and sets the zone to Local, so SyncDateTime then sees a zero
            // offset and stores plain DateTime.Now; the model's incoming TimeZone must be non-null
            // because its UTC offset is read.
            SyncTimeZone();
            SyncDateTime();
        }

        public DateTime DateTime
        {
            get => _dateTimeModel.DateTime;

            set => _dateTimeModel.DateTime = value;
        }

        public TimeZoneInfo TimeZone
        {
            get => _dateTimeModel.TimeZone;

            set
            {
                // A new zone moves the stored time by new offset minus old: UTC+1 to UTC+3 gives
                // 7,200,000 ms, so 10:00 becomes 12:00. If both offsets match right now, only the
                // zone changes and the view is not refreshed.
                if (!_dateTimeModel.TimeZone.Equals(value))
                {
                    var millisecondsDelta = GetTimeZoneMillisecondsOffset(value, _dateTimeModel.TimeZone);
                    if (Math.Abs(millisecondsDelta) < 1)
                    {
                        _dateTimeModel.TimeZone = value;
                        return;
                    }

                    _dateTimeModel.DateTime = _dateTimeModel.DateTime.AddMilliseconds(millisecondsDelta);
                    _dateTimeModel.TimeZone = value;
                    _mainControl.UpdateDateTime(_dateTimeModel.DateTime);
                }
            }
        }

        /// <summary>
        /// Returns first's UTC offset minus second's, both taken at the current instant, so
        /// daylight saving is judged for now, not for the model's date.
        /// </summary>
        private static double GetTimeZoneMillisecondsOffset(TimeZoneInfo first, TimeZoneInfo second)
        {
            if (first.GetUtcOffset(DateTime.UtcNow).Equals(second.GetUtcOffset(DateTime.UtcNow)))
            {
                return 0;
            }

            return first.GetUtcOffset(DateTime.UtcNow).TotalMilliseconds - second.GetUtcOffset(DateTime.UtcNow).TotalMilliseconds;
        }

        public Control TopControl { get; }
        public Control Content => (Control)_mainControl;

        public void UpdateTreeNodeText() { }

        /// <summary>
        /// Always reports no error, because the property setters already write into the model.
        /// </summary>
        public void UpdateModelFromParameters(out string error)
        {
            error = null;
        }

        public NTreeNode GetTreeNode()
        {
            return _treeNode;
        }

        public IModelInfo GetModelInfo()
        {
            return _dateTimeModel;
        }

        public void ValidateData() { }

        public void Dispose() { _dateTimeTimer.Dispose(); ((IDisposable)_mainControl).Dispose(); }

        /// <summary>
        /// The timer is not stopped, so ticking continues from the read value. Offline or disposed
        /// connections show a fixed no-connection text and other exceptions show their own message;
        /// the host must implement IShowingMessage.
        /// </summary>
        public async Task ReadDateTimeAsync()
        {
            try
            {
                var dateTime = await _host.ReadDateTimeAsync();

                _dateTimeModel.DateTime = dateTime.Date;
                _dateTimeModel.TimeZone = dateTime.TimeZone;
                _mainControl.UpdateDateTime(_dateTimeModel.DateTime);
                _mainControl.UpdateTimeZone(_dateTimeModel.TimeZone);
            }
            catch (Exception exception) when (exception is DeviceOfflineException || exception is ObjectDisposedException)
            {
                ((IShowingMessage)_host).ShowMessage(Resources.InvalidReadNoConnection, MessageBoxButtons.OK, JalmenexSystemImages.Exclamation);
            }
            catch (Exception exception)
            {
                ((IShowingMessage)_host).ShowMessage(exception.Message, MessageBoxButtons.OK, JalmenexSystemImages.Exclamation);
            }
        }

        public async Task WriteDateTimeAsync()
        {
            try
            {
                await _host.WriteDateTimeAsync(new RealDateTime(_dateTimeModel.DateTime, _dateTimeModel.TimeZone));
            }
            catch (Exception exception) when (exception is DeviceOfflineException || exception is ObjectDisposedException)
            {
                ((IShowingMessage)_host).ShowMessage(Resources.InvalidWriteNoConnection, MessageBoxButtons.OK, JalmenexSystemImages.Exclamation);
            }
            catch (Exception exception)
            {
                ((IShowingMessage)_host).ShowMessage(exception.Message, MessageBoxButtons.OK, JalmenexSystemImages.Exclamation);
            }
        }

        public void SyncDateTime()
        {
            // Selected offset minus local offset is added to the machine's time: UTC+2 selected on
            // a UTC+0 machine gives +7,200,000 ms. The view only shows it on the next tick.
            var timeZoneTimeOffset = GetTimeZoneMillisecondsOffset(TimeZone, TimeZoneInfo.Local);

            _dateTimeModel.DateTime = Math.Abs(timeZoneTimeOffset) > 1
                ? DateTime.Now.AddMilliseconds(timeZoneTimeOffset)
                : DateTime.Now;

            _dateTimeTimer.Start();
        }

        public void StopSyncDateTime()
        {
            _dateTimeTimer.Stop();
        }

        public void SyncTimeZone()
        {
            // Converts the stored time into the local zone before switching to it: local UTC+0,
            // selected UTC+2 gives -7,200,000 ms, so 12:00 becomes 10:00.
            var millisecondsTimeZoneDelta =
                GetTimeZoneMillisecondsOffset(TimeZoneInfo.Local, TimeZone);

            _dateTimeModel.DateTime = Math.Abs(millisecondsTimeZoneDelta) > 1
                ? DateTime.AddMilliseconds(millisecondsTimeZoneDelta)
                : DateTime;

            _dateTimeModel.TimeZone = TimeZoneInfo.Local;
            _mainControl.UpdateTimeZone(_dateTimeModel.TimeZone);
            _mainControl.UpdateDateTime(_dateTimeModel.DateTime);
        }
    }
}
