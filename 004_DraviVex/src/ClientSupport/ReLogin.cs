/*
 * Posts the user as JSON to the login address and maps the reply to 1, 0 or -1.
 */
using ToolBoxClient;

namespace ClientSupport
{
    public class ReLogin
    {
        /// <summary>
        /// 登录主工程服务器：1 登录成功，0 服务器拒绝，-1 服务器无响应
        /// </summary>
        public int Login(User user)
        {
            string json = StringAndJsonConvert.StructToJson(user);
            HttpService login = new HttpService(HttpService.HttpService_LoginAddress, json, 1);
            // HttpService sets result to "" when no reply arrives.
            if (login.result == "")
            {
                return -1;
            }
            // Any reply other than "1" counts as a rejection.
            return "1" == login.result ? 1 : 0;
        }
    }
}
