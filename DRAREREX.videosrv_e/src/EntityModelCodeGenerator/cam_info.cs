/*
 * Maps one cam_info row to a tracked EntityObject whose key combines Terminal_id and CamNumber. A
 * camera number may therefore repeat across terminals, but only once per terminal within a
 * context.
 */
namespace EntityModelCodeGenerator {

	using System;
	using System.Data.Objects.DataClasses;
	using System.Runtime.Serialization;

	/// <summary>
	/// A named camera of a terminal, one row per camera number.
	/// </summary>
	[EdmEntityTypeAttribute(NamespaceName="MonitorSSTVModel", Name="cam_info")]
	[Serializable()]
	[DataContractAttribute(IsReference=true)]
	public class cam_info : EntityObject {
		/// <summary>
		/// Both key setters skip the change reports when the value is unchanged. Terminal_id also
		/// rejects null through SetValidValue with false, so half of the key can never be null.
		/// </summary>
		[EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
		[DataMemberAttribute()]
		public global::System.String Terminal_id {
			get { return _Terminal_id; }
			set { if (_Terminal_id != value) { ReportPropertyChanging("Terminal_id"); _Terminal_id = StructuralObject.SetValidValue(value, false); ReportPropertyChanged("Terminal_id"); } }
		}
		private global::System.String _Terminal_id;
		[EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
		[DataMemberAttribute()]
		public global::System.Int32 CamNumber {
			get { return _CamNumber; }
			set { if (_CamNumber != value) { ReportPropertyChanging("CamNumber"); _CamNumber = StructuralObject.SetValidValue(value); ReportPropertyChanged("CamNumber"); } }
		}
		private global::System.Int32 _CamNumber;
		/// <summary>
		/// CamID is a plain non-key int, so two rows may carry the same CamID. CamIDstr is a
		/// separate nullable string that nothing here derives from CamID; for example, CamID = 7
		/// with CamIDstr null is stored as is.
		/// </summary>
		[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
		[DataMemberAttribute()]
		public global::System.Int32 CamID {
			get { return _CamID; }
			set { ReportPropertyChanging("CamID"); _CamID = StructuralObject.SetValidValue(value); ReportPropertyChanged("CamID"); }
		}
		private global::System.Int32 _CamID;
		[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
		[DataMemberAttribute()]
		public global::System.String CamIDstr {
			get { return _CamIDstr; }
			set { ReportPropertyChanging("CamIDstr"); _CamIDstr = StructuralObject.SetValidValue(value, true); ReportPropertyChanged("CamIDstr"); }
		}
		private global::System.String _CamIDstr;
		/// <summary>
		/// CamName is nullable, so display code must handle a camera with no name.
		/// </summary>
		[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
		[DataMemberAttribute()]
		public global::System.String CamName {
			get { return _CamName; }
			set { ReportPropertyChanging("CamName"); _CamName = StructuralObject.SetValidValue(value, true); ReportPropertyChanged("CamName"); }
		}
		private global::System.String _CamName;
	}
}
