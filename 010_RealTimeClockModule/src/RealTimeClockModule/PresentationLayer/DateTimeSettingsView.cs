/*
 * Displays a date, a time and a time zone, and passes each user edit and button press to a
 * DateTimeSettingsPresenter. The presenter sends values back through UpdateDateTime and
 * UpdateTimeZone. Those methods raise the _updating flag, so the change events they cause are not
 * sent back to the presenter. Date and time are kept in two pickers and recombined on every
 * change. The zone list is filled with the system time zones at construction. Read and write run
 * asynchronously through the presenter.
 */
using RealTimeClockModule.ApplicationLayer;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace RealTimeClockModule.PresentationLayer
{
    /// <summary>Shows the device's date, time and time zone and offers what the presenter does with them</summary>
    public class DateTimeSettingsView : UserControl, IDateTimeSettingsView
    {
        #region Ctor
        public DateTimeSettingsView(DateTimeSettingsPresenter presenter)
        {
            InitializeComponent();

            _presenter = presenter ?? throw new ArgumentNullException(paramName: nameof(presenter));

            foreach (var timeZone in TimeZoneInfo.GetSystemTimeZones())
            {
                TimeZoneBox.Items.Add(timeZone);
            }
        }
        #endregion Ctor

        #region IDateTimeSettingsView
        public void UpdateDateTime(DateTime realDateTime)
        {
            // Both pickers are set under the flag so that OnDateTimeValueChanged ignores both
            // events; without it, setting DatePicker first would send the presenter the new date
            // joined to the old time.
            _updating = true;
            DatePicker.Value = realDateTime;
            TimePicker.Value = realDateTime;
            _updating = false;
        }

        public void UpdateTimeZone(TimeZoneInfo timeZone)
        {
            _updating = true;
            // Contains uses TimeZoneInfo equality, so a zone equal to a listed system zone is not
            // added twice. A zone that is missing is added first, because SelectedItem selects
            // nothing that is not in the list.
            if (!TimeZoneBox.Items.Contains(timeZone))
            {
                TimeZoneBox.Items.Add(timeZone);
            }
            TimeZoneBox.SelectedItem = timeZone;
            _updating = false;
        }
        #endregion IDateTimeSettingsView

        #region Events
        private void OnDateTimeValueChanged(object sender, EventArgs e)
        {
            if (!_updating)
            {
                // The date comes from one picker and the time of day from the other; a DatePicker
                // day at 00:00 plus a TimePicker showing 14:30 on any day gives that first day at
                // 14:30.
                _presenter.DateTime = DatePicker.Value.Date + TimePicker.Value.TimeOfDay;
            }
        }

        private void OnTimeZoneSelectedIndexChanged(object sender, EventArgs e)
        {
            // The type pattern also skips a null selection.
            if (!_updating && TimeZoneBox.SelectedItem is TimeZoneInfo timeZone)
            {
                _presenter.TimeZone = timeZone;
            }
        }

        private void OnTimeZoneFormat(object sender, ListControlConvertEventArgs e)
        {
            var timeZone = (TimeZoneInfo)e.ListItem;
            // The sign is added by hand because the hh\:mm TimeSpan format prints none; a base
            // offset of -3:30 shows as (UTC-03:30) followed by the zone Id, and daylight saving is
            // ignored.
            var sign = timeZone.BaseUtcOffset < TimeSpan.Zero ? "-" : "+";
            e.Value = $"(UTC{sign}{timeZone.BaseUtcOffset:hh\\:mm}) {timeZone.Id}";
        }

        private void OnSyncCheckedChanged(object sender, EventArgs e)
        {
            if (SyncCheckBox.Checked)
            {
                _presenter.SyncDateTime();
            }
            else
            {
                _presenter.StopSyncDateTime();
            }
        }

        private void OnPcTimeZoneButtonClick(object sender, EventArgs e)
        {
            _presenter.SyncTimeZone();
        }

        /// <summary>
        /// This is async void because it is an event handler, so an exception from the presenter
        /// call is raised on the UI context and not returned to the caller.
        /// </summary>
        private async void OnReadButtonClick(object sender, EventArgs e)
        {
            await _presenter.ReadDateTimeAsync();
        }

        private async void OnWriteButtonClick(object sender, EventArgs e)
        {
            await _presenter.WriteDateTimeAsync();
        }
        #endregion Events

        #region Private
        /// <summary>
        /// SyncCheckBox starts checked before its CheckedChanged handler is attached, so building
        /// the control asks the presenter for no sync.
        /// </summary>
        private void InitializeComponent()
        {
            DateLabel = new Label { Name = "DateLabel", Text = "Дата:", AutoSize = true, Location = new Point(10, 15) };
            DatePicker = new DateTimePicker { Name = "DatePicker", Format = DateTimePickerFormat.Short, Location = new Point(130, 12), Size = new Size(150, 20) };
            TimeLabel = new Label { Name = "TimeLabel", Text = "Время:", AutoSize = true, Location = new Point(10, 45) };
            TimePicker = new DateTimePicker { Name = "TimePicker", Format = DateTimePickerFormat.Time, ShowUpDown = true, Location = new Point(130, 42), Size = new Size(150, 20) };
            TimeZoneLabel = new Label { Name = "TimeZoneLabel", Text = "Часовой пояс:", AutoSize = true, Location = new Point(10, 75) };
            TimeZoneBox = new ComboBox { Name = "TimeZoneBox", DropDownStyle = ComboBoxStyle.DropDownList, FormattingEnabled = true, Location = new Point(130, 72), Size = new Size(330, 21) };
            PcTimeZoneButton = new Button { Name = "PcTimeZoneButton", Text = "Часовой пояс ПК", Location = new Point(470, 70), Size = new Size(150, 26) };
            SyncCheckBox = new CheckBox { Name = "SyncCheckBox", Text = "Синхронизировать с часами ПК", Checked = true, AutoSize = true, Location = new Point(130, 105) };
            ReadButton = new Button { Name = "ReadButton", Text = "Прочитать из прибора", Location = new Point(130, 140), Size = new Size(160, 26) };
            WriteButton = new Button { Name = "WriteButton", Text = "Записать в прибор", Location = new Point(300, 140), Size = new Size(160, 26) };

            DatePicker.ValueChanged += OnDateTimeValueChanged;
            TimePicker.ValueChanged += OnDateTimeValueChanged;
            TimeZoneBox.SelectedIndexChanged += OnTimeZoneSelectedIndexChanged;
            TimeZoneBox.Format += OnTimeZoneFormat;
            PcTimeZoneButton.Click += OnPcTimeZoneButtonClick;
            SyncCheckBox.CheckedChanged += OnSyncCheckedChanged;
            ReadButton.Click += OnReadButtonClick;
            WriteButton.Click += OnWriteButtonClick;

            SuspendLayout();
            Controls.AddRange(new Control[] { DateLabel, DatePicker, TimeLabel, TimePicker, TimeZoneLabel, TimeZoneBox, PcTimeZoneButton, SyncCheckBox, ReadButton, WriteButton });
            Name = "DateTimeSettingsView";
            Size = new Size(640, 180);
            ResumeLayout(performLayout: false);
        }

        private readonly DateTimeSettingsPresenter _presenter;

        /// <summary>
        /// True only while UpdateDateTime or UpdateTimeZone sets controls.
        /// </summary>
        private bool _updating;

        private Label DateLabel;
        private DateTimePicker DatePicker;
        private Label TimeLabel;
        private DateTimePicker TimePicker;
        private Label TimeZoneLabel;
        private ComboBox TimeZoneBox;
        private Button PcTimeZoneButton;
        private CheckBox SyncCheckBox;
        private Button ReadButton;
        private Button WriteButton;
        #endregion Private
    }
}
