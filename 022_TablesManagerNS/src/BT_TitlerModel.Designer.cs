using System;
using System.Data.Objects;
using System.Data.EntityClient;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Data.Objects.DataClasses;


namespace TablesManagerNS {
    public class BT_TitlerEntities : ObjectContext
    {

        public BT_TitlerEntities()
            : base("name=BT_TitlerEntities", "BT_TitlerEntities")
        {
            this.ContextOptions.LazyLoadingEnabled = true;
        }

        public BT_TitlerEntities(string connectionString)
            : base(connectionString, "BT_TitlerEntities")
        {
            this.ContextOptions.LazyLoadingEnabled = true;
        }

        public BT_TitlerEntities(EntityConnection connection)
            : base(connection, "BT_TitlerEntities")
        {
            this.ContextOptions.LazyLoadingEnabled = true;
        }

    
        public ObjectResult<SKGetCompetition_Result> SKGetCompetition()
        {
    
            return base.ExecuteFunction<SKGetCompetition_Result>("SKGetCompetition");
        }

        public ObjectResult<SKGetCompetitor_Result> SKGetCompetitor(Nullable<int> raceID)
        {
            ObjectParameter raceIDParameter;
    
            if (raceID.HasValue)
            {
                raceIDParameter = new ObjectParameter("RaceID", raceID);
            }
            else
            {
                raceIDParameter = new ObjectParameter("RaceID", typeof(int));
            }
    
            return base.ExecuteFunction<SKGetCompetitor_Result>("SKGetCompetitor", raceIDParameter);
        }

        public ObjectResult<SKGetShedule_Result> SKGetShedule()
        {
    
            return base.ExecuteFunction<SKGetShedule_Result>("SKGetShedule");
        }

        public ObjectResult<SKGetParticipants_Result> SKGetParticipants(Nullable<int> teamId)
        {
            ObjectParameter teamIdParameter;
    
            if (teamId.HasValue)
            {
                teamIdParameter = new ObjectParameter("TeamId", teamId);
            }
            else
            {
                teamIdParameter = new ObjectParameter("TeamId", typeof(int));
            }
    
            return base.ExecuteFunction<SKGetParticipants_Result>("SKGetParticipants", teamIdParameter);
        }

        public ObjectResult<SKGetTitrByShedule_Result> SKGetTitrByShedule(Nullable<int> raceID)
        {
            ObjectParameter raceIDParameter;
    
            if (raceID.HasValue)
            {
                raceIDParameter = new ObjectParameter("RaceID", raceID);
            }
            else
            {
                raceIDParameter = new ObjectParameter("RaceID", typeof(int));
            }
    
            return base.ExecuteFunction<SKGetTitrByShedule_Result>("SKGetTitrByShedule", raceIDParameter);
        }

        public ObjectResult<SKGetTeams_Result> SKGetTeams(Nullable<int> raceID)
        {
            ObjectParameter raceIDParameter;
    
            if (raceID.HasValue)
            {
                raceIDParameter = new ObjectParameter("RaceID", raceID);
            }
            else
            {
                raceIDParameter = new ObjectParameter("RaceID", typeof(int));
            }
    
            return base.ExecuteFunction<SKGetTeams_Result>("SKGetTeams", raceIDParameter);
        }

        public int SKGetStartDate(Nullable<int> raceID, Nullable<int> compCode, ObjectParameter startDate)
        {
            ObjectParameter raceIDParameter;
    
            if (raceID.HasValue)
            {
                raceIDParameter = new ObjectParameter("RaceID", raceID);
            }
            else
            {
                raceIDParameter = new ObjectParameter("RaceID", typeof(int));
            }
    
            ObjectParameter compCodeParameter;
    
            if (compCode.HasValue)
            {
                compCodeParameter = new ObjectParameter("CompCode", compCode);
            }
            else
            {
                compCodeParameter = new ObjectParameter("CompCode", typeof(int));
            }
            return base.ExecuteFunction("SKGetStartDate", raceIDParameter, compCodeParameter, startDate);
        }

