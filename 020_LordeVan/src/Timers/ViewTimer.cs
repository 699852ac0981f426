/*
 * Exposes one SLTimer's settings in the PropertyGrid and forwards every get and set straight to
 * the wrapped timer. Attributes give each property a localized category, description and name.
 * OrderedDisplayName prefixes the names with tabs so the grid shows them in a fixed order. The
 * time properties use TimeSpanEditor.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Design;

namespace LordeVan.Timers
{
    /// <summary>
    /// This is just a wrapper around SLTimer to display SLTimer data in property grid.
    /// </summary>
    internal class ViewTimer
    {
        /// <summary>
        /// Set once in the constructor. Each property reads and writes this timer, so grid edits
        /// take effect on it at once.
        /// </summary>
        private readonly SLTimer _timer = null;

        public ViewTimer(SLTimer timer)
        {
            _timer = timer;
        }

        /// <summary>
        /// Hidden from the grid. TimersForm reads it after an edit to find the timer behind the
        /// wrapper.
        /// </summary>
        [Browsable(false)]
        public SLTimer Timer { get { return _timer; } }

        /// <summary>
        /// Positions 1 to 7 of 7 give 6 down to 0 leading tabs, and more tabs sort earlier. The
        /// grid order is therefore Name, Parent, Start, Current, Stop, AutoReset, HideOnStop,
        /// because Current is 4 and Stop is 5.
        /// </summary>
        [SRCategory("Timer"), DefaultValue(""), SRDescription("NameDescription"), OrderedDisplayName(1, 7, "Name")]
        public String Name
        {
            get { return _timer.Name; }
            set { _timer.Name = value; }
        }

        [SRCategory("Timer"), SRDescription("ParentDescription"), OrderedDisplayName(2, 7, "Parent")]
        [Editor(typeof(ParentComboBoxEditor), typeof(UITypeEditor))]
        public SLTimer Parent
        {
            get { return _timer.Parent; }
            set { _timer.Parent = value; }
        }

        /// <summary>
        /// Start, Stop and Current are edited with the time picker, which returns only a time of
        /// day under 24 hours.
        /// </summary>
        [SRCategory("Timer"), SRDescription("StartDescription"), OrderedDisplayName(3, 7, "Start")]
        [Editor(typeof(TimeSpanEditor), typeof(UITypeEditor))]
        public TimeSpan Start
        {
            get { return _timer.Start; }
            set { _timer.Start = value; }
        }

        [SRCategory("Timer"), SRDescription("StopDescription"), OrderedDisplayName(5, 7, "Stop")]
        [Editor(typeof(TimeSpanEditor), typeof(UITypeEditor))]
        public TimeSpan Stop
        {
            get { return _timer.Stop; }
            set { _timer.Stop = value; }
        }

        [SRCategory("Timer"), SRDescription("CurrentDescription"), OrderedDisplayName(4, 7, "Current")]
        [Editor(typeof(TimeSpanEditor), typeof(UITypeEditor))]
        public TimeSpan Current
        {
            get { return _timer.Current; }
            set { _timer.Current = value; }
        }

        /// <summary>
        /// With DefaultValue(false), the grid shows false in normal weight and bold otherwise, and
        /// its Reset command returns the value to false.
        /// </summary>
        [SRCategory("Timer"), DefaultValue(false), SRDescription("AutoResetDescription"), OrderedDisplayName(6, 7, "AutoReset")]
        public Boolean AutoReset
        {
            get { return _timer.AutoReset; }
            set { _timer.AutoReset = value; }
        }

        [SRCategory("Timer"), DefaultValue(false), SRDescription("HideOnStopDescription"), OrderedDisplayName(7, 7, "HideOnStop")]
        public Boolean HideOnStop
        {
            get { return _timer.HideOnStop; }
            set { _timer.HideOnStop = value; }
        }

    }
}
