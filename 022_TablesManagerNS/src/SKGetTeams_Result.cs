/*
 * Represents one row of the BT_TitlerModel complex type SKGetTeams_Result: a TeamId, an optional
 * CompId, BibName and CmpID, and a TeamName. TeamId and TeamName are the two non-nullable
 * properties, so the factory takes both and assigns them through their setters. TeamName is also
 * enforced at runtime, because its setter passes false to SetValidValue, which rejects null.
 */
namespace TablesManagerNS
{
    using System;
    using System.Data.Objects.DataClasses;
    
    [Serializable]
    [System.Data.Objects.DataClasses.EdmComplexTypeAttribute(NamespaceName="BT_TitlerModel", Name="SKGetTeams_Result")]
    [System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    public class SKGetTeams_Result : System.Data.Objects.DataClasses.ComplexObject
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new SKGetTeams_Result object.
        /// </summary>
        /// <param name="teamId">Initial value of the TeamId property.</param>
        /// <param name="teamName">Initial value of the TeamName property.</param>
        public static SKGetTeams_Result CreateSKGetTeams_Result(global::System.Int32 teamId, global::System.String teamName)
        {
            // Because TeamName is set after TeamId, a null teamName fails only after TeamId has
            // been assigned, on an object that the exception then leaves unreturned.
            SKGetTeams_Result skGetTeams_Result = new SKGetTeams_Result();
            skGetTeams_Result.TeamId = teamId;
            // For example, CreateSKGetTeams_Result(5, "Red") gives TeamId 5 and TeamName "Red"
            // with the rest null, while CreateSKGetTeams_Result(5, null) throws here.
            skGetTeams_Result.TeamName = teamName;
            return skGetTeams_Result;
        }

        #endregion

        #region Primitive Properties
    
        private global::System.Int32 _TeamId;
        [System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Int32 TeamId
        {
            get
            {
                return _TeamId;
            }
            set
            {
                ReportPropertyChanging("TeamId");
                // TeamId is checked only by pass-through, so 0 is a valid stored value and is also
                // what a new instance holds.
                _TeamId = StructuralObject.SetValidValue(value, "TeamId");
                ReportPropertyChanged("TeamId");
            }
        }
        /// <summary>
        /// CompId is an int? while CmpID below is a string. They are separate properties and
        /// nothing here keeps them in step.
        /// </summary>
        private Nullable<int> _CompId;
        [System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Nullable<int> CompId
        {
            get
            {
                return _CompId;
            }
            set
            {
                ReportPropertyChanging("CompId");
                _CompId = StructuralObject.SetValidValue(value, "CompId");
                ReportPropertyChanged("CompId");
            }
        }
        private global::System.String _BibName;
        [System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.String BibName
        {
            get
            {
                return _BibName;
            }
            set
            {
                ReportPropertyChanging("BibName");
                _BibName = StructuralObject.SetValidValue(value, true, "BibName");
                ReportPropertyChanged("BibName");
            }
        }
        private global::System.String _CmpID;
        [System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.String CmpID
        {
            get
            {
                return _CmpID;
            }
            set
            {
                ReportPropertyChanging("CmpID");
                _CmpID = StructuralObject.SetValidValue(value, true, "CmpID");
                ReportPropertyChanged("CmpID");
            }
        }
        private global::System.String _TeamName;
        [System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.String TeamName
        {
            get
            {
                return _TeamName;
            }
            set
            {
                ReportPropertyChanging("TeamName");
                // Passing false makes SetValidValue throw on null, so TeamName cannot be set to
                // null through this setter. An empty string is still accepted.
                _TeamName = StructuralObject.SetValidValue(value, false, "TeamName");
                ReportPropertyChanged("TeamName");
            }
        }
        #endregion

    }
}
