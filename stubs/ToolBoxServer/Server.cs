// Stand-in for the vendor's sign-in and tool server, which is not rebuilt here.
// It serves, on 127.0.0.1, every address the client uses, from its data folder: users.txt
// (name:password lines), notice.json, and files/ (the user's files). The right to use a script
// is a licence check: this stand-in never grants it (usingRight "0").
// Start: ToolBoxServer.exe PORT [DATA_FOLDER], the data folder defaulting to the program's own.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Web.Script.Serialization;

namespace ToolBoxServer
{
    public class Server
    {
        static void Main(string[] args)
        {
            new Server(args.Length > 1 ? args[1] : AppDomain.CurrentDomain.BaseDirectory).Start(int.Parse(args[0]));
            Console.WriteLine("ToolBoxServer listening on 127.0.0.1:" + args[0]);
            Thread.Sleep(Timeout.Infinite);
        }

        private readonly string folder;
        private readonly HttpListener listener = new HttpListener();
        private readonly JavaScriptSerializer json = new JavaScriptSerializer();
        private readonly Dictionary<string, string> sessionUser = new Dictionary<string, string>();
        private readonly Dictionary<string, string> userSession = new Dictionary<string, string>();   // the user's current session

        public Server(string folder)
        {
            this.folder = folder;
        }

        public void Start(int port)
        {
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Thread thread = new Thread(Serve);
            thread.IsBackground = true;
            thread.Start();
        }

        public void Stop()
        {
            listener.Close();
        }

        private void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;    // stopped
                }
                try
                {
                    Answer(context);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine(e);
                    context.Response.StatusCode = 500;
                }
                context.Response.Close();
            }
        }

        private void Answer(HttpListenerContext context)
        {
            string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
            Cookie cookie = context.Request.Cookies["session"];
            string session = cookie == null ? "" : cookie.Value;
            string user;
            bool online = sessionUser.TryGetValue(session, out user) && userSession[user] == session;
            string onlineState = online ? "1" : "0";
            string path = context.Request.Url.AbsolutePath.Trim('/');
            Console.WriteLine(path + " " + body);

            object answer;
            switch (path)
            {
                case "login":
                    answer = Login(body, context.Response);
                    break;
                case "logout":
                    sessionUser.Remove(session);
                    answer = new { onlineState = "0" };
                    break;
                case "alive":
                    answer = new { onlineState };
                    break;
                case "msrequest":
                    answer = new { onlineState, usingRight = "0" };
                    break;
                case "function":
                    answer = new { onlineState, content = body };
                    break;
                case "notice":
                    Write(context.Response, File.ReadAllBytes(Path.Combine(folder, "notice.json")));
                    return;
                case "files":
                    answer = Files().Select((file, id) => new { name = file.Name, id, hash = Hash(file) });
                    break;
                case "file":
                    Write(context.Response, File.ReadAllBytes(Files()[int.Parse(context.Request.QueryString["id"])].FullName));
                    return;
                default:
                    context.Response.StatusCode = 404;
                    return;
            }
            Write(context.Response, Encoding.UTF8.GetBytes(json.Serialize(answer)));
        }

        // A new login of the same user ends the earlier session.
        private object Login(string body, HttpListenerResponse response)
        {
            Dictionary<string, object> user = (Dictionary<string, object>)json.DeserializeObject(body);
            string name = (string)user["name"];
            if (!File.ReadAllLines(Path.Combine(folder, "users.txt")).Contains(name + ":" + user["password"]))
            {
                return new { login_message = "0" };
            }
            string session = Guid.NewGuid().ToString("N");
            sessionUser[session] = name;
            userSession[name] = session;
            response.SetCookie(new Cookie("session", session, "/"));
            return new { login_message = "1" };
        }

        private FileInfo[] Files()
        {
            return new DirectoryInfo(Path.Combine(folder, "files")).GetFiles().OrderBy(file => file.Name).ToArray();
        }

        private static string Hash(FileInfo file)
        {
            using (SHA1 sha1 = SHA1.Create())
            {
                return BitConverter.ToString(sha1.ComputeHash(File.ReadAllBytes(file.FullName))).Replace("-", string.Empty).ToLower();
            }
        }

        private static void Write(HttpListenerResponse response, byte[] data)
        {
            response.OutputStream.Write(data, 0, data.Length);
        }
    }
}
