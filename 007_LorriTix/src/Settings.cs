using System;
using System.Linq;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Microsoft.Win32;

namespace LorriTix
{
    /// <summary>
    /// Application settings class
    /// </summary>
    public class Settings : INotifyPropertyChanged
    {
        /// <summary>
        /// The event signaling that one of
        /// the properties was changed
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Helper method to send messages
        /// to subscribers in change of property
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string name = "")
        {
            // Copying the handler to a local keeps it from becoming null between the check and the
            // call if a subscriber detaches on another thread.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// Start GPI description 
        /// </summary>
        public GPIDesc StartGPIDesc
        {
            get { return _startGPIDesc; }
            set { _startGPIDesc = value; }
        }
        private GPIDesc _startGPIDesc = new GPIDesc();

        /// <summary>
        /// Stop GPI description 
        /// </summary>
        public GPIDesc StopGPIDesc
        {
            get { return _stopGPIDesc; }
            set { _stopGPIDesc = value; }
        }
        private GPIDesc _stopGPIDesc = new GPIDesc();

        /// <summary>
        /// The flag that indicates that the time should stop
        /// during add time interval
        /// </summary>
        public bool StopTimeDuringAddTime
        {
            get { return _bStopTimeDuringAddTime; }
            set { _bStopTimeDuringAddTime = value; }
        }
        private bool _bStopTimeDuringAddTime = true;
        

        /// <summary>
        /// Used only until Load finds the settings key.
        /// </summary>
        private static readonly string s_defaultDatabaseAddr = "net.tcp://localhost:4765/CallaLin/";

        /// <summary>
        /// Database server address
        /// </summary>
        public string DatabaseAddr
        {
            get { return _databaseAddr; }
            set { _databaseAddr = value; }
        }
        private string _databaseAddr = s_defaultDatabaseAddr;

        /// <summary>
        /// VHL server address
        /// </summary>
        private static readonly string s_defaultVhlInfoAddr = "net.tcp://localhost:41041/";
        
        /// <summary>
        /// VHL server address
        /// </summary>
        public string VhlInfoAddr
        {
            get { return _vhlInfoAddr; }
            set { _vhlInfoAddr = value; }
        }
        private string _vhlInfoAddr = s_defaultVhlInfoAddr;

        private bool _bUseBoard;
        private bool _bUseBoardsGoals;
        private bool _bUseBoardsFouls;
        private bool _bBasketballGame;

        /// <summary>
        /// Flag indicating that the board must be used
        /// </summary>
        public bool UseBoard
        {
            // Only the board flags, BasketballGame and UseAutoFeeding raise PropertyChanged. The
            // addresses, StopTimeDuringAddTime and the GPI descriptions do not notify bindings.
            get { return _bUseBoard; }
            set { _bUseBoard = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// Flag indicating that the local board goals must be used
        /// </summary>
        public bool UseBoardsGoals
        {
            get { return _bUseBoardsGoals; }
            set { _bUseBoardsGoals = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// Flag indicating that the local board personal fouls must be used
        /// </summary>
        public bool UseBoardsFouls
        {
            get { return _bUseBoardsFouls; }
            set { _bUseBoardsFouls = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// Flag indicating that this is a basketball game
        /// </summary>
        public bool BasketballGame
        {
            get { return _bBasketballGame; }
            set { _bBasketballGame = value; OnPropertyChanged(); }
        }

        private bool _bUseAutoFeeding = true;
        private static readonly string s_useAutoFeeding = "UseAutoFeeding";
        private static readonly string s_vhlInfoAddr = "VhlInfoAddr";
        private static readonly string s_databaseAddr = "DatabaseAddr";
        private static readonly string s_stopTimeDuringAddTime = "StopTimeDuringAddTime";
        /// <summary>
        /// The registry value names differ from the property names (UseBoards vs UseBoard,
        /// UseBoardFouls vs UseBoardsFouls). Renaming them loses settings already stored.
        /// </summary>
        private static readonly string s_useBoard = "UseBoards";
        private static readonly string s_subfolder = "Settings";
        private static readonly string s_useBoardFouls = "UseBoardFouls";
        private static readonly string s_useBoardGoals = "UseBoardGoals";

        public bool UseAutoFeeding 
        {
            get { return _bUseAutoFeeding; }
            set
            {
                _bUseAutoFeeding = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Loads the settings from the registry
        /// </summary>
        public void Load()
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(String.Format(@"Software\PrivaDor-NSK\SLBasketballFIBAReferee\{0}", s_subfolder)))
            {
                // Without the key, every property keeps its field default, such as
                // StopTimeDuringAddTime true.
                if (key != null)
                {
                    // If the key exists but a value is missing, the address becomes empty rather
                    // than the localhost default. A value of another registry kind becomes null.
                    DatabaseAddr = key.GetValue(s_databaseAddr, string.Empty) as string;
                    VhlInfoAddr = key.GetValue(s_vhlInfoAddr, string.Empty) as string;

                    bool bValue = false;
                    // Save writes booleans as True/False strings, and a missing value reads as
                    // False.
                    if (!Boolean.TryParse(key.GetValue(s_useBoard, bool.FalseString).ToString(), out bValue))
                    {
                        bValue = false;
                    }
                    UseBoard = bValue;

                    if (!Boolean.TryParse(key.GetValue(s_useBoardFouls, bool.FalseString).ToString(), out bValue))
                    {
                        bValue = false;
                    }
                    UseBoardsFouls = bValue;

                    if (!Boolean.TryParse(key.GetValue(s_useBoardGoals, bool.FalseString).ToString(), out bValue))
                    {
                        bValue = false;
                    }
                    UseBoardsGoals = bValue;

                    if (!Boolean.TryParse(key.GetValue(s_stopTimeDuringAddTime, bool.FalseString).ToString(), out bValue))
                    {
                        bValue = false;
                    }
                    StopTimeDuringAddTime = bValue;

                    // A missing value still reads as False here; true is used only for text that
                    // does not parse.
                    if (!Boolean.TryParse(key.GetValue(s_useAutoFeeding, bool.FalseString).ToString(), out bValue))
                    {
                        bValue = true;
                    }
                    UseAutoFeeding = bValue;
                }
            }

            // The GPI descriptions load even when the key above is absent, and any exception they
            // throw is ignored.
            try
            {
                _startGPIDesc.Load("StartGPI");
                _stopGPIDesc.Load("StopGPI");
            }
            catch
            { }
        }

        /// <summary>
        /// Saves the settings into the registry
        /// </summary>
        public void Save()
        {
            // CreateSubKey opens the key, creating it if it does not exist.
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(String.Format(@"Software\PrivaDor-NSK\SLBasketballFIBAReferee\{0}", s_subfolder)))
            {
                if (key != null)
                {
                    // RegistryKey.SetValue throws on a null value, so both addresses must be
                    // non-null here.
                    key.SetValue(s_databaseAddr, DatabaseAddr, RegistryValueKind.String);
                    key.SetValue(s_vhlInfoAddr, VhlInfoAddr, RegistryValueKind.String);
                    key.SetValue(s_stopTimeDuringAddTime, StopTimeDuringAddTime.ToString(), RegistryValueKind.String);
                    key.SetValue(s_useBoard, UseBoard.ToString(), RegistryValueKind.String);
                    key.SetValue(s_useBoardFouls, UseBoardsFouls.ToString(), RegistryValueKind.String);
                    key.SetValue(s_useBoardGoals, UseBoardsGoals.ToString(), RegistryValueKind.String);
                    key.SetValue(s_useAutoFeeding, UseAutoFeeding.ToString(), RegistryValueKind.String);
                }
            }

            try
            {
                _startGPIDesc.Save("StartGPI");
                _stopGPIDesc.Save("StopGPI");
            }
            catch
            { }
        }

        /// <summary>
        /// Checks if the use fo the local boards is needed for the current schema.
        /// <returns>"true" if a local board is required</returns>
        /// </summary>
        public bool IsBoardRequired()
        {
            // Board use is set separately for BB and Hockey 
            if (BasketballGame)
            {
                // Basketball uses UseBoard and any other game uses UseBoardsGoals; UseBoardsFouls
                // never affects the result.
                return UseBoard;
            }
            else
            {
                return UseBoardsGoals ;
            }
        }
    }
}
