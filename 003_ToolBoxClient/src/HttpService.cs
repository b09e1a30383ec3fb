/*
 * Builds each server address from the ServerAddress app setting and sends one JSON request per
 * HttpService object through ToolBoxHttpRequest, keeping the parsed reply in result. A request
 * with no reply adds one to ToolBoxHttpService.timeoutTimes and leaves result as "", which ReLogin
 * reads as "no response".
 */
using System.Configuration;
using ClientSupport;

namespace ToolBoxClient
{
    // >>>向服务器发送json请求，按选项解析响应（HttpResponseOption）
    public class HttpService
    {
        public static string HttpService_Address = ConfigurationManager.AppSettings["ServerAddress"];
        public static string HttpService_LoginAddress = HttpService_Address + "login";
        public static string HttpService_LogoutAddress = HttpService_Address + "logout";
        public static string HttpService_LogaliveAddress = HttpService_Address + "alive";
        public static string HttpService_MsRequestAddress = HttpService_Address + "msrequest";
        public static string HttpService_FunctionRequestAddress = HttpService_Address + "function";
        public static string HttpService_GetNotice = HttpService_Address + "notice";
        public static string HttpService_UserFilesAddress = HttpService_Address + "files";
        /// <summary>
        /// The numeric file id is appended directly, as FilesUploadAndDownload.GetFile does.
        /// </summary>
        public static string HttpService_DownloadAddress = HttpService_Address + "file?id=";

        public const int HttpServiceCode = 2;   //工具服务请求选项
        public const int HttpAliveCode = 3;     //在线验证请求选项

        public string result;

        public HttpService(string address, string json, int code)
        {
            // getResult returns null when the request threw a WebException.
            string answer = new ToolBoxHttpRequest(address, json).getResult();
            if (answer == null)
            {
                ToolBoxHttpService.timeoutTimes++;
                result = "";
            }
            else
            {
                // The code tells HttpResponseOption how to read the reply; ReLogin passes 1 for
                // login.
                result = new HttpResponseOption(answer, code).httpResponse;
            }
        }
    }

    public class ToolBoxHttpService
    {
        public static int timeoutTimes = 0;    //连续无响应的请求次数
    }
}
