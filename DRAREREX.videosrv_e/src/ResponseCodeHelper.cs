/*
 * Maps numeric response codes defined in ResponseCode to readable messages taken from the
 * application's resource strings. Any code not listed falls through to a generic unknown-value
 * message.
 */
using DRAREREX.VideosrvLibrary;

namespace DRAREREX.videosrv_e
{
    public class ResponseCodeHelper : ResponseCode
    {
        /// <summary>
        /// Case labels must be compile-time constants, and two labels with the same value would not
        /// compile, so each listed code maps to exactly one message. The texts are read through the
        /// generated resource class, so the wording depends on the resource set loaded at run time.
        /// </summary>
        public static string DecodeResponseCode(int code)
        {
            switch (code)
            {
                case ResponseCode.RESULT_SUCCESS:
                    return Properties.Resources.RC_SUCCESS;
                case ResponseCode.RESULT_ERROR_SIZE:
                    return Properties.Resources.RC_SIZE;
                case ResponseCode.RESULT_ERROR_OBJECT_NOTEXIST:
                    return Properties.Resources.RC_OBJECT_NOTEXIST;
                case ResponseCode.RESULT_ERROR_OBJECT_OFFLINE:
                    return Properties.Resources.RC_OBJECT_OFFLINE;
                case ResponseCode.RESULT_ERROR_PORT_TOUT:
                    return Properties.Resources.RC_PORT_TOUT;
                case ResponseCode.RESULT_ERROR_SENDIP:
                    return Properties.Resources.RC_SENDIP_FAIL;
                case ResponseCode.RES_ERROR_CHANNEL_BUSY:
                    return Properties.Resources.RC_CHANNEL_BUSY;
                case ResponseCode.RESULT_ERROR_WAITING:
                    return Properties.Resources.RC_WAITING;
                case ResponseCode.RESULT_ERROR_LVOS_OFFLINE:
                    return Properties.Resources.RC_LVOS_OFFLINE;
                case ResponseCode.RESULT_ERROR_EXPORT_FAILED:
                    return Properties.Resources.RC_EXPORT_FAILED;
                case ResponseCode.RESULT_ERROR_SEEK_FAIL:
                    return Properties.Resources.RC_SEEK_FAIL;
                case ResponseCode.RESULT_FINANCIAL_WAIT:
                    return Properties.Resources.RC_FINANCIAL_WAIT;
                case ResponseCode.RESULT_ERROR_STOPCONFIRM:
                    return Properties.Resources.RC_STOP_CONFIRM;
                case ResponseCode.RESULT_WPLACE_NO_LIICENSE:
                    return Properties.Resources.RC_WPLACE_NO_LIC;
                case ResponseCode.RESULT_TOOMANY_WPLACES:
                    return Properties.Resources.RC_TOOMANY_WPLACE;
                // Any unlisted value, including negative ones, yields RC_UNKNOWN_VALUE instead of
                // an exception, so callers can pass raw codes straight through.
                default:
                    return Properties.Resources.RC_UNKNOWN_VALUE;
            }
        }
    }
}
