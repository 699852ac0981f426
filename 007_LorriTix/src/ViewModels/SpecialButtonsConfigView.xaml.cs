/*
 * Lists the special buttons from a repository and pairs the selected button with a shortcut
 * editor. Each selection builds a new ShortCutConfigViewModel against the shared
 * ShortCutsCombiner. The begin, end and cancel edit calls go straight to the repository, so the
 * repository holds the edit state.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using SLBasketballFIBAReferee.Models;
using System.Collections.Generic;
using System.Linq;
using SLSportTitler.Models;
using ShortCutsHelper.Implementations;

namespace LorriTix.ViewModels {
	/// <summary>
	/// IEditableObject lets an edit dialog commit or roll back all button changes through the
	/// repository.
	/// </summary>
	internal class SpecialButtonsConfigViewModel : INotifyPropertyChanged, IEditableObject {
		public IReadOnlyCollection<SpecialButtonModel> Buttons { get { return _specBtnsRepo.SpecialButtons; } }
		public SpecialButtonModel SelectedButton {
			get => _selectedButton;
			set { _selectedButton = value;
				// A fresh editor is created on every selection, so unassigned key presses for the
				// button left behind are discarded; selecting null clears the editor. The editor's
				// change notification fires before the SelectedButton notification.
				ShortCutConfigViewModel4SelectedButton = SelectedButton == null ? null : new ShortCutConfigViewModel(SelectedButton, _shortCutsCombiner);
				OnPropertyChanged();
			}
		}

		public ShortCutConfigViewModel ShortCutConfigViewModel4SelectedButton {
			get => _shortCutConfigViewModel4SelectedButton; set {
				_shortCutConfigViewModel4SelectedButton = value;
				OnPropertyChanged();
			}
		}

		public SpecialButtonsConfigViewModel(SpecialButtonsRepository specBtnsRepo, ShortCutsCombiner shortCutsCombiner) {
			if (specBtnsRepo == null) {
				throw new ArgumentNullException("specBtnsRepo");
			}
			if (shortCutsCombiner == null) {
				throw new ArgumentNullException("shortCutsCombiner");
			}
			_shortCutsCombiner = shortCutsCombiner;
			_specBtnsRepo = specBtnsRepo;
			// Selects the first button, or null when the repository is empty, which leaves no
			// shortcut editor.
			SelectedButton = _specBtnsRepo.SpecialButtons.FirstOrDefault();
		}

		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged([CallerMemberName] string name = "") {
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
		}

		public void BeginEdit() {
			_specBtnsRepo.BeginEdit();
		}

		public void EndEdit() {
			_specBtnsRepo.EndEdit();
		}

		public void CancelEdit() {
			_specBtnsRepo.CancelEdit();
		}


		private SpecialButtonsRepository _specBtnsRepo = null;

		private ShortCutsCombiner _shortCutsCombiner = null;

		private SpecialButtonModel _selectedButton = null;

		private ShortCutConfigViewModel _shortCutConfigViewModel4SelectedButton = null;
	}
}
