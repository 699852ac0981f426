/*
 * Lets the user pick a race ID and a ranking number from data served by a ski client that the
 * constructor creates from the given address. The constructor stores the starting race and
 * ranking, then subscribes to the client's ScheduleInitialized event. That event fills the race
 * combobox on the UI thread. Selecting a race then fills the ranking combobox from that race's
 * data. OK copies the selections into RaceId and RankdId for the caller, and closing the window
 * detaches from the client and shuts it down.
 */
using Ski123Client;
using System;
using System.Windows;
using System.Windows.Controls;

namespace CutoffTablePluginNS
{
    /// <summary>
    /// Interaction logic for RunTimeConfigDialog.xaml
    /// </summary>
    internal partial class RunTimeConfigDialog : Window
    {
        public bool ShowOnStart { get { return (bool)GetValue(ShowOnStartProperty); } set { SetValue(ShowOnStartProperty, value); } } 
        /// <summary>
        /// Registered with a default of false so it can be bound from XAML.
        /// </summary>
        public static readonly DependencyProperty ShowOnStartProperty = DependencyProperty.Register("ShowOnStart", typeof(bool), typeof(RunTimeConfigDialog), new PropertyMetadata(false));

        /// <summary>
        /// Stays null when the address is null or empty, and then neither combobox is ever filled.
        /// </summary>
        private clsSKI123Client _raceClient=null;
        private string _skiAddress = "203.0.113.10";
        private string _raceId;
        public string RaceId { get { return _raceId; } }
        /// <summary>
        /// The ranking number to preselect, overwritten on OK.
        /// </summary>
        private int _rankdId;
        public int RankdId { get { return _rankdId; } }

        public RunTimeConfigDialog(string skiAddr, string raceId, int rankId)
        {
            InitializeComponent();
            _raceId = raceId; _rankdId = rankId;
            _skiAddress = skiAddr;
            this.InitSkiClient();
        }

        /// <summary>
        /// Инициализируем ски-клиент
        /// </summary>
        private void InitSkiClient()
        {
            if (!string.IsNullOrEmpty(_skiAddress))
            {
                _raceClient = new clsSKI123Client(_skiAddress);
                // This subscription starts the whole fill sequence, because nothing populates the
                // race list until the client raises this event.
                if (_raceClient != null) _raceClient.ScheduleInitialized += SkiClient_ScheduleInitialized;
            }
        }

        /// <summary>
        /// FillRaceCmb posts its work through the Dispatcher, so the combobox is touched on the UI
        /// thread whichever thread raises this event.
        /// </summary>
        private void SkiClient_ScheduleInitialized()
        {
            this.FillRaceCmb();
        }

        /// <summary>
        /// Заполняем комбобокс с раскладами
        /// </summary>
        private void FillRaceCmb()
        {
            try
            {
                // BeginInvoke only queues the delegate, so errors inside it are caught by the
                // inner handler, not the outer one.
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Threading.SendOrPostCallback(delegate(object s)
                {
                    try
                    {
                        cmbRaceId.Items.Clear();
                        foreach (var row in _raceClient.GeneralData().Races)
                            cmbRaceId.Items.Add(row.RaceId);
                        // With no stored race, the first race is selected; otherwise the stored ID
                        // is selected. Either assignment raises SelectionChanged, which fills the
                        // rankings.
                        if (string.IsNullOrEmpty(_raceId)) cmbRaceId.SelectedIndex = 0;
                        else cmbRaceId.SelectedItem = _raceId;
                    }
                    catch { }
                }), null);
            }
            catch { }
        }

        /// <summary>
        /// Заполняем комбобокс с рангами
        /// </summary>
        private void FillRankCmb()
        {
            try
            {
                // Clearing first means an early return below leaves an empty list, not the
                // previous race's rankings.
                cmbRankId.Items.Clear();
                if (cmbRaceId.SelectedItem == null)
                    return;
                dsClientRace race = null;
                try
                {
                    race = _raceClient.RaceData(cmbRaceId.SelectedItem.ToString());
                }
                catch { return; }
                if (race == null)
                    return;
                dsClientRace.RankingsRow sel_rank = null;
                // The rows themselves are added, and btnOk_Click casts them back to read
                // RankingNr. If several rows share the stored number, the last one is selected.
                for (int i = 0; i < race.Rankings.Count; i++)
                {
                    cmbRankId.Items.Add(race.Rankings[i]);
                    if (race.Rankings[i].RankingNr == _rankdId)
                        sel_rank = race.Rankings[i];
                }
                // With rankings 1, 2, 3 and a stored number of 2, row 2 is selected; with a stored
                // number of 7, the first row is selected.
                if (sel_rank != null) cmbRankId.SelectedItem = sel_rank;
                else cmbRankId.SelectedIndex = 0;
            }
            catch (Exception exp)
            {
                MessageBox.Show(exp.Message, this.Title, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }


        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // Each value changes only when its list has a selection, otherwise the constructor's
            // value is kept.
            if (cmbRaceId.SelectedItem != null) _raceId = cmbRaceId.SelectedItem.ToString();
            if (cmbRankId.SelectedItem != null) _rankdId = (cmbRankId.SelectedItem as dsClientRace.RankingsRow).RankingNr;
            this.DialogResult = true;
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        private void this_Loaded(object sender, RoutedEventArgs e)
        {
            
        }

        /// <summary>
        /// Also fires on the selection that FillRaceCmb makes itself, which chains the two fills.
        /// </summary>
        private void cmbRaceId_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            FillRankCmb();
        }

        private void this_Closed(object sender, EventArgs e)
        {
            if (_raceClient != null)
            {
                // Unsubscribing before Showdown keeps late events from reaching a closed dialog.
                _raceClient.ScheduleInitialized -= SkiClient_ScheduleInitialized;
                _raceClient.Showdown();
                _raceClient = null;
                GC.Collect();
            }
        }
    }
}
