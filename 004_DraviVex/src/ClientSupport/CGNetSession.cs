/*
 * Keeps a client session alive against a server with four System.Timers timers: a heartbeat, an
 * automatic re-login, an hourly notice poll and a per-minute file synchronisation. initTimers must
 * run before any enable method, because those methods dereference the timer fields. When the
 * heartbeat gets an empty reply it disables itself and raises networkDisconnectHandler on a new
 * thread. The default disconnect handler shows an offline message and then switches on the
 * re-login timer, which starts do_relogin with the stored credentials and passes the result code
 * to loginHandler. Elapsed callbacks run on thread-pool threads, so every handler here runs off
 * the UI thread.
 */
using System;
using System.Text;
using System.Runtime.Serialization.Json;
using System.IO;
using System.Timers;
using System.Web;
using System.Windows.Forms;
using System.Threading;
using System.Threading.Tasks;
using System.Security.Cryptography;
using DraviVex;
using Timer = System.Timers.Timer;
using ToolBoxClient;

namespace ClientSupport
{
    public class CGNetSession
    {
        public delegate void LoginHandler(int code);
        public delegate void NetworkDisconnectHandler();
        public delegate void NoticeHandler(int id, string text);
        public delegate void LoginExceptionHandler();

        /// <summary>
        /// These stay null until initTimers creates them, so calling any enable method earlier
        /// throws NullReferenceException.
        /// </summary>
        private Timer aliveTimer;
        private Timer autoReloginTimer;
        private Timer updateNoticeTimer;
        private Timer synchroniseDataTimer;

        public event LoginHandler loginHandler;
        public event NetworkDisconnectHandler networkDisconnectHandler;
        public event NoticeHandler noticeHandler;
        public event LoginExceptionHandler loginExceptionHandler;
        /// <summary>
        /// Assigning the private defaults means every event has a target, so the unguarded
        /// invocations elsewhere never hit null; outside subscribers added with += run after the
        /// default, not instead of it.
        /// </summary>
        public CGNetSession()
        {
            loginHandler = default_login_handler;
            networkDisconnectHandler = default_networkdisconnect_handler;
            noticeHandler = default_notice_handler;
            loginExceptionHandler = default_exception_offline;
        }

        /// <summary>
        /// Each timer is created disabled with AutoReset true, so once enabled it fires repeatedly
        /// until it is switched off again.
        /// </summary>
        public void initTimers()
        {
            //本地心跳线程，每20s和服务器通信一次，检测网络连通性
            aliveTimer = new Timer(20 * 1000);
            aliveTimer.Elapsed += new ElapsedEventHandler(aliveTimer_Elapsed);
            aliveTimer.AutoReset = true;
            aliveTimer.Enabled = false;


            //自动重连定时器，网络连接异常后，定时执行重新连接
            autoReloginTimer = new Timer(3 * 60 * 1000);
            autoReloginTimer.Elapsed += new ElapsedEventHandler(autoReloginTimer_Elapsed);
            autoReloginTimer.AutoReset = true;
            autoReloginTimer.Enabled = false;

            //公告更新定时器，每隔一个小时获取一次，每次都会和本地公告ID比较，有变动就会更新
            updateNoticeTimer = new Timer(60 * 60 * 1000);
            updateNoticeTimer.Elapsed += new ElapsedEventHandler(updateNoticeTimer_Elapsed);
            updateNoticeTimer.AutoReset = true;
            updateNoticeTimer.Enabled = false;

            //数据同步定时器，每分钟同步一次用户的组件文档文件
            synchroniseDataTimer = new Timer(60 * 1000);
            synchroniseDataTimer.Elapsed += new ElapsedEventHandler(SynchroniseDataTimer_Elapsed);
            synchroniseDataTimer.AutoReset = true;
            synchroniseDataTimer.Enabled = false;
        }
        //此处开启是为了支持用户注销操作（没有退出，只是注销会话，故停止定时器）
        public void enableAliveTimer(bool enabled)
        {
            aliveTimer.Enabled = enabled;
        }
        public void enableAutoReloginTimer(bool enabled)
        {
            autoReloginTimer.Enabled = enabled;
        }
        public void enableNoticeTimer(bool enabled)
        {
            updateNoticeTimer.Enabled = enabled;
        }
        public void enableSynchroniseDataTimer(bool enabled)
        {
            synchroniseDataTimer.Enabled = enabled;
        }


        /// <summary>
        /// A dedicated thread lets the timer callback return immediately. A new Thread is
        /// foreground by default, so it keeps the process alive until Login returns.
        /// </summary>
        public void LaunchReLoginThread()
        {
            Thread thread = new Thread(new ThreadStart(do_relogin));
            thread.Start();
        }

        /// <summary>
        /// Runs on the caller's thread; the default handler marshals onto the form itself.
        /// </summary>
        public void raiseLoginExceptionHandler()
        {
            loginExceptionHandler();
        }
        private void default_login_handler(int code)
        {
        }

