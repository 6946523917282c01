-- MonitorSSTV: the tables that videosrv_e's model MonitorSSTVModel maps.
-- Applied with: update_database <name> MonitorSSTV.sql
CREATE TABLE [atm_list] (
	[ac_id] int NOT NULL,
	[ao_id] int NULL,
	[Name] nvarchar(100) NOT NULL,
	[Terminal_id] nvarchar(50) NOT NULL,
	[VerSoft] int NULL,
	[CamCnt] int NOT NULL,
	[camid11] int NULL,
	[camid12] int NULL,
	[camid13] int NULL,
	[camid14] int NULL,
	[camid15] int NULL,
	[camid16] int NULL,
	[camid17] int NULL,
	[camid18] int NULL,
	[camid19] int NULL,
	[camid20] int NULL,
	[camid41] int NULL,
	[camid42] int NULL,
	[camid43] int NULL,
	[camid44] int NULL,
	[camid45] int NULL,
	[camid46] int NULL,
	[camid47] int NULL,
	[camid48] int NULL,
	[camid49] int NULL,
	[camid50] int NULL,
	[camid51] int NULL,
	[camid52] int NULL,
	[camid53] int NULL,
	[camid54] int NULL,
	[camid55] int NULL,
	[camid56] int NULL,
	[camid57] int NULL,
	[camid58] int NULL,
	[camid59] int NULL,
	[camid60] int NULL,
	[camid61] int NULL,
	[camid62] int NULL,
	CONSTRAINT [PK_atm_list] PRIMARY KEY ([ac_id])
)
GO
CREATE TABLE [DlClients] (
	[ClientID] uniqueidentifier NOT NULL,
	[ClientMAC] nvarchar(50) NULL,
	[DestIP] nvarchar(50) NULL,
	[DestPort] int NULL,
	[DefaultSpeedLimit] int NULL,
	[DefaultImmediateOpen] int NOT NULL,
	[DefaultAviExportCodec] int NULL,
	[ReceiveTimeout] int NULL,
	[ShowLast] int NULL,
	[DurationMax] int NOT NULL,
	[Description] nvarchar(255) NULL,
	CONSTRAINT [PK_DlClients] PRIMARY KEY ([ClientID])
)
GO
CREATE TABLE [DlTasks] (
	[TaskID] uniqueidentifier NOT NULL,
	[ClientID] uniqueidentifier NOT NULL,
	[AtmID] nvarchar(50) NOT NULL,
	[AtmName] nvarchar(100) NULL,
	[Type] int NOT NULL,
	[Status] int NOT NULL,
	[Description] nvarchar(1000) NULL,
	[CreatedAt] datetime NOT NULL,
	[ShouldStartAt] datetime NOT NULL,
	[CameraNum] int NOT NULL,
	[CameraID] int NOT NULL,
	[CameraName] nvarchar(255) NULL,
	[CameraTime] datetime NOT NULL,
	[Path] nvarchar(1000) NULL,
	[OpenImmediately] smallint NOT NULL,
	[BytesTotal] int NOT NULL,
	[BytesReceived] int NOT NULL,
	[DownloadSpeed] float NOT NULL,
	[Timeout] int NOT NULL,
	[FramesCount] int NULL,
	[FramesDistance] int NULL,
	[Duration] int NULL,
	CONSTRAINT [PK_DlTasks] PRIMARY KEY ([TaskID])
)
GO
CREATE TABLE [DlSearches] (
	[SearchID] uniqueidentifier NOT NULL,
	[ClientID] uniqueidentifier NOT NULL,
	[AtmID] nvarchar(50) NULL,
	[Camera] nvarchar(255) NULL,
	[Date] datetime NULL,
	[Text] nvarchar(1000) NULL,
	[LineID] int NULL,
	CONSTRAINT [PK_DlSearches] PRIMARY KEY ([SearchID]),
	CONSTRAINT [FK_DlSearches_DlClients] FOREIGN KEY ([ClientID]) REFERENCES [DlClients] ([ClientID])
)
GO
CREATE TABLE [cam_info] (
	[Terminal_id] nvarchar(50) NOT NULL,
	[CamNumber] int NOT NULL,
	[CamID] int NOT NULL,
	[CamIDstr] nvarchar(50) NULL,
	[CamName] nvarchar(100) NULL,
	CONSTRAINT [PK_cam_info] PRIMARY KEY ([Terminal_id], [CamNumber])
)
GO
CREATE TABLE [atm_ignore] (
	[ai_ac_id] int NOT NULL,
	CONSTRAINT [PK_atm_ignore] PRIMARY KEY ([ai_ac_id])
)
GO
CREATE TABLE [operator_actions_info] (
	[Guid] uniqueidentifier NOT NULL,
	[ObjID] nvarchar(50) NULL,
	[Operator] nvarchar(100) NULL,
	[Owner] nvarchar(100) NULL,
	[Date] datetime NOT NULL,
	[DateBegin] datetime NOT NULL,
	[DateEnd] datetime NOT NULL,
	[Type] int NOT NULL,
	[Detail] nvarchar(1000) NULL,
	CONSTRAINT [PK_operator_actions_info] PRIMARY KEY ([Guid])
)
GO
CREATE TABLE [lookup_info] (
	[Guid] uniqueidentifier NOT NULL,
	[DateUsing] datetime NOT NULL,
	[Owner] nvarchar(100) NULL,
	[Src] int NOT NULL,
	[Info] nvarchar(255) NULL,
	CONSTRAINT [PK_lookup_info] PRIMARY KEY ([Guid])
)
GO
