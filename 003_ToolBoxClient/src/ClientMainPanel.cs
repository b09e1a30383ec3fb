/*
 * Empty Windows Forms main window, captioned ToolBoxClient; Program passes it to Application.Run.
 */
using System.Windows.Forms;

namespace ToolBoxClient
{
    // >>>客户端主窗口
    public class ClientMainPanel : Form
    {
        public static bool abnormalState;   //已因异常离线而提示退出

        public ClientMainPanel()
        {
            this.Text = "ToolBoxClient";
        }
    }
}
