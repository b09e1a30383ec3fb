/*
 * Sends one HTTP request to a fixed address with a 10-second timeout: a GET when no content is
 * given, otherwise a UTF-8 JSON POST. All requests share one static CookieContainer, so a session
 * cookie set by the login reply is sent with every later request. getResult reads the reply as
 * UTF-8 text and turns a WebException into a logged null. Send returns the raw response for
 * callers that stream it.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using ToolBoxClient;

namespace ClientSupport
{
    // >>>HTTP请求：无内容时GET，有内容时POST；同一登录会话的cookie由所有请求共用
    public class ToolBoxHttpRequest
    {
        public static CookieContainer cookies = new CookieContainer();

        private string address;
        private string content;

        /// <summary>
        /// Passing null content is what selects GET.
        /// </summary>
        public ToolBoxHttpRequest(string address) : this(address, null)
        {
        }

        public ToolBoxHttpRequest(string address, string content)
        {
            this.address = address;
            this.content = content;
        }

        // 服务器的原始响应，无响应时为null
        public string getResult()
        {
            try
            {
                using (WebResponse response = Send())
                using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                {
                    // HttpWebRequest throws WebException for timeouts and for error statuses such
                    // as 404 or 500, so those cases also return null.
                    return reader.ReadToEnd();
                }
            }
            catch (WebException ex)
            {
                LogRecord.WriteLogTxt(ex);
                return null;
            }
        }

        public WebResponse Send()
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(address);
            request.CookieContainer = cookies;
            request.Timeout = 10 * 1000;
            // Only null selects GET; an empty string still sends a POST with a zero-length body.
            if (content != null)
            {
                byte[] body = Encoding.UTF8.GetBytes(content);
                request.Method = "POST";
                request.ContentType = "application/json";
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(body, 0, body.Length);
                }
            }
            // The caller owns the response and must dispose it, as getResult and GetFile do with
            // using.
            return request.GetResponse();
        }
    }
}
