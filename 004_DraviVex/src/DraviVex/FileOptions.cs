/*
 * Static helpers for a tool running inside 3ds Max. They run MaxScript text, test, delete, rename
 * and copy files, create and empty folders, show file and folder pickers, and find the project
 * drive. Most methods catch their own exceptions, log them through LogRecord.WriteLogTxt and
 * report failure through the return value (null, 1, 2 or false) instead of throwing. The first
 * cpoyFile overload builds its target folder from GetProjectDrive. When the ini settings read
 * through IniOptions report "0", GetProjectDrive picks a disk over WMI and writes that choice
 * back, so later calls take the stored path.
 */
using System;
using System.Collections.Generic;//
using System.Linq;//搜索
using System.Text;//编码
using System.Windows.Forms;//调用window组建OpenFileDialog
using System.IO;
using System.Management; // need manual add reference
using System.Diagnostics;//执行exe
using ManagedServices;//3dsmax集成化接口
using ToolBoxClient;

namespace DraviVex
{
    public class FileOptions
    {
        /// <summary>
        /// Every member of the class is static, so an instance is never needed to use it.
        /// </summary>
        public FileOptions()
        {

        }

        /// <summary>
        /// 执行脚本
        /// </summary>
        /// <param name="script"></param>
        public static void ExcuteMaxscript(string script)
        {
            // The script text goes straight to MaxscriptSDK with no try/catch, so anything thrown
            // by the call reaches the caller, unlike most methods here.
            MaxscriptSDK.ExecuteMaxscriptCommand(script);
        }

        /// <summary>
        /// 获取本地配置文件夹
        /// </summary>
        /// <returns></returns>
        public static string GetUserSettingLocal()
        {
            // The result looks like %APPDATA%\ToolBoxClient\DefaultModel; the folder is neither
            // checked nor created here.
            string appdataFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            string UserSettingPath = appdataFolder + "\\ToolBoxClient\\DefaultModel";
            return UserSettingPath;
        }

        /// <summary>
        /// 文件是否存在
        /// </summary>
        /// <param name="filepath"></param>
        /// <returns></returns>
        public static string FileIsExists(string filepath)
        {
            // The result is the string "1" or "0", not a bool, so callers compare text;
            // File.Exists gives false rather than throwing for null, empty, directory or
            // unreachable paths.
            if (File.Exists(filepath))
            {
                return "1";
            }
            else
            {
                return "0";
            }
        }

        /// <summary>
        /// 删除文件
        /// </summary>
        /// <param name="filepath"></param>
        /// <returns></returns>
        public static int DeleteFile(string srcFileFullpath)
        {
            // The return is 0 after a delete and 1 both when the file is missing and when deleting
            // threw, so a caller cannot tell those cases apart from the code alone.
            int result = 0;
            try
            {
                FileInfo srcFileInfo = new FileInfo(srcFileFullpath);
                if (srcFileInfo.Exists)
                {
                    File.Delete(srcFileFullpath);
                }
                else
                {
                    result = 1;//文件不存在
                }
            }
            catch (Exception ex)
            {
                LogRecord.WriteLogTxt(ex);
                result = 1;
            }
            return result;
        }



