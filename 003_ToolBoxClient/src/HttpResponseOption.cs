/*
 * Turns a raw HTTP response string into the value callers read from httpResponse, choosing a
 * parser in the constructor by option type. JSON is parsed through StringAndJsonConvert. Service
 * replies are checked against a server-sent MD5 and then decrypted. When the server reports the
 * session offline, the static AbnormalStateCheck.checkabnormalExit flag is set, which releases the
 * waiting loop in AbnormalStateCheck and ends the process.
 */
using System;
using System.Web;
using System.Windows.Forms;

namespace ToolBoxClient
{
    public class HttpResponseOption
    {
        private string _httpResponse;

        public string httpResponse
        {
            get { return _httpResponse; }
            set { _httpResponse = value; }
        }

        public HttpResponseOption(string result,int optionType)
        {
            _httpResponse = result;
            // Types 1 and 5 both parse a login reply, 2 a service reply and 3 an online check. Any
            // other type leaves httpResponse as an empty string.
            switch (optionType)
            {
                // 登录页选项
                case 1:
                    this.GetLoginResult();
                    break;

                // 工具服务请求选项
                case 2:
                    this.GetServiceResult();
                    break;

                // 在线验证请求选项
                case 3:
                    this.GetOnlineState();
                    break;

                case 5:
                    this.GetLoginResult();
                    break;
                default:
                    _httpResponse = "";
                    break;
            }
        }

        // 从json中取出返回提示信息
        public void GetLoginResult()
        {
            LoginMessage loginMessage = StringAndJsonConvert.LoginResultJsonToStruct(_httpResponse);
            _httpResponse = loginMessage.login_message;
        }

        // 从json中取出脚本响应
        public void GetServiceResult()
        {
            RequestResponseMessage reqresMessageStruct = StringAndJsonConvert.RequestResponseJsonToStruct(_httpResponse);
            string online = reqresMessageStruct.onlineState;
            string right = reqresMessageStruct.usingRight;
            // Only onlineState "1" counts as online. Any other value, including null when
            // deserialization failed and an empty object came back, takes the offline branch.
            if ("1" == online)
            {
                if ("1" == right)
                {
                    string MD5FromServer = reqresMessageStruct.MD5;
                    _httpResponse = reqresMessageStruct.ms_message;
                    // The hash is taken over the still-encrypted ms_message, so it is compared
                    // with the server's MD5 before anything is decrypted.
                    string MD5CheckLocal = EncryptOption.Hash_MD5_32(_httpResponse, false);
                    if (MD5FromServer.Equals(MD5CheckLocal))
                    {
                        string KEY = ClientSupport.Support.GetDecryptWords();
                        _httpResponse = EncryptOption.Decrypt(_httpResponse, KEY);
                    }
                    else
                    {
                        MessageBox.Show("网络异常，不能连接到服务器！");
                        _httpResponse = "";
                    }
                  
                }else
                {
                    // The literal "noright" lets callers tell a missing permission apart from the
                    // empty string used for errors and offline replies.
                    _httpResponse = "noright";
                }
            }
            else
            {
                _httpResponse = "";
                AbnormalStateCheck.checkabnormalExit = true;
            }
        }

        // 从json中取出在线验证是否合法
        public void GetOnlineState()
        {
            RequestResponseMessage reqresMessageStruct = StringAndJsonConvert.RequestResponseJsonToStruct(_httpResponse);
            string online = reqresMessageStruct.onlineState;
            if ("1".Equals(online))
            {
                _httpResponse = "OK";
                // A valid online reply resets the shared timeout counter in ToolBoxHttpService.
                ToolBoxHttpService.timeoutTimes = 0;
            }
            else
            {
                _httpResponse = "";
                AbnormalStateCheck.checkabnormalExit = true;
            }
        }
    }
}
