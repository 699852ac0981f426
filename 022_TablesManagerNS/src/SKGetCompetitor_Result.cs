/*
 * Holds one row shaped like the BT_TitlerModel complex type SKGetCompetitor_Result: identifiers,
 * start data, names, two Titr fields, a birth date, and category, class and location text. Values
 * come in through the property setters. Each setter wraps its field write in
 * ReportPropertyChanging and ReportPropertyChanged, so Entity Framework tracking and any change
 * listeners see the old value before the write and the new value after it. Every property is
 * nullable in both its CLR type and its EdmScalarPropertyAttribute, so a freshly constructed
 * instance with every value null is already valid.
 */
namespace TablesManagerNS
{
    using System;
    using System.Data.Objects.DataClasses;
    
    /// <summary>
    /// [Serializable] lets field-based formatters copy the private backing fields directly, which
    /// skips the setters and their notifications. IsReference=true makes the data-contract
    /// serializer write a shared instance once and refer back to it instead of duplicating it.
    /// </summary>
    [Serializable]
    [System.Data.Objects.DataClasses.EdmComplexTypeAttribute(NamespaceName="BT_TitlerModel", Name="SKGetCompetitor_Result")]
    [System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    public class SKGetCompetitor_Result : System.Data.Objects.DataClasses.ComplexObject
    {
        #region Primitive Properties
        /// <summary>
        /// Backing store for ID. It is an int?, so a row whose ID is null keeps null here instead
        /// of becoming 0. EntityKeyProperty=false marks it as plain data rather than part of an
        /// entity key, which a complex type does not have.
        /// </summary>
        private global::System.Nullable<int> _ID;
        [System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Nullable<int> ID
        {
            // Reads the backing field directly with no notification, so reading has no side
            // effects.
            get
            {
                return _ID;
            }
            set
            {
                // Called before the field changes so tracking can still see the value being
                // replaced. The matching ReportPropertyChanged after the write completes the pair,
                // and the two must stay in this order around the assignment.
                ReportPropertyChanging("ID");
                // For a nullable value type, SetValidValue hands the value back unchanged, so null
                // and any int are accepted.
                _ID = StructuralObject.SetValidValue(value, "ID");
                ReportPropertyChanged("ID");
            }
        }
        /// <summary>
        /// StartDate is a DateTime?, so an unset start time is null rather than DateTime.MinValue.
        /// </summary>
        private global::System.Nullable<global::System.DateTime> _StartDate;
        [System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Nullable<global::System.DateTime> StartDate
        {
            get
            {
                return _StartDate;
            }
            set
            {
                ReportPropertyChanging("StartDate");
                // Same pass-through check as ID: any DateTime or null is stored unchanged.
                _StartDate = StructuralObject.SetValidValue(value, "StartDate");
                ReportPropertyChanged("StartDate");
            }
        }
        /// <summary>
        /// StartOrder is a short?, so a value must lie between -32768 and 32767. A wider number
        /// must be cast by the caller, and an unchecked cast of 40000 would wrap to -25536.
        /// </summary>
        private global::System.Nullable<short> _StartOrder;
        [System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Nullable<short> StartOrder
        {
            get
            {
                return _StartOrder;
            }
            set
            {
                ReportPropertyChanging("StartOrder");
                _StartOrder = StructuralObject.SetValidValue(value, "StartOrder");
                ReportPropertyChanged("StartOrder");
            }
        }
        /// <summary>
        /// Bib is a numeric int?, while BibExt below is free text. The two are set and left null
        /// independently, so a row may have a Bib of 12 and a null BibExt, or the reverse.
        /// </summary>
        private global::System.Nullable<int> _Bib;
        [System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Nullable<int> Bib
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
        private global::System.String _BibExt;
        [System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.String BibExt
        {
            get
            {
                return _BibExt;
            }
            set
            {
                ReportPropertyChanging("BibExt");
                // The string overload is passed true, so null is accepted. With false, as TeamName
                // in SKGetTeams_Result uses, a null would raise an exception instead. Empty and
                // whitespace strings pass through untouched.
                _BibExt = StructuralObject.SetValidValue(value, true, "BibExt");
                ReportPropertyChanged("BibExt");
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
                // Family and Name are stored as two separate strings. Nothing here joins, trims or
                // checks them, so either may be null while the other is set.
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
        /// Titr1 and Titr2 are independent nullable strings under the same pass-through rule, and
        /// nothing links one to the other.
        /// </summary>
        private global::System.String _Titr1;
        [System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.String Titr1
        {
            get
            {
                return _Titr1;
            }
            set
            {
                ReportPropertyChanging("Titr1");
                _Titr1 = StructuralObject.SetValidValue(value, true, "Titr1");
                ReportPropertyChanged("Titr1");
            }
        }
        private global::System.String _Titr2;
        [System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.String Titr2
        {
            get
            {
                return _Titr2;
            }
            set
            {
                ReportPropertyChanging("Titr2");
                _Titr2 = StructuralObject.SetValidValue(value, true, "Titr2");
                ReportPropertyChanged("Titr2");
            }
        }
        /// <summary>
        /// Birthdate is a DateTime? and, like StartDate, has no range check here, so a missing date
        /// stays null.
        /// </summary>
        private global::System.Nullable<global::System.DateTime> _Birthdate;
        [System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Nullable<global::System.DateTime> Birthdate
        {
            get
            {
                return _Birthdate;
            }
            set
            {
                ReportPropertyChanging("Birthdate");
                _Birthdate = StructuralObject.SetValidValue(value, "Birthdate");
                ReportPropertyChanged("Birthdate");
            }
        }
        /// <summary>
        /// AmbCode through Club are all nullable strings written through the same SetValidValue
        /// call with the true flag, so none of them rejects null or empty input.
        /// </summary>
        private global::System.String _AmbCode;
        [System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.String AmbCode
        {
            get
            {
                return _AmbCode;
            }
            set
            {
                ReportPropertyChanging("AmbCode");
                _AmbCode = StructuralObject.SetValidValue(value, true, "AmbCode");
                ReportPropertyChanged("AmbCode");
            }
        }
        /// <summary>
        /// CatId is text rather than a number. It is kept beside CatTitle with no check that the
        /// two agree.
        /// </summary>
        private global::System.String _CatId;
        [System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.String CatId
        {
            get
            {
                return _CatId;
            }
            set
            {
                ReportPropertyChanging("CatId");
                _CatId = StructuralObject.SetValidValue(value, true, "CatId");
                ReportPropertyChanged("CatId");
            }
        }
        private global::System.String _CatTitle;
        [System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.String CatTitle
        {
            get
            {
                return _CatTitle;
            }
            set
            {
                ReportPropertyChanging("CatTitle");
                _CatTitle = StructuralObject.SetValidValue(value, true, "CatTitle");
                ReportPropertyChanged("CatTitle");
            }
        }
        /// <summary>
        /// ClassId and ClassTitle follow the same pairing as CatId and CatTitle: two independent
        /// strings with no cross-check.
        /// </summary>
        private global::System.String _ClassId;
        [System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.String ClassId
        {
            get
            {
                return _ClassId;
            }
            set
            {
                ReportPropertyChanging("ClassId");
                _ClassId = StructuralObject.SetValidValue(value, true, "ClassId");
                ReportPropertyChanged("ClassId");
            }
        }
        private global::System.String _ClassTitle;
        [System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.String ClassTitle
        {
            get
            {
                return _ClassTitle;
            }
            set
            {
                ReportPropertyChanging("ClassTitle");
                _ClassTitle = StructuralObject.SetValidValue(value, true, "ClassTitle");
                ReportPropertyChanged("ClassTitle");
            }
        }
        /// <summary>
        /// Country, FedRegion and Region are stored separately, and the class does not derive one
        /// from another.
        /// </summary>
        private global::System.String _Country;
        [System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.String Country
        {
            get
            {
                return _Country;
            }
            set
            {
                ReportPropertyChanging("Country");
                _Country = StructuralObject.SetValidValue(value, true, "Country");
                ReportPropertyChanged("Country");
            }
        }
        private global::System.String _FedRegion;
        [System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.String FedRegion
        {
            get
            {
                return _FedRegion;
            }
            set
            {
                ReportPropertyChanging("FedRegion");
                _FedRegion = StructuralObject.SetValidValue(value, true, "FedRegion");
                ReportPropertyChanged("FedRegion");
            }
        }
        private global::System.String _Region;
        [System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.String Region
        {
            get
            {
                return _Region;
            }
            set
            {
                ReportPropertyChanging("Region");
                _Region = StructuralObject.SetValidValue(value, true, "Region");
                ReportPropertyChanged("Region");
            }
        }
        /// <summary>
        /// Club is the last mapped property. A new property needs the same backing field, attribute
        /// pair and notify-assign-notify setter. Without EdmScalarPropertyAttribute it is not
        /// mapped to the complex type, and without DataMember the data-contract serializer skips
        /// it.
        /// </summary>
        private global::System.String _Club;
        [System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.String Club
        {
            get
            {
                return _Club;
            }
            set
            {
                ReportPropertyChanging("Club");
                _Club = StructuralObject.SetValidValue(value, true, "Club");
                ReportPropertyChanged("Club");
            }
        }
        #endregion

    }
}