        public ObjectResult<SKGetCheckPlace2_Result> SKGetCheckPlace2(Nullable<int> raceID, string checkId, Nullable<int> lap, Nullable<int> leg)
        {
            ObjectParameter raceIDParameter;
    
            if (raceID.HasValue)
            {
                raceIDParameter = new ObjectParameter("RaceID", raceID);
            }
            else
            {
                raceIDParameter = new ObjectParameter("RaceID", typeof(int));
            }
    
            ObjectParameter checkIdParameter;
    
            if (checkId != null)
            {
                checkIdParameter = new ObjectParameter("CheckId", checkId);
            }
            else
            {
                checkIdParameter = new ObjectParameter("CheckId", typeof(string));
            }
    
            ObjectParameter lapParameter;
    
            if (lap.HasValue)
            {
                lapParameter = new ObjectParameter("Lap", lap);
            }
            else
            {
                lapParameter = new ObjectParameter("Lap", typeof(int));
            }
    
            ObjectParameter legParameter;
    
            if (leg.HasValue)
            {
                legParameter = new ObjectParameter("Leg", leg);
            }
            else
            {
                legParameter = new ObjectParameter("Leg", typeof(int));
            }
    
            return base.ExecuteFunction<SKGetCheckPlace2_Result>("SKGetCheckPlace2", raceIDParameter, checkIdParameter, lapParameter, legParameter);
        }
    }

    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [EdmComplexTypeAttribute(NamespaceName="BT_TitlerModel", Name="SKGetCheckPlace2_Result")]
    [DataContractAttribute(IsReference=true)]
    [Serializable()]
    public partial class SKGetCheckPlace2_Result : ComplexObject
    {

        #region Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<int> ID
        {
            get
            {
                return _ID;
            }
            set
            {
                this.OnIDChanging(value);
                this.ReportPropertyChanging("ID");
                _ID = StructuralObject.SetValidValue(value, "ID");
                this.ReportPropertyChanged("ID");
                this.OnIDChanged();
            }
        }
        private Nullable<int> _ID;
        partial void OnIDChanging(Nullable<int> value);
        partial void OnIDChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<global::System.DateTime> CheckDate
        {
            get
            {
                return _CheckDate;
            }
            set
            {
                this.OnCheckDateChanging(value);
                this.ReportPropertyChanging("CheckDate");
                _CheckDate = StructuralObject.SetValidValue(value, "CheckDate");
                this.ReportPropertyChanged("CheckDate");
                this.OnCheckDateChanged();
            }
        }
        private Nullable<global::System.DateTime> _CheckDate;
        partial void OnCheckDateChanging(Nullable<global::System.DateTime> value);
        partial void OnCheckDateChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<int> BadShot
        {
            get
            {
                return _BadShot;
            }
            set
            {
                this.OnBadShotChanging(value);
                this.ReportPropertyChanging("BadShot");
                _BadShot = StructuralObject.SetValidValue(value, "BadShot");
                this.ReportPropertyChanged("BadShot");
                this.OnBadShotChanged();
            }
        }
        private Nullable<int> _BadShot;
        partial void OnBadShotChanging(Nullable<int> value);
        partial void OnBadShotChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<int> PenShotTime
        {
            get
            {
                return _PenShotTime;
            }
            set
            {
                this.OnPenShotTimeChanging(value);
                this.ReportPropertyChanging("PenShotTime");
                _PenShotTime = StructuralObject.SetValidValue(value, "PenShotTime");
                this.ReportPropertyChanged("PenShotTime");
                this.OnPenShotTimeChanged();
            }
        }
        private Nullable<int> _PenShotTime;
        partial void OnPenShotTimeChanging(Nullable<int> value);
        partial void OnPenShotTimeChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<int> PenaltyLap
        {
            get
            {
                return _PenaltyLap;
            }
            set
            {
                this.OnPenaltyLapChanging(value);
                this.ReportPropertyChanging("PenaltyLap");
                _PenaltyLap = StructuralObject.SetValidValue(value, "PenaltyLap");
                this.ReportPropertyChanged("PenaltyLap");
                this.OnPenaltyLapChanged();
            }
        }
        private Nullable<int> _PenaltyLap;
        partial void OnPenaltyLapChanging(Nullable<int> value);
        partial void OnPenaltyLapChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<byte> ExtShell
        {
            get
            {
                return _ExtShell;
            }
            set
            {
                this.OnExtShellChanging(value);
                this.ReportPropertyChanging("ExtShell");
                _ExtShell = StructuralObject.SetValidValue(value, "ExtShell");
                this.ReportPropertyChanged("ExtShell");
                this.OnExtShellChanged();
            }
        }
        private Nullable<byte> _ExtShell;
        partial void OnExtShellChanging(Nullable<byte> value);
        partial void OnExtShellChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<global::System.DateTime> EventDate
        {
            get
            {
                return _EventDate;
            }
            set
            {
                this.OnEventDateChanging(value);
                this.ReportPropertyChanging("EventDate");
                _EventDate = StructuralObject.SetValidValue(value, "EventDate");
                this.ReportPropertyChanged("EventDate");
                this.OnEventDateChanged();
            }
        }
        private Nullable<global::System.DateTime> _EventDate;
        partial void OnEventDateChanging(Nullable<global::System.DateTime> value);
        partial void OnEventDateChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<int> Place
        {
            get
            {
                return _Place;
            }
            set
            {
                this.OnPlaceChanging(value);
                this.ReportPropertyChanging("Place");
                _Place = StructuralObject.SetValidValue(value, "Place");
                this.ReportPropertyChanged("Place");
                this.OnPlaceChanged();
            }
        }
        private Nullable<int> _Place;
        partial void OnPlaceChanging(Nullable<int> value);
        partial void OnPlaceChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<byte> PhotoFinish
        {
            get
            {
                return _PhotoFinish;
            }
            set
            {
                this.OnPhotoFinishChanging(value);
                this.ReportPropertyChanging("PhotoFinish");
                _PhotoFinish = StructuralObject.SetValidValue(value, "PhotoFinish");
                this.ReportPropertyChanged("PhotoFinish");
                this.OnPhotoFinishChanged();
            }
        }
        private Nullable<byte> _PhotoFinish;
        partial void OnPhotoFinishChanging(Nullable<byte> value);
        partial void OnPhotoFinishChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string DiffTimer
        {
            get
            {
                return _DiffTimer;
            }
            set
            {
                this.OnDiffTimerChanging(value);
                this.ReportPropertyChanging("DiffTimer");
                _DiffTimer = StructuralObject.SetValidValue(value, true, "DiffTimer");
                this.ReportPropertyChanged("DiffTimer");
                this.OnDiffTimerChanged();
            }
        }
        private string _DiffTimer;
        partial void OnDiffTimerChanging(string value);
        partial void OnDiffTimerChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<int> CntEvent
        {
            get
            {
                return _CntEvent;
            }
            set
            {
                this.OnCntEventChanging(value);
                this.ReportPropertyChanging("CntEvent");
                _CntEvent = StructuralObject.SetValidValue(value, "CntEvent");
                this.ReportPropertyChanged("CntEvent");
                this.OnCntEventChanged();
            }
        }
        private Nullable<int> _CntEvent;
        partial void OnCntEventChanging(Nullable<int> value);
        partial void OnCntEventChanged();

