/*
 * Represents one row of the BT_TitlerModel complex type SKGetTitrByShedule_Result: an Nn number, a
 * Lap, an EventID and a Title. Every property is nullable, so an instance built with the
 * parameterless constructor is complete as it stands. Values arrive through setters that report
 * each change before and after the write.
 */
namespace TablesManagerNS
{
    using System;
    using System.Data.Objects.DataClasses;
    
    [Serializable]
    [System.Data.Objects.DataClasses.EdmComplexTypeAttribute(NamespaceName="BT_TitlerModel", Name="SKGetTitrByShedule_Result")]
    [System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    public class SKGetTitrByShedule_Result : System.Data.Objects.DataClasses.ComplexObject
    {
        #region Primitive Properties
        /// <summary>
        /// Nn is an int?, and the setter stores any int or null unchanged.
        /// </summary>
        private global::System.Nullable<int> _Nn;
        [System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Nullable<int> Nn
        {
            get
            {
                return _Nn;
            }
            set
            {
                ReportPropertyChanging("Nn");
                _Nn = StructuralObject.SetValidValue(value, "Nn");
                ReportPropertyChanged("Nn");
            }
        }
        /// <summary>
        /// Lap is a byte?, so it holds 0 through 255 or null. A lap count of 256 cannot be stored,
        /// and an unchecked cast from int would wrap it to 0.
        /// </summary>
        private global::System.Nullable<byte> _Lap;
        [System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Nullable<byte> Lap
        {
            get
            {
                return _Lap;
            }
            set
            {
                ReportPropertyChanging("Lap");
                _Lap = StructuralObject.SetValidValue(value, "Lap");
                ReportPropertyChanged("Lap");
            }
        }
        /// <summary>
        /// EventID is kept as a nullable string, not a number; the true flag passed to
        /// SetValidValue below lets null through.
        /// </summary>
        private global::System.String _EventID;
        [System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.String EventID
        {
            get
            {
                return _EventID;
            }
            set
            {
                ReportPropertyChanging("EventID");
                _EventID = StructuralObject.SetValidValue(value, true, "EventID");
                ReportPropertyChanged("EventID");
            }
        }
        /// <summary>
        /// Title here is independent of the Title in SKGetShedule_Result, with the same
        /// nullable-string rule.
        /// </summary>
        private global::System.String _Title;
        [System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.String Title
        {
            get
            {
                return _Title;
            }
            set
            {
                ReportPropertyChanging("Title");
                _Title = StructuralObject.SetValidValue(value, true, "Title");
                ReportPropertyChanged("Title");
            }
        }
        #endregion

    }
}
