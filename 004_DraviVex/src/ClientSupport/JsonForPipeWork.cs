/*
 * Plain data holder with a numeric code and a content string, each kept in a private field and
 * exposed through get/set properties.
 */
namespace ClientSupport
{
    public class JsonForPipeWork
    {
        int _code;              //根据传入进行判断进行些什么样的操作
        string _content;       //对应的内容           

        public JsonForPipeWork()
        {
        }

        public int code
        {
            get { return _code; }
            set { _code = value; }
        }
        public string content
        {
            get { return _content; }
            set { _content = value; }
        }
    }
}
