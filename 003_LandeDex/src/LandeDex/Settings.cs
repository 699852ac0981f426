/*
 * Keeps the scoreboard's connection addresses, clock flags and the two GPI descriptors in memory,
 * starting from built-in defaults, and copies them to and from one subkey under HKEY_CURRENT_USER.
 * Load reads the subkey only if it already exists, so on a first run the field defaults stay in
 * effect. Save opens or creates the subkey and writes the same value names. After the registry
 * step, both methods let each GPIDesc load or save itself under its own name, whatever happened
 * with the registry key.
 */
using Microsoft.Win32;

namespace LandeDex
{
	using System;
	using System.ComponentModel;
	using System.Xml.Serialization;
	using System.Windows;
	using WPFLocalizeExtension.Engine;
	using Model;

	#region Settings
	/// <summary>
	/// Per-user settings kept under HKCU. Load and Save write only the two addresses,
	/// StopTimeDuringAddTime and ReverseTime to the registry; the GPI descriptors go through GPIDesc.Load/Save
	/// under their own names.
	/// </summary>
	public class Settings : INotifyPropertyChanged
	{

		#region Private Members
		/// <summary>
		/// These names are the registry value names, and Load and Save must use the same ones.
		/// </summary>
		private bool _bReverseTime = false;
		private const string _cVhlInfoAddr = "VhlInfoAddr";
		private const string _cDatabaseAddr = "DatabaseAddr";
		private const string _cStopTimeDuringAddTime = "StopTimeDuringAddTime";
		private const string _cUseBoardPenalties = "UseBoardPenalties";
		private const string _cReverseTime = "ReverseTime";

		private const string _cSubfolder = "Settings";
		public event PropertyChangedEventHandler PropertyChanged;
		private GPIDesc _startGPIDesc = new GPIDesc();
		private GPIDesc _stopGPIDesc = new GPIDesc();

		private bool _bStopTimeDuringAddTime = true;

		/// <summary>
		/// This default lasts only until Load finds the key. If the key exists but has no such
		/// value, the string.Empty fallback in Load replaces it.
		/// </summary>
		private string _databaseAddr = "net.tcp://localhost:4765/CallaLin/";
		public GPIDesc StartGPIDesc
		{
			get { return _startGPIDesc; }
			set { _startGPIDesc = value; }
		}
		public GPIDesc StopGPIDesc
		{
			get { return _stopGPIDesc; }
			set { _stopGPIDesc = value; }
		}

		public bool StopTimeDuringAddTime
		{
			get { return _bStopTimeDuringAddTime; }
			set { _bStopTimeDuringAddTime = value; }
		}
		private string _vhlInfoAddr = "net.tcp://localhost:41041/";
		#endregion

		#region Public Properties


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


		public bool ReverseTime
		{
			get
			{
				return _bReverseTime;
			}

			set
			{
				_bReverseTime = value;
			}
		}
		#endregion

		#region Protected Methods
		/// <summary>
		/// Copying the delegate to a local means that a handler removed on another thread between
		/// the null check and the call cannot cause a null call.
		/// </summary>
		protected void OnPropertyChanged(string name)
		{
			PropertyChangedEventHandler handler = this.PropertyChanged;
			if (handler != null) handler(this, new PropertyChangedEventArgs(name));
		}
		#endregion

		#region Public Methods
		public void Load()
		{
			string keyPath = "Software\\PrivaDor-NSK\\RenbeNix";
			keyPath = String.Format("Software\\PrivaDor-NSK\\RenbeNix\\{0}", _cSubfolder);
			using (var registryKey = Registry.CurrentUser.OpenSubKey(keyPath))
			{
				if (registryKey != null)
				{
					// The "as string" cast yields null when the value exists but is not stored as
					// a string.
					DatabaseAddr = (registryKey.GetValue(_cDatabaseAddr, string.Empty)) as string;
					VhlInfoAddr = (registryKey.GetValue(_cVhlInfoAddr, string.Empty)) as string;
					bool bVal = false;
					// TryParse accepts "True" or "False" in any letter case, which matches what
					// Save writes. A missing value or any other text gives false, so an existing
					// key without this value turns the field's default of true into false.
					if (!Boolean.TryParse(registryKey.GetValue(_cStopTimeDuringAddTime, Boolean.FalseString).ToString(), out bVal))
					{
						bVal = false;
					}
					StopTimeDuringAddTime = bVal;
					if (!Boolean.TryParse(registryKey.GetValue(_cReverseTime, Boolean.FalseString).ToString(), out bVal))
					{
						bVal = false;
					}
					ReverseTime = bVal;
				}
			}
			// If loading StartGPI throws, StopGPI is not loaded. Any exception from either call is
			// discarded, and the descriptors keep whatever state they had.
			try
			{
				_startGPIDesc.Load("StartGPI");
				_stopGPIDesc.Load("StopGPI");
			}
			catch
			{
				;
			}
		}
		public void Save()
		{
			string keyPath = "Software\\PrivaDor-NSK\\RenbeNix";
			keyPath = String.Format("Software\\PrivaDor-NSK\\RenbeNix\\{0}", _cSubfolder);
			// CreateSubKey opens the key or creates it, so the first Save is the call that brings
			// the key into existence.
			using (var registryKey = Registry.CurrentUser.CreateSubKey(keyPath))
			{
				if (registryKey != null)
				{
					registryKey.SetValue(_cDatabaseAddr, DatabaseAddr, Microsoft.Win32.RegistryValueKind.String);
					registryKey.SetValue(_cVhlInfoAddr, VhlInfoAddr, Microsoft.Win32.RegistryValueKind.String);
					// The booleans are written as the strings "True" or "False" so that Load's
					// TryParse can read them back.
					registryKey.SetValue(_cStopTimeDuringAddTime, StopTimeDuringAddTime.ToString(), Microsoft.Win32.RegistryValueKind.String);
					registryKey.SetValue(_cReverseTime, ReverseTime.ToString(), Microsoft.Win32.RegistryValueKind.String);
				}
			}
			try
			{
				_startGPIDesc.Save("StartGPI");
				_stopGPIDesc.Save("StopGPI");
			}
			catch
			{
				;
			}
		}
		#endregion
	}
	#endregion
}