        /// <summary>
        /// 删除文件夹
        /// </summary>
        /// <param name="filepath"></param>
        /// <returns></returns>
        public static void DelectDir(string srcPath)
        {
            // The folder is emptied but kept. Subfolders are removed recursively with all their
            // content, including any .mat files inside them, while .mat files directly in the
            // folder survive. A missing folder does nothing. An exception ends the loop at that
            // entry, so earlier entries stay deleted, later ones remain, and the error is only
            // logged.
            try
            {
                if (Directory.Exists(srcPath))
                {
                    DirectoryInfo dir = new DirectoryInfo(srcPath);
                    FileSystemInfo[] fileinfo = dir.GetFileSystemInfos();  //返回目录中所有文件和子目录
                    foreach (FileSystemInfo i in fileinfo)
                    {
                        if (i is DirectoryInfo)            //判断是否文件夹
                        {
                            DirectoryInfo subdir = new DirectoryInfo(i.FullName);
                            subdir.Delete(true);          //删除子目录和文件
                        }
                        else
                        {
                            // string.Equals is an ordinal, case-sensitive comparison, so a file
                            // ending in ".MAT" does not match and is deleted.
                            if (Path.GetExtension(i.FullName).Equals(".mat"))
                            {
                                continue;
                            }
                            File.Delete(i.FullName);      //删除指定文件
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                LogRecord.WriteLogTxt(ex);
            }

        }


        /// <summary>
        /// 创建文件夹
        /// </summary>
        /// <param name="filepath"></param>
        /// <returns></returns>
        public static bool CreateFloder(string path)
        {
            // True when the folder already exists or was created (CreateDirectory also makes
            // missing parents); false on any exception, which is not logged here.
            bool bResult = true;
            try
            {
                //如果不存在就创建该路径名对应的文件夹
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
            }
            catch (Exception)
            {
                bResult = false;
            }
            return bResult;
        }

        /// <summary>
        /// 打开文件夹
        /// </summary>
        /// <param name="filepath"></param>
        /// <returns></returns>
        public static string OpenFloderGetfloder()
        {
            // Stays null when the dialog is cancelled, so callers must test for null before using
            // the path.
            string pathstr = null;
            FolderBrowserDialog fbd = new FolderBrowserDialog();
            if (fbd.ShowDialog() == DialogResult.OK)
            {
                pathstr = fbd.SelectedPath;
            }
            return pathstr;
        }

        /// <summary>
        /// 打开文件夹
        /// </summary>
        /// <param name="filepath"></param>
        /// <returns></returns>
        public static string OpenFloderGetPicturefile()
        {
            string pathstr = null;
            try
            {
                OpenFileDialog fbd = new OpenFileDialog();
                // The filter is a list of description|pattern pairs; the first pair, which covers
                // all listed image types, is the one selected when the dialog opens.
                fbd.Filter = "All Image Files|*.bmp;*.ico;*.gif;*.jpeg;*.jpg;*.png;*.tif;*.tiff|Windows Bitmap(*.bmp)|*.bmp|Windows Icon(*.ico)|*.ico|Graphics Interchange Format (*.gif)|*.gif|JPEG File Interchange Format (*.jpg)|*.jpg;*.jpeg|Portable Network Graphics (*.png)|*.png|Tag Image File Format (*.tif)|*.tif;*.tiff";
                if (fbd.ShowDialog() == DialogResult.OK)
                    pathstr = fbd.FileName;
            }
            catch (System.Exception ex)
            {
                LogRecord.WriteLogTxt(ex);
            }
            return pathstr;
        }

        /// <summary>
        /// 打开rps文件
        /// </summary>
        /// <returns></returns>
        public static string OpenFloderGetRPSfile()
        {
            string pathstr = null;
            try
            {
                OpenFileDialog fbd = new OpenFileDialog();
                // Only .rps files are offered, and cancelling or an exception leaves the result
                // null.
                fbd.Filter = "渲染设置(*.rps)|*.rps";
                if (fbd.ShowDialog() == DialogResult.OK)
                    pathstr = fbd.FileName;
            }
            catch (System.Exception ex)
            {
                LogRecord.WriteLogTxt(ex);
            }
            return pathstr;
        }


        /// <summary>
        /// 3dmax打开max文件
        /// </summary>
        /// <returns></returns>
        public static string OpenFloderGetMaxfile()
        {
            string pathstr = null;
            try
            {
                OpenFileDialog fbd = new OpenFileDialog();
                fbd.Filter = "渲染设置(*.max)|*.max";
                if (fbd.ShowDialog() == DialogResult.OK)
                    pathstr = fbd.FileName;
            }
            catch (System.Exception ex)
            {
                LogRecord.WriteLogTxt(ex);
            }
            return pathstr;
        }


        /// <summary>
        /// 3dmax打开max文件
        /// </summary>
        /// <returns></returns>
        public static string[] OpenFloderGetMaxfiles()
        {
            // The array is at least 100 long whatever the selection. Picking 3 files gives the 3
            // paths followed by 97 nulls, cancelling gives 100 nulls, and picking 150 files gives
            // exactly 150 entries. Callers must stop at the first null instead of trusting Length.
            string[] pathstr = new string[100];
            try
            {
                OpenFileDialog fbd = new OpenFileDialog();
                fbd.Filter = "渲染设置(*.max)|*.max";
                fbd.Multiselect = true;//多选
                if (fbd.ShowDialog() == DialogResult.OK)
                {
                    // Math.Max keeps the 100-slot length for small selections and only grows the
                    // array when more names were picked.
                    Array.Resize(ref pathstr, Math.Max(pathstr.Length, fbd.FileNames.Length));    //多于100个文件时放得下全部
                    for (int i = 0; i < fbd.FileNames.Length; i++)
                    {
                        pathstr[i] = fbd.FileNames[i];
                    }
                }
            }
            catch (System.Exception ex)
            {
                LogRecord.WriteLogTxt(ex);
            }
            return pathstr;
        }

        /// <summary>
        /// 3dmax打开场景max文件
        /// </summary>
        /// <returns></returns>
        public static string OpenFloderGetMaxSceneFile()
        {
            string pathstr = null;
            try
            {
                OpenFileDialog fbd = new OpenFileDialog();
                fbd.Filter = "场景文件(*.max)|*.max";
                if (fbd.ShowDialog() == DialogResult.OK)
                    pathstr = fbd.FileName;
            }
            catch (System.Exception ex)
            {
                LogRecord.WriteLogTxt(ex);
            }
            return pathstr;
        }

        /// <summary>
        /// 3dmax打开场景max文件
        /// </summary>
        /// <returns></returns>
        public static string[] OpenFloderGetMaxSceneFiles()
        {
            // Same contract as OpenFloderGetMaxfiles: never shorter than 100, with unused slots
            // and a cancelled dialog leaving null entries.
            string[] pathstr = new string[100];
            try
            {
                OpenFileDialog fbd = new OpenFileDialog();
                fbd.Filter = "场景文件(*.max)|*.max";
                fbd.Multiselect = true;//多选
                if (fbd.ShowDialog() == DialogResult.OK)
                {
                    Array.Resize(ref pathstr, Math.Max(pathstr.Length, fbd.FileNames.Length));    //多于100个文件时放得下全部
                    for (int i = 0; i < fbd.FileNames.Length; i++)
                    {
                        pathstr[i] = fbd.FileNames[i];
                    }
                }
            }
            catch (System.Exception ex)
            {
                LogRecord.WriteLogTxt(ex);
            }
            return pathstr;
        }

        /// <summary>
        /// 打开文件 获取文件名 不筛选格式
        /// </summary>
        /// <returns></returns>
        public static string GetFilename(string fullPath)
        {
            string fileName = null;
            try
            {
                // The name is the text after the last backslash. For "D:\a\b.max" flag is 4 and
                // Substring(5, 5) gives "b.max". With no backslash flag is -1 and the whole string
                // comes back; forward slashes are not split. Null input throws, is logged, and
                // null is returned.
                int flag = fullPath.LastIndexOf("\\");
                fileName = fullPath.Substring(flag + 1, fullPath.Length - flag - 1);
            }
            catch (System.Exception ex)
            {
                LogRecord.WriteLogTxt(ex);
            }
            return fileName;
        }

        /// <summary>
        /// 重命名文件
        /// </summary>
        /// <param name="srcFileFullpath">源文件全路径</param>
        /// <param name="newName">新文件名</param>
        /// <returns>0表示成功，1表示源文件不存在，2表示其他错误</returns>
        public static int RenameFile(string srcFileFullpath, string newName)
        {
            // The new name always gets ".rps" and stays in the source's folder: "D:\rps\a.rps"
            // with newName "b" becomes "D:\rps\b.rps". The code returns 1 when a file with the new
            // name already exists and 2 for any exception, including a missing source file from
            // MoveTo; 0 means moved.
            int result = 0;
            try
            {
                string fileDirPath = Path.GetDirectoryName(srcFileFullpath);
                string newFileFullPath = fileDirPath + "\\" + newName + ".rps";

                if (File.Exists(Path.Combine(fileDirPath, newName + ".rps")))
                {
                    result = 1;// 文件名已经存在
                }
                else
                {
                    FileInfo srcFileInfo = new FileInfo(srcFileFullpath);
                    srcFileInfo.MoveTo(newFileFullPath);
                }
            }
            catch (System.Exception ex)
            {
                LogRecord.WriteLogTxt(ex);
                result = 2;
            }



            return result;
        }

        /// <summary>
        /// 获取文件名
        /// </summary>
        /// <param name="fullPath"></param>
        /// <returns></returns>
        public static string GetFileName(string fullPath)
        {
            // Path.GetFileName splits on both '\' and '/' and returns null for null input, so it
            // can differ from GetFilename above on paths with forward slashes.
            return Path.GetFileName(fullPath);
        }

        /// <summary>
        /// 复制文件
        /// </summary>
        /// <param name="path"></param>
        /// <param name="modelname"></param>
        /// <returns></returns>
        public static string cpoyFile(int type, string path, string modelname)
        {
            // Type 1 copies into a Maps subfolder and any other value into Proxies. With a project
            // drive "E:\Project Folder\", modelname "Chair" and path "X:\tex\wood.jpg", type 1
            // gives "E:\Project Folder\Chair\Maps\wood.jpg". Existing files are overwritten. The
            // destination path is returned even when the source does not exist and nothing was
            // copied; after an exception it is null or the path computed so far.
            string destPath = null;
            try
            {
                string fileName = Path.GetFileName(path);

                string ProjectDrive = GetProjectDrive();
                // GetProjectDrive returns a path ending in a backslash, so modelname is appended
                // directly. If it returns null the concatenation treats it as empty, and the
                // folders are made relative to the process's current directory.
                string destFolder = ProjectDrive + modelname + "\\";
                string destSubFolder = null;
                //如果type==1 
                //复制贴图到项目贴图文件
                if (type == 1)
                {
                    destSubFolder = destFolder + "Maps\\";
                    if (!Directory.Exists(destSubFolder))
                    {
                        Directory.CreateDirectory(destSubFolder);
                    }
                    destPath = destSubFolder + fileName;
                    //复制
                    FileInfo fileInfo = new FileInfo(path);
                    if (fileInfo.Exists)
                    {
                        fileInfo.CopyTo(destPath, true);
                    }
                }
                else
                {
                    destSubFolder = destFolder + "Proxies\\";

                    if (!Directory.Exists(destSubFolder))
                    {
                        Directory.CreateDirectory(destSubFolder);
                    }
                    destPath = destSubFolder + fileName;

                    //复制
                    FileInfo fileInfo = new FileInfo(path);
                    if (fileInfo.Exists)
                    {
                        fileInfo.CopyTo(destPath, true);
                    }
                }
            }
            catch (System.Exception ex)
            {
                LogRecord.WriteInfo("error0");
                LogRecord.WriteLogTxt(ex);
            }

            return destPath;
        }

        /// <summary>
        /// 复制文件
        /// </summary>
        /// <param name="srcPath"></param>
        /// <param name="destPath"></param>
        /// <returns></returns>
        public static bool cpoyFile(string srcPath, string destPath)
        {
            // The file name is appended to destPath with no separator, so destPath must end in a
            // backslash: "D:\out\" gives "D:\out\a.max" but "D:\out" gives "D:\outa.max". True is
            // also returned when the source is missing and nothing was copied; false only after an
            // exception.
            bool result = true;
            try
            {
                string fileName = Path.GetFileName(srcPath);
                if (!Directory.Exists(destPath))
                {
                    Directory.CreateDirectory(destPath);
                }
                string destFilePath = destPath + fileName;
                FileInfo fileInfo = new FileInfo(srcPath);
                if (fileInfo.Exists)
                {
                    fileInfo.CopyTo(destFilePath, true);
                }
            }
            catch (System.Exception ex)
            {
                LogRecord.WriteLogTxt(ex);
                result = false;
            }

            return result;
        }

        /// <summary>
        /// 打开文件 获取文件名
        /// </summary>
        /// <returns></returns>
        public static string GetRpsFile()
        {
            // Only the chosen file's name, not its full path, is returned, and null on cancel;
            // there is no try/catch, so dialog errors reach the caller.
            string pathstr = null;
            string fileName = null;

            string destPath = GetProjectDrive() + "\\rps";
            OpenFileDialog fbd = new OpenFileDialog();
            fbd.Filter = "渲染设置(*.rps)|*.rps";
            if (fbd.ShowDialog() == DialogResult.OK)
                pathstr = fbd.FileName;
            if (pathstr == null)
                return null;
            // Same last-backslash split as GetFilename, so "D:\rps\x.rps" yields "x.rps".
            int flag = pathstr.LastIndexOf("\\");
            fileName = pathstr.Substring(flag + 1, pathstr.Length - flag - 1);

            return fileName;
        }

        /// <summary>
        /// 获取渲染盘
        /// </summary>
        /// <returns></returns>
        public static string GetProjectDrive()
        {
            // The result has the form "E:\Project Folder\"; neither that folder nor the drive is
            // created or checked here.
            LogRecord logRecord = new LogRecord();
            IniOptions iniOptions = new IniOptions();

            string diskName = null;
            string tmpDrivename = "C";    //没有其他本地磁盘时使用C盘
            string tmpInfo = null;
            string ProjectDrive = null;

            try
            {
                // A value of "0" sends the code into disk detection, and any other value makes
                // entry 1 of the ini the returned path.
                tmpInfo = iniOptions.GetProjectDriveInfo(0);

                if ("0".Equals(tmpInfo))
                {
                    try
                    {
                        SelectQuery selectQuery = new SelectQuery("select * from win32_logicaldisk");
                        ManagementObjectSearcher searcher = new ManagementObjectSearcher(selectQuery);

                        foreach (ManagementObject disks in searcher.Get())
                        {
                            // WMI's Name is like "D:", so its first character is the letter. The
                            // first non-C disk with DriveType 3 in enumeration order is taken, and
                            // the break stops the search there.
                            diskName = disks["Name"].ToString().Substring(0, 1);

                            if (diskName != "C" && Convert.ToInt32(disks["DriveType"]) == 3)    //3：本地磁盘
                            {
                                tmpDrivename = diskName;
                                break;
                            }
                        }
                        // tmpDrivename starts as "C" and is only reassigned to disk letters, so
                        // this test always passes. A machine with no other local disk gets
                        // "C:\Project Folder\".
                        if (tmpDrivename != null)
                        {
                            ProjectDrive = tmpDrivename + ":\\Project Folder\\";
                            // Storing bindproject "1" and the work path makes the next call take
                            // the else branch and read the saved path instead of scanning disks
                            // again.
                            iniOptions.SetProjectDrive((int)IniOptions.ToolBoxStruct.bindproject, "1");
                            iniOptions.SetProjectDrive((int)IniOptions.ToolBoxStruct.workPath, ProjectDrive);
                        }
                    }
                    catch (Exception ex)
                    {
                        LogRecord.WriteLogTxt(ex);
                    }
                }
                else
                {
                    ProjectDrive = iniOptions.GetProjectDriveInfo(1);
                }
            }
            catch (Exception ex)
            {
                // Reached when reading the ini throws; the same disk scan and write-back run here,
                // and if that also throws the method returns null.
                LogRecord.WriteInfo("error1");
                LogRecord.WriteLogTxt(ex);
                try
                {
                    SelectQuery selectQuery = new SelectQuery("select * from win32_logicaldisk");
                    ManagementObjectSearcher searcher = new ManagementObjectSearcher(selectQuery);

                    foreach (ManagementObject disks in searcher.Get())
                    {
                        diskName = disks["Name"].ToString().Substring(0, 1);

                        if (diskName != "C" && Convert.ToInt32(disks["DriveType"]) == 3)    //3：本地磁盘
                        {
                            tmpDrivename = diskName;
                            break;
                        }
                    }
                    if (tmpDrivename != null)
                    {
                        ProjectDrive = tmpDrivename + ":\\Project Folder\\";
                        iniOptions.SetProjectDrive((int)IniOptions.ToolBoxStruct.bindproject, "1");
                        iniOptions.SetProjectDrive((int)IniOptions.ToolBoxStruct.workPath, ProjectDrive);
                    }
                }
                catch (Exception exx)
                {
                    LogRecord.WriteInfo("error2");
                    LogRecord.WriteLogTxt(exx);
                }
            }

            // May be null when detection failed before ProjectDrive was assigned; cpoyFile still
            // concatenates with it.
            return ProjectDrive;
        }
    }
}
