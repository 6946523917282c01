using System.Data.Metadata.Edm;
using System.Data.Objects.DataClasses;
using EntityModelCodeGenerator;

// EdmSchema lets Entity Framework take this assembly's [EdmEntityType] classes as the types of
// MonitorSSTVModel; the one association of the model is declared here, with both of its ends.
[assembly: EdmSchemaAttribute()]
[assembly: EdmRelationshipAttribute("MonitorSSTVModel", "FK_DlSearches_DlClients", "DlClients", RelationshipMultiplicity.One, typeof(DlClients), "DlSearches", RelationshipMultiplicity.Many, typeof(DlSearches), true)]
