/*
 * Reads and writes key=value lines in ToolBoxClient\start.ini under the user's roaming AppData
 * folder, using ToolBoxStruct names as the keys. A read returns the text after "key=" on the first
 * matching line, or "0" when the file or the line is missing. A write removes every line with that
 * key and appends the new one, keeping the other lines.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace DraviVex
{
    /// <summary>
    /// 客户端启动配置 %APPDATA%\ToolBoxClient\start.ini（每行 key=value）
    /// </summary>
    public class IniOptions
    {
        public enum ToolBoxStruct
        {
            bindproject = 1,    //是否已绑定渲染盘，"0"表示未绑定
            workPath = 2        //渲染盘路径
        }

        private static string IniPath()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\ToolBoxClient\\start.ini";
        }

        /// <summary>
        /// 读取渲染盘信息：0 绑定标志，1 渲染盘路径；没有该项时为"0"
        /// </summary>
        public string GetProjectDriveInfo(int index)
        {
            // Reading is zero-based: 0 reads "bindproject=" and 1 reads "workPath="; an index with
            // no enum name becomes a number, so 5 looks for "6=".
            string key = (ToolBoxStruct)(index + 1) + "=";
            string path = IniPath();
            if (File.Exists(path))
            {
                foreach (string line in File.ReadAllLines(path))
                {
                    if (line.StartsWith(key))
                        return line.Substring(key.Length);
                }
            }
            return "0";
        }

        /// <summary>
        /// 写入一项（ToolBoxStruct），文件中的其他项保持不变
        /// </summary>
        public void SetProjectDrive(int index, string value)
        {
            // Writing uses the enum value itself, so 1 writes bindproject and 2 writes workPath,
            // one more than the read index for the same key.
            string key = (ToolBoxStruct)index + "=";
            string path = IniPath();
            List<string> lines = new List<string>();
            if (File.Exists(path))
                lines.AddRange(File.ReadAllLines(path));
            // Duplicates are dropped as well, so the rewritten key always appears once, on the
            // last line.
            lines.RemoveAll(line => line.StartsWith(key));
            lines.Add(key + value);
            // This creates the ToolBoxClient folder on the first write and does nothing when the
            // folder already exists.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllLines(path, lines);
        }
    }
}
