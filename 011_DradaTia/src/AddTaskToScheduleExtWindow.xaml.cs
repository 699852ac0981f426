/*
 * Lets the user pick how a task is scheduled: once between two date-times, every day between two
 * times, weekly with one time range for Monday to Friday and one for the weekend, or daily with a
 * separate range for each chosen weekday. A caller may fill TaskTimeType and the three parallel
 * lists before the window is shown. On load, SetCtrlsValue pushes that state into the controls.
 * The radio button handlers keep _taskTimeType in step with the selection and enable only the
 * matching group of pickers. When OK is pressed, the inputs are checked and the lists are rebuilt,
 * so after a true DialogResult the caller reads the result from the same properties.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace DradaTia
{
    /// <summary>
    /// Interaction logic for AddTaskToScheduleExtWindow.xaml
    /// </summary>
    public partial class AddTaskToScheduleExtWindow : Window
    {
        /// <summary>
        /// Selected schedule kind; each radio Checked handler overwrites it, and the validation
        /// steps and the StartDateTime and StopDateTime accessors branch on it.
        /// </summary>
        private TaskTimeHelper.TaskTimeType _taskTimeType = TaskTimeHelper.TaskTimeType.Once;
        /// <summary>
        /// Parallel lists: entry k of _dayOfWeeks is paired with _startTimes[k] and _stopTimes[k];
        /// every add below appends to all three together so the indices stay aligned.
        /// </summary>
        private List<DayOfWeek> _dayOfWeeks = new List<DayOfWeek>();
        private List<DateTime> _startTimes = new List<DateTime>();
        private List<DateTime> _stopTimes = new List<DateTime>();

        public TaskTimeHelper.TaskTimeType TaskTimeType { get => _taskTimeType; set => _taskTimeType = value; }

        /// <summary>
        /// Reads or writes the Once pickers only for Once, and the every-day pickers for every
        /// other kind, including Weekly and Daily; set TaskTimeType before this, or the value lands
        /// in the wrong picker.
        /// </summary>
        public DateTime StartDateTime
        {
            get
            {
                if (_taskTimeType == TaskTimeHelper.TaskTimeType.Once)
                    return dtpOnceFrom.Value;

                return dtpEdFrom.Value;
            }
            set
            {
                if (_taskTimeType == TaskTimeHelper.TaskTimeType.Once)
                    dtpOnceFrom.Value = value;
                else
                    dtpEdFrom.Value = value;
            }
        }

        public DateTime StopDateTime
        {
            get
            {
                if (_taskTimeType == TaskTimeHelper.TaskTimeType.Once)
                    return dtpOnceTo.Value;

                return dtpEdTo.Value;
            }
            set
            {
                if (_taskTimeType == TaskTimeHelper.TaskTimeType.Once)
                    dtpOnceTo.Value = value;
                else
                    dtpEdTo.Value = value;
            }
        }

        /// <summary>
        /// These return the backing lists themselves, not copies, so what a caller adds before
        /// showing the window is what SetCtrlsValue reads, and GetPeriodicCtrlsValue clears and
        /// refills the same instances.
        /// </summary>
        public List<DayOfWeek> DayOfWeeks => _dayOfWeeks;
        public List<DateTime> StartTimes => _startTimes;
        public List<DateTime> StopTimes => _stopTimes;

        public AddTaskToScheduleExtWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The null guard makes the call do nothing while a field is still unset, for example when
        /// a radio button's Checked handler runs during InitializeComponent before every picker
        /// field has been assigned.
        /// </summary>
        private void EnableEdCtrls(bool bEnable)
        {
            if (dtpEdFrom == null || dtpEdTo == null)
                return;

            dtpEdFrom.Enabled = dtpEdTo.Enabled = bEnable;
        }
        private void EnalbeOnceCtrls(bool bEnable)
        {
            if (dtpOnceFrom == null || dtpOnceTo == null)
                return;

            dtpOnceFrom.Enabled = dtpOnceTo.Enabled = bEnable;
        }
        private void EnableWeeklyCtrls(bool bEnable)
        {
            if (dtpWdFrom == null || dtpWdTo == null ||
                dtpWeFrom == null || dtpWeTo == null ||
                chckWeekDays == null || chckWeekEnds == null)
                return;

            dtpWdFrom.Enabled = dtpWdTo.Enabled = bEnable;
            dtpWeFrom.Enabled = dtpWeTo.Enabled = bEnable;
            chckWeekDays.IsEnabled = bEnable;
            chckWeekEnds.IsEnabled = bEnable;
        }
        private void EnableDailyCtrls(bool bEnable)
        {
            if (dtpMonFrom == null || dtpMonTo == null ||
                dtpTueFrom == null || dtpTueTo == null ||
                dtpWedFrom == null || dtpWedTo == null ||
                dtpThuFrom == null || dtpThuTo == null ||
                dtpFriFrom == null || dtpFriTo == null ||
                dtpSatFrom == null || dtpSatTo == null ||
                dtpSunFrom == null || dtpSunTo == null ||
                chckMon == null || chckTue == null ||
                chckWed == null || chckThu == null ||
                chckFri == null || chckSat == null ||
                chckSun == null)
                return;

            dtpMonFrom.Enabled = dtpMonTo.Enabled = bEnable;
            dtpTueFrom.Enabled = dtpTueTo.Enabled = bEnable;
            dtpWedFrom.Enabled = dtpWedTo.Enabled = bEnable;
            dtpThuFrom.Enabled = dtpThuTo.Enabled = bEnable;
            dtpFriFrom.Enabled = dtpFriTo.Enabled = bEnable;
            dtpSatFrom.Enabled = dtpSatTo.Enabled = bEnable;
            dtpSunFrom.Enabled = dtpSunTo.Enabled = bEnable;
            chckMon.IsEnabled = bEnable;
            chckTue.IsEnabled = bEnable;
            chckWed.IsEnabled = bEnable;
            chckThu.IsEnabled = bEnable;
            chckFri.IsEnabled = bEnable;
            chckSat.IsEnabled = bEnable;
            chckSun.IsEnabled = bEnable;
        }
        /// <summary>
        /// SetCtrlsValue runs first, and checking a radio button there fires its Checked handler,
        /// which sets _taskTimeType and the enabled state. The Once pickers are then overwritten no
        /// matter what was set before: at 14:00:00 they become 14:00:20 today and 14:00:20
        /// tomorrow.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            SetCtrlsValue();
            DateTime dtNow = DateTime.Now;
            dtpOnceFrom.Value = dtNow + new TimeSpan(0, 0, 20);
            dtpOnceTo.Value = dtNow + new TimeSpan(24, 0, 20);
        }
        /// <summary>
        /// Chooses the radio button from the incoming state. With no days in the list, only Once
        /// and EveryDay select a button; Weekly or Daily with an empty list leaves every radio
        /// button unchecked here.
        /// </summary>
        private void SetCtrlsValue()
        {
            if (_dayOfWeeks.Count == 0)
            {
                if (_taskTimeType == TaskTimeHelper.TaskTimeType.Once)
                    radioBtnOnce.IsChecked = true;
                else if (_taskTimeType == TaskTimeHelper.TaskTimeType.EveryDay)
                    radioBtnEveryDay.IsChecked = true;
            }
            else
            {
                bool bWeekEnds;
                bool bWeekDays;
                DateTime dtStart1;
                DateTime dtStop1;
                DateTime dtStart2;
                DateTime dtStop2;

                // When IsWeekly returns true, its out flags choose which weekly checkboxes are
                // ticked, and its out times go to the weekday pickers (1) and the weekend pickers
                // (2).
                if (TaskTimeHelper.IsWeekly(_dayOfWeeks, _startTimes, _stopTimes, out bWeekDays, out bWeekEnds,
                    out dtStart1, out dtStop1, out dtStart2, out dtStop2))
                {
                    radioBtnWeekly.IsChecked = true;
                    chckWeekDays.IsChecked = bWeekDays;
                    chckWeekEnds.IsChecked = bWeekEnds;

                    if (bWeekDays)
                    {
                        dtpWdFrom.Value = dtStart1;
                        dtpWdTo.Value = dtStop1;
                    }

                    if (bWeekEnds)
                    {
                        dtpWeFrom.Value = dtStart2;
                        dtpWeTo.Value = dtStop2;
                    }
                }
                else
                {
                    // Any list that IsWeekly does not accept is shown as Daily, even if Weekly was
                    // passed in. The field is also set by the Checked handler that the next line
                    // fires.
                    _taskTimeType = TaskTimeHelper.TaskTimeType.Daily;
                    radioBtnDaily.IsChecked = true;

                    // Walks the parallel lists and fills the picker pair of each listed weekday. A
                    // day that appears twice keeps the times of its last entry, and days that are
                    // not listed stay unchecked.
                    for (int k = 0; k < _dayOfWeeks.Count; k++)
                    {
                        if (_dayOfWeeks[k] == DayOfWeek.Monday)
                        {
                            dtpMonFrom.Value = _startTimes[k];
                            dtpMonTo.Value = _stopTimes[k];
                            chckMon.IsChecked = true;
                        }
                        else if (_dayOfWeeks[k] == DayOfWeek.Tuesday)
                        {
                            dtpTueFrom.Value = _startTimes[k];
                            dtpTueTo.Value = _stopTimes[k];
                            chckTue.IsChecked = true;
                        }
                        else if (_dayOfWeeks[k] == DayOfWeek.Wednesday)
                        {
                            dtpWedFrom.Value = _startTimes[k];
                            dtpWedTo.Value = _stopTimes[k];
                            chckWed.IsChecked = true;
                        }
                        else if (_dayOfWeeks[k] == DayOfWeek.Thursday)
                        {
                            dtpThuFrom.Value = _startTimes[k];
                            dtpThuTo.Value = _stopTimes[k];
                            chckThu.IsChecked = true;
                        }
                        else if (_dayOfWeeks[k] == DayOfWeek.Friday)
                        {
                            dtpFriFrom.Value = _startTimes[k];
                            dtpFriTo.Value = _stopTimes[k];
                            chckFri.IsChecked = true;
                        }
                        else if (_dayOfWeeks[k] == DayOfWeek.Saturday)
                        {
                            dtpSatFrom.Value = _startTimes[k];
                            dtpSatTo.Value = _stopTimes[k];
                            chckSat.IsChecked = true;
                        }
                        else if (_dayOfWeeks[k] == DayOfWeek.Sunday)
                        {
                            dtpSunFrom.Value = _startTimes[k];
                            dtpSunTo.Value = _stopTimes[k];
                            chckSun.IsChecked = true;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Validates only the Once mode and returns true for every other kind. A false return means
        /// a message has already been shown and the dialog stays open.
        /// </summary>
        private bool GetSimpleCtrlsValue()
        {
            if (_taskTimeType == TaskTimeHelper.TaskTimeType.Once)
            {
                TimeSpan tDiffOnce = dtpOnceTo.Value - dtpOnceFrom.Value;

                // The start has to lie in the future at the moment OK is pressed. Because
                // Window_Loaded puts the start only 20 seconds ahead, leaving the dialog open
                // longer than that triggers this message.
                if (dtpOnceFrom.Value < DateTime.Now && _taskTimeType == TaskTimeHelper.TaskTimeType.Once)
                {
                    MessageBox.Show(StringResources.ErrStartTimeToday, Title, MessageBoxButton.OK, MessageBoxImage.Hand);
                    return false;
                }
                else if (dtpOnceFrom.Value >= dtpOnceTo.Value || tDiffOnce.TotalSeconds < 10)
                {
                    MessageBox.Show(StringResources.ErrStartTimeGreater, Title, MessageBoxButton.OK, MessageBoxImage.Hand);
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Rebuilds the three lists from the Weekly or Daily controls and returns false when the
        /// user cancels or no day results. Other kinds return true and leave the lists unchanged.
        /// </summary>
        private bool GetPeriodicCtrlsValue()
        {
            if (_taskTimeType!=TaskTimeHelper.TaskTimeType.Weekly && _taskTimeType != TaskTimeHelper.TaskTimeType.Daily)
                return true;

            // Clearing first means repeated OK clicks never pile up entries. A false return can
            // leave the lists partly filled, and the next attempt clears them again.
            _dayOfWeeks.Clear();
            _startTimes.Clear();
            _stopTimes.Clear();

            // In Daily mode, once the user accepts one reversed range, later days are not asked
            // about again.
            bool bDiffDayErrAccepted = false;

            if (_taskTimeType == TaskTimeHelper.TaskTimeType.Weekly)
            {
                // The explicit == false test treats a null IsChecked as not false, so this message
                // appears only when both boxes are actually unchecked.
                if (chckWeekEnds.IsChecked == false && chckWeekDays.IsChecked == false)
                {
                    MessageBox.Show(StringResources.ErrWeeklySelect, Title, MessageBoxButton.OK, MessageBoxImage.Hand);
                    return false;
                }

                if (chckWeekDays.IsChecked == true) //Zeiten für Montag - Freitag
                {
                    TimeSpan tDiffWd = dtpWdTo.Value - dtpWdFrom.Value;

                    // A start at or after the stop is only a question, not an error. Answering Yes
                    // keeps the range as entered, for example 22:00 to 06:00.
                    if (dtpWdFrom.Value >= dtpWdTo.Value)
                    {
                        if (MessageBox.Show(StringResources.QstStartTimeGreater, Title, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                            return false;
                    }

                    // A single weekday range becomes five separate entries, Monday through Friday,
                    // each with the same start and stop values.
                    _dayOfWeeks.Add(DayOfWeek.Monday);
                    _startTimes.Add(dtpWdFrom.Value);
                    _stopTimes.Add(dtpWdTo.Value);

                    _dayOfWeeks.Add(DayOfWeek.Tuesday);
                    _startTimes.Add(dtpWdFrom.Value);
                    _stopTimes.Add(dtpWdTo.Value);

                    _dayOfWeeks.Add(DayOfWeek.Wednesday);
                    _startTimes.Add(dtpWdFrom.Value);
                    _stopTimes.Add(dtpWdTo.Value);

                    _dayOfWeeks.Add(DayOfWeek.Thursday);
                    _startTimes.Add(dtpWdFrom.Value);
                    _stopTimes.Add(dtpWdTo.Value);

                    _dayOfWeeks.Add(DayOfWeek.Friday);
                    _startTimes.Add(dtpWdFrom.Value);
                    _stopTimes.Add(dtpWdTo.Value);
                }

                if (chckWeekEnds.IsChecked == true) //Zeiten für Samstag und Sonntag
                {
                    TimeSpan tDiffWe = dtpWeTo.Value - dtpWeFrom.Value;

                    // Same Yes/No rule as for weekdays. Yes adds Saturday and Sunday with the
                    // weekend range, whatever order its times are in.
                    if (dtpWeFrom.Value >= dtpWeTo.Value)
                    {
                        if (MessageBox.Show(StringResources.QstStartTimeGreater, Title, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                            return false;

                    }

                    _dayOfWeeks.Add(DayOfWeek.Saturday);
                    _startTimes.Add(dtpWeFrom.Value);
                    _stopTimes.Add(dtpWeTo.Value);

                    _dayOfWeeks.Add(DayOfWeek.Sunday);
                    _startTimes.Add(dtpWeFrom.Value);
                    _stopTimes.Add(dtpWeTo.Value);
                }
            }
            else
            {
                // Daily mode adds one entry per checked day, in Monday-to-Sunday order, each with
                // its own picker pair.
                if (chckMon.IsChecked == true)
                {
                    TimeSpan tDiffMon = dtpMonTo.Value - dtpMonFrom.Value;
                    // After the user answers Yes here, every later day skips this check and is
                    // added without a prompt, even if its range is reversed as well.
                    if (dtpMonFrom.Value >= dtpMonTo.Value)
                    {
                        if (MessageBox.Show(StringResources.QstStartTimeGreater, Title, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                            return false; //Abbruch durch User

                        bDiffDayErrAccepted = true;
                    }

                    _dayOfWeeks.Add(DayOfWeek.Monday);
                    _startTimes.Add(dtpMonFrom.Value);
                    _stopTimes.Add(dtpMonTo.Value);
                }

                if (chckTue.IsChecked == true)
                {
                    TimeSpan tDiffTue = dtpTueTo.Value - dtpTueFrom.Value;

                    if (!bDiffDayErrAccepted && dtpTueFrom.Value >= dtpTueTo.Value)
                    {
                        if (MessageBox.Show(StringResources.QstStartTimeGreater, Title, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                            return false; //Abbruch durch User

                        bDiffDayErrAccepted = true;
                    }

                    _dayOfWeeks.Add(DayOfWeek.Tuesday);
                    _startTimes.Add(dtpTueFrom.Value);
                    _stopTimes.Add(dtpTueTo.Value);
                }

                if (chckWed.IsChecked == true)
                {
                    TimeSpan tDiffWed = dtpWedTo.Value - dtpWedFrom.Value;

                    if (!bDiffDayErrAccepted && dtpWedFrom.Value >= dtpWedTo.Value)
                    {
                        if (MessageBox.Show(StringResources.QstStartTimeGreater, Title, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                            return false; //Abbruch durch User

                        bDiffDayErrAccepted = true;
                    }

                    _dayOfWeeks.Add(DayOfWeek.Wednesday);
                    _startTimes.Add(dtpWedFrom.Value);
                    _stopTimes.Add(dtpWedTo.Value);
                }

                if (chckThu.IsChecked == true)
                {
                    TimeSpan tDiffThu = dtpThuTo.Value - dtpThuFrom.Value;

                    if (!bDiffDayErrAccepted && dtpThuFrom.Value >= dtpThuTo.Value)
                    {
                        if (MessageBox.Show(StringResources.QstStartTimeGreater, Title, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                            return false; //Abbruch durch User

                        bDiffDayErrAccepted = true;
                    }

                    _dayOfWeeks.Add(DayOfWeek.Thursday);
                    _startTimes.Add(dtpThuFrom.Value);
                    _stopTimes.Add(dtpThuTo.Value);
                }

                if (chckFri.IsChecked == true)
                {
                    TimeSpan tDiffFri = dtpFriTo.Value - dtpFriFrom.Value;

                    if (!bDiffDayErrAccepted && dtpFriFrom.Value >= dtpFriTo.Value)
                    {
                        if (MessageBox.Show(StringResources.QstStartTimeGreater, Title, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                            return false; //Abbruch durch User

                        bDiffDayErrAccepted = true;
                    }

                    _dayOfWeeks.Add(DayOfWeek.Friday);
                    _startTimes.Add(dtpFriFrom.Value);
                    _stopTimes.Add(dtpFriTo.Value);
                }

                if (chckSat.IsChecked == true)
                {
                    TimeSpan tDiffSat = dtpSatTo.Value - dtpSatFrom.Value;

                    if (!bDiffDayErrAccepted && dtpSatFrom.Value >= dtpSatTo.Value)
                    {
                        if (MessageBox.Show(StringResources.QstStartTimeGreater, Title, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                            return false; //Abbruch durch User

                        bDiffDayErrAccepted = true;
                    }

                    _dayOfWeeks.Add(DayOfWeek.Saturday);
                    _startTimes.Add(dtpSatFrom.Value);
                    _stopTimes.Add(dtpSatTo.Value);
                }

                if (chckSun.IsChecked == true)
                {
                    TimeSpan tDiffSun = dtpSunTo.Value - dtpSunFrom.Value;

                    if (!bDiffDayErrAccepted && dtpSunFrom.Value >= dtpSunTo.Value)
                    {
                        if (MessageBox.Show(StringResources.QstStartTimeGreater, Title, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                            return false; //Abbruch durch User

                        bDiffDayErrAccepted = true;
                    }

                    _dayOfWeeks.Add(DayOfWeek.Sunday);
                    _startTimes.Add(dtpSunFrom.Value);
                    _stopTimes.Add(dtpSunTo.Value);
                }
            }
            // Reached in Daily mode when no day box is ticked. In Weekly mode the earlier checkbox
            // test already returns before this, unless a checked box added nothing.
            if (_dayOfWeeks.Count == 0)
            {
                MessageBox.Show(StringResources.ErrNoDaySelected, Title, MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }
            return true;
        }

        /// <summary>
        /// The checks run in a fixed order: Once validation, then rebuilding the Weekly and Daily
        /// lists, then the every-day range. Each step can stop the dialog from closing, and the
        /// lists are rebuilt only if the Once check passed.
        /// </summary>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            bool bRet = GetSimpleCtrlsValue();
            if (bRet == true)
                bRet = GetPeriodicCtrlsValue();

            if (bRet == true)
            {
                // For EveryDay, a reversed range or one shorter than 10 seconds is only asked
                // about. Yes accepts it, for example 23:00 to 01:00, and No keeps the dialog open.
                if (_taskTimeType == TaskTimeHelper.TaskTimeType.EveryDay)
                {
                    TimeSpan tDiffEverDay = dtpEdTo.Value - dtpEdFrom.Value;
                    if (dtpEdFrom.Value >= dtpEdTo.Value || tDiffEverDay.TotalSeconds < 10)
                    {
                        if (MessageBox.Show(StringResources.QstStartTimeGreater, Title, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                            return;
                    }
                }

                // Setting DialogResult to true is what a ShowDialog caller receives. The caller
                // then reads TaskTimeType, StartDateTime, StopDateTime and the lists from this
                // instance.
                DialogResult = true;
                this.Close();
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Cancel leaves the fields in whatever state the last OK attempt left them, so a
            // caller should ignore the lists when the result is false.
            DialogResult = false;
            this.Close();
        }

        /// <summary>
        /// Only the Checked event is handled, so this runs when the button becomes selected and the
        /// flag is true: the every-day pickers are enabled and all other groups are disabled.
        /// </summary>
        private void radioBtnEveryDay_Checked(object sender, RoutedEventArgs e)
        {
            bool bEverydayChecked = (radioBtnEveryDay.IsChecked.HasValue && radioBtnEveryDay.IsChecked.Value);

            // EveryDay itself is left in its current state by all four Enable methods, so each
            // handler has to switch every other group off explicitly.
            EnalbeOnceCtrls(!bEverydayChecked);
            EnableEdCtrls(bEverydayChecked);
            EnableWeeklyCtrls(!bEverydayChecked);
            EnableDailyCtrls(!bEverydayChecked);

            _taskTimeType = TaskTimeHelper.TaskTimeType.EveryDay;
        }

        /// <summary>
        /// Enables only the Once pickers and switches the mode to Once. This also runs from
        /// SetCtrlsValue when it checks this button during load.
        /// </summary>
        private void radioBtnOnce_Checked(object sender, RoutedEventArgs e)
        {
            bool bOnceChecked = (radioBtnOnce.IsChecked.HasValue && radioBtnOnce.IsChecked.Value);

            EnalbeOnceCtrls(bOnceChecked);
            EnableEdCtrls(!bOnceChecked);
            EnableWeeklyCtrls(!bOnceChecked);
            EnableDailyCtrls(!bOnceChecked);

            _taskTimeType = TaskTimeHelper.TaskTimeType.Once;
        }

        /// <summary>
        /// Enables the weekday and weekend pickers and their checkboxes, disables the other groups
        /// and switches the mode to Weekly.
        /// </summary>
        private void radioBtnWeekly_Checked(object sender, RoutedEventArgs e)
        {
            bool bWeeklyChecked = (radioBtnWeekly.IsChecked.HasValue && radioBtnWeekly.IsChecked.Value);

            EnalbeOnceCtrls(!bWeeklyChecked);
            EnableEdCtrls(!bWeeklyChecked);
            EnableWeeklyCtrls(bWeeklyChecked);
            EnableDailyCtrls(!bWeeklyChecked);

            _taskTimeType = TaskTimeHelper.TaskTimeType.Weekly;
        }

        /// <summary>
        /// Enables the seven per-day pickers and checkboxes, disables the other groups and switches
        /// the mode to Daily, which is also what SetCtrlsValue selects for lists that are not
        /// weekly.
        /// </summary>
        private void radioBtnDaily_Checked(object sender, RoutedEventArgs e)
        {
            bool bDailyChecked = (radioBtnDaily.IsChecked.HasValue && radioBtnDaily.IsChecked.Value);

            EnalbeOnceCtrls(!bDailyChecked);
            EnableEdCtrls(!bDailyChecked);
            EnableWeeklyCtrls(!bDailyChecked);
            EnableDailyCtrls(bDailyChecked);

            _taskTimeType = TaskTimeHelper.TaskTimeType.Daily;
        }
    }
}
