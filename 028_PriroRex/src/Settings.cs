/*
 * Keeps application settings in the current user's registry. Settings stores server addresses and
 * board flags as string values in a Settings subkey. Each of the two GPIDesc objects stores an
 * input name and an OnUp mode, one in a StartGPI subkey and one in a StopGPI subkey. Settings.Load
 * and Save handle their own key first, then pass the work to each GPIDesc and swallow registry
 * errors from that step. Three board flags raise PropertyChanged when set, including during Load.
 */
using System;
using System.Windows;
using System.ComponentModel;
using Microsoft.Win32;

namespace PriroRex
{
	/// <summary>
	/// Описание входа gpi
	/// </summary>
	public class GPIDesc : ICloneable
	{
		/// <summary>
		/// Null until loaded; GPIMgr creates no input for a null or empty name.
		/// </summary>
		public string Name;
		/// <summary>
		/// A value of 1 makes GPIMgr watch the up counter, and any other value makes it watch the
		/// down counter; a registry key without OnUp loads as 0.
		/// </summary>
		public int OnUp = 1;
		
		/// <summary>
		/// Reads from the base key or from its subFolder subkey; if that key is absent, both fields
		/// keep their current values. OnUp goes through ToString and int.TryParse, so both a DWORD
		/// and numeric text load, and anything else becomes 0.
		/// </summary>
		public void Load(string subFolder)
		{
			string keyName = @"Software\PrivaDor-VALDANIX\RenraLio";
			if (!string.IsNullOrEmpty(subFolder))
				keyName = string.Format(@"Software\PrivaDor-VALDANIX\RenraLio\{0}", subFolder);
			using (RegistryKey key = Registry.CurrentUser.OpenSubKey(keyName))
			{
				if (key != null)
				{
					Name = key.GetValue("Name", null) as string;
					int nUp = 0;
					if(!int.TryParse(key.GetValue("OnUp", 0).ToString(), out nUp))
						nUp = 0;
					OnUp = nUp;
				}
			}
		}
		
		public void Save(string subFolder)
		{
			string keyName = @"Software\PrivaDor-VALDANIX\RenraLio";
			if (!string.IsNullOrEmpty(subFolder))
				keyName = string.Format(@"Software\PrivaDor-VALDANIX\RenraLio\{0}", subFolder);
			using (RegistryKey key = Registry.CurrentUser.CreateSubKey(keyName))
			{
				if (key != null)
				{
					// A null Name removes any stored name instead of writing one; the false
					// argument stops a missing value from throwing.
					if (Name != null)
						key.SetValue("Name", Name, RegistryValueKind.String);
					else
						key.DeleteValue("Name", false);
					key.SetValue("OnUp", OnUp, RegistryValueKind.DWord);
				}
			}
		}
		
		/// <summary>
		/// Strings are immutable, so changing the copy's fields never reaches the original.
		/// </summary>
		public object Clone()
		{
			GPIDesc gpi = new GPIDesc();
			gpi.Name = Name;
			gpi.OnUp = OnUp;
			return gpi;
		}
	}
	
	public class Settings : INotifyPropertyChanged
	{
		private GPIDesc _startGPIDesc = new GPIDesc();
		private GPIDesc _stopGPIDesc = new GPIDesc();
		/// <summary>
		/// These defaults stay until Load finds the Settings key; after that, a missing value
		/// becomes an empty string.
		/// </summary>
		private string _databaseAddr = "net.tcp://localhost:4765/CallaLin/";
		private string _vhlInfoAddr = "net.tcp://localhost:41041/";
		private bool _bUseBoard = false;
		private bool _bUseBoardsGoals = false;
		private bool _bUseBoardsFouls = false;
		/// <summary>
		/// True by default, but Load turns a missing value into false whenever the Settings key
		/// exists.
		/// </summary>
		private bool _bUseBoardPenalties = true;
		private bool _bUsePenaltyID = false;

		public event PropertyChangedEventHandler PropertyChanged;

		public GPIDesc StartGPIDesc
		{
			get { return _startGPIDesc;}
			set { _startGPIDesc = value; }
		}

		public GPIDesc StopGPIDesc
		{
			get { return _stopGPIDesc; }
			set { _stopGPIDesc = value; }
		}
		
		public string DatabaseAddr
		{
			get { return _databaseAddr; }
			set { _databaseAddr = value; }
		}

		public string VhlInfoAddr
		{
			get { return _vhlInfoAddr; }
			set { _vhlInfoAddr = value; }
		}

		public bool UseBoard
		{
			get { return _bUseBoard; }
			set
			{
				_bUseBoard = value;
				// This flag and the next two are the only ones that raise PropertyChanged; the
				// event fires on every assignment, changed or not, and Load assigns through these
				// setters.
				OnPropertyChanged(_cUseBoard);
			}
		}

		public bool UseBoardsGoals
		{
			get { return _bUseBoardsGoals; }
			set
			{
				_bUseBoardsGoals = value;
				OnPropertyChanged(_cUseBoardsGoals);
			}
		}

