using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using ClientSupport;
using DraviVex;
using MaxCloud.model.SendToClient;
using ToolBoxClient;
using Xunit;
using Timer = System.Timers.Timer;

namespace Tests
{
    /// <summary>The stand-in server on the port of the client's App.config, with its data in a temporary folder.</summary>
    public static class ToolServer
    {
        public static readonly string Folder = Home.NewFolder();
        private static ToolBoxServer.Server server;

        public static void Start()
        {
            // Start runs before every test of LoginAndPipeTests, so this return keeps the running
            // server; the null that Stop leaves lets the next call build a new one.
            if (server != null)
                return;
            File.WriteAllText(Path.Combine(Folder, "users.txt"), "artist:secret\n");
            Directory.CreateDirectory(Path.Combine(Folder, "files"));
            server = new ToolBoxServer.Server(Folder);
            server.Start(new Uri(HttpService.HttpService_Address).Port);
        }

        public static void Stop()
        {
            server.Stop();
            server = null;
        }

        public static int Login(string password)
        {
            ClientMainPanelValue.uname = "artist";
            ClientMainPanelValue.upwd = password;
            // Sets the panel's static user name and password as well; the result is 1 when the
            // login is accepted, 0 when it is refused and -1 when the server does not answer.
            return new ReLogin().Login(new User { name = "artist", password = password });
        }

        // Another client logs in as the same user, ending this client's session.
        public static void LoginElsewhere()
        {
            // A fresh cookie container sends this login without the current session's cookie; the
            // second reset leaves later requests from this process without the cookie of the
            // session it opened.
            ToolBoxHttpRequest.cookies = new CookieContainer();
            Assert.Equal(1, Login("secret"));
            ToolBoxHttpRequest.cookies = new CookieContainer();
        }
    }

    public static class Client
    {
        public static void WaitFor(Func<bool> condition, int seconds = 5)
        {
            // Polls every 50 ms; once the deadline passes with the condition still false, the
            // assertion fails the test instead of looping on.
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!condition())
            {
                Assert.True(DateTime.Now < end, "timed out");
                Thread.Sleep(50);
            }
        }

        // The client's session as Program starts it, its timers stopped so that a test ticks them itself.
        public static CGNetSession Session()
        {
            // With the three timers off, nothing fires in the background, and Tick calls their
            // handlers instead.
            CGNetSession session = Program.StartSession();
            session.enableAliveTimer(false);
            session.enableNoticeTimer(false);
            session.enableSynchroniseDataTimer(false);
            return session;
        }

        public static void Tick(CGNetSession session, string handler)
        {
            // The handlers take a sender and event arguments, both passed as null; a wrong name
            // leaves GetMethod returning null, and the call then throws NullReferenceException.
            typeof(CGNetSession).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(session, new object[] { null, null });
        }

        public static Timer TimerOf(CGNetSession session, string name)
        {
            return (Timer)typeof(CGNetSession).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(session);
        }

