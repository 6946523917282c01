/*
 * Defines an Entity Framework entity for the atm_ignore type of MonitorSSTVModel, holding only the
 * integer key ai_ac_id; the static factory returns an instance with that key set, and the setter
 * wraps each real change in change notifications so a tracking ObjectContext records it.
 */
using System;
using System.Data.Objects.DataClasses;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace EntityModelCodeGenerator
{
    [EdmEntityTypeAttribute(NamespaceName="MonitorSSTVModel", Name="atm_ignore")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public class atm_ignore : EntityObject
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new atm_ignore object.
        /// </summary>
        /// <param name="ai_ac_id">Initial value of the ai_ac_id property.</param>
        public static atm_ignore Createatm_ignore(global::System.Int32 ai_ac_id)
        {
            atm_ignore atm_ignore = new atm_ignore();
            atm_ignore.ai_ac_id = ai_ac_id;
            return atm_ignore;
        }

        #endregion

        #region Primitive Properties
    
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 ai_ac_id
        {
            get
            {
                return _ai_ac_id;
            }
            set
            {
                // Assigning the value already held does nothing, so no notifications fire and the
                // entity is not marked modified.
                if (_ai_ac_id != value)
                {
                    // Changing is reported before the field is written and Changed after, so the
                    // tracker sees the old value, then the new.
                    ReportPropertyChanging("ai_ac_id");
                    _ai_ac_id = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("ai_ac_id");
                    
                }
            }
        }
        private global::System.Int32 _ai_ac_id;

        #endregion

    }
}
