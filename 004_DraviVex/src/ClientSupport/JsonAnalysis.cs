/*
 * Parses one JSON object into a dictionary and reads top-level values, or values nested one level
 * down, as strings.
 */
using System.Collections.Generic;
using System.Web.Script.Serialization;

namespace ClientSupport
{
    // >>>从json对象中取值（字符串形式）
    public class JsonAnalysis
    {
        private Dictionary<string, object> json;

        public JsonAnalysis(string json)
        {
            // The cast throws InvalidCastException when the text is a JSON array or a scalar
            // rather than an object.
            this.json = (Dictionary<string, object>)new JavaScriptSerializer().DeserializeObject(json);
        }

        public string getStringValue(string key)
        {
            // A missing key throws KeyNotFoundException; numbers come back as text, so 1 gives
            // "1".
            return json[key].ToString();
        }

        // key对应的对象中innerKey的值
        public string getStringValueSecond(string key, string innerKey)
        {
            return ((Dictionary<string, object>)json[key])[innerKey].ToString();
        }
    }
}
