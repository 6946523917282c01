/*
 * Maps one lookup_info row, keyed by a Guid, to a tracked EntityObject holding the text in Info,
 * an Owner, an Int32 Src and the DateUsing timestamp, with the same change reports as the other
 * entity classes.
 */
namespace EntityModelCodeGenerator {

	using System;
	using System.Data.Objects.DataClasses;
	using System.Runtime.Serialization;

	/// <summary>
	/// A word once typed on a workplace (titles), offered again by autocompletion until unused for 30 days.
	/// </summary>
	[EdmEntityTypeAttribute(NamespaceName="MonitorSSTVModel", Name="lookup_info")]
	[Serializable()]
	[DataContractAttribute(IsReference=true)]
	public class lookup_info : EntityObject {
		/// <summary>
		/// The Guid key starts as Guid.Empty on a new instance, and nothing in this class generates
		/// one, so each new row must be given a fresh value before it is added.
		/// </summary>
		[EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
		[DataMemberAttribute()]
		public global::System.Guid Guid {
			get { return _Guid; }
			set { if (_Guid != value) { ReportPropertyChanging("Guid"); _Guid = StructuralObject.SetValidValue(value); ReportPropertyChanged("Guid"); } }
		}
		private global::System.Guid _Guid;
		/// <summary>
		/// DateUsing is non-nullable, and no constructor sets it, so a new row holds
		/// DateTime.MinValue until the caller assigns it.
		/// </summary>
		[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
		[DataMemberAttribute()]
		public global::System.DateTime DateUsing {
			get { return _DateUsing; }
			set { ReportPropertyChanging("DateUsing"); _DateUsing = StructuralObject.SetValidValue(value); ReportPropertyChanged("DateUsing"); }
		}
		private global::System.DateTime _DateUsing;
		[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
		[DataMemberAttribute()]
		public global::System.String Owner {
			get { return _Owner; }
			set { ReportPropertyChanging("Owner"); _Owner = StructuralObject.SetValidValue(value, true); ReportPropertyChanged("Owner"); }
		}
		private global::System.String _Owner;
		/// <summary>
		/// Src is a bare Int32 with no enum or range check here. It is 0 on a new instance.
		/// </summary>
		[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
		[DataMemberAttribute()]
		public global::System.Int32 Src {
			get { return _Src; }
			set { ReportPropertyChanging("Src"); _Src = StructuralObject.SetValidValue(value); ReportPropertyChanged("Src"); }
		}
		private global::System.Int32 _Src;
		/// <summary>
		/// Info is nullable text stored exactly as given, so a lookup on it must handle null.
		/// </summary>
		[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
		[DataMemberAttribute()]
		public global::System.String Info {
			get { return _Info; }
			set { ReportPropertyChanging("Info"); _Info = StructuralObject.SetValidValue(value, true); ReportPropertyChanged("Info"); }
		}
		private global::System.String _Info;
	}
}
