-- The base software's table of video servers, as far as videosrv_e reads it: AppSettings takes
-- pathDB (the video player) from it. Applied with: update_database <name> OBJ_VIDEOSRV_S.sql
CREATE TABLE [OBJ_VIDEOSRV_S] (
	[id] nvarchar(16) NOT NULL,
	[pathDB] nvarchar(260) NULL,
	CONSTRAINT [PK_OBJ_VIDEOSRV_S] PRIMARY KEY ([id])
)
GO
