/*
 * Defines the integer result codes carried in VIDEOSRV responses as constants, plus an enum that
 * gives some of the same numbers the names used by the download side. Each enum member takes its
 * value from a constant, so the two stay equal and a RespCode can be cast to ResponseCodes and
 * compared directly.
 */
namespace DRAREREX.VideosrvLibrary
{
    /// <summary>
    /// Коды результата в ответах VIDEOSRV (DataResponse.RespCode)
    /// </summary>
    public class ResponseCode
    {
        /// <summary>
        /// The codes run from 0 to 17 with no gaps, and 0 is the success value.
        /// </summary>
        public const int RESULT_SUCCESS = 0;
        public const int RESULT_ERROR_SIZE = 1;
        public const int RESULT_ERROR_OBJECT_NOTEXIST = 2;
        public const int RESULT_ERROR_OBJECT_OFFLINE = 3;
        public const int RESULT_ERROR_PORT_TOUT = 4;
        public const int RESULT_ERROR_SENDIP = 5;
        public const int RES_ERROR_CHANNEL_BUSY = 6;
        public const int RESULT_ERROR_LVOS_OFFLINE = 7;
        public const int RESULT_ERROR_EXPORT_FAILED = 8;
        /// <summary>
        /// Промежуточный ответ: запрос принят и исполняется
        /// </summary>
        public const int RESULT_ERROR_WAITING = 9;
        public const int RESULT_ERROR_SEEK_FAIL = 10;
        public const int RESULT_FINANCIAL_WAIT = 11;
        public const int RESULT_ERROR_STOPCONFIRM = 12;
        public const int RESULT_WPLACE_NO_LIICENSE = 13;
        public const int RESULT_TOOMANY_WPLACES = 14;
        public const int RESULT_CAM_BUSY = 15;
        public const int RESULT_NOT_ENOUGH_SPACE = 16;
        public const int RESULT_DIRECTORY_NOT_FOUND = 17;
    }

    /// <summary>
    /// Те же коды под именами, которыми пользуется загрузка
    /// </summary>
    public enum ResponseCodes
    {
        /// <summary>
        /// The enum covers only some of the codes. Codes left out, such as 1, 3 or 4, still cast to
        /// ResponseCodes but match no named member.
        /// </summary>
        CMD_COMPLETED_OK = ResponseCode.RESULT_SUCCESS,
        /// <summary>
        /// LOAD_STARTED is 9, the interim reply meaning the request was accepted and is running,
        /// even though the constant's name says ERROR.
        /// </summary>
        LOAD_STARTED = ResponseCode.RESULT_ERROR_WAITING,
        TASK_STOP_SUCCESEFULLY = ResponseCode.RESULT_ERROR_STOPCONFIRM,
        VHOST_BUSY = ResponseCode.RES_ERROR_CHANNEL_BUSY,
        CAM_BUSY = ResponseCode.RESULT_CAM_BUSY,
        WRONG_CAM_ID = ResponseCode.RESULT_ERROR_OBJECT_NOTEXIST,
        NOT_ENOUGH_SPACE_IN_CYCLE_PARTITION = ResponseCode.RESULT_NOT_ENOUGH_SPACE,
        DIRECTORY_NOT_FOUND = ResponseCode.RESULT_DIRECTORY_NOT_FOUND,
        FINANCIAL_WAIT = ResponseCode.RESULT_FINANCIAL_WAIT,
    }
}