        #endregion

    }

    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [EdmComplexTypeAttribute(NamespaceName="BT_TitlerModel", Name="SKGetCompetition_Result")]
    [DataContractAttribute(IsReference=true)]
    [Serializable()]
    public partial class SKGetCompetition_Result : ComplexObject
    {

        #region Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<global::System.Guid> GlbID
        {
            get
            {
                return _GlbID;
            }
            set
            {
                this.OnGlbIDChanging(value);
                this.ReportPropertyChanging("GlbID");
                _GlbID = StructuralObject.SetValidValue(value, "GlbID");
                this.ReportPropertyChanged("GlbID");
                this.OnGlbIDChanged();
            }
        }
        private Nullable<global::System.Guid> _GlbID;
        partial void OnGlbIDChanging(Nullable<global::System.Guid> value);
        partial void OnGlbIDChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string EventId
        {
            get
            {
                return _EventId;
            }
            set
            {
                this.OnEventIdChanging(value);
                this.ReportPropertyChanging("EventId");
                _EventId = StructuralObject.SetValidValue(value, true, "EventId");
                this.ReportPropertyChanged("EventId");
                this.OnEventIdChanged();
            }
        }
        private string _EventId;
        partial void OnEventIdChanging(string value);
        partial void OnEventIdChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string Title
        {
            get
            {
                return _Title;
            }
            set
            {
                this.OnTitleChanging(value);
                this.ReportPropertyChanging("Title");
                _Title = StructuralObject.SetValidValue(value, true, "Title");
                this.ReportPropertyChanged("Title");
                this.OnTitleChanged();
            }
        }
        private string _Title;
        partial void OnTitleChanging(string value);
        partial void OnTitleChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string SubTitle
        {
            get
            {
                return _SubTitle;
            }
            set
            {
                this.OnSubTitleChanging(value);
                this.ReportPropertyChanging("SubTitle");
                _SubTitle = StructuralObject.SetValidValue(value, true, "SubTitle");
                this.ReportPropertyChanged("SubTitle");
                this.OnSubTitleChanged();
            }
        }
        private string _SubTitle;
        partial void OnSubTitleChanging(string value);
        partial void OnSubTitleChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string Description
        {
            get
            {
                return _Description;
            }
            set
            {
                this.OnDescriptionChanging(value);
                this.ReportPropertyChanging("Description");
                _Description = StructuralObject.SetValidValue(value, true, "Description");
                this.ReportPropertyChanged("Description");
                this.OnDescriptionChanged();
            }
        }
        private string _Description;
        partial void OnDescriptionChanging(string value);
        partial void OnDescriptionChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string Location
        {
            get
            {
                return _Location;
            }
            set
            {
                this.OnLocationChanging(value);
                this.ReportPropertyChanging("Location");
                _Location = StructuralObject.SetValidValue(value, true, "Location");
                this.ReportPropertyChanged("Location");
                this.OnLocationChanged();
            }
        }
        private string _Location;
        partial void OnLocationChanging(string value);
        partial void OnLocationChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string Country
        {
            get
            {
                return _Country;
            }
            set
            {
                this.OnCountryChanging(value);
                this.ReportPropertyChanging("Country");
                _Country = StructuralObject.SetValidValue(value, true, "Country");
                this.ReportPropertyChanged("Country");
                this.OnCountryChanged();
            }
        }
        private string _Country;
        partial void OnCountryChanging(string value);
        partial void OnCountryChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string Facility
        {
            get
            {
                return _Facility;
            }
            set
            {
                this.OnFacilityChanging(value);
                this.ReportPropertyChanging("Facility");
                _Facility = StructuralObject.SetValidValue(value, true, "Facility");
                this.ReportPropertyChanged("Facility");
                this.OnFacilityChanged();
            }
        }
        private string _Facility;
        partial void OnFacilityChanging(string value);
        partial void OnFacilityChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<global::System.DateTime> StartDate
        {
            get
            {
                return _StartDate;
            }
            set
            {
                this.OnStartDateChanging(value);
                this.ReportPropertyChanging("StartDate");
                _StartDate = StructuralObject.SetValidValue(value, "StartDate");
                this.ReportPropertyChanged("StartDate");
                this.OnStartDateChanged();
            }
        }
        private Nullable<global::System.DateTime> _StartDate;
        partial void OnStartDateChanging(Nullable<global::System.DateTime> value);
        partial void OnStartDateChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<global::System.DateTime> EndDate
        {
            get
            {
                return _EndDate;
            }
            set
            {
                this.OnEndDateChanging(value);
                this.ReportPropertyChanging("EndDate");
                _EndDate = StructuralObject.SetValidValue(value, "EndDate");
                this.ReportPropertyChanged("EndDate");
                this.OnEndDateChanged();
            }
        }
        private Nullable<global::System.DateTime> _EndDate;
        partial void OnEndDateChanging(Nullable<global::System.DateTime> value);
        partial void OnEndDateChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string NOC
        {
            get
            {
                return _NOC;
            }
            set
            {
                this.OnNOCChanging(value);
                this.ReportPropertyChanging("NOC");
                _NOC = StructuralObject.SetValidValue(value, true, "NOC");
                this.ReportPropertyChanged("NOC");
                this.OnNOCChanged();
            }
        }
        private string _NOC;
        partial void OnNOCChanging(string value);
        partial void OnNOCChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string NOCHeader
        {
            get
            {
                return _NOCHeader;
            }
            set
            {
                this.OnNOCHeaderChanging(value);
                this.ReportPropertyChanging("NOCHeader");
                _NOCHeader = StructuralObject.SetValidValue(value, true, "NOCHeader");
                this.ReportPropertyChanged("NOCHeader");
                this.OnNOCHeaderChanged();
            }
        }
        private string _NOCHeader;
        partial void OnNOCHeaderChanging(string value);
        partial void OnNOCHeaderChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string ClubHeader
        {
            get
            {
                return _ClubHeader;
            }
            set
            {
                this.OnClubHeaderChanging(value);
                this.ReportPropertyChanging("ClubHeader");
                _ClubHeader = StructuralObject.SetValidValue(value, true, "ClubHeader");
                this.ReportPropertyChanged("ClubHeader");
                this.OnClubHeaderChanged();
            }
        }
        private string _ClubHeader;
        partial void OnClubHeaderChanging(string value);
        partial void OnClubHeaderChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string RankingHeader
        {
            get
            {
                return _RankingHeader;
            }
            set
            {
                this.OnRankingHeaderChanging(value);
                this.ReportPropertyChanging("RankingHeader");
                _RankingHeader = StructuralObject.SetValidValue(value, true, "RankingHeader");
                this.ReportPropertyChanged("RankingHeader");
                this.OnRankingHeaderChanged();
            }
        }
        private string _RankingHeader;
        partial void OnRankingHeaderChanging(string value);
        partial void OnRankingHeaderChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<global::System.DateTime> ChgDate
        {
            get
            {
                return _ChgDate;
            }
            set
            {
                this.OnChgDateChanging(value);
                this.ReportPropertyChanging("ChgDate");
                _ChgDate = StructuralObject.SetValidValue(value, "ChgDate");
                this.ReportPropertyChanged("ChgDate");
                this.OnChgDateChanged();
            }
        }
        private Nullable<global::System.DateTime> _ChgDate;
        partial void OnChgDateChanging(Nullable<global::System.DateTime> value);
        partial void OnChgDateChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                this.OnNameChanging(value);
                this.ReportPropertyChanging("Name");
                _Name = StructuralObject.SetValidValue(value, true, "Name");
                this.ReportPropertyChanged("Name");
                this.OnNameChanged();
            }
        }
        private string _Name;
        partial void OnNameChanging(string value);
        partial void OnNameChanged();

        #endregion

    }
}
