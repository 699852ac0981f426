/*
 * Keeps the list of on-air host entries in an observable collection for binding, and hands out
 * numeric ids to new entries. Entries are added with a check against duplicate aliases and
 * duplicate host-and-number pairs, looked up or removed by alias, host and number, or id, and
 * stored as one "Settings" XML element each. Load replaces the whole list and moves the next id
 * past the highest loaded one.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Collections.ObjectModel;

namespace LanvaRex
{
    public class OnAirSettingsMgr
    {
        /// <summary>
        /// This element name is written for each entry by Save and selected by Load.
        /// </summary>
        private static string XmlSettings = "Settings";
        /// <summary>
        /// This counter is static, so every instance shares it. It holds the next id: AddOnAir uses
        /// it and then increments it, and Load resets it.
        /// </summary>
        private static int _onAirId = 1;

        public ObservableCollection<OnAirSettings> Settings { get { return this._settings; } }
        private ObservableCollection<OnAirSettings> _settings = new ObservableCollection<OnAirSettings>();

        public OnAirSettingsMgr()
        {
        }

        /// <summary>
        /// On any empty argument or duplicate, settings comes back null. Because &amp;&amp; binds
        /// tighter than ||, an entry is rejected when its alias matches, or when both host and
        /// number match. Given alias "A", host "h" and number "1", adding ("B","h","2") succeeds,
        /// but ("B","h","1") is rejected. All comparisons are case-sensitive.
        /// </summary>
        public void AddOnAir(string alias, string hostName, string onAirNumber, out OnAirSettings settings)
        {
            settings = null;
            if (string.IsNullOrEmpty(alias) || string.IsNullOrEmpty(hostName) || string.IsNullOrEmpty(onAirNumber))
                return;
            lock (_settings)
            {
                foreach (OnAirSettings otemp in _settings)
                {
                    if (string.Compare(otemp.Alias, alias) == 0 || string.Compare(otemp.HostName, hostName) == 0 && string.Compare(otemp.OnAirNumber, onAirNumber) == 0)
                        return;
                }
                settings = new OnAirSettings(_onAirId);
                settings.Alias = alias;
                settings.HostName = hostName;
                settings.OnAirNumber = onAirNumber;
                _settings.Add(settings);
                _onAirId++;
            }
        }

        /// <summary>
        /// Only the first entry with a matching alias is removed.
        /// </summary>
        public void RemoveOnAirByAlias(string alias)
        {
            OnAirSettings temp = null;
            foreach (OnAirSettings onair in _settings)
            {
                if (string.Compare(onair.Alias, alias) == 0)
                {
                    temp = onair;
                    break;
                }
            }
            if (temp != null)
                _settings.Remove(temp);
        }

        public void RemoveOnAirById(int id)
        {
            OnAirSettings temp = null;
            foreach (OnAirSettings onair in _settings)
            {
                if (onair.Id == id)
                {
                    temp = onair;
                    break;
                }
            }
            if (temp != null)
                _settings.Remove(temp);
        }

        /// <summary>
        /// Matches are gathered first and removed in a second loop, because removing from the
        /// collection while enumerating it would throw. ids must not be null.
        /// </summary>
        public void RemoveOnAirsById(List<int> ids)
        {
            List<OnAirSettings> temp = new List<OnAirSettings>();
            foreach (OnAirSettings onair in _settings)
            {
                if (ids.Contains(onair.Id))
                {
                    temp.Add(onair);
                }
            }
            foreach (OnAirSettings onair in temp)
            {
                _settings.Remove(onair);
            }
        }

        /// <summary>
        /// This returns the first entry with an equal alias, or null when the alias is empty or not
        /// found.
        /// </summary>
        public void GetOnAirByAlias(string alias, out OnAirSettings settings)
        {
            settings = null;
            if (string.IsNullOrEmpty(alias))
                return;
            foreach (OnAirSettings otemp in _settings)
            {
                if (string.Compare(otemp.Alias, alias) == 0)
                {
                    settings = otemp;
                    break;
                }
            }
        }

        /// <summary>
        /// Both the host and the number must match.
        /// </summary>
        public void GetOnAirByHost(string hostName, string onAirNumber, out OnAirSettings settings)
        {
            settings = null;
            if (string.IsNullOrEmpty(hostName) || string.IsNullOrEmpty(onAirNumber))
                return;
            foreach (OnAirSettings otemp in _settings)
            {
                if (string.Compare(otemp.HostName, hostName) == 0 && string.Compare(otemp.OnAirNumber, onAirNumber) == 0)
                {
                    settings = otemp;
                    break;
                }
            }
        }
        public void GetOnAirById(int id, out OnAirSettings settings)
        {
            settings = null;
            foreach (OnAirSettings otemp in _settings)
            {
                if (otemp.Id == id)
                {
                    settings = otemp;
                    break;
                }
            }
        }

        /// <summary>
        /// Entries are written in collection order. Null arguments are ignored here, unlike
        /// OnAirCommunicator.Save, which throws.
        /// </summary>
        public void Save(XmlElement currElement, XmlDocument doc)
        {
            if (currElement == null || doc == null)
                return;
            XmlElement saveElement;
            lock (_settings)
            {
                foreach (OnAirSettings settings in _settings)
                {
                    saveElement = doc.CreateElement(XmlSettings);
                    if (saveElement != null)
                    {
                        settings.Save(saveElement, doc);
                        currElement.AppendChild(saveElement);
                    }
                }
            }
        }

        public void Load(XmlElement currElement)
        {
            if (currElement == null)
                return;

            XmlNodeList settings;
            OnAirSettings newSetting;
            lock (_settings)
            {
                // The list is emptied before reading, so loading an element with no "Settings"
                // children leaves it empty.
                _settings.Clear();
                settings = currElement.SelectNodes(XmlSettings);
                foreach (XmlElement elem in settings)
                {
                    newSetting = new OnAirSettings(-1);
                    newSetting.Load(elem);
                    // An entry whose loaded Id is still -1 is dropped.
                    if (newSetting.Id != -1)
                        _settings.Add(newSetting);
                }
                // The next id becomes the highest loaded id plus one: ids 3 and 7 give 8, and no
                // entries give 1.
                _onAirId = 0;
                foreach (OnAirSettings setting in _settings)
                {
                    _onAirId = _onAirId < setting.Id ? setting.Id : _onAirId;
                }
                _onAirId++;
            }
        }
    }
}
