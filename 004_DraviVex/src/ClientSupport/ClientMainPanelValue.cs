/*
 * Static fields shared by the whole process; Program stores the command-line user name, password
 * and main window here.
 */
using System.Windows.Forms;

namespace ClientSupport
{
    // >>>客户端主窗口与当前用户的共享状态
    public class ClientMainPanelValue
    {
        public static Form mainPanel;               //客户端主窗口
        public static Form mainPanel19;
        public static string uname;                 //当前登录用户名
        public static string upwd;                  //当前登录密码
        public static CGToolBoxForm tbMessageBox;   //当前显示的提示框
        public static bool messageboxshowstate;     //提示框已关闭
    }
}
