/*
 * Holds runtime settings: a show-on-start flag mapped to and from
 * PluginConfigModel.ShowRuntimeConfigurationOnStart, and an observable list of replace entries.
 * The list is loaded from a dictionary and later written back as pairs of design name and selected
 * value.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using TitlePluginsInterfaces;

namespace StaticInfoPlugin
{
    public class PluginRuntimeConfigViewModel : ViewModelBase
    {
        private readonly ObservableCollection<ReplaceViewModel> _replacesViewModels = new ObservableCollection<ReplaceViewModel>();
        public ObservableCollection<ReplaceViewModel> ReplacesViewModels
        {
            get
            {
                return _replacesViewModels;
            }
        }

        private                 bool                     _bShowOnStart;
        private static readonly PropertyChangedEventArgs _pcea_showOnStart = new PropertyChangedEventArgs(nameof(ShowOnStart));
        public           bool ShowOnStart
        {
            get
            {
                return _bShowOnStart;
            }
            set
            {
                _bShowOnStart = value;
                OnPropertyChanged(_pcea_showOnStart);
            }
        }

        public void FromPluginConfigModel(PluginConfigModel configModel)
        {
            ShowOnStart = configModel.ShowRuntimeConfigurationOnStart;
        }

        public void ToPluginConfigModel(PluginConfigModel configModel)
        {
            configModel.ShowRuntimeConfigurationOnStart = ShowOnStart;
        }

        /// <summary>
        /// Replaces the whole list: it is cleared, then the Clone() result of each dictionary value
        /// is added, cast to ReplaceViewModel. The dictionary keys are not used.
        /// </summary>
        public void FromReplacesViewModels(Dictionary<string, ReplaceViewModel> replacesViewModels)
        {
            if(replacesViewModels == null)
            {
                throw new ArgumentNullException("replaces must not be null");
            }

            _replacesViewModels.Clear();
            foreach(ReplaceViewModel rvm in replacesViewModels.Values)
            {
                _replacesViewModels.Add((ReplaceViewModel)rvm.Clone());
            }
        }

        /// <summary>
        /// Updates the caller's dictionary in place. An existing DesignName key is overwritten with
        /// SelectedDesignValue and a new one is added. If two entries share a DesignName, the later
        /// one in the list wins, and keys not present in the list are left untouched.
        /// </summary>
        public void AppendToReplaces(Dictionary<string, string> replaces)
        {
            foreach(ReplaceViewModel rvm in _replacesViewModels)
            {
                if(replaces.ContainsKey(rvm.DesignName))
                {
                    replaces[rvm.DesignName] = rvm.SelectedDesignValue;
                }
                else
                {
                    replaces.Add(rvm.DesignName, rvm.SelectedDesignValue);
                }
            }
        }
    }
}
