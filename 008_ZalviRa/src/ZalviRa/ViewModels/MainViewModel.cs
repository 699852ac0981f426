/*
 * Holds the state behind the main window: one voting model at a time, its voting type, the program
 * settings, the project's file name and an unsaved-changes flag. Every model swap goes through
 * SetVotingModel, which moves the Stopped subscription, hands the model the current settings and a
 * fresh statistic file generator, and raises change notices for VotingModel and VotingType. A
 * project file is an XML element whose VotingType attribute picks the model class on load and
 * whose content the model reads and writes itself. Start opens a new log file before starting the
 * model, and the model's Stopped event disconnects it and refreshes Run.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Xml.Linq;
using DRANEZA.Common.Commands;
using DRANEZA.Common.Log;
using DRANEZA.Common.ViewModels.Base;
using ZalviRa.Helpers;
using ZalviRa.Models;

namespace ZalviRa.ViewModels
{
    /// <summary>
    /// The main window's model: the open project (one voting model, saved with its voting type as
    /// the project file's root), the program settings and voting start and stop.
    /// </summary>
    internal class MainViewModel : ViewModelBase
    {
        private static readonly string ProjectElementName = "Project";
        private static readonly string VotingTypeAttributeName = "VotingType";

        private VotingModelBase _votingModel;
        private enumVotingType _votingType;
        private ProgramSettingsModel _programSettings;
        private string _fileName = string.Empty;
        private bool _modified;

        public MainViewModel(ProgramSettingsModel programSettings)
        {
            // Settings must be assigned before NewProject, because SetVotingModel copies
            // ProgramSettings into the new model.
            ProgramSettings = programSettings;
            // Start is offered only while idle and while the model reports itself valid; Stop is
            // offered only while running.
            StartCommand = new RelayCommand<object>(o => Start(), o => !Run && VotingModel.Valid);
            StopCommand = new RelayCommand<object>(o => Stop(), o => Run);
            NewProject(enumVotingType.Single);
        }

        public RelayCommand<object> StartCommand { get; private set; }
        public RelayCommand<object> StopCommand { get; private set; }

        public enumVotingType[] VotingTypes
        {
            get { return new[] { enumVotingType.Single, enumVotingType.Multi }; }
        }

        public enumVotingType VotingType
        {
            get { return _votingType; }
            // Ignored while voting runs or when the type is unchanged; otherwise the current model
            // and its edits are dropped for a new, default one.
            set
            {
                // Choosing another type starts a new model of that type in the same project.
                if (_votingType != value && !Run)
                {
                    SetVotingModel(CreateModel(value), value);
                    Modified = true;
                }
            }
        }

        public VotingModelBase VotingModel
        {
            get { return _votingModel; }
        }

        public ProgramSettingsModel ProgramSettings
        {
            get { return _programSettings; }
            set
            {
                // Unhooking the old settings keeps a replaced settings object from still
                // forwarding language changes to the model.
                if (_programSettings != null)
                    _programSettings.LanguageChanged -= ProgramSettings_LanguageChanged;
                _programSettings = value;
                // The value must not be null, since it is dereferenced here.
                _programSettings.LanguageChanged += ProgramSettings_LanguageChanged;
                if (_votingModel != null)
                    _votingModel.ProgramSettings = value;
                OnPropertyChanged(new PropertyChangedEventArgs("ProgramSettings"));
            }
        }

        public string FileName
        {
            get { return _fileName; }
            private set { _fileName = value; OnPropertyChanged(new PropertyChangedEventArgs("FileName")); }
        }

        public bool Modified
        {
            get { return _modified; }
            set { _modified = value; OnPropertyChanged(new PropertyChangedEventArgs("Modified")); }
        }

        public bool Run
        {
            get { return _votingModel != null && _votingModel.Run; }
        }

        public void NewProject(enumVotingType votingType)
        {
            SetVotingModel(CreateModel(votingType), votingType);
            FileName = string.Empty;
            Modified = false;
        }

        public void Load(string fileName)
        {
            // The new model is built and loaded before SetVotingModel, so a missing VotingType
            // attribute (NullReferenceException), an unknown type name (ArgumentException) or a
            // failing model load leaves the open project as it was.
            XElement root = XElement.Load(fileName);
            enumVotingType votingType = (enumVotingType)Enum.Parse(typeof(enumVotingType), root.Attribute(VotingTypeAttributeName).Value);
            VotingModelBase model = CreateModel(votingType);
            model.Load(root);
            SetVotingModel(model, votingType);
            FileName = fileName;
            Modified = false;
        }

        public void Save(string fileName)
        {
            // The enum is written as its name, which is what Enum.Parse in Load reads back, e.g.
            // VotingType="Multi".
            XElement root = new XElement(ProjectElementName, new XAttribute(VotingTypeAttributeName, VotingType));
            VotingModel.Save(root);
            root.Save(fileName);
            FileName = fileName;
            Modified = false;
        }

        /// <summary>
        /// Takes the model edited in the project settings dialog (a clone of the current one).
        /// </summary>
        public void ApplyProject(VotingModelBase model)
        {
            // VotingType is left unchanged; the model passed in is the clone of the current one,
            // so its class still matches.
            SetVotingModel(model, VotingType);
            Modified = true;
        }

        /// <summary>
        /// Takes the settings edited in the program settings dialog (a clone of the current ones).
        /// </summary>
        public void ApplyProgramSettings(ProgramSettingsModel settings)
        {
            ProgramSettings = settings;
            settings.ChangeLanguage();
            settings.SaveToRegistry();
        }

        public void Start()
        {
            // Repeats the StartCommand condition so direct calls are also refused while running or
            // invalid.
            if (Run || !VotingModel.Valid)
                return;
            // Each voting session writes its received messages to a new data-flow log.
            LogManager.Logger.CreateNewLogFile(Path.Combine(ProgramSettings.LogFileFolder,
                string.Format("ZalviRa_{0:yyyyMMdd_HHmmss}.log", DateTime.Now)));
            // The log file is named from the start time down to the second and sits in the
            // settings' log folder; it exists before the model starts.
            VotingModel.Start();
            // Run is derived from the model, so its change is announced by hand; the stop side is
            // announced in VotingModel_Stopped.
            OnPropertyChanged(new PropertyChangedEventArgs("Run"));
        }

        public void Stop()
        {
            // Not guarded: the window also calls this on closing, whether or not voting runs.
            VotingModel.Stop();
        }

        private VotingModelBase CreateModel(enumVotingType votingType)
        {
            // Any value other than Multi yields a single voting model.
            if (votingType == enumVotingType.Multi)
                return new MultiVotingModel(LogManager.Logger);
            return new SingleVotingModel(LogManager.Logger);
        }

        private void SetVotingModel(VotingModelBase model, enumVotingType votingType)
        {
            // Detaching the old model matters because the handler acts on whatever VotingModel is
            // current, so a late Stopped from a replaced model would disconnect the new one.
            if (_votingModel != null)
                _votingModel.Stopped -= VotingModel_Stopped;
            model.ProgramSettings = ProgramSettings;
            model.StatFileGenerator = new StatisticFileGenerator();
            model.Stopped += VotingModel_Stopped;
            _votingModel = model;
            _votingType = votingType;
            OnPropertyChanged(new PropertyChangedEventArgs("VotingModel"));
            OnPropertyChanged(new PropertyChangedEventArgs("VotingType"));
        }

        private void VotingModel_Stopped(object sender, EventArgs e)
        {
            // The phones are released whether voting was stopped by the user or by an error.
            (VotingModel as SingleVotingModel)?.Disconnect();
            (VotingModel as MultiVotingModel)?.Disconnect();
            OnPropertyChanged(new PropertyChangedEventArgs("Run"));
        }

        private void ProgramSettings_LanguageChanged(object sender, EventArgs e)
        {
            VotingModel?.OnLanguageChanged();
        }

        public override void ValidateProperties()
        {
        }

        public override void Load(XElement customElement)
        {
        }

        public override void Save(XElement customElement)
        {
        }
    }
}
