/*
 * Entity Framework entity class for the MonitorSSTVModel type operator_actions_info: object and
 * operator strings, an owner, three timestamps, an integer type code and free-text detail. Every
 * property setter wraps its assignment in ReportPropertyChanging and ReportPropertyChanged, so the
 * object context's change tracking records the edit. Each value also passes through
 * StructuralObject.SetValidValue before it is stored.
 */
namespace EntityModelCodeGenerator {

	using System;
	using System.Data.Objects.DataClasses;
	using System.Runtime.Serialization;

	/// <summary>
	/// A record for the reports: what an operator did on an object and for which period.
	/// </summary>
	[EdmEntityTypeAttribute(NamespaceName="MonitorSSTVModel", Name="operator_actions_info")]
	[Serializable()]
	[DataContractAttribute(IsReference=true)]
	public class operator_actions_info : EntityObject {
		/// <summary>
		/// Guid is the only entity key property, and SetValidValue gets no nullability flag here
		/// because Guid is a non-nullable value type.
		/// </summary>
		[EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
		[DataMemberAttribute()]
		public global::System.Guid Guid {
			get { return _Guid; }
			// Unlike the other setters, this one skips both change notifications when the new
			// value equals the current one, so assigning the same key again never marks the entity
			// as modified.
			set { if (_Guid != value) { ReportPropertyChanging("Guid"); _Guid = StructuralObject.SetValidValue(value); ReportPropertyChanged("Guid"); } }
		}
		private global::System.Guid _Guid;
		[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
		[DataMemberAttribute()]
		public global::System.String ObjID {
			get { return _ObjID; }
			// The second argument true lets SetValidValue accept null, matching IsNullable=true;
			// Operator, Owner and Detail follow the same pattern.
			set { ReportPropertyChanging("ObjID"); _ObjID = StructuralObject.SetValidValue(value, true); ReportPropertyChanged("ObjID"); }
		}
		private global::System.String _ObjID;
		[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
		[DataMemberAttribute()]
		public global::System.String Operator {
			get { return _Operator; }
			set { ReportPropertyChanging("Operator"); _Operator = StructuralObject.SetValidValue(value, true); ReportPropertyChanged("Operator"); }
		}
		private global::System.String _Operator;
		[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
		[DataMemberAttribute()]
		public global::System.String Owner {
			get { return _Owner; }
			set { ReportPropertyChanging("Owner"); _Owner = StructuralObject.SetValidValue(value, true); ReportPropertyChanged("Owner"); }
		}
		private global::System.String _Owner;
		[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
		[DataMemberAttribute()]
		public global::System.DateTime Date {
			get { return _Date; }
			set { ReportPropertyChanging("Date"); _Date = StructuralObject.SetValidValue(value); ReportPropertyChanged("Date"); }
		}
		private global::System.DateTime _Date;
		[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
		[DataMemberAttribute()]
		public global::System.DateTime DateBegin {
			get { return _DateBegin; }
			set { ReportPropertyChanging("DateBegin"); _DateBegin = StructuralObject.SetValidValue(value); ReportPropertyChanged("DateBegin"); }
		}
		private global::System.DateTime _DateBegin;
		[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
		[DataMemberAttribute()]
		public global::System.DateTime DateEnd {
			get { return _DateEnd; }
			set { ReportPropertyChanging("DateEnd"); _DateEnd = StructuralObject.SetValidValue(value); ReportPropertyChanged("DateEnd"); }
		}
		private global::System.DateTime _DateEnd;
		[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
		[DataMemberAttribute()]
		public global::System.Int32 Type {
			get { return _Type; }
			set { ReportPropertyChanging("Type"); _Type = StructuralObject.SetValidValue(value); ReportPropertyChanged("Type"); }
		}
		private global::System.Int32 _Type;
		[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
		[DataMemberAttribute()]
		public global::System.String Detail {
			get { return _Detail; }
			set { ReportPropertyChanging("Detail"); _Detail = StructuralObject.SetValidValue(value, true); ReportPropertyChanged("Detail"); }
		}
		private global::System.String _Detail;
	}
}
