/*
 * A lookup table of UI strings, each key mapped to a two-entry array where index 0 is Chinese and
 * index 1 is English. GetText picks the index from the Language value stored under the current
 * user's registry settings, and it reads the registry again on every call. The static InMax
 * variants build a whole new instance, and so the whole table, on each call. Failures fall back to
 * language 0 or the text "error" instead of throwing.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;
using System.Windows.Forms;


namespace DraviVex
{
    public class MulitLanguage
    {

        /// <summary>
        /// Every array must have both entries, since the language index can be 0 or 1.
        /// Dictionary.Add throws on a duplicate key, so a repeated key makes the constructor throw.
        /// </summary>
        Dictionary<string, string[]> MulitLanguages = new Dictionary<string, string[]>();

        public MulitLanguage()
        {
            MulitLanguages.Add("Tools", new string[] { "小工具", "Tools" });
            MulitLanguages.Add("MaxExcetpionFix", new string[] { "Max异常修复:", "MaxFix:" });
            MulitLanguages.Add("FixVersion", new string[] { "修复版本:", "FixVersion:" });
            MulitLanguages.Add("Fix", new string[] { "修复", "Fix" });

            MulitLanguages.Add("FileVersionConvert", new string[] { "版本转换(beta):", "FileVersionConvert:" });
            MulitLanguages.Add("OpenFile", new string[] { "提交" , "Upload" });

            MulitLanguages.Add("ConvertTips", new string[] { "版本转换:请选择一个Max文件进行转换", "Please Choose a Max File to Convert version" });
            MulitLanguages.Add("ZipFile", new string[] { "文件压缩中", "Zipping File" });
            MulitLanguages.Add("MaxFileUpload", new string[] { "文件上传中", "Max File Uploading" });
            MulitLanguages.Add("UpLoadSucces", new string[] { "上传成功等待转换", "Waiting Convert" });
            MulitLanguages.Add("ServerBusy", new string[] { "服务器繁忙，请稍候再试", "Server Is Busy Now,Try Later" });
            MulitLanguages.Add("ResqureTimeOut", new string[] { "请求超时，请检查网络!", "Resqure Time Out,Plese Check NetWork!" });
            MulitLanguages.Add("DownLoading", new string[] { "转换完成下载中", "Convert Succes,Downloading" });
            MulitLanguages.Add("Converting" , new string[] { "转换中", "Converting" });
            MulitLanguages.Add("Converfailed", new string[] { "转换失败", "Conver Failed" });
            MulitLanguages.Add("DownLoadSucces", new string[] { "下载完成", "DownLoadSucces" });

            MulitLanguages.Add("DownLoadfailed", new string[] { "下载失败", "DownLoad Failed" });
            MulitLanguages.Add("UploadError", new string[] { "文件上传异常", "UploadError" });
            MulitLanguages.Add("Download", new string[] { "下载","Download" });
            MulitLanguages.Add("HasUnDownload", new string[] { "存在历史转换文件未下载，请点击下载后自动下载到工程文件夹" , "The history conversion file was not downloaded,Please Click Download Button" });
            MulitLanguages.Add("TaskBusy", new string[] { "已有任务在执行，请之前任务完成后再提交", "ConvertError,Try Later" });

            MulitLanguages.Add("Shown", new string[] { "显示", "Show" });
            MulitLanguages.Add("SwitchUser", new string[] { "切换用户", "SwitchUser" });
            MulitLanguages.Add("Exit", new string[] { "退出", "Exit" });
            MulitLanguages.Add("Reconnect", new string[] { "重新连接", "Reconnect" });
            MulitLanguages.Add("CGOffline", new string[] { "CG Magic-离线", "CGMagic-Offline" });
            MulitLanguages.Add("UserOffline_Tip", new string[] { "您的账号已异常离线，可能是异地登录，请重新登录！", "Your account is offline or login in another place ,Please Reconnect!" });
            MulitLanguages.Add("FileSizeOver3GB", new string[] { "文件过大请拆分模型小于3GB", "Filesize over than 3GB,Please Split your maxfile!" });
            MulitLanguages.Add("ExitApplication", new string[] { "是否确认退出程序?", "Be Sure If You Want To Exit Application" });

            //Login Page
            MulitLanguages.Add("User/Phone", new string[] { "用户名 / 手机号", "UserName/mobilePhone" });
            MulitLanguages.Add("PassWord", new string[] { "密码", "Password" });
            MulitLanguages.Add("Login", new string[] { "登入", "Login" });
            MulitLanguages.Add("RemenberPassword", new string[] { "记住密码", "RemenberPassword" });
            MulitLanguages.Add("AutoLogin", new string[] { "自动登入", "AutoLogin" });
            MulitLanguages.Add("NoRegister", new string[] { "还没有账号?", "No Register?" });
            MulitLanguages.Add("Register", new string[] { "立即注册", "Register Now" });
            MulitLanguages.Add("ForgetPassword", new string[] { "忘记密码", "Forget Password" });
            MulitLanguages.Add("PassWord_Empty", new string[] { "用户名密码不可为空，请重新输入", "Please Checked Username or Password!" });
            MulitLanguages.Add("InCorrectPassWord", new string[] { "用户名密码错误，请重新输入", "Username or Password are incorrect!" });
            MulitLanguages.Add("ServerError", new string[] { "服务器连接失败，请查看您的本地网络连接", "Connect to server error,Please Checke the NetWork!" });
            MulitLanguages.Add("conServerError", new string[] { "服务器连接失败", "Connect to server error!" });
            MulitLanguages.Add("LoginTooMuch", new string[] { "用户名密码错误次数过多，请输入验证码", "User name and password error too many times, please enter the verification code!" });
            MulitLanguages.Add("ServerConError", new string[] { "抱歉，服务器连接失败，请检查网络后重试", "Sorry, the server connection failed, please check the network and try again!" });
            MulitLanguages.Add("Enterverification", new string[] { "请输入验证码", "Please enter the verification code!" });

            //Main Page
            MulitLanguages.Add("Optimization", new string[] { "场景\n优化", "Optimization" });
            MulitLanguages.Add("Render", new string[] { "渲染", "Render" });
            MulitLanguages.Add("Model", new string[] { "模型", "Model" });
            MulitLanguages.Add("Material", new string[] { "材质", "Material" });
            MulitLanguages.Add("Light", new string[] { "灯光", "Light" });
            MulitLanguages.Add("Camera", new string[] { "相机", "Camera" });
            MulitLanguages.Add("File", new string[] { "文件\n管理", "File" });
            MulitLanguages.Add("Copy", new string[] { "复制", "Copy" });
            MulitLanguages.Add("Other", new string[] { "其他", "Other" });
            MulitLanguages.Add("Fast", new string[] { "快捷\n操作", "Fast" });
            MulitLanguages.Add("MagicCylaFen", new string[] { "云渲染", "MagicCylaFen" });

        }
        public int GetLanguageID()
        {
            try
            {
                string strResult = "";
                RegistryKey reg = Registry.CurrentUser;
                string key = @"SOFTWARE\\Valroro\\dravivexs\\Settings";
                // The key is opened with write access even though it is only read. If the key does
                // not exist, the null-conditional skips GetValue.
                using (RegistryKey run = reg.OpenSubKey(key, true))
                    strResult = Convert.ToString(run?.GetValue("Language"));    //没有该项时为""，使用中文
                // Only the exact lowercase strings match; any other value, such as "EN_US", falls
                // through to Chinese.
                if (strResult == "zh_cn")
                {
                    return 0;
                }
                else if (strResult == "en_us")
                {
                    return 1;
                }
                else {
                    return 0;
                }
            }
            catch (Exception ex)
            {
                // Any exception while opening or reading the key, such as being denied write
                // access, shows its text in a message box and then falls back to 0 below.
                MessageBox.Show(ex.ToString());

            }

            return 0;
        }
        public string GetText(string key) {
            try
            {
                // Because the registry is read here on each lookup, a change to the language
                // setting applies to the next string fetched.
                int lang = GetLanguageID();
                // A missing key throws KeyNotFoundException, which the catch turns into the
                // literal "error".
                return MulitLanguages[key][lang];
            }
            catch (Exception e)
            {
                return "error";
            }
        }
        public static int GetLanguageIDInMax() {
            try
            {
                // The constructor is inside the try, so a failure while building the table also
                // yields 0. GetLanguageID already handles its own registry errors.
                MulitLanguage multiLanguage = new MulitLanguage();
                return multiLanguage.GetLanguageID();
            }
            catch (Exception e)
            {
                return 0;
          
            }
        }
        public static string GetTextInMax(string key)
        {
            try
            {
                MulitLanguage multiLanguage = new MulitLanguage();
                int lang = multiLanguage.GetLanguageID();
                // This reaches the private table through the instance, which is allowed because
                // the method belongs to the same class.
                return multiLanguage.MulitLanguages[key][lang];
            }
            catch (Exception e)
            {
                return "error";
            }
        }
    }
}
