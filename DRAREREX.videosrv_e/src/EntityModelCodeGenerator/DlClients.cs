/*
 * Maps one row of the DlClients entity set of MonitorSSTVModel onto an Entity Framework
 * EntityObject, so a context can materialize, track and save it. Each property setter wraps the
 * field write in ReportPropertyChanging and ReportPropertyChanged, which tell the change tracker
 * and any PropertyChanged listener which property moved. String setters also pass the column's
 * nullability to SetValidValue. Every mapped property carries DataMember, so
 * DataContractSerializer reads and writes it through these same setters, and IsReference lets an
 * instance shared by several graphs be written once.
 */
namespace EntityModelCodeGenerator {

	using System;
	using System.Data.Objects.DataClasses;
	using System.Runtime.Serialization;

	/// <summary>
	/// A workplace (found by its MAC) with its video server address and its download defaults.
	/// </summary>
	[EdmEntityTypeAttribute(NamespaceName="MonitorSSTVModel", Name="DlClients")]
	[Serializable()]
	[DataContractAttribute(IsReference=true)]
	public class DlClients : EntityObject {
		/// <summary>
		/// ClientID is the entity key. A new instance holds Guid.Empty, and nothing in this class
		/// assigns a fresh Guid, so the caller must set one before adding the entity.
		/// </summary>
		[EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
		[DataMemberAttribute()]
		public global::System.Guid ClientID {
			get { return _ClientID; }
			// The equality check skips both reports when the current key is assigned again. Entity
			// Framework rejects a reported change to the key of an attached entity that is not in
			// the Added state, so this guard keeps a same-value write harmless.
			set { if (_ClientID != value) { ReportPropertyChanging("ClientID"); _ClientID = StructuralObject.SetValidValue(value); ReportPropertyChanged("ClientID"); } }
		}
		private global::System.Guid _ClientID;
		[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
		[DataMemberAttribute()]
		public global::System.String ClientMAC {
			get { return _ClientMAC; }
			// Unlike the key setter, this one reports even when the new value equals the old.
			// Passing true to SetValidValue accepts null, so a row without ClientMAC is valid, and
			// the text is stored as given with no format check.
			set { ReportPropertyChanging("ClientMAC"); _ClientMAC = StructuralObject.SetValidValue(value, true); ReportPropertyChanged("ClientMAC"); }
		}
		private global::System.String _ClientMAC;
		[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
		[DataMemberAttribute()]
		public global::System.String DestIP {
			get { return _DestIP; }
			// DestIP is stored as any string or null; nothing here parses it as an address.
			set { ReportPropertyChanging("DestIP"); _DestIP = StructuralObject.SetValidValue(value, true); ReportPropertyChanged("DestIP"); }
		}
		private global::System.String _DestIP;
		[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
		[DataMemberAttribute()]
		public Nullable<global::System.Int32> DestPort {
			get { return _DestPort; }
			// DestPort accepts any Int32 or null, so no 0 to 65535 range is enforced here.
			set { ReportPropertyChanging("DestPort"); _DestPort = StructuralObject.SetValidValue(value); ReportPropertyChanged("DestPort"); }
		}
		private Nullable<global::System.Int32> _DestPort;
		[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
		[DataMemberAttribute()]
		public Nullable<global::System.Int32> DefaultSpeedLimit {
			get { return _DefaultSpeedLimit; }
			set { ReportPropertyChanging("DefaultSpeedLimit"); _DefaultSpeedLimit = StructuralObject.SetValidValue(value); ReportPropertyChanged("DefaultSpeedLimit"); }
		}
		private Nullable<global::System.Int32> _DefaultSpeedLimit;
		/// <summary>
		/// DefaultImmediateOpen is non-nullable and starts at 0 on a new instance. It is Int32
		/// while DlTasks.OpenImmediately is Int16, so copying this value into a task needs an
		/// explicit cast.
		/// </summary>
		[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
		[DataMemberAttribute()]
		public global::System.Int32 DefaultImmediateOpen {
			get { return _DefaultImmediateOpen; }
			set { ReportPropertyChanging("DefaultImmediateOpen"); _DefaultImmediateOpen = StructuralObject.SetValidValue(value); ReportPropertyChanged("DefaultImmediateOpen"); }
		}
		private global::System.Int32 _DefaultImmediateOpen;
		[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
		[DataMemberAttribute()]
		public Nullable<global::System.Int32> DefaultAviExportCodec {
			get { return _DefaultAviExportCodec; }
			set { ReportPropertyChanging("DefaultAviExportCodec"); _DefaultAviExportCodec = StructuralObject.SetValidValue(value); ReportPropertyChanged("DefaultAviExportCodec"); }
		}
		private Nullable<global::System.Int32> _DefaultAviExportCodec;
		[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
		[DataMemberAttribute()]
		public Nullable<global::System.Int32> ReceiveTimeout {
			get { return _ReceiveTimeout; }
			set { ReportPropertyChanging("ReceiveTimeout"); _ReceiveTimeout = StructuralObject.SetValidValue(value); ReportPropertyChanged("ReceiveTimeout"); }
		}
		private Nullable<global::System.Int32> _ReceiveTimeout;
		[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
		[DataMemberAttribute()]
		public Nullable<global::System.Int32> ShowLast {
			get { return _ShowLast; }
			set { ReportPropertyChanging("ShowLast"); _ShowLast = StructuralObject.SetValidValue(value); ReportPropertyChanged("ShowLast"); }
		}
		private Nullable<global::System.Int32> _ShowLast;
		/// <summary>
		/// DurationMax is non-nullable and unchecked, so 0 or a negative number is stored as given.
		/// </summary>
		[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
		[DataMemberAttribute()]
		public global::System.Int32 DurationMax {
			get { return _DurationMax; }
			set { ReportPropertyChanging("DurationMax"); _DurationMax = StructuralObject.SetValidValue(value); ReportPropertyChanged("DurationMax"); }
		}
		private global::System.Int32 _DurationMax;
		[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
		[DataMemberAttribute()]
		public global::System.String Description {
			get { return _Description; }
			// Description is nullable text with no length check in this class.
			set { ReportPropertyChanging("Description"); _Description = StructuralObject.SetValidValue(value, true); ReportPropertyChanged("Description"); }
		}
		private global::System.String _Description;
	}
}
