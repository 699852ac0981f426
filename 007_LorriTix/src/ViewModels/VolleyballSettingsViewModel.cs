/*
 * Holds editable volleyball settings for binding and copies them to and from a Settings object.
 * The intended sequence is FromSettings to load, editing or Clone, then ToSettings to save. Each
 * setter raises PropertyChanged.
 */
using System.Runtime.CompilerServices;

namespace LorriTix.ViewModels {
	class VolleyballSettingsViewModel : System.ComponentModel.INotifyPropertyChanged, System.ICloneable {
		public string DatabaseAddr { get { return databaseAddr; } set { databaseAddr = value; OnPropertyChanged(); } }
		public string VhlInfoAddr { get => s_VhlInfoAddr; set { s_VhlInfoAddr = value; OnPropertyChanged(); } }
		public bool UseAutoFeeding { get => s_bUseAutoFeeding; set { s_bUseAutoFeeding = value; OnPropertyChanged(); } }
		public bool UseBoardsInfo { get => s_bUseBoardsInfo; set { s_bUseBoardsInfo = value; OnPropertyChanged(); } }

		public void FromSettings(Settings settings) {
			if (settings == null) {
				throw new System.ArgumentNullException("settings");
			}

			DatabaseAddr = settings.DatabaseAddr;
			VhlInfoAddr = settings.VhlInfoAddr;
			UseAutoFeeding = settings.UseAutoFeeding;
			// UseBoardsInfo is loaded from UseBoardsGoals only.
			UseBoardsInfo = settings.UseBoardsGoals;
		}

		public void ToSettings(Settings settings) {
			if (settings == null) {
				throw new System.ArgumentNullException("settings");
			}

			settings.DatabaseAddr = DatabaseAddr;
			settings.VhlInfoAddr = VhlInfoAddr;
			settings.UseAutoFeeding = UseAutoFeeding;
			settings.UseBoardsGoals = UseBoardsInfo;
			// The single UseBoardsInfo flag is written to both UseBoardsGoals and UseBoard, so a
			// value that differs in UseBoard is overwritten on save.
			settings.UseBoard = UseBoardsInfo;
		}

		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged([CallerMemberName] string name = "") {
			PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(name));
		}

		/// <summary>
		/// The copy is built through the property setters, so it raises change events before anyone
		/// subscribes; every field is a string or a bool, so nothing is shared with the original.
		/// </summary>
		public object Clone() {
			return new VolleyballSettingsViewModel {
				DatabaseAddr = DatabaseAddr,
				VhlInfoAddr = VhlInfoAddr,
				UseAutoFeeding = UseAutoFeeding,
				UseBoardsInfo = UseBoardsInfo
			};
		}

		string databaseAddr;

		string s_VhlInfoAddr;

		bool s_bUseBoardsInfo;

		/// <summary>
		/// A new instance starts with auto feeding on; FromSettings and Clone overwrite that
		/// default.
		/// </summary>
		bool s_bUseAutoFeeding = true;
	}
}