        public static T Field<T>(object owner, string name)
        {
            // GetField searches the owner's runtime type, and private fields declared on a base
            // class are not found this way.
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        // Under Mono a handle counts as created while its thread still builds it; InvokeRequired turns true only after.
        public static bool Shown(Form form)
        {
            return form.Visible && form.InvokeRequired;
        }

        // The open forms that match, read under the lock that Mono itself takes when it adds or removes one.
        public static List<Form> OpenForms(Func<Form, bool> match)
        {
            // ToList copies the matches while the lock is held, so the caller walks a snapshot
            // while Mono may add or remove forms.
            lock (Application.OpenForms)
                return Application.OpenForms.Cast<Form>().Where(match).ToList();
        }

        // The current toast's text, read on the toast's own thread once it is shown.
        public static string ToastText()
        {
            CGToolBoxForm toast = ClientMainPanelValue.tbMessageBox;
            WaitFor(() => Shown(toast));
            // The toast's private text box; its Text is read through Invoke on the thread that
            // created it.
            TextBox text = Field<TextBox>(toast, "textBoxMessage");
            return (string)toast.Invoke(new Func<string>(() => text.Text));
        }

        public static string TodaysLog(string suffix)
        {
            DateTime now = DateTime.Now;
            return File.ReadAllText(Path.Combine(LogRecord.logPath, now.Year + "-" + now.Month + "-" + now.Day + "_" + suffix));
        }

        // Presses OK on every message box shown while the action runs; how many there were.
        public static int AnswerMessageBoxes(Action action)
        {
            bool done = false;
            HashSet<Form> answered = new HashSet<Form>();
            Thread closer = new Thread(() =>
            {
                while (!done)
                {
                    // Only boxes whose handle lives on another thread are taken, and Close is
                    // posted to that thread so this loop never waits on it; a box still open at
                    // the next poll is seen again, but the set counts it once.
                    foreach (Form box in OpenForms(f => f.GetType().Name.Contains("MessageBox") && f.InvokeRequired))
                    {
                        answered.Add(box);
                        box.BeginInvoke(new Action(box.Close));
                    }
                    Thread.Sleep(100);
                }
            });
            closer.Start();
            // The finally sets done even when the action throws, and Join waits for the last poll
            // before the count is read.
            try { action(); }
            finally { done = true; closer.Join(); }
            return answered.Count;
        }

        // The plugin's side of the pipe: a two-byte length, then UTF-16 text, each way.
        public static byte[] Frame(string request)
        {
            byte[] data = Encoding.Unicode.GetBytes(request);
            // The length is a big-endian byte count: "ab" is 4 bytes of UTF-16, so its frame
            // starts 0, 4; counts above 65535 do not fit in the two bytes.
            return new[] { (byte)(data.Length / 256), (byte)(data.Length & 255) }.Concat(data).ToArray();
        }

        static NamedPipeClientStream ConnectPipe()
        {
            Thread.Sleep(300);    // the server re-creates its pipe after each answer
            NamedPipeClientStream pipe = new NamedPipeClientStream(".", "Clientpipe", PipeDirection.InOut);
            pipe.Connect(20000);    // the client may still be starting
            return pipe;
        }

        // With a pause, the request arrives in two parts.
        public static string AskPipe(string request, int pause = 0)
        {
            using (NamedPipeClientStream pipe = ConnectPipe())
            {
                byte[] data = Frame(request);
                pipe.Write(data, 0, data.Length / 2);
                Thread.Sleep(pause);
                pipe.Write(data, data.Length / 2, data.Length - data.Length / 2);
                // The answer carries its own two-byte length, and the loop keeps reading because
                // one Read may return fewer bytes than asked.
                int length = pipe.ReadByte() * 256 + pipe.ReadByte();
                byte[] answer = new byte[length];
                for (int read = 0; read < length; )
                    read += pipe.Read(answer, read, length - read);
                return Encoding.Unicode.GetString(answer);
            }
        }

        // A plugin that sends these bytes and hangs up without waiting for the answer.
        public static void HangUpPipe(byte[] sent)
        {
            using (NamedPipeClientStream pipe = ConnectPipe())
                pipe.Write(sent, 0, sent.Length);
        }

        // The client as a user starts it: it logs in and serves the pipe.
        public static Process StartClient()
        {
            return Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ToolBoxClient.exe") + "\" artist secret") { UseShellExecute = false });
        }

        public static string ScriptRequestJson()
        {
            return ToolBoxClient.StringAndJsonConvert.StructToJson(new ScriptRequest { msNumber = "10000001", maxVersioin = "2020", varyVersion = "1", maxNeedExcuteFunctionNum = "0" });
        }
    }

    public class LoginAndPipeTests
    {
        public LoginAndPipeTests()
        {
            // xUnit builds a new instance for each test, so these steps run before every test, and
            // the shared static abnormal-exit flag starts each test false.
            new LogRecord();
            ToolServer.Start();
            AbnormalStateCheck.checkabnormalExit = false;
        }

        [Fact]
        public void LoginIsAcceptedRefusedOrUnanswered()
        {
            Assert.Equal(1, ToolServer.Login("secret"));
            Assert.Equal(0, ToolServer.Login("wrong"));
            ToolServer.Stop();
            // With the server stopped, the login goes unanswered: it gives -1 and counts exactly
            // one more timeout, and the finally restarts the server for later tests.
            int timeouts = ToolBoxHttpService.timeoutTimes;
            try
            {
                Assert.Equal(-1, ToolServer.Login("secret"));
                Assert.Equal(timeouts + 1, ToolBoxHttpService.timeoutTimes);
            }
            finally { ToolServer.Start(); }
        }

        // Both protocols in one test, one after the other: only one pipe server may listen at a time.
        [Fact]
        public void PipeRequestsGetTheServersAnswerInBothProtocols()
        {
            Process client = Client.StartClient();
            try
            {
                // The script request's JSON is passed through ClientSupport's StructToJson once
                // more before it becomes the content of a code 1 request.
                string scriptRequest = "{\"code\":1,\"content\":" + ClientSupport.StringAndJsonConvert.StructToJson(Client.ScriptRequestJson()) + "}";
                Assert.Equal("noright", Client.AskPipe(scriptRequest));
                // A plugin that hangs up before its request, or before the answer: the client serves on.
                Client.HangUpPipe(new byte[0]);
                Client.HangUpPipe(Client.Frame(scriptRequest));
                Assert.Contains("render teapot", Client.AskPipe("{\"code\":2,\"content\":\"render teapot\"}"));
                // After another login as artist ends the client's session, the same request gets 0
                // instead of noright.
                ToolServer.LoginElsewhere();
                Assert.Equal("0", Client.AskPipe(scriptRequest));
            }
            finally
            {
                // WaitForExit lets the client's pipe go before the in-process server below creates
                // one under the same name.
                client.Kill();
                client.WaitForExit();
            }

            Assert.Equal(1, ToolServer.Login("secret"));
            // The older protocol is served in this process after a login here, taking
            // colon-separated fields instead of JSON; as a background thread, it does not keep the
            // test run alive.
            Thread older = new Thread(ToolBoxClient.PipeWork.WaitData);
            older.IsBackground = true;
            older.Start();
            // With the 500 ms pause, the request arrives in two writes and still gets noright; the
            // request below, with only two fields, gets 0.
            Assert.Equal("noright", Client.AskPipe("10000001:2020:1:0", 500));
            Client.HangUpPipe(Client.Frame("10000001:2020:1:0"));
            Assert.Equal("0", Client.AskPipe("10000001:2020"));
        }

        [Fact]
        public void HeartbeatTickIsLogged()
        {
            Assert.Equal(1, ToolServer.Login("secret"));
            Client.Tick(Client.Session(), "aliveTimer_Elapsed");
            // The entry ends with a newline followed by a carriage return, in that order.
            Assert.EndsWith("I'm still alive\n\r", Client.TodaysLog("ClientInfo.txt"));
        }

        [Fact]
        public void LogRecordWritesTheDaysInfoAndErrorLogs()
        {
            LogRecord.WriteInfo("info entry");
            try { throw new InvalidOperationException("error entry"); }
            catch (Exception e) { LogRecord.WriteLogTxt(e); }
            Assert.Contains("info entry", Client.TodaysLog("ClientInfo.txt"));
            Assert.Contains("error entry", Client.TodaysLog("ClientErrLog.log"));
        }
    }

    public class HttpResponseOptionTests
    {
        static string Encrypt(string script)
        {
            using (DES des = DES.Create())
            {
                // Key and IV are both the UTF-8 bytes of the first eight characters, the 8 bytes
                // that DES takes when those characters are ASCII; .NET's defaults give CBC mode
                // with PKCS7 padding, and the result is returned as Base64.
                des.Key = des.IV = Encoding.UTF8.GetBytes(Support.GetDecryptWords().Substring(0, 8));
                byte[] plain = Encoding.UTF8.GetBytes(script);
                return Convert.ToBase64String(des.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length));
            }
        }

        static string Md5(string text)
        {
            using (MD5 md5 = MD5.Create())
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(text)).Select(b => b.ToString("x2")));
        }

        // A paid answer: built here in test code alone, the stand-in server never grants the right.
        static string PaidAnswer(string message, string md5)
        {
            // The values go in without escaping, which works because Base64 and hex contain no
            // quote or backslash.
            return "{\"onlineState\":\"1\",\"usingRight\":\"1\",\"ms_message\":\"" + message + "\",\"MD5\":\"" + md5 + "\"}";
        }

        [Fact]
        public void ServiceAnswersFollowOnlineStateRightAndMd5()
        {
            AbnormalStateCheck.checkabnormalExit = false;
            string cipher = Encrypt("box width:10");
            Assert.Equal("box width:10", new HttpResponseOption(PaidAnswer(cipher, Md5(cipher)), HttpService.HttpServiceCode).httpResponse);
            // A wrong MD5 gives an empty answer; any message box it raises is closed here so that
            // the test does not block.
            Client.AnswerMessageBoxes(() =>
                Assert.Equal("", new HttpResponseOption(PaidAnswer(cipher, Md5("other")), HttpService.HttpServiceCode).httpResponse));
            // Online without the right gives noright and leaves the abnormal-exit flag alone;
            // offline gives an empty answer and sets the flag, so the test resets it afterwards.
            Assert.Equal("noright", new HttpResponseOption("{\"onlineState\":\"1\",\"usingRight\":\"0\"}", HttpService.HttpServiceCode).httpResponse);
            Assert.False(AbnormalStateCheck.checkabnormalExit);

            Assert.Equal("", new HttpResponseOption("{\"onlineState\":\"0\",\"usingRight\":\"0\"}", HttpService.HttpServiceCode).httpResponse);
            Assert.True(AbnormalStateCheck.checkabnormalExit);
            AbnormalStateCheck.checkabnormalExit = false;
        }

        [Fact]
        public void LoginAndOnlineAnswers()
        {
            Assert.Equal("1", new HttpResponseOption("{\"login_message\":\"1\"}", 1).httpResponse);
            // An online answer to the alive code gives OK and resets the timeout count, here from
            // 4 to 0.
            ToolBoxHttpService.timeoutTimes = 4;
            Assert.Equal("OK", new HttpResponseOption("{\"onlineState\":\"1\"}", HttpService.HttpAliveCode).httpResponse);
            Assert.Equal(0, ToolBoxHttpService.timeoutTimes);
        }

        [Fact]
        public void JsonDeserializeReadsCommitPath()
        {
            // The JSON text holds the path with a doubled backslash, an escape that deserializes
            // to the single backslash the last assertion checks.
            CommitPath path = CGNetSession.JsonDeserialize<CommitPath>("{\"externalfiles\":[{\"file\":\"chair.max\",\"path\":\"D:\\\\models\"}],\"renderfiles\":\"chair.rps\"}");
            Assert.Equal("chair.rps", path.renderfiles);
            Assert.Equal("chair.max", path.externalfiles.Single().file);
            Assert.Equal("D:\\models", path.externalfiles.Single().path);
        }
    }
}
