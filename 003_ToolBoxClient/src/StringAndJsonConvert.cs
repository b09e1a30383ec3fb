/*
 * Wraps JavaScriptSerializer to turn an object into JSON and to turn login or service replies back
 * into typed objects. Each method makes its own serializer, so no state is shared between calls.
 */
using System;
using System.Web.Script.Serialization;
using ClientSupport;

namespace ToolBoxClient
{
    public class StringAndJsonConvert
    {

        public StringAndJsonConvert()
        {
        
        }

        public static string StructToJson(object actualObject)
        {
            JavaScriptSerializer jss = new JavaScriptSerializer();
            string result = jss.Serialize(actualObject);//调用此方法，只要bean有数据，就会转化为相应的Json
            return result;
        }

        // 登陆结果响应解析
        public static LoginMessage LoginResultJsonToStruct(string logInfo)
        {
            
            JavaScriptSerializer jss = new JavaScriptSerializer();
            // Unlike the service parser, this one does not catch errors, so malformed login JSON
            // throws to the caller.
            LoginMessage loginResultMessage = jss.Deserialize<LoginMessage>(logInfo);
            return loginResultMessage;
        }

        // 脚本请求响应解析
        public static RequestResponseMessage RequestResponseJsonToStruct(string requestResponseInfo)
        {
            JavaScriptSerializer jss = new JavaScriptSerializer();
            // This empty object is what callers get if deserialization throws, so they see null
            // fields rather than a null result.
            RequestResponseMessage requestResponseMessage = new RequestResponseMessage();
            try
            {
                requestResponseMessage = jss.Deserialize<RequestResponseMessage>(requestResponseInfo);

            }catch(Exception ex)
            {
                // Parse failures go to the daily error log and are not rethrown.
                LogRecord.WriteLogTxt(ex);
            }
            
            return requestResponseMessage;
        }
    }
}
