/*
 * Maps a search record, keyed by SearchID, to an Entity Framework entity object with a foreign-key
 * link to its owning DlClients row. Each scalar setter wraps the field write in
 * ReportPropertyChanging and ReportPropertyChanged, so the object context's change tracker sees
 * the edit. The navigation property and its reference property both resolve the same relationship
 * through the RelationshipManager, so writing either one is visible through the other.
 */
namespace EntityModelCodeGenerator {
	
	using System;
	using System.Data.Objects;
	using System.Data.Objects.DataClasses;
	using System.Data.EntityClient;
	using System.ComponentModel;
	using System.Xml.Serialization;
	using System.Runtime.Serialization;

	[EdmEntityTypeAttribute(NamespaceName="MonitorSSTVModel", Name="DlSearches")]
	[Serializable()]
	[DataContractAttribute(IsReference=true)]
	public class DlSearches : EntityObject {
		/// <summary>
		/// Fills only the two non-nullable Guid columns; the other properties stay null until set.
		/// </summary>
		public static DlSearches CreateDlSearches(System.Guid searchID, System.Guid clientID) {
			DlSearches dlSearches = new DlSearches();
			dlSearches.SearchID = searchID;
			dlSearches.ClientID = clientID;
			return dlSearches;
		}
		[EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
		[DataMemberAttribute()]
		public global::System.Guid SearchID {
			get {
				return _SearchID;
			}
			set {
				// Only the key setter skips equal values, so re-assigning the same SearchID raises
				// no change notifications; the other setters report a change even when the value
				// is unchanged.
				if (_SearchID != value) {
					ReportPropertyChanging("SearchID");
					_SearchID = StructuralObject.SetValidValue(value);
					ReportPropertyChanged("SearchID");
				}
			}
		}
		private global::System.Guid _SearchID;
		[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
		[DataMemberAttribute()]
		public global::System.Guid ClientID {
			get {
				return _ClientID;
			}
			set {
				ReportPropertyChanging("ClientID");
				_ClientID = StructuralObject.SetValidValue(value);
				ReportPropertyChanged("ClientID");
			}
		}
		private global::System.Guid _ClientID;
		[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
		[DataMemberAttribute()]
		public global::System.String AtmID {
			get {
				return _AtmID;
			}
			set {
				ReportPropertyChanging("AtmID");
				// The true argument marks the column nullable, so null is accepted; passing false
				// would make SetValidValue throw on null.
				_AtmID = StructuralObject.SetValidValue(value, true);
				ReportPropertyChanged("AtmID");
			}
		}
		private global::System.String _AtmID;
		[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
		[DataMemberAttribute()]
		public global::System.String Camera {
			get {
				return _Camera;
			}
			set {
				ReportPropertyChanging("Camera");
				_Camera = StructuralObject.SetValidValue(value, true);
				ReportPropertyChanged("Camera");
			}
		}
		private global::System.String _Camera;
		[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
		[DataMemberAttribute()]
		public Nullable<global::System.DateTime> Date {
			get {
				return _Date;
			}
			set {
				ReportPropertyChanging("Date");
				_Date = StructuralObject.SetValidValue(value);
				ReportPropertyChanged("Date");
			}
		}
		private Nullable<global::System.DateTime> _Date;
		[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
		[DataMemberAttribute()]
		public global::System.String Text {
			get {
				return _Text;
			}
			set {
				ReportPropertyChanging("Text");
				_Text = StructuralObject.SetValidValue(value, true);
				ReportPropertyChanged("Text");
			}
		}
		private global::System.String _Text;
		[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
		[DataMemberAttribute()]
		public Nullable<global::System.Int32> LineID {
			get {
				return _LineID;
			}
			set {
				ReportPropertyChanging("LineID");
				_LineID = StructuralObject.SetValidValue(value);
				ReportPropertyChanged("LineID");
			}
		}
		private Nullable<global::System.Int32> _LineID;
		/// <summary>
		/// XML and SOAP serialization skip this property so they do not follow the relationship,
		/// while data-contract serialization keeps it; IsReference on the class preserves shared
		/// object identity.
		/// </summary>
		[XmlIgnoreAttribute()]
		[SoapIgnoreAttribute()]
		[DataMemberAttribute()]
		[EdmRelationshipNavigationPropertyAttribute("MonitorSSTVModel", "FK_DlSearches_DlClients", "DlClients")]
		public DlClients DlClients {
			get {
				// Value returns null when the related client has not been loaded or no
				// relationship exists; assigning null removes the link.
				return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<DlClients>("MonitorSSTVModel.FK_DlSearches_DlClients", "DlClients").Value;
			}
			set {
				((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<DlClients>("MonitorSSTVModel.FK_DlSearches_DlClients", "DlClients").Value = value;
			}
		}
		[BrowsableAttribute(false)]
		[DataMemberAttribute()]
		public EntityReference<DlClients> DlClientsReference {
			get {
				return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<DlClients>("MonitorSSTVModel.FK_DlSearches_DlClients", "DlClients");
			}
			set {
				// A null assignment is ignored, so this setter can attach an existing reference
				// but never clear it.
				if ((value != null)) {
					((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<DlClients>("MonitorSSTVModel.FK_DlSearches_DlClients", "DlClients", value);
				}
			}
		}
	}
}
