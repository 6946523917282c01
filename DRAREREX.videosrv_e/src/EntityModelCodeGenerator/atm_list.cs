/*
 * Maps one atm_list row to a tracked EntityObject keyed by the integer ac_id. Besides the identity
 * columns, it holds CamCnt and thirty-two nullable camera id columns, camid11 to camid20 and then
 * camid41 to camid62. Each is a separate property rather than a collection, so code that needs all
 * of them must name each one or reflect over them. Name and Terminal_id are the only strings, and
 * both reject null. cam_info also has a Terminal_id property, part of its key, but neither class
 * has a navigation property to the other, so any match between them is made on the string value.
 */
namespace EntityModelCodeGenerator {

	using System;
	using System.Data.Objects.DataClasses;
	using System.Runtime.Serialization;

	/// <summary>
	/// A terminal of the monitoring: its id, owner, software version and the ids of its cameras. The first four properties stay in this order: ObjectSelectForm's grid reads Name as column 2 and Terminal_id as column 3.
	/// </summary>
	[EdmEntityTypeAttribute(NamespaceName="MonitorSSTVModel", Name="atm_list")]
	[Serializable()]
	[DataContractAttribute(IsReference=true)]
	public class atm_list : EntityObject {
		/// <summary>
		/// ac_id is the integer key, guarded against same-value writes like the other keys. A new
		/// instance starts at 0, and nothing in this class generates a value, so the caller or the
		/// store must supply it.
		/// </summary>
		[EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
		[DataMemberAttribute()]
		public global::System.Int32 ac_id {
			get { return _ac_id; }
			// Entity Framework rejects a reported change to the key of an attached entity that is
			// not in the Added state. The equality check means a same-value assignment, such as
			// during materialization or deserialization, never reaches that point.
			set { if (_ac_id != value) { ReportPropertyChanging("ac_id"); _ac_id = StructuralObject.SetValidValue(value); ReportPropertyChanged("ac_id"); } }
		}
		/// <summary>
		/// This field backs ac_id. Writing any backing field like this one directly bypasses
		/// ReportPropertyChanging and ReportPropertyChanged, so the change tracker never hears of
		/// the new value and SaveChanges does not send it.
		/// </summary>
		private global::System.Int32 _ac_id;
		/// <summary>
		/// ao_id is a nullable int with no navigation property. Readers must check HasValue before
		/// using it, since a new instance and any row without a value hold null.
		/// </summary>
		[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
		[DataMemberAttribute()]
		public Nullable<global::System.Int32> ao_id {
			get { return _ao_id; }
			set { ReportPropertyChanging("ao_id"); _ao_id = StructuralObject.SetValidValue(value); ReportPropertyChanged("ao_id"); }
		}
		private Nullable<global::System.Int32> _ao_id;
		/// <summary>
		/// Name is non-nullable: SetValidValue with false throws a ConstraintException when null is
		/// assigned. Nothing here checks for an empty string or trims the text.
		/// </summary>
		[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
		[DataMemberAttribute()]
		public global::System.String Name {
			get { return _Name; }
			set { ReportPropertyChanging("Name"); _Name = StructuralObject.SetValidValue(value, false); ReportPropertyChanged("Name"); }
		}
		private global::System.String _Name;
		/// <summary>
		/// Terminal_id has the same null rule as Name. The value is stored exactly as given,
		/// without trimming or case changes.
		/// </summary>
		[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
		[DataMemberAttribute()]
		public global::System.String Terminal_id {
			get { return _Terminal_id; }
			set { ReportPropertyChanging("Terminal_id"); _Terminal_id = StructuralObject.SetValidValue(value, false); ReportPropertyChanged("Terminal_id"); }
		}
		private global::System.String _Terminal_id;
		/// <summary>
		/// VerSoft is a nullable int. Null and any number are stored as given; this class does not
		/// interpret them.
		/// </summary>
		[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
		[DataMemberAttribute()]
		public Nullable<global::System.Int32> VerSoft {
			get { return _VerSoft; }
			set { ReportPropertyChanging("VerSoft"); _VerSoft = StructuralObject.SetValidValue(value); ReportPropertyChanged("VerSoft"); }
		}
		private Nullable<global::System.Int32> _VerSoft;
		/// <summary>
		/// CamCnt is a non-nullable count that nothing in this class derives from the camidNN
		/// properties or checks against them. For example, CamCnt = 2 alongside five non-null
		/// camera ids is stored as is.
		/// </summary>
		[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
		[DataMemberAttribute()]
		public global::System.Int32 CamCnt {
			get { return _CamCnt; }
			set { ReportPropertyChanging("CamCnt"); _CamCnt = StructuralObject.SetValidValue(value); ReportPropertyChanged("CamCnt"); }
		}
		private global::System.Int32 _CamCnt;
		/// <summary>
		/// camid11 starts the first run of ten camera id columns, camid11 to camid20. Each is a
		/// nullable int, and each setter reports its own property name, so tracking marks only that
		/// one property as modified.
		/// </summary>
		[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
		[DataMemberAttribute()]
		public Nullable<global::System.Int32> camid11 {
			get { return _camid11; }
			// For Nullable<Int32>, SetValidValue takes no nullability flag. Unlike the string
			// overload, it accepts null here, and the IsNullable attribute alone describes the
			// column.
			set { ReportPropertyChanging("camid11"); _camid11 = StructuralObject.SetValidValue(value); ReportPropertyChanged("camid11"); }
		}
		private Nullable<global::System.Int32> _camid11;
		[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
		[DataMemberAttribute()]
		public Nullable<global::System.Int32> camid12 {
			get { return _camid12; }
			set { ReportPropertyChanging("camid12"); _camid12 = StructuralObject.SetValidValue(value); ReportPropertyChanged("camid12"); }
		}
		private Nullable<global::System.Int32> _camid12;
		[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
		[DataMemberAttribute()]
		public Nullable<global::System.Int32> camid13 {
			get { return _camid13; }
			set { ReportPropertyChanging("camid13"); _camid13 = StructuralObject.SetValidValue(value); ReportPropertyChanged("camid13"); }
		}
		private Nullable<global::System.Int32> _camid13;
		[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
		[DataMemberAttribute()]
		public Nullable<global::System.Int32> camid14 {
			get { return _camid14; }
			set { ReportPropertyChanging("camid14"); _camid14 = StructuralObject.SetValidValue(value); ReportPropertyChanged("camid14"); }
		}
		private Nullable<global::System.Int32> _camid14;
		[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
		[DataMemberAttribute()]
		public Nullable<global::System.Int32> camid15 {
			get { return _camid15; }
			set { ReportPropertyChanging("camid15"); _camid15 = StructuralObject.SetValidValue(value); ReportPropertyChanged("camid15"); }
		}
		private Nullable<global::System.Int32> _camid15;
		[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
		[DataMemberAttribute()]
		public Nullable<global::System.Int32> camid16 {
			get { return _camid16; }
			set { ReportPropertyChanging("camid16"); _camid16 = StructuralObject.SetValidValue(value); ReportPropertyChanged("camid16"); }
		}
		private Nullable<global::System.Int32> _camid16;
		[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
		[DataMemberAttribute()]
		public Nullable<global::System.Int32> camid17 {
			get { return _camid17; }
			set { ReportPropertyChanging("camid17"); _camid17 = StructuralObject.SetValidValue(value); ReportPropertyChanged("camid17"); }
		}
		private Nullable<global::System.Int32> _camid17;
		[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
		[DataMemberAttribute()]
		public Nullable<global::System.Int32> camid18 {
			get { return _camid18; }
			set { ReportPropertyChanging("camid18"); _camid18 = StructuralObject.SetValidValue(value); ReportPropertyChanged("camid18"); }
		}
		private Nullable<global::System.Int32> _camid18;
		[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
		[DataMemberAttribute()]
		public Nullable<global::System.Int32> camid19 {
			get { return _camid19; }
			set { ReportPropertyChanging("camid19"); _camid19 = StructuralObject.SetValidValue(value); ReportPropertyChanged("camid19"); }
		}
		private Nullable<global::System.Int32> _camid19;
		/// <summary>
		/// camid20 closes the first run. The next property is camid41, because the names skip 21 to
		/// 40, so a loop that builds names from consecutive numbers must jump at this point.
		/// </summary>
		[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
		[DataMemberAttribute()]
		public Nullable<global::System.Int32> camid20 {
			get { return _camid20; }
			set { ReportPropertyChanging("camid20"); _camid20 = StructuralObject.SetValidValue(value); ReportPropertyChanged("camid20"); }
		}
		private Nullable<global::System.Int32> _camid20;
		/// <summary>
		/// camid41 starts the second run of twenty-two columns, camid41 to camid62, with the same
		/// nullable Int32 pattern as the first run.
		/// </summary>
		[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
		[DataMemberAttribute()]
		public Nullable<global::System.Int32> camid41 {
			get { return _camid41; }
			set { ReportPropertyChanging("camid41"); _camid41 = StructuralObject.SetValidValue(value); ReportPropertyChanged("camid41"); }
		}
		private Nullable<global::System.Int32> _camid41;
		[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
		[DataMemberAttribute()]
		public Nullable<global::System.Int32> camid42 {
			get { return _camid42; }
			set { ReportPropertyChanging("camid42"); _camid42 = StructuralObject.SetValidValue(value); ReportPropertyChanged("camid42"); }
		}
		private Nullable<global::System.Int32> _camid42;
		[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
		[DataMemberAttribute()]
		public Nullable<global::System.Int32> camid43 {
			get { return _camid43; }
			set { ReportPropertyChanging("camid43"); _camid43 = StructuralObject.SetValidValue(value); ReportPropertyChanged("camid43"); }
		}
		private Nullable<global::System.Int32> _camid43;
		[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
		[DataMemberAttribute()]
		public Nullable<global::System.Int32> camid44 {
			get { return _camid44; }
			set { ReportPropertyChanging("camid44"); _camid44 = StructuralObject.SetValidValue(value); ReportPropertyChanged("camid44"); }
		}
		private Nullable<global::System.Int32> _camid44;
		/// <summary>
		/// The name strings passed to ReportPropertyChanging and ReportPropertyChanged must match
		/// the property exactly. A block copied from a neighbour without renaming both strings
		/// would report the wrong column to the tracker.
		/// </summary>
		[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
		[DataMemberAttribute()]
		public Nullable<global::System.Int32> camid45 {
			get { return _camid45; }
			set { ReportPropertyChanging("camid45"); _camid45 = StructuralObject.SetValidValue(value); ReportPropertyChanged("camid45"); }
		}
		private Nullable<global::System.Int32> _camid45;
		[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
		[DataMemberAttribute()]
		public Nullable<global::System.Int32> camid46 {
			get { return _camid46; }
			set { ReportPropertyChanging("camid46"); _camid46 = StructuralObject.SetValidValue(value); ReportPropertyChanged("camid46"); }
		}
		private Nullable<global::System.Int32> _camid46;
		[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
		[DataMemberAttribute()]
		public Nullable<global::System.Int32> camid47 {
			get { return _camid47; }
			set { ReportPropertyChanging("camid47"); _camid47 = StructuralObject.SetValidValue(value); ReportPropertyChanged("camid47"); }
		}
		private Nullable<global::System.Int32> _camid47;
		[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
		[DataMemberAttribute()]
		public Nullable<global::System.Int32> camid48 {
			get { return _camid48; }
			set { ReportPropertyChanging("camid48"); _camid48 = StructuralObject.SetValidValue(value); ReportPropertyChanged("camid48"); }
		}
		private Nullable<global::System.Int32> _camid48;
		/// <summary>
		/// Each camera id has both EdmScalarProperty and DataMember, so DataContractSerializer
		/// writes all thirty-two, including null ones, because members are emitted by default even
		/// when they hold their default value.
		/// </summary>
		[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
		[DataMemberAttribute()]
		public Nullable<global::System.Int32> camid49 {
			get { return _camid49; }
			set { ReportPropertyChanging("camid49"); _camid49 = StructuralObject.SetValidValue(value); ReportPropertyChanged("camid49"); }
		}
		private Nullable<global::System.Int32> _camid49;
		[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
		[DataMemberAttribute()]
		public Nullable<global::System.Int32> camid50 {
			get { return _camid50; }
			set { ReportPropertyChanging("camid50"); _camid50 = StructuralObject.SetValidValue(value); ReportPropertyChanged("camid50"); }
		}
		private Nullable<global::System.Int32> _camid50;
		[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
		[DataMemberAttribute()]
		public Nullable<global::System.Int32> camid51 {
			get { return _camid51; }
			set { ReportPropertyChanging("camid51"); _camid51 = StructuralObject.SetValidValue(value); ReportPropertyChanged("camid51"); }
		}
		private Nullable<global::System.Int32> _camid51;
		[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
		[DataMemberAttribute()]
		public Nullable<global::System.Int32> camid52 {
			get { return _camid52; }
			set { ReportPropertyChanging("camid52"); _camid52 = StructuralObject.SetValidValue(value); ReportPropertyChanged("camid52"); }
		}
		private Nullable<global::System.Int32> _camid52;
		[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
		[DataMemberAttribute()]
		public Nullable<global::System.Int32> camid53 {
			get { return _camid53; }
			set { ReportPropertyChanging("camid53"); _camid53 = StructuralObject.SetValidValue(value); ReportPropertyChanged("camid53"); }
		}
		private Nullable<global::System.Int32> _camid53;
		[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
		[DataMemberAttribute()]
		public Nullable<global::System.Int32> camid54 {
			get { return _camid54; }
			set { ReportPropertyChanging("camid54"); _camid54 = StructuralObject.SetValidValue(value); ReportPropertyChanged("camid54"); }
		}
		private Nullable<global::System.Int32> _camid54;
		[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
		[DataMemberAttribute()]
		public Nullable<global::System.Int32> camid55 {
			get { return _camid55; }
			set { ReportPropertyChanging("camid55"); _camid55 = StructuralObject.SetValidValue(value); ReportPropertyChanged("camid55"); }
		}
		private Nullable<global::System.Int32> _camid55;
		[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
		[DataMemberAttribute()]
		public Nullable<global::System.Int32> camid56 {
			get { return _camid56; }
			set { ReportPropertyChanging("camid56"); _camid56 = StructuralObject.SetValidValue(value); ReportPropertyChanged("camid56"); }
		}
		private Nullable<global::System.Int32> _camid56;
		/// <summary>
		/// The camera ids are independent: nothing here requires the runs to be filled in order, so
		/// camid57 may hold a value while camid41 is null.
		/// </summary>
		[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
		[DataMemberAttribute()]
		public Nullable<global::System.Int32> camid57 {
			get { return _camid57; }
			set { ReportPropertyChanging("camid57"); _camid57 = StructuralObject.SetValidValue(value); ReportPropertyChanged("camid57"); }
		}
		private Nullable<global::System.Int32> _camid57;
		[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
		[DataMemberAttribute()]
		public Nullable<global::System.Int32> camid58 {
			get { return _camid58; }
			set { ReportPropertyChanging("camid58"); _camid58 = StructuralObject.SetValidValue(value); ReportPropertyChanged("camid58"); }
		}
		private Nullable<global::System.Int32> _camid58;
		[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
		[DataMemberAttribute()]
		public Nullable<global::System.Int32> camid59 {
			get { return _camid59; }
			set { ReportPropertyChanging("camid59"); _camid59 = StructuralObject.SetValidValue(value); ReportPropertyChanged("camid59"); }
		}
		private Nullable<global::System.Int32> _camid59;
		[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
		[DataMemberAttribute()]
		public Nullable<global::System.Int32> camid60 {
			get { return _camid60; }
			set { ReportPropertyChanging("camid60"); _camid60 = StructuralObject.SetValidValue(value); ReportPropertyChanged("camid60"); }
		}
		private Nullable<global::System.Int32> _camid60;
		[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
		[DataMemberAttribute()]
		public Nullable<global::System.Int32> camid61 {
			get { return _camid61; }
			set { ReportPropertyChanging("camid61"); _camid61 = StructuralObject.SetValidValue(value); ReportPropertyChanged("camid61"); }
		}
		private Nullable<global::System.Int32> _camid61;
		/// <summary>
		/// camid62 is the last camera id column. Entity Framework matches these properties to the
		/// conceptual model by name through EdmScalarProperty, so a further column such as camid63
		/// would also need a matching property in MonitorSSTVModel.
		/// </summary>
		[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
		[DataMemberAttribute()]
		public Nullable<global::System.Int32> camid62 {
			get { return _camid62; }
			set { ReportPropertyChanging("camid62"); _camid62 = StructuralObject.SetValidValue(value); ReportPropertyChanged("camid62"); }
		}
		private Nullable<global::System.Int32> _camid62;
	}
}