		public bool UseBoardsFouls
		{
			get { return _bUseBoardsFouls; }
			set
			{
				_bUseBoardsFouls = value;
				OnPropertyChanged("UseBoardsFouls");
			}
		}

		public bool UseBoardPenalties
		{
			get { return _bUseBoardPenalties; }
			set { _bUseBoardPenalties = value; }
		}

		public bool UsePenaltyID
		{
			get { return _bUsePenaltyID; }
			set { _bUsePenaltyID = value; }
		}

		protected void OnPropertyChanged(string name)
		{
			// Read once into a local so an unsubscribe between the null check and the call cannot
			// leave a null delegate to invoke.
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs(name));
			}
		}

		public void Load()
		{
			string keyName = @"Software\PrivaDor-VALDANIX\RenraLio";
			keyName = string.Format(@"Software\PrivaDor-VALDANIX\RenraLio\{0}", _cSubfolder);
			using (RegistryKey key = Registry.CurrentUser.OpenSubKey(keyName))
			{
				if (key != null)
				{
					// The as cast yields null if the value was stored as a non-string kind.
					DatabaseAddr = key.GetValue(_cDatabaseAddr, string.Empty) as string;
					VhlInfoAddr = key.GetValue(_cVhlInfoAddr, string.Empty) as string;

					bool bUseBoard;
					// Flags are stored as bool.ToString text and parsed back without regard to
					// case; missing or unreadable text gives false.
					if(!bool.TryParse(key.GetValue(_cUseBoard, bool.FalseString).ToString(), out bUseBoard))
						bUseBoard = false;
					UseBoard = bUseBoard;

					bool bUseBoardsGoals;
					if(!bool.TryParse(key.GetValue(_cUseBoardsGoals, bool.FalseString).ToString(), out bUseBoardsGoals))
						bUseBoardsGoals = false;
					UseBoardsGoals = bUseBoardsGoals;

					bool bUseBoardsFouls;
					if(!bool.TryParse(key.GetValue(_cUseBoardsFouls, bool.FalseString).ToString(), out bUseBoardsFouls))
						bUseBoardsFouls = false;
					UseBoardsFouls = bUseBoardsFouls;
					
				
					bool bUseBoardPenatlies;
					if(!bool.TryParse(key.GetValue(_cUseBoardPenalties, bool.FalseString).ToString(), out bUseBoardPenatlies))
						bUseBoardPenatlies = false;
					UseBoardPenalties = bUseBoardPenatlies;

					bool bUsePenaltyID;
					if(!bool.TryParse(key.GetValue(_cUsePenaltyID, bool.FalseString).ToString(), out bUsePenaltyID))
						bUsePenaltyID = false;
					UsePenaltyID = bUsePenaltyID;
				}
			}
			// Registry errors while reading the GPI subkeys are swallowed; errors on the Settings
			// key above are not.
			try
			{
				_startGPIDesc.Load("StartGPI");
				_stopGPIDesc.Load("StopGPI");
			}
			catch{}
		}
		
		private const string _cUseBoard = "UseBoard";
		private const string _cUseBoardsGoals = "UseBoardsGoals";
		private const string _cUseBoardsFouls = "UseBoardsFouls";
		private const string _cUseBoardPenalties = "UseBoardPenalties";
		private const string _cUsePenaltyID = "UsePenaltyID";
		private const string _cVhlInfoAddr = "VhlInfoAddr";
		private const string _cDatabaseAddr = "DatabaseAddr";
		private const string _cSubfolder = "Settings";

		public void Save()
		{
			string keyName = @"Software\PrivaDor-VALDANIX\RenraLio";
			keyName = string.Format(@"Software\PrivaDor-VALDANIX\RenraLio\{0}", _cSubfolder);
			// CreateSubKey opens the key, or creates it along with any missing parent keys.
			using (RegistryKey key = Registry.CurrentUser.CreateSubKey(keyName))
			{
				if (key != null)
				{
					key.SetValue(_cDatabaseAddr, DatabaseAddr, RegistryValueKind.String);
					key.SetValue(_cVhlInfoAddr, VhlInfoAddr, RegistryValueKind.String);
					// Written as True/False text, which is the form Load parses back.
					key.SetValue(_cUseBoard, UseBoard.ToString(), RegistryValueKind.String);
					key.SetValue(_cUseBoardsGoals, UseBoardsGoals.ToString(), RegistryValueKind.String);
					key.SetValue(_cUseBoardsFouls, UseBoardsFouls.ToString(), RegistryValueKind.String);
					key.SetValue(_cUseBoardPenalties, UseBoardPenalties.ToString(), RegistryValueKind.String);
					key.SetValue(_cUsePenaltyID, UsePenaltyID.ToString(), RegistryValueKind.String);
				}
			}
			try
			{
				_startGPIDesc.Save("StartGPI");
				_stopGPIDesc.Save("StopGPI");
			}
			catch{}
		}
	}
}
