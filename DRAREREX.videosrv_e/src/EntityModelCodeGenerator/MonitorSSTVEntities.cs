using System.Data.EntityClient;
using System.Data.Objects;
using System.Data.Objects.DataClasses;
using System.Xml.Serialization;

namespace EntityModelCodeGenerator
{
    /// <summary>
    /// Entity Framework ObjectContext for the MonitorSSTVModel store. It tracks every entity it
    /// loads or adds until SaveChanges, so one instance should serve a single unit of work. The
    /// ObjectContext base is disposable and holds a connection.
    /// </summary>
    public class MonitorSSTVEntities : ObjectContext
    {
        #region Constructors
    
        /// <summary>
        /// Initializes a new MonitorSSTVEntities object using the connection string found in the 'MonitorSSTVEntities' section of the application configuration file.
        /// </summary>
        public MonitorSSTVEntities() : base("name=MonitorSSTVEntities", "MonitorSSTVEntities")
        {
            // Lazy loading is off in every constructor, so navigation properties stay empty unless
            // they are loaded explicitly or through Include. A new constructor must repeat this
            // line to keep callers consistent.
            ContextOptions.LazyLoadingEnabled = false;
        }

        /// <summary>
        /// Initialize a new MonitorSSTVEntities object.
        /// </summary>
        public MonitorSSTVEntities(string connectionString) : base(connectionString, "MonitorSSTVEntities")
        {
            // Same rule as the default constructor. The string may be a full entity connection
            // string or a "name=" reference into the configuration file.
            ContextOptions.LazyLoadingEnabled = false;
        }
    
        /// <summary>
        /// Initialize a new MonitorSSTVEntities object.
        /// </summary>
        public MonitorSSTVEntities(EntityConnection connection) : base(connection, "MonitorSSTVEntities")
        {
            // Same rule as the other constructors. The caller supplies the connection and so
            // decides its lifetime.
            ContextOptions.LazyLoadingEnabled = false;
        }

        #endregion

        #region ObjectSet Properties
    
        /// <summary>
        /// Gets an ObjectSet wrapper for the specified entity.
        /// </summary>
	private ObjectSet<atm_list> _atm_list;
        /// <summary>
        /// The set is created on first access and cached for the life of the context. Later calls
        /// return the same instance, which shares this context's change tracking.
        /// </summary>
        public ObjectSet<atm_list> atm_list
        {
            get
            {		
                if ((_atm_list == null))
                {
                    // The string must match the entity set name in the conceptual model, or
                    // CreateObjectSet throws.
                    _atm_list = CreateObjectSet<atm_list>("atm_list");
                }
                return _atm_list;
            }
        }

        /// <summary>
        /// Gets an ObjectSet wrapper for the specified entity.
        /// </summary>
	private ObjectSet<DlClients> _DlClients;
        public ObjectSet<DlClients> DlClients
        {
            get
            {		
                if ((_DlClients == null))
                {
                    _DlClients = CreateObjectSet<DlClients>("DlClients");
                }
                return _DlClients;
            }
        }

        /// <summary>
        /// Gets an ObjectSet wrapper for the specified entity.
        /// </summary>
	private ObjectSet<DlTasks> _DlTasks;
        public ObjectSet<DlTasks> DlTasks
        {
            get
            {		
                if ((_DlTasks == null))
                {
                    _DlTasks = CreateObjectSet<DlTasks>("DlTasks");
                }
                return _DlTasks;
            }
        }

        /// <summary>
        /// Gets an ObjectSet wrapper for the specified entity.
        /// </summary>
	private ObjectSet<DlSearches> _DlSearches;
        public ObjectSet<DlSearches> DlSearches
        {
            get
            {		
                if ((_DlSearches == null))
                {
                    _DlSearches = CreateObjectSet<DlSearches>("DlSearches");
                }
                return _DlSearches;
            }
        }

        /// <summary>
        /// Gets an ObjectSet wrapper for the specified entity.
        /// </summary>
	private ObjectSet<cam_info> _cam_info;
        public ObjectSet<cam_info> cam_info
        {
            get
            {		
                if ((_cam_info == null))
                {
                    _cam_info = CreateObjectSet<cam_info>("cam_info");
                }
                return _cam_info;
            }
        }

        /// <summary>
        /// Gets an ObjectSet wrapper for the specified entity.
        /// </summary>
	private ObjectSet<atm_ignore> _atm_ignore;
        public ObjectSet<atm_ignore> atm_ignore
        {
            get
            {		
                if ((_atm_ignore == null))
                {
                    _atm_ignore = CreateObjectSet<atm_ignore>("atm_ignore");
                }
                return _atm_ignore;
            }
        }

        /// <summary>
        /// Gets an ObjectSet wrapper for the specified entity.
        /// </summary>
	private ObjectSet<operator_actions_info> _operator_actions_info;
        public ObjectSet<operator_actions_info> operator_actions_info
        {
            get
            {		
                if ((_operator_actions_info == null))
                {
                    _operator_actions_info = CreateObjectSet<operator_actions_info>("operator_actions_info");
                }
                return _operator_actions_info;
            }
        }

        /// <summary>
        /// Gets an ObjectSet wrapper for the specified entity.
        /// </summary>
	private ObjectSet<lookup_info> _lookup_info;
        public ObjectSet<lookup_info> lookup_info
        {
            get
            {		
                if ((_lookup_info == null))
                {
                    _lookup_info = CreateObjectSet<lookup_info>("lookup_info");
                }
                return _lookup_info;
            }
        }


        #endregion


        #region AddTo Methods

        /// <summary>
        /// Deprecated Method for adding a new object to the atm_list EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToatm_list(atm_list atm_list)
        {
            // The entity goes into the Added state and is written only on SaveChanges. The set
            // name must match the model, the same as for the ObjectSet properties.
            base.AddObject("atm_list", atm_list);
        }

        /// <summary>
        /// Deprecated Method for adding a new object to the DlClients EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToDlClients(DlClients dlClients)
        {
            base.AddObject("DlClients", dlClients);
        }

        /// <summary>
        /// Deprecated Method for adding a new object to the DlTasks EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToDlTasks(DlTasks dlTasks)
        {
            base.AddObject("DlTasks", dlTasks);
        }

        /// <summary>
        /// Deprecated Method for adding a new object to the DlSearches EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToDlSearches(DlSearches dlSearches)
        {
            base.AddObject("DlSearches", dlSearches);
        }

        /// <summary>
        /// Deprecated Method for adding a new object to the cam_info EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddTocam_info(cam_info cam_info)
        {
            base.AddObject("cam_info", cam_info);
        }

        /// <summary>
        /// Deprecated Method for adding a new object to the atm_ignore EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToatm_ignore(atm_ignore atm_ignore)
        {
            base.AddObject("atm_ignore", atm_ignore);
        }

        /// <summary>
        /// Deprecated Method for adding a new object to the operator_actions_info EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddTooperator_actions_info(operator_actions_info operator_actions_info)
        {
            base.AddObject("operator_actions_info", operator_actions_info);
        }

        /// <summary>
        /// Deprecated Method for adding a new object to the lookup_info EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddTolookup_info(lookup_info lookup_info)
        {
            base.AddObject("lookup_info", lookup_info);
        }

        #endregion

    }
}
