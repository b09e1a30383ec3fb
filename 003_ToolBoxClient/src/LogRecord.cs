/*
 * Writes two daily text logs under the user's ApplicationData\ToolBoxClient folder: general
 * messages appended by WriteInfo and exception details appended by WriteLogTxt. The constructor
 * creates the folder and today's info file and sets the static logPath. WriteInfo builds its path
 * from logPath, so a LogRecord must be constructed before WriteInfo is called. File names come
 * from year, month and day, so each day starts a new file.
 */
using System;
using System.IO;

namespace ToolBoxClient
{
    public class LogRecord
    {
        #region 变量

        public static string logPath;

        #endregion

        #region 构造方法

        public LogRecord()
        {
            string rootPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            string logFilePath = rootPath + @"\ToolBoxClient";
            DirectoryInfo dirinfo = new DirectoryInfo(logFilePath);
            if (!dirinfo.Exists)
            {
                dirinfo.Create();
            }
            logPath = logFilePath;
            // Month and day are not zero padded, so month 3 and day 5 give "-3-5" rather than
            // "-03-05". WriteInfo builds the same name, so both must stay in step.
            string fileName = DateTime.Now.Year + "-" + DateTime.Now.Month + "-" + DateTime.Now.Day + "_" + "ClientInfo.txt";

            string path = Path.Combine(logPath, fileName);
            if (File.Exists(path))
            {
                if (path.Length > 10485760)
                {
                    File.Move(path, Directory.GetCurrentDirectory() + DateTime.Now.TimeOfDay + @"\_ClientInfo.txt");
                    File.Create(path).Dispose();
                }
            }
            else
            {
                // Creating an empty file here means WriteInfo always appends to an existing file
                // for the day the constructor ran.
                File.Create(path).Dispose();
            }
        }

        #endregion

        #region 网站运营日志

        /// <summary>
        /// 网站运营日志（写入txt格式）
        /// </summary>
        /// <param name="inputMessage">写入消息</param>

        public static void WriteInfo(string inputMessage)
        {
            string fileName = DateTime.Now.Year + "-" + DateTime.Now.Month + "-" + DateTime.Now.Day + "_" + "ClientInfo.txt";

            string filePath = Path.Combine(logPath, fileName);

            StreamWriter sw = new StreamWriter(filePath, true); //参数true:文件若存在则在原始文件内容后添加新的内容

            sw.BaseStream.Seek(0, SeekOrigin.End);   //用来指定从文件的开始还是结尾计算偏移量 

            // Each entry is a "Log Entry" header, the long time and long date, then the message,
            // separated with "\n\r".
            sw.Write("\n\rLog Entry : ");
            //日志写入时间              
            sw.Write("{0} {1} \n\r", DateTime.Now.ToLongTimeString(),
            DateTime.Now.ToLongDateString());
            sw.Write(inputMessage + "\n\r");//写入提取的信息
            sw.Flush();
            sw.Close();
        }

        #endregion
        #region 功能性日志
        /// <summary>
        /// 功能性日志（写入log格式便于查看调试）
        /// </summary>
        
        public static void WriteLogTxt(Exception ex)
        {
            // Rebuilds the folder path itself rather than reading logPath, so exceptions can be
            // logged before any LogRecord instance exists.
            string rootPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            string logFilePath = rootPath + @"\ToolBoxClient";
            string fileName = DateTime.Now.Year + "-" + DateTime.Now.Month + "-" + DateTime.Now.Day + "_" + "ClientErrLog.log";
            string filePath = Path.Combine(logFilePath , fileName);
            FileInfo fileInfo = new FileInfo(filePath); //声明一个文件结构，并赋值为Log路径
            if (!fileInfo.Exists) //如果不存在改路径
            {
                FileStream fs = File.Create(filePath); //创建文件
                fs.Close(); //记得关闭流呀
            }
            StreamWriter sr = new StreamWriter(filePath, true);//创建一个 StreamWriter的实例，用来 append 内容到 text 文件中.   
            // Each exception becomes a block of labelled lines (time, message, source, stack
            // trace, target method) followed by a blank line.
            sr.WriteLine("当前时间：" + DateTime.Now.ToString());
            sr.WriteLine("异常信息：" + ex.Message);
            sr.WriteLine("异常对象：" + ex.Source);
            sr.WriteLine("调用堆栈：\n" + ex.StackTrace.Trim());
            sr.WriteLine("触发方法：" + ex.TargetSite);
            sr.WriteLine();
            sr.Close();
        }
        #endregion
    }
}
