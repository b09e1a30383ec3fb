/*
 * Gets the user's file list and downloads one file by its id. Both use ToolBoxHttpRequest as a GET
 * request carrying the shared login cookies.
 */
using System.IO;
using System.Net;
using ToolBoxClient;

namespace ClientSupport
{
    // >>>服务器上用户的组件文档文件
    public class userFile
    {
        public string name;
        public int id;
        public string hash;
    }

    public class FilesUploadAndDownload
    {
        // 用户文件列表的json（[{name, id, hash}]），无响应时为null
        public static string GetUserSetsList()
        {
            // With no content the request is a GET; the result is null when a WebException occurs.
            return new ToolBoxHttpRequest(HttpService.HttpService_UserFilesAddress).getResult();
        }

        // 下载文件id，保存为folder下的name
        public static void GetFile(string folder, string name, int id)
        {
            // Send runs before File.Create, so a failed request throws here without creating an
            // empty file.
            using (WebResponse response = new ToolBoxHttpRequest(HttpService.HttpService_DownloadAddress + id).Send())
            using (FileStream file = File.Create(Path.Combine(folder, name)))
            {
                response.GetResponseStream().CopyTo(file);
            }
        }
    }
}
