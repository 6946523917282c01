/*
 * Holds one DlTasks row as a tracked EntityObject. It refers to its DlClients row only through the
 * ClientID value, because neither class has a navigation property to the other. Mapped properties
 * follow the same pattern as the other entity classes: change reports around each write, and
 * SetValidValue enforcing nullability on strings. Progress is the only computed member; it reads
 * the two byte counters on every call and keeps no state of its own.
 */
namespace EntityModelCodeGenerator {

	using System;
	using System.Data.Objects.DataClasses;
	using System.Runtime.Serialization;

	/// <summary>
	/// A download task of a workplace: what to fetch from which terminal and camera, and how far it got.
	/// </summary>
	[EdmEntityTypeAttribute(NamespaceName="MonitorSSTVModel", Name="DlTasks")]
	[Serializable()]
	[DataContractAttribute(IsReference=true)]
	public class DlTasks : EntityObject {
		/// <summary>
		/// TaskID is the key. It is guarded like the other keys, so assigning the current value
		/// raises no change reports. A new task starts at Guid.Empty until the caller sets a value.
		/// </summary>
		[EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
		[DataMemberAttribute()]
		public global::System.Guid TaskID {
			get { return _TaskID; }
			set { if (_TaskID != value) { ReportPropertyChanging("TaskID"); _TaskID = StructuralObject.SetValidValue(value); ReportPropertyChanged("TaskID"); } }
		}
		private global::System.Guid _TaskID;
		/// <summary>
		/// ClientID is a non-nullable Guid with no navigation property, so reaching the related
		/// client means querying by this value. Nothing here checks that such a row exists.
		/// </summary>
		[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
		[DataMemberAttribute()]
		public global::System.Guid ClientID {
			get { return _ClientID; }
			set { ReportPropertyChanging("ClientID"); _ClientID = StructuralObject.SetValidValue(value); ReportPropertyChanged("ClientID"); }
		}
		private global::System.Guid _ClientID;
		/// <summary>
		/// AtmID is non-nullable: SetValidValue with false throws a ConstraintException when null
		/// is assigned, so a task cannot hold a null AtmID.
		/// </summary>
		[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
		[DataMemberAttribute()]
		public global::System.String AtmID {
			get { return _AtmID; }
			set { ReportPropertyChanging("AtmID"); _AtmID = StructuralObject.SetValidValue(value, false); ReportPropertyChanged("AtmID"); }
		}
		private global::System.String _AtmID;
		[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
		[DataMemberAttribute()]
		public global::System.String AtmName {
			get { return _AtmName; }
			set { ReportPropertyChanging("AtmName"); _AtmName = StructuralObject.SetValidValue(value, true); ReportPropertyChanged("AtmName"); }
		}
		private global::System.String _AtmName;
		/// <summary>
		/// Type and Status are bare Int32 codes. This class defines no enum and no check for them,
		/// so any number is stored, and a new task starts at 0 for both.
		/// </summary>
		[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
		[DataMemberAttribute()]
		public global::System.Int32 Type {
			get { return _Type; }
			set { ReportPropertyChanging("Type"); _Type = StructuralObject.SetValidValue(value); ReportPropertyChanged("Type"); }
		}
		private global::System.Int32 _Type;
		[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
		[DataMemberAttribute()]
		public global::System.Int32 Status {
			get { return _Status; }
			set { ReportPropertyChanging("Status"); _Status = StructuralObject.SetValidValue(value); ReportPropertyChanged("Status"); }
		}
		private global::System.Int32 _Status;
		[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
		[DataMemberAttribute()]
		public global::System.String Description {
			get { return _Description; }
			set { ReportPropertyChanging("Description"); _Description = StructuralObject.SetValidValue(value, true); ReportPropertyChanged("Description"); }
		}
		private global::System.String _Description;
		/// <summary>
		/// CreatedAt and ShouldStartAt are non-nullable, and no constructor fills them. A new task
		/// therefore holds DateTime.MinValue in both until the caller assigns them.
		/// </summary>
		[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
		[DataMemberAttribute()]
		public global::System.DateTime CreatedAt {
			get { return _CreatedAt; }
			set { ReportPropertyChanging("CreatedAt"); _CreatedAt = StructuralObject.SetValidValue(value); ReportPropertyChanged("CreatedAt"); }
		}
		private global::System.DateTime _CreatedAt;
		[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
		[DataMemberAttribute()]
		public global::System.DateTime ShouldStartAt {
			get { return _ShouldStartAt; }
			set { ReportPropertyChanging("ShouldStartAt"); _ShouldStartAt = StructuralObject.SetValidValue(value); ReportPropertyChanged("ShouldStartAt"); }
		}
		private global::System.DateTime _ShouldStartAt;
		/// <summary>
		/// CameraNum and CameraID are separate ints. Nothing in this class keeps them consistent
		/// with each other.
		/// </summary>
		[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
		[DataMemberAttribute()]
		public global::System.Int32 CameraNum {
			get { return _CameraNum; }
			set { ReportPropertyChanging("CameraNum"); _CameraNum = StructuralObject.SetValidValue(value); ReportPropertyChanged("CameraNum"); }
		}
		private global::System.Int32 _CameraNum;
		[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
		[DataMemberAttribute()]
		public global::System.Int32 CameraID {
			get { return _CameraID; }
			set { ReportPropertyChanging("CameraID"); _CameraID = StructuralObject.SetValidValue(value); ReportPropertyChanged("CameraID"); }
		}
		private global::System.Int32 _CameraID;
		[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
		[DataMemberAttribute()]
		public global::System.String CameraName {
			get { return _CameraName; }
			set { ReportPropertyChanging("CameraName"); _CameraName = StructuralObject.SetValidValue(value, true); ReportPropertyChanged("CameraName"); }
		}
		private global::System.String _CameraName;
		/// <summary>
		/// CameraTime has the same rule as the other non-nullable dates: it holds DateTime.MinValue
		/// until it is set.
		/// </summary>
		[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
		[DataMemberAttribute()]
		public global::System.DateTime CameraTime {
			get { return _CameraTime; }
			set { ReportPropertyChanging("CameraTime"); _CameraTime = StructuralObject.SetValidValue(value); ReportPropertyChanged("CameraTime"); }
		}
		private global::System.DateTime _CameraTime;
		/// <summary>
		/// Path accepts null, so code that opens the file must handle a task with no Path yet.
		/// </summary>
		[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
		[DataMemberAttribute()]
		public global::System.String Path {
			get { return _Path; }
			set { ReportPropertyChanging("Path"); _Path = StructuralObject.SetValidValue(value, true); ReportPropertyChanged("Path"); }
		}
		private global::System.String _Path;
		/// <summary>
		/// OpenImmediately is Int16, so only values from -32768 to 32767 fit.
		/// </summary>
		[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
		[DataMemberAttribute()]
		public global::System.Int16 OpenImmediately {
			get { return _OpenImmediately; }
			set { ReportPropertyChanging("OpenImmediately"); _OpenImmediately = StructuralObject.SetValidValue(value); ReportPropertyChanged("OpenImmediately"); }
		}
		private global::System.Int16 _OpenImmediately;
		/// <summary>
		/// The byte counters are Int32, so one task can record at most int.MaxValue (2,147,483,647)
		/// bytes. Progress widens them to long before multiplying.
		/// </summary>
		[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
		[DataMemberAttribute()]
		public global::System.Int32 BytesTotal {
			get { return _BytesTotal; }
			set { ReportPropertyChanging("BytesTotal"); _BytesTotal = StructuralObject.SetValidValue(value); ReportPropertyChanged("BytesTotal"); }
		}
		private global::System.Int32 _BytesTotal;
		[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
		[DataMemberAttribute()]
		public global::System.Int32 BytesReceived {
			get { return _BytesReceived; }
			set { ReportPropertyChanging("BytesReceived"); _BytesReceived = StructuralObject.SetValidValue(value); ReportPropertyChanged("BytesReceived"); }
		}
		private global::System.Int32 _BytesReceived;
		/// <summary>
		/// DownloadSpeed is a non-nullable double that starts at 0. Nothing in this class computes
		/// it from the byte counters.
		/// </summary>
		[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
		[DataMemberAttribute()]
		public global::System.Double DownloadSpeed {
			get { return _DownloadSpeed; }
			set { ReportPropertyChanging("DownloadSpeed"); _DownloadSpeed = StructuralObject.SetValidValue(value); ReportPropertyChanged("DownloadSpeed"); }
		}
		private global::System.Double _DownloadSpeed;
		[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
		[DataMemberAttribute()]
		public global::System.Int32 Timeout {
			get { return _Timeout; }
			set { ReportPropertyChanging("Timeout"); _Timeout = StructuralObject.SetValidValue(value); ReportPropertyChanged("Timeout"); }
		}
		private global::System.Int32 _Timeout;
		/// <summary>
		/// FramesCount and FramesDistance are nullable ints. A new task leaves both null.
		/// </summary>
		[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
		[DataMemberAttribute()]
		public Nullable<global::System.Int32> FramesCount {
			get { return _FramesCount; }
			set { ReportPropertyChanging("FramesCount"); _FramesCount = StructuralObject.SetValidValue(value); ReportPropertyChanged("FramesCount"); }
		}
		private Nullable<global::System.Int32> _FramesCount;
		[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
		[DataMemberAttribute()]
		public Nullable<global::System.Int32> FramesDistance {
			get { return _FramesDistance; }
			set { ReportPropertyChanging("FramesDistance"); _FramesDistance = StructuralObject.SetValidValue(value); ReportPropertyChanged("FramesDistance"); }
		}
		private Nullable<global::System.Int32> _FramesDistance;
		/// <summary>
		/// Длительность видеофрагмента, с (задача на видео)
		/// </summary>
		[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
		[DataMemberAttribute()]
		public Nullable<global::System.Int32> Duration {
			get { return _Duration; }
			set { ReportPropertyChanging("Duration"); _Duration = StructuralObject.SetValidValue(value); ReportPropertyChanged("Duration"); }
		}
		private Nullable<global::System.Int32> _Duration;
		/// <summary>
		/// The percentage of BytesTotal received, which the workers report; 0 while the total is unknown.
		/// Not a column: the model does not map it.
		/// </summary>
		public int Progress {
			// 100L makes the product a long. For example, 30,000,000 received of 120,000,000 gives
			// 3,000,000,000 / 120,000,000 = 25, where an Int32 product would overflow past
			// 2,147,483,647. Division truncates, so 999 of 1000 gives 99, and the result is not
			// clamped to 0 to 100. Setting BytesReceived raises PropertyChanged for BytesReceived
			// only, so a binding to Progress does not refresh by itself. Progress also lacks
			// DataMember, so it is left out of the data contract.
			get { return BytesTotal > 0 ? (int)(100L * BytesReceived / BytesTotal) : 0; }
		}
	}
}
