/*
 * One row of a shootout sheet. Its Init, Hit and Miss radio buttons write a ShootoutState into one
 * slot of a team's shootout array in TimeMgr.VhlInfoInternal. The slot is fixed at construction by
 * the team and state indexes. Every click and every Reset writes the newly chosen state into that
 * array at once.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using SLGetVHLInfoNS;

namespace PriroRex
{
    /// <summary>
    /// Interaction logic for ShootoutControl.xaml
    /// </summary>
    public partial class ShootoutControl : UserControl
    {
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string),
            typeof(ShootoutControl),
            new PropertyMetadata(string.Empty));

        public string Title
        {
            get
            {
                return (string)GetValue(TitleProperty);
            }
            // Assigning Title through this property also sets GroupName to the title plus a
            // counter that grows across all instances. Equal titles in both team grids therefore
            // still get different GroupName values, e.g. "Shootout 1" followed by the counter
            // value. WPF bindings set the dependency property directly and skip this setter.
            set
            {
                GroupName = string.Format("{0}{1}", value, sGroupIndex++);
                SetValue(TitleProperty, value);
            }
        }
        /// <summary>
        /// Static and never reset, so it keeps growing over every control created while the program
        /// runs.
        /// </summary>
        public static int sGroupIndex = 0;
        public static readonly DependencyProperty GroupNameProperty = DependencyProperty.Register("GroupName", typeof(string),
            typeof(ShootoutControl),
            new PropertyMetadata(string.Empty));

        private string GroupName
        {
            get
            {
                return (string)GetValue(GroupNameProperty);
            }
            set
            {
                SetValue(GroupNameProperty, value);
            }
        }

        private int _teamInd;
        public int TeamIndex
        {
            get
            {
                return _teamInd;
            }
        }
        private int _stateIndex;
        public int StateIndex
        {
            get
            {
                return _stateIndex;
            }
        }
        private TimeMgr _timeMgr = null;
        public ShootoutControl(TimeMgr timeMgr, int teamInd, int stateInd)
        {
            _timeMgr = timeMgr;
            _teamInd = teamInd;
            _stateIndex = stateInd;
            InitializeComponent();
        }

        public void Reset()
        {
            this.rdBtnInit.IsChecked = true;
            UpdateShootoutState();
        }

        /// <summary>
        /// Team index 0 selects the Team1 array and any other value selects Team2. _stateIndex must
        /// be within that array's bounds, or the assignment throws.
        /// </summary>
        private void SetState(ShootoutState state)
        {
            if (_teamInd == 0)
            {
                _timeMgr.VhlInfoInternal.Team1ShootoutsState[_stateIndex] = state;
            }
            else
            {
                _timeMgr.VhlInfoInternal.Team2ShootoutsState[_stateIndex] = state;
            }
        }
        /// <summary>
        /// Holds the VhlInfoInternal lock while writing, so the write cannot interleave with other
        /// code that locks the same object. The buttons are checked in the order Init, Hit, Miss,
        /// and the first checked one wins. With none checked, nothing is written; with no TimeMgr,
        /// the method returns at once.
        /// </summary>
        private void UpdateShootoutState()
        {
            if(_timeMgr == null)
            {
                return;
            }
            lock (_timeMgr.VhlInfoInternal)
            {
                if (this.rdBtnInit.IsChecked.HasValue)
                {
                    if (this.rdBtnInit.IsChecked.Value)
                    {
                        SetState(ShootoutState.Initial);
                        return;
                    }
                }
                if (this.rdBtnHit.IsChecked.HasValue)
                {
                    if (this.rdBtnHit.IsChecked.Value)
                    {
                        SetState(ShootoutState.Hit);
                        return;
                    }
                }
                if (this.rdBtnMiss.IsChecked.HasValue)
                {
                    if (this.rdBtnMiss.IsChecked.Value)
                    {
                        SetState(ShootoutState.Miss);
                        return;
                    }
                }
            }
        }

        private void rdBtn_Click(object sender, RoutedEventArgs e)
        {
            UpdateShootoutState();
        }
    }
}
