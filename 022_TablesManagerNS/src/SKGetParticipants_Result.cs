/*
 * Represents one row of the BT_TitlerModel complex type SKGetParticipants_Result: an ID, a Bib
 * number, Family and Name, a CmpID, and class and category names. ID is the one non-nullable
 * property, so the static factory takes it as its only argument and assigns it through the setter.
 * The other properties start as null and are filled through their own setters. Each setter wraps
 * the field write in ReportPropertyChanging and ReportPropertyChanged so tracking sees the value
 * before and after the change.
 */
namespace TablesManagerNS
{
    using System;
    using System.Data.Objects.DataClasses;
    
    [Serializable]
    [System.Data.Objects.DataClasses.EdmComplexTypeAttribute(NamespaceName="BT_TitlerModel", Name="SKGetParticipants_Result")]
    [System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    public class SKGetParticipants_Result : System.Data.Objects.DataClasses.ComplexObject
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new SKGetParticipants_Result object.
        /// </summary>
        /// <param name="iD">Initial value of the ID property.</param>
        public static SKGetParticipants_Result CreateSKGetParticipants_Result(global::System.Int32 iD)
        {
            // The parameterless constructor leaves ID at 0 and every other property null; the
            // factory then overwrites ID.
            SKGetParticipants_Result skGetParticipants_Result = new SKGetParticipants_Result();
            // Assigning through the property instead of the field runs the change notifications,
            // so an object made by the factory behaves the same as one filled in by hand.
            skGetParticipants_Result.ID = iD;
            return skGetParticipants_Result;
        }

        #endregion

        #region Primitive Properties
    
        /// <summary>
        /// ID is a plain int with IsNullable=false, so unlike SKGetCompetitor_Result it cannot hold
        /// null, and an unset ID reads as 0.
        /// </summary>
        private global::System.Int32 _ID;
        [System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Int32 ID
        {
            get
            {
                return _ID;
            }
            set
            {
                ReportPropertyChanging("ID");
                // SetValidValue returns a non-nullable int unchanged, so 0 and negative numbers
                // are stored like any other value.
                _ID = StructuralObject.SetValidValue(value, "ID");
                ReportPropertyChanged("ID");
            }
        }
        /// <summary>
        /// Bib stays an int? here, so a participant without a number keeps null.
        /// </summary>
        private Nullable<int> _Bib;
        [System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Nullable<int> Bib
        {
            get
            {
                return _Bib;
            }
            set
            {
                ReportPropertyChanging("Bib");
                _Bib = StructuralObject.SetValidValue(value, "Bib");
                ReportPropertyChanged("Bib");
            }
        }
        private global::System.String _Family;
        [System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.String Family
        {
            get
            {
                return _Family;
            }
            set
            {
                ReportPropertyChanging("Family");
                _Family = StructuralObject.SetValidValue(value, true, "Family");
                ReportPropertyChanged("Family");
            }
        }
        private global::System.String _Name;
        [System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.String Name
        {
            get
            {
                return _Name;
            }
            set
            {
                ReportPropertyChanging("Name");
                _Name = StructuralObject.SetValidValue(value, true, "Name");
                ReportPropertyChanged("Name");
            }
        }
        /// <summary>
        /// CmpID is a string, even though ID above is an int. Comparing it with numeric ids
        /// requires an explicit conversion.
        /// </summary>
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
        /// <summary>
        /// ClassName and CatName are nullable strings passed through with the true flag, so null
        /// and empty values are both stored as given.
        /// </summary>
        private global::System.String _ClassName;
        [System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.String ClassName
        {
            get
            {
                return _ClassName;
            }
            set
            {
                ReportPropertyChanging("ClassName");
                _ClassName = StructuralObject.SetValidValue(value, true, "ClassName");
                ReportPropertyChanged("ClassName");
            }
        }
        private global::System.String _CatName;
        [System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.String CatName
        {
            get
            {
                return _CatName;
            }
            set
            {
                ReportPropertyChanging("CatName");
                _CatName = StructuralObject.SetValidValue(value, true, "CatName");
                ReportPropertyChanged("CatName");
            }
        }
        #endregion

    }
}
