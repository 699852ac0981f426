/*
 * Bindable record for one penalty. It holds the player number, the team name, an own-team flag, an
 * ID, a start time and the initial and current penalty time.
 */
using System.ComponentModel;

namespace PriroRex
{
    /// <summary>
    /// Only PlayerNumber, CurrentPenaltyTime and TeamName raise PropertyChanged. Setting IsOwn,
    /// PenaltyID, StartTime or StartPenaltyTime updates the value silently, so bound UI shows the
    /// old value until something else refreshes it.
    /// </summary>
    public class PenaltyInfoInternal : INotifyPropertyChanged
    {
        /// <summary>
        /// ResetPenaltyDlg passes IsOwn together with PlayerNumber to TimeMgr.ResetPenalty to
        /// select which penalty to remove.
        /// </summary>
        private bool _isOwn = true;
        public bool IsOwn
        {
            get
            {
                return _isOwn;
            }
            set
            {
                _isOwn = value;
            }
        }
        private int _playerNumber = 10;
        public int PlayerNumber
        {
            get
            {
                return _playerNumber;
            }
            set
            {
                _playerNumber = value;
                OnPropertyChanged("PlayerNumber");
            }
        }
        private int _penaltyID;
        public int PenaltyID
        {
            get
            {
                return _penaltyID;
            }
            set
            {
                _penaltyID = value;
            }
        }

        private double _startTime;
        public double StartTime
        {
            get
            {
                return _startTime;
            }
            set
            {
                _startTime = value;
            }
        }

        private double _currentPenaltyTime = 2;
        public double CurrentPenaltyTime
        {
            get
            {
                return _currentPenaltyTime;
            }
            set
            {
                _currentPenaltyTime = value;
                OnPropertyChanged("CurrentPenaltyTime");
            }
        }

        private string _teamName = string.Empty;
        public string TeamName
        {
            get
            {
                return _teamName;
            }
            set
            {
                _teamName = value;
                OnPropertyChanged("TeamName");
            }
        }

        private double _startPenaltyTime = 2;
        public double StartPenaltyTime
        {
            get
            {
                return _startPenaltyTime;
            }
            set
            {
                _startPenaltyTime = value;
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Copying the event to a local before the null check keeps a handler removed on another
        /// thread from causing a null invocation.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
