/*
 * Keeps program-wide settings (log folder, whether SMS are removed on disconnect, and interface
 * language) and stores them either under the current user's registry key or as XML attributes.
 * LoadLanguages builds the selectable language list from the localization provider's cultures and
 * picks the one matching CurrLanguage. ChangeLanguage then applies SelectedLanguage through
 * SetLanguage, which switches the global localization culture and the thread UI culture and raises
 * LanguageChanged. Both load paths first set the stored values and then call LoadLanguages and
 * ChangeLanguage in that order, since a selection must exist before it can be applied.
 */
using Microsoft.Win32;
using DRANEZA.Common.Helpers;
using DRANEZA.Common.Log;
using DRANEZA.Common.Models;
using ZalviRa.Helpers;
using ZalviRa.Localization;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading;
using System.Xml.Linq;
using WPFLocalizeExtension.Engine;

namespace ZalviRa.Models
{
    class ProgramSettingsModel : DRANEZA.Common.ViewModels.Base.ViewModelBase, ICloneable
    {
        //--fields----------------------------------------------
        private String _logFileFolder = DirectoryPathHelper.GetDirectoryForData();
        private Boolean _bRemoveSmsOnDisconnect;

        private ObservableCollection<LanguageModel> _languages = new ObservableCollection<LanguageModel>();
        private LanguageModel _selectedLanguage;
        /// <summary>
        /// Two-letter ISO name of the applied language; both save paths store this value, not
        /// SelectedLanguage.
        /// </summary>
        private String _currLang;
        /// <summary>
        /// Cultures whose two-letter name equals this value are left out of the list, and a
        /// CurrLanguage equal to it makes every listed culture match.
        /// </summary>
        private static readonly String DefaultLang = "iv";
        
        private static readonly PropertyChangedEventArgs _pcea_logFileFolder = new PropertyChangedEventArgs("LogFileFolder");
        private static readonly PropertyChangedEventArgs _pcea_removeSmsOnDisconnect = new PropertyChangedEventArgs("RemoveSmsOnDisconnect");
        private static readonly PropertyChangedEventArgs _pcea_selectedLanguage = new PropertyChangedEventArgs("SelectedLanguage");

        //--props-----------------------------------------------

        public String LogFileFolder
        {
            get
            {
                return _logFileFolder;
            }
            set
            {
                if (_logFileFolder != value)
                {
                    _logFileFolder = value;
                    this.OnPropertyChanged(_pcea_logFileFolder);
                }
            }
        }

        public Boolean RemoveSmsOnDisconnect
        {
            get
            {
                return _bRemoveSmsOnDisconnect;
            }
            set
            {
                if (_bRemoveSmsOnDisconnect != value)
                {
                    _bRemoveSmsOnDisconnect = value;
                    this.OnPropertyChanged(_pcea_removeSmsOnDisconnect);
                }
            }
        }

        public ObservableCollection<LanguageModel> Languages
        {
            get
            {
                return _languages;
            }
            private set
            {
                _languages = value;
            }
        }

        public LanguageModel SelectedLanguage
        {
            get
            {
                return _selectedLanguage;
            }
            set
            {
                if (_selectedLanguage != value)
                {
                    _selectedLanguage = value;                    
                    this.OnPropertyChanged(_pcea_selectedLanguage);
                }
            }
        }

        public String CurrLanguage
        {
            get
            {
                return _currLang;
            }
            private set
            {
                _currLang = value;
            }
        }

        //--ctors-----------------------------------------------
        public ProgramSettingsModel()
            :base()
        {
        }

        //--methods----------------------------------------------
        public void ChangeLanguage()
        {
            // With no selection, the culture stays as it is and no LanguageChanged event is
            // raised.
            if (_selectedLanguage != null)
            {
                SetLanguage(_selectedLanguage.Name);
            }
        }

        public void SaveToRegistry()
        {
            // CreateSubKey opens the key or creates it, so saving also works when no settings were
            // stored before.
            using (RegistryKey rkhMonitorWindow = Registry.CurrentUser.CreateSubKey(RegistryHelper.ProgramSettingsFolder))
            {
                if (rkhMonitorWindow != null)
                {
                    rkhMonitorWindow.SetValue(_pcea_logFileFolder.PropertyName, LogFileFolder, RegistryValueKind.String);
                    // The flag is written as a DWord and read back by parsing the value as an
                    // integer, non-zero meaning true.
                    rkhMonitorWindow.SetValue(_pcea_removeSmsOnDisconnect.PropertyName, RemoveSmsOnDisconnect, RegistryValueKind.DWord);
                    rkhMonitorWindow.SetValue(_pcea_selectedLanguage.PropertyName, CurrLanguage, RegistryValueKind.String);
                }
            }
        }

        public void LoadFromRegistry()
        {
            try
            {
                using (RegistryKey rkhMonitorWindow = Registry.CurrentUser.OpenSubKey(RegistryHelper.ProgramSettingsFolder))
                {
                    // A missing key leaves every setting and the language list untouched.
                    if (rkhMonitorWindow != null)
                    {
                        Int32 iRemoveSmsOnDisconnect = 0;
                        // A missing value yields the default 0, so the flag reads as false.
                        Int32.TryParse(rkhMonitorWindow.GetValue(_pcea_removeSmsOnDisconnect.PropertyName, 0).ToString(), out iRemoveSmsOnDisconnect);
                        this.RemoveSmsOnDisconnect = iRemoveSmsOnDisconnect != 0;
                        this.LogFileFolder = rkhMonitorWindow.GetValue(_pcea_logFileFolder.PropertyName, String.Empty).ToString();
                        this.CurrLanguage = rkhMonitorWindow.GetValue(_pcea_selectedLanguage.PropertyName, String.Empty).ToString();
                        LoadLanguages();
                        ChangeLanguage();
                    }
                }
            }
            catch (Exception ex)
            {
                // Any registry or culture failure is logged, and the settings keep whatever was
                // read before it.
                LogManager.Logger.LogException(ex);
            }
        }

