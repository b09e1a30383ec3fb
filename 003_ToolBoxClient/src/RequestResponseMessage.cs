/*
 * Holds a deserialized service reply. JavaScriptSerializer fills it by matching JSON keys to these
 * property names. HttpResponseOption reads onlineState, usingRight, MD5 and ms_message, and treats
 * "1" as true for the two flags.
 */
namespace ToolBoxClient
{
    // >>>响应脚本信息格式

    public class RequestResponseMessage
    {
        private string _ms_message;
        private string _onlineState;
        private string _usingRight;
        private string _KEY;
        private string _MD5;
        
        public string KEY { get => _KEY; set => _KEY = value; }
        public string MD5 { get => _MD5; set => _MD5 = value; }
        public string ms_message { get => _ms_message; set => _ms_message = value; }
        public string onlineState { get => _onlineState; set => _onlineState = value; }
        public string usingRight { get => _usingRight; set => _usingRight = value; }
    }
}
