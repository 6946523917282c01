/*
 * Singleton mapping each of the three task types to its localized display name, built on first
 * access to Instance.
 */
using DRAREREX.videosrv_e.Properties;

namespace DRAREREX.videosrv_e
{
    class TaskTypeHelper : EnumLocHelper<TaskType>
    {
        private TaskTypeHelper()
        {
            addLocValue(TaskType.Video, Resources.UI_TYPE_VIDEO );
            addLocValue(TaskType.Frames, Resources.UI_TYPE_FRAMES);
            addLocValue(TaskType.Unknown, Resources.UI_TYPE_UNKNOWN);
        }

        public static TaskTypeHelper Instance
        {
            get
            {
                if (_instance == null)
                {
                    // Later calls reuse this instance, so the constructor registers the names only
                    // once.
                    _instance = new TaskTypeHelper();
                }

                return (TaskTypeHelper)_instance;
            }
        }
    }
}
