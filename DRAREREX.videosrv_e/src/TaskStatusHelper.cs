/*
 * Singleton that registers a localized display text for task status values, created on first
 * access to Instance.
 */
using System.Resources;
using DRAREREX.videosrv_e.Properties;

namespace DRAREREX.videosrv_e
{
    class TaskStatusHelper : EnumLocHelper<TaskStatus>
    {
        private TaskStatusHelper() 
        {
            // Aliases such as Created or Downloading share values with entries below, so they need
            // no separate registration; FinancialWait is not registered here.
            addLocValue(TaskStatus.Paused, Resources.UI_STATUS_PAUSED );
            addLocValue(TaskStatus.Done, Resources.UI_STATUS_STOPPED );
            addLocValue(TaskStatus.Loading, Resources.UI_STATUS_LOADING );
            addLocValue(TaskStatus.FatalError, Resources.UI_STATUS_FATAL_ERROR );
            addLocValue(TaskStatus.Queued, Resources.UI_STATUS_QUEUED );
            addLocValue(TaskStatus.NetworkError, Resources.UI_STATUS_NETWORK_ERROR );
            addLocValue(TaskStatus.Breaked, Resources.UI_STATUS_BREAKED );
            addLocValue(TaskStatus.Pausing, Resources.UI_STATUS_PAUSING );
            addLocValue(TaskStatus.Requesting, Resources.UI_STATUS_REQUESTING );
            addLocValue(TaskStatus.New, Resources.UI_STATUS_NEW );
        }

        public static TaskStatusHelper Instance
        {
            get
            {
                // The instance is built on the first request and reused after that.
                if (_instance == null)
                {
                    _instance = new TaskStatusHelper();
                }

                return (TaskStatusHelper)_instance;
            }
        }
    }
}
