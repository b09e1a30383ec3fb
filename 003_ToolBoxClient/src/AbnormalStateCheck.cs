/*
 * Polls a static flag every 5 ms until other client code sets it, then calls abnormalOffline. That
 * method acts only if ClientMainPanel.abnormalState is still false: it sets it, shows a message
 * box and ends the process.
 */
using System;
using System.Threading;
using System.Windows.Forms;

namespace ToolBoxClient
{
    public class AbnormalStateCheck
    {
        public static bool checkabnormalExit;
        public delegate void CallBackDelegate();
        public void CheckIfAbnormalExit()
        {
            // Blocks the calling thread. HttpResponseOption sets this flag when the server reports
            // the session offline.
            while(!checkabnormalExit)
            {
                System.Threading.Thread.Sleep(5);
            }
            CallBackDelegate myDele = new CallBackDelegate(abnormalOffline);
            myDele();
        }
        private void abnormalOffline()
        {
            if (!ClientMainPanel.abnormalState)
            {
                ClientMainPanel.abnormalState = true;
                MessageBox.Show("您的账号已异地登录，请重新登录！", "sorry");
                Environment.Exit(0);
            }
            
        }
    }
}
