/*
 * Provides a dialog for choosing when a task runs: once between two date-times, every day between
 * two times, on weekdays and/or weekends, or on chosen days of the week. The private _taskTimeType
 * field holds the mode. The radio-button handlers set it and call ShowCtrls to reveal the matching
 * rows. On Load, InitCtrls formats the pickers and SetCtrlsValue copies the mode and any day lists
 * handed in by the caller into the controls. On OK, GetSimpleCtrlsValue and GetPeriodicCtrlsValue
 * validate the pickers and rebuild the three parallel day/start/stop lists, which the caller reads
 * back along with StartDateTime and StopDateTime.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using TelvaVo.Properties;

namespace TelvaVo
{
    public class TaskTimeForm : Form
    {
        /// <summary>
        /// Current schedule mode. The caller may set it through TaskTimeType before showing the
        /// form. After that, each radio-button handler overwrites it, and SetCtrlsValue forces
        /// Daily when preset lists do not fit the weekday/weekend pattern.
        /// </summary>
        private TaskTimeType _taskTimeType;

        /// <summary>
        /// Read this after the dialog closes with OK to learn which mode the user chose. Setting it
        /// after Load only changes which pickers the other members read; it does not change which
        /// radio button is checked.
        /// </summary>
        public TaskTimeType TaskTimeType
        {
            get { return _taskTimeType; }
            set { _taskTimeType = value; }
        }

        /// <summary>
        /// Only the one-time mode has its own pickers. Every other mode reads and writes the Monday
        /// pickers, which EveryDay uses as its single row, so in Weekly or Daily mode this returns
        /// the Monday picker rather than anything from the per-day lists.
        /// </summary>
        public DateTime StartDateTime
        {
            get
            {
                if (_taskTimeType == TaskTimeType.Normal)
                    return normStartTimePicker.Value;
                return monStartTimePicker.Value;
            }
            set
            {
                if (_taskTimeType == TaskTimeType.Normal)
                    normStartTimePicker.Value = value;
                else monStartTimePicker.Value = value;
            }
        }

        /// <summary>
        /// Mirrors StartDateTime: the one-time stop picker in Normal mode, the Monday stop picker
        /// otherwise.
        /// </summary>
        public DateTime StopDateTime
        {
            get
            {
                if (_taskTimeType == TaskTimeType.Normal)
                    return normStopTimePicker.Value;
                return monStopTimePicker.Value;
            }
            set
            {
                if (_taskTimeType == TaskTimeType.Normal)
                    normStopTimePicker.Value = value;
                else monStopTimePicker.Value = value;
            }
        }
        /// <summary>
        /// These are parallel lists: entry i of DayOfWeeks runs from StartTimes[i] to StopTimes[i].
        /// A caller can fill them before showing the form to preset a Weekly or Daily schedule, and
        /// reads them after OK. For Normal and EveryDay, OK leaves them as they were.
        /// </summary>
        public List<DayOfWeek> DayOfWeeks { get { return _dayOfWeeks; } }
        public List<DateTime> StartTimes { get { return _startTimes; } }
        public List<DateTime> StopTimes { get { return _stopTimes; } }

        /// <summary>
        /// These are readonly, so the same list instances are handed out for the form's whole life.
        /// GetPeriodicCtrlsValue clears and refills them in place rather than replacing them.
        /// </summary>
        private readonly List<DayOfWeek> _dayOfWeeks = new List<DayOfWeek>();
        private readonly List<DateTime> _startTimes = new List<DateTime>();
        private readonly List<DateTime> _stopTimes = new List<DateTime>();

        /// <summary>
        /// Defaults the one-time range to start at the next whole minute and end one minute later.
        /// Example: at 14:37:25.6, AddSeconds(-25) gives 14:37:00.6 and AddMinutes(1) gives
        /// 14:38:00.6, with milliseconds kept, so stop is 14:39:00.6. The offset keeps the default
        /// start ahead of DateTime.Now, which GetSimpleCtrlsValue requires.
        /// </summary>
        public TaskTimeForm()
        {
            InitializeComponent();
            var now = DateTime.Now;
            normStartTimePicker.Value = now.AddSeconds(-now.Second).AddMinutes(1);
            normStopTimePicker.Value = normStartTimePicker.Value.AddMinutes(1);
        }

        /// <summary>
        /// Validates the Weekly and Daily rows and rebuilds the three parallel lists from them; it
        /// returns true at once for the other modes. Each checked row must pass CheckTimes before
        /// its entries are added. A false return stops at the first failing row, leaving the lists
        /// holding only the rows already accepted.
        /// </summary>
        private bool GetPeriodicCtrlsValue()
        {
            if (_taskTimeType != TaskTimeType.Weekly && _taskTimeType != TaskTimeType.Daily)
                return true;
            // The lists are cleared before any check, so repeated OK presses never pile up entries
            // from an earlier attempt.
            _dayOfWeeks.Clear();
            _startTimes.Clear();
            _stopTimes.Clear();
            if (_taskTimeType == TaskTimeType.Weekly)
            {
                if (!chckBoxWe.Checked && !chckBoxWd.Checked)
                {
                    MessageBox.Show(Resources.Err_Weekly_Select, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
                // Weekly mode reuses the Thursday row pickers as the single weekday range, so all
                // five weekdays get identical start and stop values.
                if (chckBoxWd.Checked)
                {
                    if (!CheckTimes(Resources.Weekdays, thuStartTimePicker.Value, thuStopTimePicker.Value))
                        return false;
                    _dayOfWeeks.Add(DayOfWeek.Monday);
                    _startTimes.Add(thuStartTimePicker.Value);
                    _stopTimes.Add(thuStopTimePicker.Value);

                    _dayOfWeeks.Add(DayOfWeek.Tuesday);
                    _startTimes.Add(thuStartTimePicker.Value);
                    _stopTimes.Add(thuStopTimePicker.Value);

                    _dayOfWeeks.Add(DayOfWeek.Wednesday);
                    _startTimes.Add(thuStartTimePicker.Value);
                    _stopTimes.Add(thuStopTimePicker.Value);

                    _dayOfWeeks.Add(DayOfWeek.Thursday);
                    _startTimes.Add(thuStartTimePicker.Value);
                    _stopTimes.Add(thuStopTimePicker.Value);

                    _dayOfWeeks.Add(DayOfWeek.Friday);
                    _startTimes.Add(thuStartTimePicker.Value);
                    _stopTimes.Add(thuStopTimePicker.Value);
                }
                // Weekends reuse the Friday row pickers, so Saturday and Sunday share one range.
                if (chckBoxWe.Checked)
                {
                    if (!CheckTimes(Resources.Weekends, friStartTimePicker.Value, friStopTimePicker.Value))
                        return false;
                    _dayOfWeeks.Add(DayOfWeek.Saturday);
                    _startTimes.Add(friStartTimePicker.Value);
                    _stopTimes.Add(friStopTimePicker.Value);

                    _dayOfWeeks.Add(DayOfWeek.Sunday);
                    _startTimes.Add(friStartTimePicker.Value);
                    _stopTimes.Add(friStopTimePicker.Value);
                }

            } else
            {
                // In Daily mode, each checked day uses its own row pickers and is appended in
                // Monday-to-Sunday order.
                if (chckBoxMon.Checked)
                {
                    if (!CheckTimes(DayOfWeek.Monday.ToString(), monStartTimePicker.Value, monStopTimePicker.Value))
                        return false;
                    _dayOfWeeks.Add(DayOfWeek.Monday);
                    _startTimes.Add(monStartTimePicker.Value);
                    _stopTimes.Add(monStopTimePicker.Value);
                }
                if (chckBoxTue.Checked)
                {
                    if (!CheckTimes(DayOfWeek.Tuesday.ToString(), tueStartTimePicker.Value, tueStopTimePicker.Value))
                        return false;
                    _dayOfWeeks.Add(DayOfWeek.Tuesday);
                    _startTimes.Add(tueStartTimePicker.Value);
                    _stopTimes.Add(tueStopTimePicker.Value);
                }
                if (chckBoxWed.Checked)
                {
                    if (!CheckTimes(DayOfWeek.Wednesday.ToString(), wedStartTimePicker.Value, wedStopTimePicker.Value))
                        return false;
                    _dayOfWeeks.Add(DayOfWeek.Wednesday);
                    _startTimes.Add(wedStartTimePicker.Value);
                    _stopTimes.Add(wedStopTimePicker.Value);
                }
                if (chckBoxThu.Checked)
                {
                    if (!CheckTimes(DayOfWeek.Thursday.ToString(), thuStartTimePicker.Value, thuStopTimePicker.Value))
                        return false;
                    _dayOfWeeks.Add(DayOfWeek.Thursday);
                    _startTimes.Add(thuStartTimePicker.Value);
                    _stopTimes.Add(thuStopTimePicker.Value);
                }
                if (chckBoxFri.Checked)
                {
                    if (!CheckTimes(DayOfWeek.Friday.ToString(), friStartTimePicker.Value, friStopTimePicker.Value))
                        return false;
                    _dayOfWeeks.Add(DayOfWeek.Friday);
                    _startTimes.Add(friStartTimePicker.Value);
                    _stopTimes.Add(friStopTimePicker.Value);
                }
                if (chckBoxSat.Checked)
                {
                    if (!CheckTimes(DayOfWeek.Saturday.ToString(), satStartTimePicker.Value, satStopTimePicker.Value))
                        return false;
                    _dayOfWeeks.Add(DayOfWeek.Saturday);
                    _startTimes.Add(satStartTimePicker.Value);
                    _stopTimes.Add(satStopTimePicker.Value);
                }
                if (chckBoxSun.Checked)
                {
                    if (!CheckTimes(DayOfWeek.Sunday.ToString(), sunStartTimePicker.Value, sunStopTimePicker.Value))
                        return false;
                    _dayOfWeeks.Add(DayOfWeek.Sunday);
                    _startTimes.Add(sunStartTimePicker.Value);
                    _stopTimes.Add(sunStopTimePicker.Value);
                }
            }
            // An empty list reaches this point only in Daily mode with no day checked. Weekly has
            // already rejected that case, and every accepted Weekly branch adds days.
            if (_dayOfWeeks.Count == 0)
            {
                MessageBox.Show(Resources.Err_NoDaySelected, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
             
            return true;
        }

        /// <summary>
        /// A range whose start is before its stop is accepted without asking. Otherwise the user is
        /// asked whether to take the range as crossing midnight. The message shows the stop time of
        /// day, passed through TaskTimeHelper.ClearMilliseconds and shifted by one day, so start
        /// 22:00 with stop 02:00 appears with a stop of 1.02:00:00. Yes accepts the range unchanged
        /// and No rejects it. Because of the || short-circuit, the dialog appears only when start
        /// is equal to or after stop.
        /// </summary>
        private bool CheckTimes(string dayOfWeek, DateTime startTime, DateTime stopTime)
        {
            return (startTime < stopTime) || MessageBox.Show(string.Format(Resources.Err_StartTimeGreater, string.Format(
                "{0} start: {1} stop: {2}", dayOfWeek, startTime.ToLongTimeString(),
                (TaskTimeHelper.ClearMilliseconds(stopTime.TimeOfDay) + TimeSpan.FromDays(1)))), Text, MessageBoxButtons.YesNo,
                MessageBoxIcon.Question) == DialogResult.Yes;
        }

        /// <summary>
        /// Validates the modes that use a single pair of pickers and returns true for Weekly and
        /// Daily, which GetPeriodicCtrlsValue checks instead.
        /// </summary>
        private bool GetSimpleCtrlsValue()
        {
            DateTimePicker startTimePicker, stopTimePicker;
            if (_taskTimeType == TaskTimeType.Normal)
            {
                startTimePicker = normStartTimePicker;
                stopTimePicker = normStopTimePicker;
                var diff = stopTimePicker.Value - startTimePicker.Value;
                // A one-time start in the past is rejected outright, with no prompt to override
                // it.
                if ((startTimePicker.Value < DateTime.Now) && _taskTimeType == TaskTimeType.Normal)
                {
                    MessageBox.Show(Resources.Err_StartTime_Today,
                        Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
                // Stop must follow start by at least 10 seconds. Start 10:00:00 with stop 10:00:05
                // gives a diff of 5 s and is rejected, as is any stop at or before start.
                if (startTimePicker.Value >= stopTimePicker.Value || (diff.TotalSeconds < 10))
                {
                    MessageBox.Show(Resources.Err_StartTimeGreaterSimple, Text,
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
            } else if (_taskTimeType == TaskTimeType.EveryDay)
            {
                // EveryDay shares the Monday pickers and the same midnight-crossing prompt as the
                // periodic rows.
                if (!CheckTimes(Resources.EveryDay, monStartTimePicker.Value, monStopTimePicker.Value))
                    return false;
                startTimePicker = monStartTimePicker;
                stopTimePicker = monStopTimePicker;
            }
            return true;
        }

        /// <summary>
        /// Runs on Load, after InitializeComponent has set the Time format, and switches every
        /// picker to a custom format from resources. The per-day rows get the short format and the
        /// one-time pair gets the full format. It also gives each picker the same MaxDate.
        /// </summary>
        private void InitCtrls()
        {
            monStartTimePicker.MaxDate = new DateTime(2099, 12, 31);
            monStartTimePicker.Format = DateTimePickerFormat.Custom;
            monStartTimePicker.CustomFormat = Resources.Format_DateTimePicker_Short;

            monStopTimePicker.MaxDate = new DateTime(2099, 12, 31);
            monStopTimePicker.Format = DateTimePickerFormat.Custom;
            monStopTimePicker.CustomFormat = Resources.Format_DateTimePicker_Short;

            tueStartTimePicker.MaxDate = new DateTime(2099, 12, 31);
            tueStartTimePicker.Format = DateTimePickerFormat.Custom;
            tueStartTimePicker.CustomFormat = Resources.Format_DateTimePicker_Short;

            tueStopTimePicker.MaxDate = new DateTime(2099, 12, 31);
            tueStopTimePicker.Format = DateTimePickerFormat.Custom;
            tueStopTimePicker.CustomFormat = Resources.Format_DateTimePicker_Short;

            wedStartTimePicker.MaxDate = new DateTime(2099, 12, 31);
            wedStartTimePicker.Format = DateTimePickerFormat.Custom;
            wedStartTimePicker.CustomFormat = Resources.Format_DateTimePicker_Short;

            wedStopTimePicker.MaxDate = new DateTime(2099, 12, 31);
            wedStopTimePicker.Format = DateTimePickerFormat.Custom;
            wedStopTimePicker.CustomFormat = Resources.Format_DateTimePicker_Short;

            thuStartTimePicker.MaxDate = new DateTime(2099, 12, 31);
            thuStartTimePicker.Format = DateTimePickerFormat.Custom;
            thuStartTimePicker.CustomFormat = Resources.Format_DateTimePicker_Short;

            thuStopTimePicker.MaxDate = new DateTime(2099, 12, 31);
            thuStopTimePicker.Format = DateTimePickerFormat.Custom;
            thuStopTimePicker.CustomFormat = Resources.Format_DateTimePicker_Short;

            friStartTimePicker.MaxDate = new DateTime(2099, 12, 31);
            friStartTimePicker.Format = DateTimePickerFormat.Custom;
            friStartTimePicker.CustomFormat = Resources.Format_DateTimePicker_Short;

            friStopTimePicker.MaxDate = new DateTime(2099, 12, 31);
            friStopTimePicker.Format = DateTimePickerFormat.Custom;
            friStopTimePicker.CustomFormat = Resources.Format_DateTimePicker_Short;

            satStartTimePicker.MaxDate = new DateTime(2099, 12, 31);
            satStartTimePicker.Format = DateTimePickerFormat.Custom;
            satStartTimePicker.CustomFormat = Resources.Format_DateTimePicker_Short;

            satStopTimePicker.MaxDate = new DateTime(2099, 12, 31);
            satStopTimePicker.Format = DateTimePickerFormat.Custom;
            satStopTimePicker.CustomFormat = Resources.Format_DateTimePicker_Short;

            sunStartTimePicker.MaxDate = new DateTime(2099, 12, 31);
            sunStartTimePicker.Format = DateTimePickerFormat.Custom;
            sunStartTimePicker.CustomFormat = Resources.Format_DateTimePicker_Short;

            sunStopTimePicker.MaxDate = new DateTime(2099, 12, 31);
            sunStopTimePicker.Format = DateTimePickerFormat.Custom;
            sunStopTimePicker.CustomFormat = Resources.Format_DateTimePicker_Short;

            normStartTimePicker.MaxDate = new DateTime(2099, 12, 31);
            normStartTimePicker.Format = DateTimePickerFormat.Custom;
            normStartTimePicker.CustomFormat = Resources.Format_DateTimePicker;

            normStopTimePicker.MaxDate = new DateTime(2099, 12, 31);
            normStopTimePicker.Format = DateTimePickerFormat.Custom;
            normStopTimePicker.CustomFormat = Resources.Format_DateTimePicker;
        }
        /// <summary>
        /// Copies the mode and any preset lists into the controls, so it must run after the caller
        /// has set them and before the user edits anything. With empty lists, only the Normal and
        /// EveryDay radio buttons are selected here. radioBtnNormal starts checked in the designer
        /// with only the one-time row visible, so Normal needs nothing more.
        /// </summary>
        private void SetCtrlsValue()
        {
            if (_dayOfWeeks.Count == 0)
            {
                if (_taskTimeType == TaskTimeType.Normal)
                    radioBtnNormal.Checked = true;
                else if (_taskTimeType == TaskTimeType.EveryDay) 
                    radioBtnEveryDay.Checked = true;
            } else
            {
                bool bWd, bWe;
                TimeSpan wdStart, wdEnd, weStart, weEnd;
                // TaskTimeHelper.IsWeekly decides whether the lists fit the weekday/weekend
                // pattern that Weekly mode can show, and returns each half's flag and time-of-day
                // range through the out parameters.
                if (TaskTimeHelper.IsWeekly(_dayOfWeeks, _startTimes, _stopTimes, out bWd, out bWe, out wdStart,
                    out wdEnd, out weStart, out weEnd))
                {
                    // When the button was not already checked, this raises
                    // radioBtnWeekly_CheckedChanged, which shows the Weekdays/Weekends rows and
                    // sets _taskTimeType to Weekly.
                    radioBtnWeekly.Checked = true;
                    chckBoxWd.Checked = bWd;
                    chckBoxWe.Checked = bWe;
                    // The ranges come back as time-of-day spans, so they are anchored to today's
                    // date to form picker values.
                    var today = DateTime.Today;
                    if (bWd)
                    {
                        thuStartTimePicker.Value = today + wdStart;
                        thuStopTimePicker.Value = today + wdEnd;
                    }
                    if (bWe)
                    {
                        friStartTimePicker.Value = today + weStart;
                        friStopTimePicker.Value = today + weEnd;
                    }
                } else
                {
                    // Any list that does not fit the weekly pattern falls back to Daily, showing
                    // each day on its own row.
                    _taskTimeType = TaskTimeType.Daily;
                    radioBtnDaily.Checked = true;
                    // Each entry sets its day's pickers and checkbox. If a day appears more than
                    // once, the later entry's times win. Days not in the list keep their current
                    // checkbox and picker values.
                    for (var i = 0; i < _dayOfWeeks.Count; i++)
                    {
                        if (_dayOfWeeks[i] == DayOfWeek.Monday)
                        {
                            monStartTimePicker.Value = _startTimes[i];
                            monStopTimePicker.Value = _stopTimes[i];
                            chckBoxMon.Checked = true;
                        }
                        else if (_dayOfWeeks[i] == DayOfWeek.Tuesday)
                        {
                            tueStartTimePicker.Value = _startTimes[i];
                            tueStopTimePicker.Value = _stopTimes[i];
                            chckBoxTue.Checked = true;
                        }
                        else if (_dayOfWeeks[i] == DayOfWeek.Wednesday)
                        {
                            wedStartTimePicker.Value = _startTimes[i];
                            wedStopTimePicker.Value = _stopTimes[i];
                            chckBoxWed.Checked = true;
                        }
                        else if (_dayOfWeeks[i] == DayOfWeek.Thursday)
                        {
                            thuStartTimePicker.Value = _startTimes[i];
                            thuStopTimePicker.Value = _stopTimes[i];
                            chckBoxThu.Checked = true;
                        }
                        else if (_dayOfWeeks[i] == DayOfWeek.Friday)
                        {
                            friStartTimePicker.Value = _startTimes[i];
                            friStopTimePicker.Value = _stopTimes[i];
                            chckBoxFri.Checked = true;
                        }
                        else if (_dayOfWeeks[i] == DayOfWeek.Saturday)
                        {
                            satStartTimePicker.Value = _startTimes[i];
                            satStopTimePicker.Value = _stopTimes[i];
                            chckBoxSat.Checked = true;
                        }
                        else if (_dayOfWeeks[i] == DayOfWeek.Sunday)
                        {
                            sunStartTimePicker.Value = _startTimes[i];
                            sunStopTimePicker.Value = _stopTimes[i];
                            chckBoxSun.Checked = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Shows or hides each day row as a unit (checkbox, From/To labels, start and stop
        /// pickers), plus the one-time row. The Thursday flag also drives the Weekdays checkbox,
        /// and the Friday flag drives the Weekends checkbox, because those checkboxes sit on the
        /// Thursday and Friday rows and Weekly mode uses those rows' pickers. Each caller then
        /// hides the single checkboxes its mode does not use.
        /// </summary>
        private void ShowCtrls(bool bMon, bool bTue, bool bWed, bool bThu, bool bFri, bool bSat, bool bSun, bool bNorm)
        {            
            var chk = chckBoxMon;
            var lbl1 = labelMon1;
            var lbl2 = labelMon2;
            bool visible;
            monStartTimePicker.Visible = monStopTimePicker.Visible = visible = bMon;
            lbl2.Visible = visible;
            lbl1.Visible = visible;
            chk.Visible = visible;

            chk = chckBoxTue;
            lbl1 = labelTue1;
            lbl2 = labelTue2;
            tueStartTimePicker.Visible = tueStopTimePicker.Visible = visible = bTue;
            lbl2.Visible = visible;
            lbl1.Visible = visible;
            chk.Visible = visible;

            chk = chckBoxWed;
            lbl1 = labelWed1;
            lbl2 = labelWed2;
            wedStartTimePicker.Visible = wedStopTimePicker.Visible = visible = bWed;
            lbl2.Visible = visible;
            lbl1.Visible = visible;
            chk.Visible = visible;

            var chk2 = chckBoxWd;
            chk = chckBoxThu;
            lbl1 = labelThu1;
            labelThu2.Visible = thuStartTimePicker.Visible = thuStopTimePicker.Visible = visible = bThu;
            lbl1.Visible = visible;
            chk.Visible = visible;
            chk2.Visible = visible;

            var chk3 = chckBoxWe;
            chk = chckBoxFri;
            lbl1 = labelFri1;
            labelFri2.Visible = friStartTimePicker.Visible = friStopTimePicker.Visible = visible = bFri;
            lbl1.Visible = visible;
            chk.Visible = visible;
            chk3.Visible = visible;

            chk = chckBoxSat;
            lbl1 = labelSat1;
            lbl2 = labelSat2;
            satStartTimePicker.Visible = satStopTimePicker.Visible = visible = bSat;
            lbl2.Visible = visible;
            lbl1.Visible = visible;
            chk.Visible = visible;

            chk = chckBoxSun;
            lbl1 = labelSun1;
            lbl2 = labelSun2;
            sunStartTimePicker.Visible = sunStopTimePicker.Visible = visible = bSun;
            lbl2.Visible = visible;
            lbl1.Visible = visible;
            chk.Visible = visible;

            lbl1 = labelNorm1;
            lbl2 = labelNorm2;
            var lpc1 = normStartTimePicker;
            normStopTimePicker.Visible = visible = bNorm;
            lpc1.Visible = visible;
            lbl2.Visible = visible;
            lbl1.Visible = visible;
        }
        /// <summary>
        /// CheckedChanged fires both for the button being cleared and for the one being set, so
        /// each handler acts only when its own button has become checked.
        /// </summary>
        private void radioBtnNormal_CheckedChanged(object sender, EventArgs e)
        {
            if (radioBtnNormal.Checked)
            {
                ShowCtrls(false, false, false, false, false, false, false, true);
                _taskTimeType = TaskTimeType.Normal;
            }
        }

        private void radioBtnEveryDay_CheckedChanged(object sender, EventArgs e)
        {
            if (radioBtnEveryDay.Checked)
            {
                // EveryDay uses only the Monday row, with its checkbox hidden because the range
                // always applies.
                ShowCtrls(true, false, false, false, false, false, false, false);
                chckBoxMon.Visible = false;
                _taskTimeType = TaskTimeType.EveryDay;
            }
        }

        private void radioBtnWeekly_CheckedChanged(object sender, EventArgs e)
        {
            if (radioBtnWeekly.Checked)
            {
                // Weekly shows the Thursday and Friday rows for weekdays and weekends and hides
                // their day checkboxes, so only Weekdays and Weekends remain.
                ShowCtrls(false, false, false, true, true, false, false, false);
                chckBoxThu.Visible = false;
                chckBoxFri.Visible = false;
                _taskTimeType = TaskTimeType.Weekly;
            }
        }

        private void radioBtnDaily_CheckedChanged(object sender, EventArgs e)
        {
            if (radioBtnDaily.Checked)
            {
                // Daily shows all seven rows and hides the Weekdays/Weekends checkboxes that
                // ShowCtrls turned on with the Thursday and Friday rows.
                ShowCtrls(true, true, true, true, true, true, true, false);
                chckBoxWe.Visible = chckBoxWd.Visible = false;
                _taskTimeType = TaskTimeType.Daily;
            }
        }

        /// <summary>
        /// btnOk is the form's AcceptButton, so Enter also lands here. GetSimpleCtrlsValue runs
        /// first, and the &amp;&amp; skips the list rebuild when it fails. After any failed check
        /// the dialog stays open so the user can correct the values.
        /// </summary>
        private void btnOk_Click(object sender, EventArgs e)
        {
            if (GetSimpleCtrlsValue() && GetPeriodicCtrlsValue())
            {
                DialogResult = DialogResult.OK;
                Close();
            }
        }

        /// <summary>
        /// btnCancel also carries DialogResult.Cancel and is the form's CancelButton, so Escape
        /// closes the dialog the same way.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// Formats are applied first, then the caller's mode and lists are copied into the
        /// controls. Both steps happen after construction, so a caller can set TaskTimeType and
        /// fill the lists between creating and showing the form.
        /// </summary>
        private void TaskTimeForm_Load(object sender, EventArgs e)
        {
            InitCtrls();
            SetCtrlsValue();
        }

        /// <summary>
        /// Disposes the designer components container when managed resources are being released,
        /// then disposes the base form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Builds the controls with only the one-time row visible and radioBtnNormal checked. That
        /// button's Checked is set before its CheckedChanged handler is attached, so no handler
        /// runs during construction. Every picker starts in Time format until InitCtrls replaces
        /// it.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelNorm2 = new System.Windows.Forms.Label();
            this.labelNorm1 = new System.Windows.Forms.Label();
            this.normStopTimePicker = new System.Windows.Forms.DateTimePicker();
            this.normStartTimePicker = new System.Windows.Forms.DateTimePicker();
            this.labelSun2 = new System.Windows.Forms.Label();
            this.labelSat2 = new System.Windows.Forms.Label();
            this.labelFri2 = new System.Windows.Forms.Label();
            this.labelThu2 = new System.Windows.Forms.Label();
            this.labelWed2 = new System.Windows.Forms.Label();
            this.labelTue2 = new System.Windows.Forms.Label();
            this.labelMon2 = new System.Windows.Forms.Label();
            this.sunStopTimePicker = new System.Windows.Forms.DateTimePicker();
            this.satStopTimePicker = new System.Windows.Forms.DateTimePicker();
            this.friStopTimePicker = new System.Windows.Forms.DateTimePicker();
            this.thuStopTimePicker = new System.Windows.Forms.DateTimePicker();
            this.wedStopTimePicker = new System.Windows.Forms.DateTimePicker();
            this.tueStopTimePicker = new System.Windows.Forms.DateTimePicker();
            this.monStopTimePicker = new System.Windows.Forms.DateTimePicker();
            this.labelSun1 = new System.Windows.Forms.Label();
            this.labelSat1 = new System.Windows.Forms.Label();
            this.labelFri1 = new System.Windows.Forms.Label();
            this.labelThu1 = new System.Windows.Forms.Label();
            this.labelWed1 = new System.Windows.Forms.Label();
            this.labelTue1 = new System.Windows.Forms.Label();
            this.labelMon1 = new System.Windows.Forms.Label();
            this.sunStartTimePicker = new System.Windows.Forms.DateTimePicker();
            this.satStartTimePicker = new System.Windows.Forms.DateTimePicker();
            this.friStartTimePicker = new System.Windows.Forms.DateTimePicker();
            this.thuStartTimePicker = new System.Windows.Forms.DateTimePicker();
            this.wedStartTimePicker = new System.Windows.Forms.DateTimePicker();
            this.tueStartTimePicker = new System.Windows.Forms.DateTimePicker();
            this.monStartTimePicker = new System.Windows.Forms.DateTimePicker();
            this.chckBoxSun = new System.Windows.Forms.CheckBox();
            this.chckBoxSat = new System.Windows.Forms.CheckBox();
            this.chckBoxFri = new System.Windows.Forms.CheckBox();
            this.chckBoxThu = new System.Windows.Forms.CheckBox();
            this.chckBoxWed = new System.Windows.Forms.CheckBox();
            this.chckBoxTue = new System.Windows.Forms.CheckBox();
            this.chckBoxMon = new System.Windows.Forms.CheckBox();
            this.radioBtnDaily = new System.Windows.Forms.RadioButton();
            this.radioBtnWeekly = new System.Windows.Forms.RadioButton();
            this.radioBtnEveryDay = new System.Windows.Forms.RadioButton();
            this.radioBtnNormal = new System.Windows.Forms.RadioButton();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.chckBoxWd = new System.Windows.Forms.CheckBox();
            this.chckBoxWe = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // labelNorm2
            // 
            this.labelNorm2.AutoSize = true;
            this.labelNorm2.Location = new System.Drawing.Point(300, 15);
            this.labelNorm2.Name = "labelNorm2";
            this.labelNorm2.Size = new System.Drawing.Size(23, 13);
            this.labelNorm2.TabIndex = 85;
            this.labelNorm2.Text = "To:";
            // 
            // labelNorm1
            // 
            this.labelNorm1.AutoSize = true;
            this.labelNorm1.Location = new System.Drawing.Point(94, 15);
            this.labelNorm1.Name = "labelNorm1";
            this.labelNorm1.Size = new System.Drawing.Size(33, 13);
            this.labelNorm1.TabIndex = 84;
            this.labelNorm1.Text = "From:";
            // 
            // normStopTimePicker
            // 
            this.normStopTimePicker.Format = System.Windows.Forms.DateTimePickerFormat.Time;
            this.normStopTimePicker.Location = new System.Drawing.Point(330, 11);
            this.normStopTimePicker.Name = "normStopTimePicker";
            this.normStopTimePicker.Size = new System.Drawing.Size(158, 20);
            this.normStopTimePicker.TabIndex = 83;
            // 
            // normStartTimePicker
            // 
            this.normStartTimePicker.Format = System.Windows.Forms.DateTimePickerFormat.Time;
            this.normStartTimePicker.Location = new System.Drawing.Point(133, 11);
            this.normStartTimePicker.Name = "normStartTimePicker";
            this.normStartTimePicker.Size = new System.Drawing.Size(159, 20);
            this.normStartTimePicker.TabIndex = 82;
            // 
            // labelSun2
            // 
            this.labelSun2.AutoSize = true;
            this.labelSun2.Location = new System.Drawing.Point(367, 209);
            this.labelSun2.Name = "labelSun2";
            this.labelSun2.Size = new System.Drawing.Size(23, 13);
            this.labelSun2.TabIndex = 81;
            this.labelSun2.Text = "To:";
            this.labelSun2.Visible = false;
            // 
            // labelSat2
            // 
            this.labelSat2.AutoSize = true;
            this.labelSat2.Location = new System.Drawing.Point(367, 183);
            this.labelSat2.Name = "labelSat2";
            this.labelSat2.Size = new System.Drawing.Size(23, 13);
            this.labelSat2.TabIndex = 80;
            this.labelSat2.Text = "To:";
            this.labelSat2.Visible = false;
            // 
            // labelFri2
            // 
            this.labelFri2.AutoSize = true;
            this.labelFri2.Location = new System.Drawing.Point(367, 157);
            this.labelFri2.Name = "labelFri2";
            this.labelFri2.Size = new System.Drawing.Size(23, 13);
            this.labelFri2.TabIndex = 79;
            this.labelFri2.Text = "To:";
            this.labelFri2.Visible = false;
            // 
            // labelThu2
            // 
            this.labelThu2.AutoSize = true;
            this.labelThu2.Location = new System.Drawing.Point(367, 131);
            this.labelThu2.Name = "labelThu2";
            this.labelThu2.Size = new System.Drawing.Size(23, 13);
            this.labelThu2.TabIndex = 78;
            this.labelThu2.Text = "To:";
            this.labelThu2.Visible = false;
            // 
            // labelWed2
            // 
            this.labelWed2.AutoSize = true;
            this.labelWed2.Location = new System.Drawing.Point(367, 105);
            this.labelWed2.Name = "labelWed2";
            this.labelWed2.Size = new System.Drawing.Size(23, 13);
            this.labelWed2.TabIndex = 77;
            this.labelWed2.Text = "To:";
            this.labelWed2.Visible = false;
            // 
            // labelTue2
            // 
            this.labelTue2.AutoSize = true;
            this.labelTue2.Location = new System.Drawing.Point(367, 79);
            this.labelTue2.Name = "labelTue2";
            this.labelTue2.Size = new System.Drawing.Size(23, 13);
            this.labelTue2.TabIndex = 76;
            this.labelTue2.Text = "To:";
            this.labelTue2.Visible = false;
            // 
            // labelMon2
            // 
            this.labelMon2.AutoSize = true;
            this.labelMon2.Location = new System.Drawing.Point(367, 51);
            this.labelMon2.Name = "labelMon2";
            this.labelMon2.Size = new System.Drawing.Size(23, 13);
            this.labelMon2.TabIndex = 75;
            this.labelMon2.Text = "To:";
            this.labelMon2.Visible = false;
            // 
            // sunStopTimePicker
            // 
            this.sunStopTimePicker.Format = System.Windows.Forms.DateTimePickerFormat.Time;
            this.sunStopTimePicker.Location = new System.Drawing.Point(408, 203);
            this.sunStopTimePicker.Name = "sunStopTimePicker";
            this.sunStopTimePicker.ShowUpDown = true;
            this.sunStopTimePicker.Size = new System.Drawing.Size(81, 20);
            this.sunStopTimePicker.TabIndex = 74;
            this.sunStopTimePicker.Visible = false;
            // 
            // satStopTimePicker
            // 
            this.satStopTimePicker.Format = System.Windows.Forms.DateTimePickerFormat.Time;
            this.satStopTimePicker.Location = new System.Drawing.Point(408, 177);
            this.satStopTimePicker.Name = "satStopTimePicker";
            this.satStopTimePicker.ShowUpDown = true;
            this.satStopTimePicker.Size = new System.Drawing.Size(81, 20);
            this.satStopTimePicker.TabIndex = 73;
            this.satStopTimePicker.Visible = false;
            // 
            // friStopTimePicker
            // 
            this.friStopTimePicker.Format = System.Windows.Forms.DateTimePickerFormat.Time;
            this.friStopTimePicker.Location = new System.Drawing.Point(408, 151);
            this.friStopTimePicker.Name = "friStopTimePicker";
            this.friStopTimePicker.ShowUpDown = true;
            this.friStopTimePicker.Size = new System.Drawing.Size(81, 20);
            this.friStopTimePicker.TabIndex = 72;
            this.friStopTimePicker.Visible = false;
            // 
            // thuStopTimePicker
            // 
            this.thuStopTimePicker.Format = System.Windows.Forms.DateTimePickerFormat.Time;
            this.thuStopTimePicker.Location = new System.Drawing.Point(408, 125);
            this.thuStopTimePicker.Name = "thuStopTimePicker";
            this.thuStopTimePicker.ShowUpDown = true;
            this.thuStopTimePicker.Size = new System.Drawing.Size(81, 20);
            this.thuStopTimePicker.TabIndex = 71;
            this.thuStopTimePicker.Visible = false;
            // 
            // wedStopTimePicker
            // 
            this.wedStopTimePicker.Format = System.Windows.Forms.DateTimePickerFormat.Time;
            this.wedStopTimePicker.Location = new System.Drawing.Point(408, 99);
            this.wedStopTimePicker.Name = "wedStopTimePicker";
            this.wedStopTimePicker.ShowUpDown = true;
            this.wedStopTimePicker.Size = new System.Drawing.Size(81, 20);
            this.wedStopTimePicker.TabIndex = 70;
            this.wedStopTimePicker.Visible = false;
            // 
            // tueStopTimePicker
            // 
            this.tueStopTimePicker.Format = System.Windows.Forms.DateTimePickerFormat.Time;
            this.tueStopTimePicker.Location = new System.Drawing.Point(408, 73);
            this.tueStopTimePicker.Name = "tueStopTimePicker";
            this.tueStopTimePicker.ShowUpDown = true;
            this.tueStopTimePicker.Size = new System.Drawing.Size(81, 20);
            this.tueStopTimePicker.TabIndex = 69;
            this.tueStopTimePicker.Visible = false;
            // 
            // monStopTimePicker
            // 
            this.monStopTimePicker.Format = System.Windows.Forms.DateTimePickerFormat.Time;
            this.monStopTimePicker.Location = new System.Drawing.Point(408, 47);
            this.monStopTimePicker.Name = "monStopTimePicker";
            this.monStopTimePicker.ShowUpDown = true;
            this.monStopTimePicker.Size = new System.Drawing.Size(81, 20);
            this.monStopTimePicker.TabIndex = 68;
            this.monStopTimePicker.Visible = false;
            // 
            // labelSun1
            // 
            this.labelSun1.AutoSize = true;
            this.labelSun1.Location = new System.Drawing.Point(234, 209);
            this.labelSun1.Name = "labelSun1";
            this.labelSun1.Size = new System.Drawing.Size(33, 13);
            this.labelSun1.TabIndex = 67;
            this.labelSun1.Text = "From:";
            this.labelSun1.Visible = false;
            // 
            // labelSat1
            // 
            this.labelSat1.AutoSize = true;
            this.labelSat1.Location = new System.Drawing.Point(234, 183);
            this.labelSat1.Name = "labelSat1";
            this.labelSat1.Size = new System.Drawing.Size(33, 13);
            this.labelSat1.TabIndex = 66;
            this.labelSat1.Text = "From:";
            this.labelSat1.Visible = false;
            // 
            // labelFri1
            // 
            this.labelFri1.AutoSize = true;
            this.labelFri1.Location = new System.Drawing.Point(234, 157);
            this.labelFri1.Name = "labelFri1";
            this.labelFri1.Size = new System.Drawing.Size(33, 13);
            this.labelFri1.TabIndex = 65;
            this.labelFri1.Text = "From:";
            this.labelFri1.Visible = false;
            // 
            // labelThu1
            // 
            this.labelThu1.AutoSize = true;
            this.labelThu1.Location = new System.Drawing.Point(234, 131);
            this.labelThu1.Name = "labelThu1";
            this.labelThu1.Size = new System.Drawing.Size(33, 13);
            this.labelThu1.TabIndex = 64;
            this.labelThu1.Text = "From:";
            this.labelThu1.Visible = false;
            // 
            // labelWed1
            // 
            this.labelWed1.AutoSize = true;
            this.labelWed1.Location = new System.Drawing.Point(234, 105);
            this.labelWed1.Name = "labelWed1";
            this.labelWed1.Size = new System.Drawing.Size(33, 13);
            this.labelWed1.TabIndex = 63;
            this.labelWed1.Text = "From:";
            this.labelWed1.Visible = false;
            // 
            // labelTue1
            // 
            this.labelTue1.AutoSize = true;
            this.labelTue1.Location = new System.Drawing.Point(234, 79);
            this.labelTue1.Name = "labelTue1";
            this.labelTue1.Size = new System.Drawing.Size(33, 13);
            this.labelTue1.TabIndex = 62;
            this.labelTue1.Text = "From:";
            this.labelTue1.Visible = false;
            // 
            // labelMon1
            // 
            this.labelMon1.AutoSize = true;
            this.labelMon1.Location = new System.Drawing.Point(234, 51);
            this.labelMon1.Name = "labelMon1";
            this.labelMon1.Size = new System.Drawing.Size(33, 13);
            this.labelMon1.TabIndex = 61;
            this.labelMon1.Text = "From:";
            this.labelMon1.Visible = false;
            // 
            // sunStartTimePicker
            // 
            this.sunStartTimePicker.Format = System.Windows.Forms.DateTimePickerFormat.Time;
            this.sunStartTimePicker.Location = new System.Drawing.Point(275, 203);
            this.sunStartTimePicker.Name = "sunStartTimePicker";
            this.sunStartTimePicker.ShowUpDown = true;
            this.sunStartTimePicker.Size = new System.Drawing.Size(81, 20);
            this.sunStartTimePicker.TabIndex = 60;
            this.sunStartTimePicker.Visible = false;
            // 
            // satStartTimePicker
            // 
            this.satStartTimePicker.Format = System.Windows.Forms.DateTimePickerFormat.Time;
            this.satStartTimePicker.Location = new System.Drawing.Point(275, 177);
            this.satStartTimePicker.Name = "satStartTimePicker";
            this.satStartTimePicker.ShowUpDown = true;
            this.satStartTimePicker.Size = new System.Drawing.Size(81, 20);
            this.satStartTimePicker.TabIndex = 59;
            this.satStartTimePicker.Visible = false;
            // 
            // friStartTimePicker
            // 
            this.friStartTimePicker.Format = System.Windows.Forms.DateTimePickerFormat.Time;
            this.friStartTimePicker.Location = new System.Drawing.Point(275, 151);
            this.friStartTimePicker.Name = "friStartTimePicker";
            this.friStartTimePicker.ShowUpDown = true;
            this.friStartTimePicker.Size = new System.Drawing.Size(81, 20);
            this.friStartTimePicker.TabIndex = 58;
            this.friStartTimePicker.Visible = false;
            // 
            // thuStartTimePicker
            // 
            this.thuStartTimePicker.Format = System.Windows.Forms.DateTimePickerFormat.Time;
            this.thuStartTimePicker.Location = new System.Drawing.Point(275, 125);
            this.thuStartTimePicker.Name = "thuStartTimePicker";
            this.thuStartTimePicker.ShowUpDown = true;
            this.thuStartTimePicker.Size = new System.Drawing.Size(81, 20);
            this.thuStartTimePicker.TabIndex = 57;
            this.thuStartTimePicker.Visible = false;
            // 
            // wedStartTimePicker
            // 
            this.wedStartTimePicker.Format = System.Windows.Forms.DateTimePickerFormat.Time;
            this.wedStartTimePicker.Location = new System.Drawing.Point(275, 99);
            this.wedStartTimePicker.Name = "wedStartTimePicker";
            this.wedStartTimePicker.ShowUpDown = true;
            this.wedStartTimePicker.Size = new System.Drawing.Size(81, 20);
            this.wedStartTimePicker.TabIndex = 56;
            this.wedStartTimePicker.Visible = false;
            // 
            // tueStartTimePicker
            // 
            this.tueStartTimePicker.Format = System.Windows.Forms.DateTimePickerFormat.Time;
            this.tueStartTimePicker.Location = new System.Drawing.Point(275, 73);
            this.tueStartTimePicker.Name = "tueStartTimePicker";
            this.tueStartTimePicker.ShowUpDown = true;
            this.tueStartTimePicker.Size = new System.Drawing.Size(81, 20);
            this.tueStartTimePicker.TabIndex = 55;
            this.tueStartTimePicker.Visible = false;
            // 
            // monStartTimePicker
            // 
            this.monStartTimePicker.Format = System.Windows.Forms.DateTimePickerFormat.Time;
            this.monStartTimePicker.Location = new System.Drawing.Point(275, 47);
            this.monStartTimePicker.Name = "monStartTimePicker";
            this.monStartTimePicker.ShowUpDown = true;
            this.monStartTimePicker.Size = new System.Drawing.Size(81, 20);
            this.monStartTimePicker.TabIndex = 54;
            this.monStartTimePicker.Visible = false;
            // 
            // chckBoxSun
            // 
            this.chckBoxSun.AutoSize = true;
            this.chckBoxSun.Location = new System.Drawing.Point(174, 208);
            this.chckBoxSun.Name = "chckBoxSun";
            this.chckBoxSun.Size = new System.Drawing.Size(45, 17);
            this.chckBoxSun.TabIndex = 53;
            this.chckBoxSun.Text = "Sun";
            this.chckBoxSun.UseVisualStyleBackColor = true;
            this.chckBoxSun.Visible = false;
            // 
            // chckBoxSat
            // 
            this.chckBoxSat.AutoSize = true;
            this.chckBoxSat.Location = new System.Drawing.Point(174, 182);
            this.chckBoxSat.Name = "chckBoxSat";
            this.chckBoxSat.Size = new System.Drawing.Size(42, 17);
            this.chckBoxSat.TabIndex = 52;
            this.chckBoxSat.Text = "Sat";
            this.chckBoxSat.UseVisualStyleBackColor = true;
            this.chckBoxSat.Visible = false;
            // 
            // chckBoxFri
            // 
            this.chckBoxFri.AutoSize = true;
            this.chckBoxFri.Location = new System.Drawing.Point(174, 156);
            this.chckBoxFri.Name = "chckBoxFri";
            this.chckBoxFri.Size = new System.Drawing.Size(37, 17);
            this.chckBoxFri.TabIndex = 51;
            this.chckBoxFri.Text = "Fri";
            this.chckBoxFri.UseVisualStyleBackColor = true;
            this.chckBoxFri.Visible = false;
            // 
            // chckBoxThu
            // 
            this.chckBoxThu.AutoSize = true;
            this.chckBoxThu.Location = new System.Drawing.Point(174, 130);
            this.chckBoxThu.Name = "chckBoxThu";
            this.chckBoxThu.Size = new System.Drawing.Size(45, 17);
            this.chckBoxThu.TabIndex = 50;
            this.chckBoxThu.Text = "Thu";
            this.chckBoxThu.UseVisualStyleBackColor = true;
            this.chckBoxThu.Visible = false;
            // 
            // chckBoxWed
            // 
            this.chckBoxWed.AutoSize = true;
            this.chckBoxWed.Location = new System.Drawing.Point(174, 104);
            this.chckBoxWed.Name = "chckBoxWed";
            this.chckBoxWed.Size = new System.Drawing.Size(49, 17);
            this.chckBoxWed.TabIndex = 49;
            this.chckBoxWed.Text = "Wed";
            this.chckBoxWed.UseVisualStyleBackColor = true;
            this.chckBoxWed.Visible = false;
            // 
            // chckBoxTue
            // 
            this.chckBoxTue.AutoSize = true;
            this.chckBoxTue.Location = new System.Drawing.Point(174, 78);
            this.chckBoxTue.Name = "chckBoxTue";
            this.chckBoxTue.Size = new System.Drawing.Size(45, 17);
            this.chckBoxTue.TabIndex = 48;
            this.chckBoxTue.Text = "Tue";
            this.chckBoxTue.UseVisualStyleBackColor = true;
            this.chckBoxTue.Visible = false;
            // 
            // chckBoxMon
            // 
            this.chckBoxMon.AutoSize = true;
            this.chckBoxMon.Location = new System.Drawing.Point(174, 52);
            this.chckBoxMon.Name = "chckBoxMon";
            this.chckBoxMon.Size = new System.Drawing.Size(47, 17);
            this.chckBoxMon.TabIndex = 47;
            this.chckBoxMon.Text = "Mon";
            this.chckBoxMon.UseVisualStyleBackColor = true;
            this.chckBoxMon.Visible = false;
            // 
            // radioBtnDaily
            // 
            this.radioBtnDaily.AutoSize = true;
            this.radioBtnDaily.Location = new System.Drawing.Point(6, 203);
            this.radioBtnDaily.Name = "radioBtnDaily";
            this.radioBtnDaily.Size = new System.Drawing.Size(93, 17);
            this.radioBtnDaily.TabIndex = 46;
            this.radioBtnDaily.Text = "Daily selection";
            this.radioBtnDaily.UseVisualStyleBackColor = true;
            this.radioBtnDaily.CheckedChanged += new System.EventHandler(this.radioBtnDaily_CheckedChanged);
            // 
            // radioBtnWeekly
            // 
            this.radioBtnWeekly.AutoSize = true;
            this.radioBtnWeekly.Location = new System.Drawing.Point(6, 129);
            this.radioBtnWeekly.Name = "radioBtnWeekly";
            this.radioBtnWeekly.Size = new System.Drawing.Size(106, 17);
            this.radioBtnWeekly.TabIndex = 45;
            this.radioBtnWeekly.Text = "Weekly selection";
            this.radioBtnWeekly.UseVisualStyleBackColor = true;
            this.radioBtnWeekly.CheckedChanged += new System.EventHandler(this.radioBtnWeekly_CheckedChanged);
            // 
            // radioBtnEveryDay
            // 
            this.radioBtnEveryDay.AutoSize = true;
            this.radioBtnEveryDay.Location = new System.Drawing.Point(6, 55);
            this.radioBtnEveryDay.Name = "radioBtnEveryDay";
            this.radioBtnEveryDay.Size = new System.Drawing.Size(72, 17);
            this.radioBtnEveryDay.TabIndex = 44;
            this.radioBtnEveryDay.Text = "Every day";
            this.radioBtnEveryDay.UseVisualStyleBackColor = true;
            this.radioBtnEveryDay.CheckedChanged += new System.EventHandler(this.radioBtnEveryDay_CheckedChanged);
            // 
            // radioBtnNormal
            // 
            this.radioBtnNormal.AutoSize = true;
            this.radioBtnNormal.Checked = true;
            this.radioBtnNormal.Location = new System.Drawing.Point(6, 11);
            this.radioBtnNormal.Name = "radioBtnNormal";
            this.radioBtnNormal.Size = new System.Drawing.Size(51, 17);
            this.radioBtnNormal.TabIndex = 43;
            this.radioBtnNormal.TabStop = true;
            this.radioBtnNormal.Text = "Once";
            this.radioBtnNormal.UseVisualStyleBackColor = true;
            this.radioBtnNormal.CheckedChanged += new System.EventHandler(this.radioBtnNormal_CheckedChanged);
            // 
            // btnOk
            // 
            this.btnOk.Location = new System.Drawing.Point(315, 236);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(75, 23);
            this.btnOk.TabIndex = 86;
            this.btnOk.Text = "Ok";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(413, 236);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 87;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // chckBoxWd
            // 
            this.chckBoxWd.AutoSize = true;
            this.chckBoxWd.Location = new System.Drawing.Point(148, 130);
            this.chckBoxWd.Name = "chckBoxWd";
            this.chckBoxWd.Size = new System.Drawing.Size(77, 17);
            this.chckBoxWd.TabIndex = 88;
            this.chckBoxWd.Text = "Weekdays";
            this.chckBoxWd.UseVisualStyleBackColor = true;
            this.chckBoxWd.Visible = false;
            // 
            // chckBoxWe
            // 
            this.chckBoxWe.AutoSize = true;
            this.chckBoxWe.Location = new System.Drawing.Point(148, 156);
            this.chckBoxWe.Name = "chckBoxWe";
            this.chckBoxWe.Size = new System.Drawing.Size(78, 17);
            this.chckBoxWe.TabIndex = 89;
            this.chckBoxWe.Text = "Weekends";
            this.chckBoxWe.UseVisualStyleBackColor = true;
            this.chckBoxWe.Visible = false;
            // 
            // TaskTimeForm
            // 
            this.AcceptButton = this.btnOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(500, 271);
            this.Controls.Add(this.chckBoxWe);
            this.Controls.Add(this.chckBoxWd);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.labelNorm2);
            this.Controls.Add(this.labelNorm1);
            this.Controls.Add(this.normStopTimePicker);
            this.Controls.Add(this.normStartTimePicker);
            this.Controls.Add(this.labelSun2);
            this.Controls.Add(this.labelSat2);
            this.Controls.Add(this.labelFri2);
            this.Controls.Add(this.labelThu2);
            this.Controls.Add(this.labelWed2);
            this.Controls.Add(this.labelTue2);
            this.Controls.Add(this.labelMon2);
            this.Controls.Add(this.sunStopTimePicker);
            this.Controls.Add(this.satStopTimePicker);
            this.Controls.Add(this.friStopTimePicker);
            this.Controls.Add(this.thuStopTimePicker);
            this.Controls.Add(this.wedStopTimePicker);
            this.Controls.Add(this.tueStopTimePicker);
            this.Controls.Add(this.monStopTimePicker);
            this.Controls.Add(this.labelSun1);
            this.Controls.Add(this.labelSat1);
            this.Controls.Add(this.labelFri1);
            this.Controls.Add(this.labelThu1);
            this.Controls.Add(this.labelWed1);
            this.Controls.Add(this.labelTue1);
            this.Controls.Add(this.labelMon1);
            this.Controls.Add(this.sunStartTimePicker);
            this.Controls.Add(this.satStartTimePicker);
            this.Controls.Add(this.friStartTimePicker);
            this.Controls.Add(this.thuStartTimePicker);
            this.Controls.Add(this.wedStartTimePicker);
            this.Controls.Add(this.tueStartTimePicker);
            this.Controls.Add(this.monStartTimePicker);
            this.Controls.Add(this.chckBoxSun);
            this.Controls.Add(this.chckBoxSat);
            this.Controls.Add(this.chckBoxFri);
            this.Controls.Add(this.chckBoxThu);
            this.Controls.Add(this.chckBoxWed);
            this.Controls.Add(this.chckBoxTue);
            this.Controls.Add(this.chckBoxMon);
            this.Controls.Add(this.radioBtnDaily);
            this.Controls.Add(this.radioBtnWeekly);
            this.Controls.Add(this.radioBtnEveryDay);
            this.Controls.Add(this.radioBtnNormal);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TaskTimeForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Task time";
            this.Load += new System.EventHandler(this.TaskTimeForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// Designer container that Dispose releases when it is not null.
        /// </summary>
        private System.ComponentModel.IContainer components;

        private System.Windows.Forms.Label labelNorm2;
        private System.Windows.Forms.Label labelNorm1;
        private System.Windows.Forms.DateTimePicker normStopTimePicker;
        private System.Windows.Forms.DateTimePicker normStartTimePicker;
        private System.Windows.Forms.Label labelSun2;
        private System.Windows.Forms.Label labelSat2;
        private System.Windows.Forms.Label labelFri2;
        private System.Windows.Forms.Label labelThu2;
        private System.Windows.Forms.Label labelWed2;
        private System.Windows.Forms.Label labelTue2;
        private System.Windows.Forms.Label labelMon2;
        private System.Windows.Forms.DateTimePicker sunStopTimePicker;
        private System.Windows.Forms.DateTimePicker satStopTimePicker;
        private System.Windows.Forms.DateTimePicker friStopTimePicker;
        private System.Windows.Forms.DateTimePicker thuStopTimePicker;
        private System.Windows.Forms.DateTimePicker wedStopTimePicker;
        private System.Windows.Forms.DateTimePicker tueStopTimePicker;
        private System.Windows.Forms.DateTimePicker monStopTimePicker;
        private System.Windows.Forms.Label labelSun1;
        private System.Windows.Forms.Label labelSat1;
        private System.Windows.Forms.Label labelFri1;
        private System.Windows.Forms.Label labelThu1;
        private System.Windows.Forms.Label labelWed1;
        private System.Windows.Forms.Label labelTue1;
        private System.Windows.Forms.Label labelMon1;
        private System.Windows.Forms.DateTimePicker sunStartTimePicker;
        private System.Windows.Forms.DateTimePicker satStartTimePicker;
        private System.Windows.Forms.DateTimePicker friStartTimePicker;
        private System.Windows.Forms.DateTimePicker thuStartTimePicker;
        private System.Windows.Forms.DateTimePicker wedStartTimePicker;
        private System.Windows.Forms.DateTimePicker tueStartTimePicker;
        private System.Windows.Forms.DateTimePicker monStartTimePicker;
        private System.Windows.Forms.CheckBox chckBoxSun;
        private System.Windows.Forms.CheckBox chckBoxSat;
        private System.Windows.Forms.CheckBox chckBoxFri;
        private System.Windows.Forms.CheckBox chckBoxThu;
        private System.Windows.Forms.CheckBox chckBoxWed;
        private System.Windows.Forms.CheckBox chckBoxTue;
        private System.Windows.Forms.CheckBox chckBoxMon;
        private System.Windows.Forms.RadioButton radioBtnDaily;
        private System.Windows.Forms.RadioButton radioBtnWeekly;
        private System.Windows.Forms.RadioButton radioBtnEveryDay;
        private System.Windows.Forms.RadioButton radioBtnNormal;

        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Button btnCancel;
        /// <summary>
        /// The Weekdays and Weekends checkboxes are used only in Weekly mode. They are placed on
        /// the Thursday and Friday rows and read those rows' pickers.
        /// </summary>
        private System.Windows.Forms.CheckBox chckBoxWd;
        private System.Windows.Forms.CheckBox chckBoxWe;
    }
}
