/*
 * Converts between objects and JSON text with JavaScriptSerializer: any object to a JSON string,
 * and JSON back into LoginMessage or RequestResponseMessage, where only the second conversion
 * catches malformed input.
 */
using System;
using System.Web.Script.Serialization;
using ToolBoxClient;

namespace ClientSupport
{
    public class StringAndJsonConvert
    {
        public StringAndJsonConvert() { 
        
        
        }
        #region  结构转json
        /// <param name="actualObject">要序列化成json的对象</param>
        /// <returns>返回json</returns>
        public static string StructToJson(Object actualObject)
        {
            // A new serializer per call; the object's public properties and fields become JSON
            // members.
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            string json = serializer.Serialize(actualObject);           
            return json;
        }
        #endregion

        #region  json转结构
        /// <summary>
        /// json转对象
        /// </summary>
        /// <param name="logInfo">json</param>
        /// <returns>生成后的对象</returns>
        public static LoginMessage LoginResultJsonToStruct(string logInfo)
        {
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            // No catch here, so malformed JSON makes Deserialize throw to the caller.
            LoginMessage responseMessage = serializer.Deserialize<LoginMessage>(logInfo);          
            return responseMessage;
        }
        #endregion

        #region  json转结构
        /// <summary>
        /// json转对象
        /// </summary>
        /// <param name="requestResponseInfo">json</param>
        /// <returns>生成后的对象</returns>
        public static RequestResponseMessage RequestResponseJsonToStruct(string requestResponseInfo)
        {
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            // Created before the try so that a parse failure, which is logged, still returns this
            // default instance instead of leaving the caller with nothing.
            RequestResponseMessage responseMessage = new RequestResponseMessage();

            try {
                responseMessage = serializer.Deserialize<RequestResponseMessage>(requestResponseInfo);
            } catch (Exception e) {
                LogRecord.WriteLogTxt(e);
            }
            return responseMessage;
        }
        #endregion

    }
}
