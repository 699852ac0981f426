/*
 * Represents one row of the BT_TitlerModel complex type SKGetShedule_Result, holding an ID, a
 * RaceOrder and a Title. The factory seeds the non-nullable ID, while RaceOrder and Title start
 * null and are set separately. Each write is reported before and after through the change
 * notifications.
 */
namespace TablesManagerNS
{
    using System;
    using System.Data.Objects.DataClasses;
    
    [Serializable]
    [System.Data.Objects.DataClasses.EdmComplexTypeAttribute(NamespaceName="BT_TitlerModel", Name="SKGetShedule_Result")]
    [System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    public class SKGetShedule_Result : System.Data.Objects.DataClasses.ComplexObject
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new SKGetShedule_Result object.
        /// </summary>
        /// <param name="iD">Initial value of the ID property.</param>
        public static SKGetShedule_Result CreateSKGetShedule_Result(global::System.Int32 iD)
        {
            // For example, CreateSKGetShedule_Result(3) yields an object with ID 3, RaceOrder null
            // and Title null.
            SKGetShedule_Result skGetShedule_Result = new SKGetShedule_Result();
            skGetShedule_Result.ID = iD;
            return skGetShedule_Result;
        }

        #endregion

        #region Primitive Properties
    
        /// <summary>
        /// ID is a non-nullable int that SetValidValue returns unchanged, so any int, including 0
        /// or a negative, is accepted.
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
                _ID = StructuralObject.SetValidValue(value, "ID");
                ReportPropertyChanged("ID");
            }
        }
        /// <summary>
        /// RaceOrder is a short?, which limits it to -32768 through 32767. Null means no order is
        /// set, which is distinct from 0.
        /// </summary>
        private Nullable<short> _RaceOrder;
        [System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Nullable<short> RaceOrder
        {
            get
            {
                return _RaceOrder;
            }
            set
            {
                ReportPropertyChanging("RaceOrder");
                _RaceOrder = StructuralObject.SetValidValue(value, "RaceOrder");
                ReportPropertyChanged("RaceOrder");
            }
        }
        /// <summary>
        /// Title accepts null because SetValidValue below is given true.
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
