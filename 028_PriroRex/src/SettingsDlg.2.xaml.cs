/*
 * Settings dialog whose properties map straight onto its controls: the caller assigns them before
 * ShowDialog and reads them back after OK. Text getters trim their values, checkbox getters treat
 * an undecided state as false, and the two GPI properties go through cbGPIStart and cbGPIStop.
 * Window_Loaded fills both GPI lists from the GPIMgr passed to the constructor, and the board
 * checkbox enables or disables the goal and penalty options.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.ServiceModel;

namespace PriroRex
{
    /// <summary>
    /// Interaction logic for SettingsDlg.xaml
    /// </summary>
    public partial class SettingsDlg : Window
    {
        #region Properties
        public string DatabaseAddr
        {
            get
            {
                return tbDatabaseAddr.Text.Trim();
            }
            set
            {
                tbDatabaseAddr.Text = value;
            }
        }        

        public string VhlInfoAddr
        {
            get
            {
                return tbVhlInfoAddr.Text.Trim();
            }
            set
            {
                tbVhlInfoAddr.Text = value;
            }
        }

        public bool UseBoard
        {
            get
            {
                // IsChecked is nullable, and comparing with true maps null to false.
                return cbUseBoard.IsChecked == true;
            }
            set
            {
                cbUseBoard.IsChecked = value;
            }
        }

        public bool UseBoardsGoals
        {
            get
            {
                return cbUseBoardGoals.IsChecked == true;
            }
            set
            {
                cbUseBoardGoals.IsChecked = value;
            }
        }


        public bool UseBoardsPenalties
        {
            get
            {
                return cbUseBoardPenalties.IsChecked == true;
            }
            set
            {
                cbUseBoardPenalties.IsChecked = value;
            }
        }

        public bool UsePenaltyID
        {
            get
            {
                return cbUsePenaltyID.IsChecked == true;
            }
            set
            {
                cbUsePenaltyID.IsChecked = value;
            }
        }

        public GPIDesc StartGPIDesc
        {
            get
            {
                GPIDesc res;
                // The success flag of TryGetResult is not checked; res is returned as the call
                // leaves it.
                cbGPIStart.TryGetResult(out res);                
                return res;
            }
            set
            {
                cbGPIStart.AssignValue(value);
            }
        }

        public GPIDesc StopGPIDesc
        {
            get
            {
                GPIDesc res;
                cbGPIStop.TryGetResult(out res);                
                return res;
            }
            set
            {
                cbGPIStop.AssignValue(value);
            }
        }

        /// <summary>
        /// Set in the constructor and read in Window_Loaded to list the GPI devices.
        /// </summary>
        public GPIMgr _gpiMgr;
        #endregion Properties

        #region Methods
        public SettingsDlg(GPIMgr gpiMgr)        
        {
            InitializeComponent();
            _gpiMgr = gpiMgr;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            
                var descList = new List<GPIDesc>();
                // The unknown entry comes first with TriggerCond 0, the same value the first
                // device entry gets.
                descList.Add(new GPIDesc { Name = GPIDesc.UnknownName, TriggerCond = 0 });
                int i = 0;
                foreach (var di in _gpiMgr.GetGPIDeviceInfos())
                {
                    String name = di.strName;
                    // Name is evaluated before i++, so a device's fallback name and its
                    // TriggerCond share the same index. Example: devices named "" and "Door" give
                    // "GPIInput0" with 0 and "Door" with 1.
                    descList.Add(new GPIDesc { Name = (name.Length > 0 ? name : "GPIInput" + (i)), TriggerCond = i++ });
                }

                cbGPIStart.ItemsSource = descList;
                cbGPIStart.DisplayMemberPath="Name";

                // Both lists use the same descList items.
                cbGPIStop.ItemsSource = descList;
                cbGPIStop.DisplayMemberPath="Name";
        }

        private void bOK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void bCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private void cbUseBoard_Checked(object sender, RoutedEventArgs e)
        {
            // Setting UseBoard from code raises these handlers only when the check state actually
            // changes.
            cbUseBoardGoals.IsEnabled = cbUseBoardPenalties.IsEnabled = true;
        }

        private void cbUseBoard_Unchecked(object sender, RoutedEventArgs e)
        {
            cbUseBoardGoals.IsEnabled = cbUseBoardPenalties.IsEnabled = false;
        }
    }
    #endregion Methods
}