        private void show_offline()
        {
            MulitLanguage lang = new MulitLanguage();
            string msg2 = lang.GetText("UserOffline_Tip");
            CGToolBoxForm.Show(msg2);
        }

        private void default_networkdisconnect_handler()
        {
            // The Wait holds this thread until show_offline returns, so the re-login timer is
            // enabled only after the offline message has been shown.
            var task = Task.Run(()=> { show_offline(); });
            task.Wait();
            autoReloginTimer.Enabled = true;//网络连接断开，打开自动重连开关
        }

        private void default_notice_handler(int id, string text)
        {
            
        }

        private void close_main_form(Form win)
        {
            if (win != null)
            {
                MessageBox.Show("您的账号已异常离线，可能是异地登录，请重新登录！", "sorry");    //先提示再关闭主窗口，关闭后消息循环即结束
                win.Close();
                win.Dispose();
            }      
        }
        /// <summary>
        /// Picks mainPanel first, or mainPanel19 if it is null, and clears the chosen static
        /// reference so a second call will not close the same form again. Invoke runs
        /// close_main_form on the form's UI thread and blocks until it finishes. If both references
        /// are null, nothing happens.
        /// </summary>
        private void default_exception_offline()
        {
            Form win = null;
            if (ClientMainPanelValue.mainPanel != null)
            {
                win = ClientMainPanelValue.mainPanel;
                ClientMainPanelValue.mainPanel = null;
            }
            else if (ClientMainPanelValue.mainPanel19 != null)
            {
                win = ClientMainPanelValue.mainPanel19;
                ClientMainPanelValue.mainPanel19 = null;
            }
            if (win != null)
            {
                win.Invoke(new EventHandler(delegate
                {
                    close_main_form(win);
                }));
            }
        }
        /// <summary>
        /// 网络心跳线程，每20s向服务器发起一次检测｛这里的发送数据格式没有进行严格的定义｝
        /// 不会对服务器造成压力，因为只是一个短的请求
        /// 发送后，检测返回值，正常返回数据，说明网络正常，异常则表示网络异常，需要进行网络重连
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void aliveTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            
            // The heartbeat runs only while the shared timeout counter is below 10; at 10 or more
            // it turns itself off without raising the disconnect event.
            if (ToolBoxHttpService.timeoutTimes < 10)
            {
                // 构造请求数据
                ScriptRequest requestParams = new ScriptRequest();
                requestParams.msNumber = "00000000";
                string requestContent = StringAndJsonConvert.StructToJson(requestParams);
                HttpService http = new HttpService(HttpService.HttpService_LogaliveAddress, requestContent, HttpService.HttpAliveCode);
                string result = http.result;
                // Any non-empty reply counts as alive; its content is not inspected.
                if (result != null && result != "")
                {
                    LogRecord.WriteInfo("I'm still alive");
                }
                else
                {
                    LogRecord.WriteInfo("No Server Response");


                    //超时情况下，关闭网络心跳线程，进入重连过程
                    aliveTimer.Enabled = false;
                    // The handler gets its own thread because the default one blocks on the
                    // offline message, and the timer callback should not wait for it.
                    Thread net_disconnect = new Thread(new ThreadStart(() =>
                    {
                        networkDisconnectHandler();
                    }));
                    net_disconnect.Start();

                }
            }
            else
            { 
                //超时达到10次，停止心跳
                aliveTimer.Enabled = false;
            }
                

    }
        /// <summary>
        /// 获取公告内容
        /// </summary>
        /// <param name="id"></param>
        /// <param name="content"></param>
        /// <returns></returns>
        public bool getNotice(out int id, out string content)
        {
            // Presetting the outputs means every false return leaves id at -1 and content at null.
            id = -1;
            content = null;
            try
            {
                ToolBoxHttpRequest request = new ToolBoxHttpRequest(HttpService.HttpService_GetNotice);
                string result = request.getResult();
                JsonAnalysis js = new JsonAnalysis(result);
                string statusText = js.getStringValue("status");
                // int.Parse throws on a missing or non-numeric status or id; the catch logs it and
                // the method returns false.
                int status = int.Parse(statusText);
                // Only status 0 counts as success; any other value falls through to return false.
                if (status == 0)
                {
                    string _id = js.getStringValueSecond("data", "id");
                    content = js.getStringValueSecond("data", "content");
                    id = int.Parse(_id);
                    return true;
                }
            }
            catch (Exception e)
            {
                LogRecord.WriteLogTxt(e);
            }
            return false;
        }


        /// <summary>
        /// 公告更新定时器，每隔一个小时获取一次
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void updateNoticeTimer_Elapsed(object sender, ElapsedEventArgs e)
        {

            int id;
            string content;
            // noticeHandler is called on every successful fetch, even when the id is unchanged;
            // failed fetches are only logged inside getNotice.
            if (getNotice(out id, out content))
            {
                noticeHandler(id, content);
            }
        }

