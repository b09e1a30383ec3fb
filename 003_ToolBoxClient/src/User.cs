/*
 * Defines the data exchanged with the server around login: the user's credentials, verification
 * code and MAC address, the login reply, and the verification code request and reply. Each is a
 * plain property bag that JavaScriptSerializer maps to JSON by property name, as
 * LoginResultJsonToStruct does for LoginMessage.
 */
namespace ToolBoxClient
{
    // >>>用户请求信息格式
    public class User
    {
        private string _name;
        private string _password;
        private bool _haveVerificationCode;
        private string _verificationCode;
        private string _macaddr;
        public string name { get => _name; set => _name = value; }
        public string password { get => _password; set => _password = value; }
        /// <summary>
        /// This is the only bool property here, so it serializes as JSON true or false while the
        /// other fields are strings.
        /// </summary>
        public bool haveVerificationCode { get => _haveVerificationCode; set => _haveVerificationCode = value; }
        public string verificationCode { get => _verificationCode; set => _verificationCode = value; }
        public string macaddr { get => _macaddr; set => _macaddr = value; }
    }

    // >>>登录响应格式
    public class LoginMessage
    {
        private string _login_message;
        /// <summary>
        /// For option types 1 and 5, HttpResponseOption replaces the whole response string with
        /// this value.
        /// </summary>
        public string login_message { get => _login_message; set => _login_message = value; }
    }

    // >>>请求得到验证码格式
    
    public class RequestVerificationCode
    {
        private string _codeCheck;
        public string codeCheck { get => _codeCheck; set => _codeCheck = value; }
    }

    // >>>响应得到验证码格式
    
    public class ResponseVerificationCode
    {
        private string _checkcode;
        public string checkcode { get => _checkcode; set => _checkcode = value; }
    }
}
