/*
 * Captures a keyboard shortcut for a single model and reports a clash with a shortcut owned
 * elsewhere. Key presses arrive through KeyDownCommand and update a working copy of the shortcut
 * together with the name of the conflicting source. AssignCommand writes that copy back to the
 * model, and it is enabled only when there is no clash and the shortcut has changed.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using SLBasketballFIBAReferee.Commands;
using SLSportTitler.Models;
using ShortCutsHelper.Implementations;
using TitlePluginsInterfaces;

namespace LorriTix.ViewModels {
	internal class ShortCutConfigViewModel : INotifyPropertyChanged {
		public ShortCutKey ShortCut {
			get => _shortCut;
			set { _shortCut = value; OnPropertyChanged(); }
		}

		public string ExistingModelName {
			get => _existingModelName;
			set { _existingModelName = value; OnPropertyChanged(); }
		}

		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged([CallerMemberName] string name = "") {
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
		}

		public RelayCommand<KeyEventArgs> KeyDownCommand { get; private set; }

		public RelayCommand AssignCommand { get; private set; }

		private bool OnKeyDownCanExecute(KeyEventArgs e) => true;

		private void OnKeyDownExecute(KeyEventArgs e) {
			// Backspace on its own clears the shortcut and the clash, so the user can remove a
			// binding.
			if (e.Key == Key.Back && Keyboard.Modifiers == ModifierKeys.None) {
				ShortCut = new ShortCutKey();
				ExistingModelName = string.Empty;
				return;
			}

			// Pressing only Alt, Ctrl or Shift changes nothing, so capture waits for a
			// non-modifier key, and the modifiers are read from Keyboard.Modifiers.
			if (
				e.Key != Key.LeftAlt && e.Key != Key.RightAlt && e.SystemKey != Key.LeftAlt && e.SystemKey != Key.RightAlt
				&&
				e.Key != Key.LeftCtrl && e.Key != Key.RightCtrl && e.SystemKey != Key.LeftCtrl && e.SystemKey != Key.RightCtrl
				&&
				e.Key != Key.LeftShift && e.Key != Key.RightShift && e.SystemKey != Key.LeftShift && e.SystemKey != Key.RightShift
			) {
				// When Alt is held, WPF reports Key.System and puts the real key in SystemKey.
				if (e.Key == Key.System) {
					ShortCut = new ShortCutKey(e.SystemKey, Keyboard.Modifiers);
				}
				else {
					ShortCut = new ShortCutKey(e.Key, Keyboard.Modifiers);
				}

				var strcSource = _shortCutsCombiner.GetExistingSource(ShortCut);
				// A clash with this same model's own name is not treated as a conflict, so the
				// model's current binding can be entered again.
				ExistingModelName = (strcSource == _model.Name) ? string.Empty : strcSource;
			}
			// Handled is set for every key, modifiers included, so the key press does not reach
			// other handlers or trigger existing shortcuts.
			e.Handled = true;
		}

		private bool OnAssignCommandCanExecute() => string.IsNullOrEmpty(ExistingModelName) && _model.ShortCut != ShortCut;

		private void OnAssignCommandExecute() {
			_model.SetShortCut(ShortCut);
		}

		ShortCutKey _shortCut = null;

		string _existingModelName = null;

		IModelWithShortCut _model = null;

		ShortCutsCombiner _shortCutsCombiner = null;

		public ShortCutConfigViewModel(IModelWithShortCut model, ShortCutsCombiner shortCutsCombiner) {
			if (model == null) {
				throw new ArgumentNullException("model");
			}

			if (model == shortCutsCombiner) {
				throw new ArgumentNullException("shortCutsCombiner");
			}
			this._model = model;
			this._shortCutsCombiner = shortCutsCombiner;
			// The capture works on a clone, so key presses leave the model unchanged until
			// AssignCommand runs.
			ShortCut = (ShortCutKey)_model?.ShortCut.Clone();

			AssignCommand = new RelayCommand(OnAssignCommandExecute, OnAssignCommandCanExecute);
			KeyDownCommand = new RelayCommand<KeyEventArgs>(OnKeyDownExecute, OnKeyDownCanExecute);
		}
	}
}