        /// <summary>
        /// 重新登录主工程服务器
        /// </summary>
        private void do_relogin()
        {
            // Credentials are read from the static ClientMainPanelValue fields at the moment this
            // runs, so later changes to them affect the next attempt.
            ReLogin login_ = new ReLogin();
            User user = new User();
            user.name = ClientMainPanelValue.uname;
            user.password = ClientMainPanelValue.upwd;
            user.macaddr = HardwareOptions.GetMacaddr();
            int code = login_.Login(user);//仅仅只是登录
            // The re-login timer is not stopped here, whatever the code; it keeps firing until
            // enableAutoReloginTimer(false) is called, typically from a loginHandler subscriber.
            loginHandler(code);
        }
        private void autoReloginTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            LaunchReLoginThread();
        }
        /// <summary>
        /// 检验同步文件
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        public static string GetFileHash(string file)
        {
            // The using block closes the stream even if hashing throws. For example, bytes 0xAB,
            // 0x01 become "AB-01" from BitConverter, then "AB01" without dashes, then "ab01"; a
            // full SHA-1 gives 40 lowercase hex characters.
            using (FileStream fs = File.OpenRead(file))
            {
                SHA1 sha1 = new SHA1Managed();
                var hashBytes = sha1.ComputeHash(fs);
                string hash = BitConverter.ToString(hashBytes).Replace("-", string.Empty);
                return hash.ToLower();
            }

        }
        /// <summary>
        /// 同步数据的线程，涉及组件、案例、文档等数据的软件自动更新便捷使用
        /// 目前使用HTTP访问，故不会造成压力
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SynchroniseDataTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                // A null list skips the whole tick; the next tick asks again.
                string result = FilesUploadAndDownload.GetUserSetsList();
                IniOptions ini = new IniOptions();
                if (result != null)  //当返回值不为空，说明服务器返回了组件文档的地址列表
                {
                    //第一步   取得返回ID列表,反序列化字符串json->userFile[]
                    userFile[] arrUserFile = JsonDeserialize<userFile[]>(result);


                    //第二步   查看本地是否存在指定文件夹 
                    string corePath = DraviVex.FileOptions.GetProjectDrive() + "//rps";     //用户组件文档文件存储位置
                    // When the folder did not exist, every listed file is downloaded without any
                    // hash check.
                    if (!Directory.Exists(corePath))
                    {
                        Directory.CreateDirectory(corePath);
                        foreach (userFile eachFile in arrUserFile)
                        {
                            //调取服务器接口 请求文件下载回来
                            FilesUploadAndDownload.GetFile(corePath, eachFile.name, eachFile.id);
                        }
                    }
                    else
                    {
                        //在已经存在的文件夹中比较哈希值，本地没有相同文件时才下载
                        foreach (userFile eachFile in arrUserFile)
                        {
                            // Each server entry rehashes every local file, so one tick reads
                            // listed × local files; a match is by content alone, whatever the
                            // local file's name.
                            DirectoryInfo dirInfo = new DirectoryInfo(corePath);
                            bool found = false;
                            foreach (FileInfo localFile in dirInfo.GetFiles())
                            {
                                LogRecord.WriteInfo(eachFile.hash);
                                LogRecord.WriteInfo(GetFileHash(corePath + "//" + localFile.Name));
                                if (eachFile.hash == GetFileHash(corePath + "//" + localFile.Name))
                                {
                                    found = true;
                                }
                            }
                            // Downloads only when no local file has the same content hash.
                            if (!found)
                            {
                                FilesUploadAndDownload.GetFile(corePath, eachFile.name, eachFile.id);
                            }
                        }
                        // This ini copy is reached only when the folder already existed at the
                        // start of the tick.
                        string iniOldPath = corePath + "start.ini";   //下载下来的对应的服务器环境启动文件
                        string iniNewPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\ToolBoxClient\\start.ini";   //本地启动文件
                        if (File.Exists(iniOldPath))
                        {
                            // The copy overwrites the local start.ini and updates the project
                            // settings only when both files are present; otherwise nothing is
                            // written.
                            if (File.Exists(iniNewPath))
                            {
                                File.Copy(iniOldPath, iniNewPath, true);
                                ini.SetProjectDrive((int)IniOptions.ToolBoxStruct.bindproject, "1");
                                ini.SetProjectDrive((int)IniOptions.ToolBoxStruct.workPath, corePath);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure is logged and swallowed, so the timer keeps running and the next
                // tick retries.
                LogRecord.WriteLogTxt(ex);
            }
        }
        /// <summary>
        /// ReadObject throws on malformed JSON or a type mismatch, and Encoding.GetBytes throws
        /// ArgumentNullException on a null string; callers such as the sync tick rely on their own
        /// catch for both cases.
        /// </summary>
        public static T JsonDeserialize<T>(string jsonString)
        {
            //先创建需要转换的对象并确定他的类型，再把json字符串转换成字节，写入读取，最后返回对象 
            DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(T));
            MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes(jsonString));
            T obj = (T)ser.ReadObject(ms);
            return obj;
        }
    }
}