        public void LoadLanguages()
        {
            Languages.Clear();
            // An empty stored language falls back to the thread culture; for example, a German
            // system culture gives "de".
            if (String.IsNullOrWhiteSpace(CurrLanguage))
            {
                CurrLanguage = Thread.CurrentThread.CurrentCulture.TwoLetterISOLanguageName;
            }
            // With one culture or none, the list stays empty and no culture is changed.
            if (LocalizeDictionary.Instance.DefaultProvider.AvailableCultures.Count > 1)
            {
                // The first culture is applied up front, so it stays in effect when no listed
                // culture matches CurrLanguage.
                LocalizeDictionary.Instance.Culture = LocalizeDictionary.Instance.DefaultProvider.AvailableCultures[0];
                Thread.CurrentThread.CurrentUICulture = LocalizeDictionary.Instance.DefaultProvider.AvailableCultures[0];
                foreach (var item in LocalizeDictionary.Instance.DefaultProvider.AvailableCultures)
                {
                    if (String.Compare(item.TwoLetterISOLanguageName, DefaultLang) == 0)
                        continue;
                    LanguageModel lm = new LanguageModel();
                    if (String.Compare(item.TwoLetterISOLanguageName, "ru", true) == 0)
                    {
                        lm.Name = "Русский (Россия)";
                    }
                    else
                        lm.Name = item.NativeName;
                    Languages.Add(lm);
                    // Example: with CurrLanguage "en" and cultures en and de, only en is selected.
                    // Each match overwrites the culture and the selection, so when CurrLanguage
                    // equals DefaultLang the last listed culture wins.
                    if (String.Compare(CurrLanguage, DefaultLang) == 0 || String.Compare(item.TwoLetterISOLanguageName, CurrLanguage) == 0)
                    {
                        LocalizeDictionary.Instance.Culture = item;
                        Thread.CurrentThread.CurrentUICulture = item;
                        SelectedLanguage = lm;
                    }
                }
            }
        }

        private void ValidateLogFileFolder()
        {
            // Errors are cleared first so that a corrected folder drops its old message.
            ClearErrors(_pcea_logFileFolder.PropertyName);
            if (String.IsNullOrWhiteSpace(LogFileFolder))
            {
                base.AddError(_pcea_logFileFolder.PropertyName, Helper.ResolveString("Validation_Err_LogFileFolder_Empty"));
            }
        }

        protected void OnLanguageChanged()
        {
            if (LanguageChanged != null)
                LanguageChanged(this, EventArgs.Empty);
        }

        public override void ValidateProperties()
        {
            ValidateLogFileFolder();
        }

        public override void Load(XElement customElement)
        {
            if (customElement == null)
                return;
            // Clearing the selection first keeps ChangeLanguage below from reapplying the previous
            // choice when no culture matches the loaded language.
            SelectedLanguage = null;
            LogFileFolder = XmlHelper.GetAttributeValue(customElement, _pcea_logFileFolder.PropertyName);
            CurrLanguage = XmlHelper.GetAttributeValue(customElement, _pcea_selectedLanguage.PropertyName);
            Boolean bRemoveOnDisconnect = false;
            // A missing or unparseable attribute leaves the flag false.
            Boolean.TryParse(XmlHelper.GetAttributeValue(customElement, _pcea_removeSmsOnDisconnect.PropertyName), out bRemoveOnDisconnect);
            RemoveSmsOnDisconnect = bRemoveOnDisconnect;
            LoadLanguages();
            ChangeLanguage();
        }

        public override void Save(XElement customElement)
        {
            if (customElement == null)
                return;
            // Values are stored under the property names that Load reads, and the language is
            // saved as the two-letter CurrLanguage.
            customElement.Add(new XAttribute(_pcea_logFileFolder.PropertyName, LogFileFolder));
            customElement.Add(new XAttribute(_pcea_selectedLanguage.PropertyName, CurrLanguage));
            customElement.Add(new XAttribute(_pcea_removeSmsOnDisconnect.PropertyName, RemoveSmsOnDisconnect));
        }

        private void SetLanguage(string langName)
        {
            foreach (var item in LocalizeDictionary.Instance.DefaultProvider.AvailableCultures)
            {
                // Matching is on NativeName ignoring case, so a LanguageModel Name that equals no
                // NativeName changes nothing and raises no event.
                if (String.Compare(item.NativeName, langName, true) == 0)
                {
                    CurrLanguage = item.TwoLetterISOLanguageName;
                    LocalizeDictionary.Instance.Culture = item;
                    Thread.CurrentThread.CurrentUICulture = item;
                    // Handlers run after CurrLanguage, the localization culture and the thread UI
                    // culture are already switched.
                    OnLanguageChanged();
                    break;
                }
            }

        }

        public Object Clone()
        {
            // Only the three stored values are copied; the language list and selection are
            // rebuilt, and LanguageChanged subscribers are not carried over.
            ProgramSettingsModel newObj = new ProgramSettingsModel()
            {
                CurrLanguage = this.CurrLanguage,
                LogFileFolder = this.LogFileFolder,
                RemoveSmsOnDisconnect = this.RemoveSmsOnDisconnect
            };
            // Rebuilding the list also sets the global localization culture and the thread UI
            // culture, so cloning has that side effect.
            newObj.LoadLanguages();
            return newObj;
        }

        public event EventHandler LanguageChanged;
    }
}
