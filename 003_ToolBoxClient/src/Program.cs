/*
 * Starts the client from a user name and password given on the command line. It logs in with the
 * machine's MAC address; unless the server accepts, it shows a localized message and exits. After
 * a successful login it starts background threads for the pipe and for the abnormal-exit check,
 * starts the session timers and runs the main window. The credentials and the main window are kept
 * in ClientMainPanelValue, and the window is stored there before the session starts.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using ClientSupport;
using DraviVex;

namespace ToolBoxClient
{
    static class Program
    {
        /// <summary>
        /// ToolBoxClient.exe 用户名 密码
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            new LogRecord();
            // Both arguments are required; with fewer, the indexing throws
            // IndexOutOfRangeException.
            ClientMainPanelValue.uname = args[0];
            ClientMainPanelValue.upwd = args[1];

            User user = new User();
            user.name = ClientMainPanelValue.uname;
            user.password = ClientMainPanelValue.upwd;
            user.macaddr = HardwareOptions.GetMacaddr();
            int code = new ReLogin().Login(user);
            if (code != 1)
            {
                MulitLanguage lang = new MulitLanguage();
                // Login returns 0 when the server rejects the user, so 0 shows the wrong-password
                // text, while -1 (no reply) shows the server-error text.
                MessageBox.Show(lang.GetText(code == 0 ? "InCorrectPassWord" : "ServerError"));
                return;
            }

            Thread pipeThread = new Thread(ClientSupport.PipeWork.WaitData);
            // Background threads do not keep the process alive, so closing the main window ends
            // Application.Run and the program.
            pipeThread.IsBackground = true;
            pipeThread.Start();
            Thread abnormalThread = new Thread(new AbnormalStateCheck().CheckIfAbnormalExit);
            abnormalThread.IsBackground = true;
            abnormalThread.Start();

            ClientMainPanel mainPanel = new ClientMainPanel();
            ClientMainPanelValue.mainPanel = mainPanel;
            StartSession();
            Application.Run(mainPanel);
        }

        /// <summary>
        /// 会话：重新登录、公告的处理，心跳、公告与数据同步定时器开启
        /// </summary>
        internal static CGNetSession StartSession()
        {
            CGNetSession session = new CGNetSession();
            // A code of 1 stops automatic re-login and resumes the alive timer, and 0 raises the
            // login exception; any other code, such as -1, changes nothing, so retrying continues.
            session.loginHandler += reloginCode =>
            {
                if (reloginCode == 1)   //重新登录成功
                {
                    session.enableAutoReloginTimer(false);
                    session.enableAliveTimer(true);
                }
                else if (reloginCode == 0) //服务器拒绝该用户
                {
                    session.raiseLoginExceptionHandler();
                }
            };
            // The closure keeps the last shown id, so notices with ids 5, 5, 6 show only 5 and 6;
            // the -1 start lets the first real notice through.
            int lastNoticeId = -1;
            session.noticeHandler += (id, content) =>
            {
                if (id != lastNoticeId) //公告有变动才显示
                {
                    lastNoticeId = id;
                    CGToolBoxForm.Show(content);
                }
            };
            session.initTimers();
            session.enableAliveTimer(true);
            session.enableNoticeTimer(true);
            session.enableSynchroniseDataTimer(true);
            return session;
        }
    }
}
