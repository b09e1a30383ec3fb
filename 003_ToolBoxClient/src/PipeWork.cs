/*
 * Runs a named-pipe server that takes one length-prefixed request per connection from a plugin,
 * splits it on colons into a ScriptRequest, sends it as JSON through HttpService and writes the
 * reply back on the same pipe. WaitData loops forever, creating a fresh pipe instance for each
 * client and closing it afterwards, and the static request and result fields hold the latest
 * exchange. StreamString frames each message as a two-byte length, high byte first, followed by
 * UTF-16 bytes. If reading throws, it sends a logout request and ends the process.
 */
using System;
using System.IO;
using System.IO.Pipes;
using System.Text;

namespace ToolBoxClient {
    public class PipeWork {
        /// <summary>
        /// Both fields are overwritten on every pass of WaitData's loop, so they only reflect the
        /// most recent connection.
        /// </summary>
        public static string request;
        public static string result;

        /// <summary>
        /// init 初始化工具箱和客户端的管道工作
        /// </summary>
        public static void WaitData() {
            // Each pass serves exactly one client, and the pipe is closed in finally before the
            // next instance is created. Only IOException is caught here, so any other exception
            // ends the loop.
            while (true) {
                NamedPipeServerStream pipeServer = null;
                try {
                    // Allows up to 10 server instances under this pipe name, though this loop
                    // holds only one at a time.
                    pipeServer = new NamedPipeServerStream("Clientpipe", PipeDirection.InOut, 10);
                    pipeServer.WaitForConnection();
                    pipeServer.ReadMode = PipeTransmissionMode.Byte;
                    //输入流
                    StreamString ssIn = new StreamString(pipeServer);
                    request = ssIn.ReadString();
                    LogRecord.WriteInfo("收到插件请求：");
                    if (request != null) {
                        //请求命令号解析
                        string[] rarry = request.Split(':');
                        // The expected form is msNumber:maxVersion:varyVersion:count, plus
                        // name:value when count is not "0". For example, "A:1:2:0" passes with
                        // four fields and "A:1:2:3:f:v" passes with six, while "A:1:2:3" fails and
                        // leads to a "0" reply.
                        if (rarry.Length >= 4 && (rarry[3] == "0" || rarry.Length >= 6)) {
                            ScriptRequest scriptRequest = new ScriptRequest();
                            scriptRequest.msNumber = rarry[0];
                            scriptRequest.maxVersioin = rarry[1];
                            scriptRequest.varyVersion = rarry[2];
                            scriptRequest.maxNeedExcuteFunctionNum = rarry[3];
                            if (scriptRequest.maxNeedExcuteFunctionNum != "0") {
                                scriptRequest.maxNeedExcuteFunctionName = rarry[4];
                                scriptRequest.maxFunctionValue = rarry[5];
                            }
                            string json = StringAndJsonConvert.StructToJson(scriptRequest);
                            //发送服务器请求
                            LogRecord.WriteInfo("准备向服务器发送请求");
                            HttpService request_ms = new HttpService(HttpService.HttpService_MsRequestAddress, json, HttpService.HttpServiceCode);
                            // result is read from the HttpService after its constructor returns,
                            // and an empty or null value is answered with "0" below.
                            result = request_ms.result;
                        }
                        else {
                            result = null;
                        }
                    }
                    else {
                        // A null request means the pipe closed before a full message arrived, and
                        // "1" is then sent back as an ordinary reply.
                        result = "1";
                    }
                    if (result != "" && result != null) {
                        LogRecord.WriteInfo("收到服务器响应");
                        //输出流
                        StreamString ssOut = new StreamString(pipeServer);
                        ssOut.WriteString(result);
                    }
                    else {
                        LogRecord.WriteInfo("收到服务器响应,但是有异常");
                        //输出流
                        StreamString ssOut = new StreamString(pipeServer);
                        // The client gets a reply on every path that reaches here, with "0"
                        // standing for a failed or rejected request.
                        ssOut.WriteString("0");
                    }
                    ssIn.Close();
                }
                catch (IOException e) {
                    LogRecord.WriteLogTxt(e);
                }
                finally {
                    //每个请求之后关闭管道，再等待下一个请求
                    if (pipeServer != null) {
                        pipeServer.Close();
                    }
                }
            }
        }

        /// <summary>
        /// 读取/读入管道数据
        /// </summary>
        public class StreamString {
            private Stream ioStream;
            private UnicodeEncoding streamEncoding;
            public StreamString(Stream ioStream) {
                this.ioStream = ioStream;
                streamEncoding = new UnicodeEncoding();
            }
            public string ReadString() {
                try {
                    // The bytes 0x01 0x02 give a length of 258. If the pipe is already closed,
                    // both ReadByte calls return -1 and len becomes -257.
                    int len = ioStream.ReadByte() * 256;
                    len += ioStream.ReadByte();
                    if (len < 0) {
                        return null;    //长度字节之前管道已关闭
                    }
                    var inBuffer = new byte[len];
                    //请求可能分几次到达
                    int read = 0;
                    // Read may return fewer bytes than requested, so it loops until len bytes
                    // arrive or Read returns 0.
                    while (read < len) {
                        int count = ioStream.Read(inBuffer, read, len - read);
                        if (count == 0) {
                            return null;    //请求未读完管道已关闭
                        }
                        read += count;
                    }
                    return streamEncoding.GetString(inBuffer);
                }
                catch (Exception e) {
                    // Compares against the localized overflow message, and only that case shows
                    // the message box first. Both branches then log, send a logout request with a
                    // fixed msNumber and end the process.
                    if (e.Message == "算术运算导致溢出。") {
                        System.Windows.Forms.MessageBox.Show("客户端权限过高，请重新启动客户端，请不要以管理员身份运行客户端", "sorry");                       
                        LogRecord.WriteLogTxt(e);
                        ScriptRequest scriptRequest = new ScriptRequest();
                        scriptRequest.msNumber = "00000000";
                        string json = StringAndJsonConvert.StructToJson(scriptRequest);
                        new HttpService(HttpService.HttpService_LogoutAddress, json, 3);
                        System.Environment.Exit(0);
                    }
                    else {
                        LogRecord.WriteLogTxt(e);
                        ScriptRequest scriptRequest = new ScriptRequest();
                        scriptRequest.msNumber = "00000000";
                        string json = StringAndJsonConvert.StructToJson(scriptRequest);
                        new HttpService(HttpService.HttpService_LogoutAddress, json, 3);
                        System.Environment.Exit(0);
                    }
                    return null;
                }
                
            }
            public int WriteString(string outString) {
                byte[] outBuffer = streamEncoding.GetBytes(outString);
                int len = outBuffer.Length;
                // Lengths above 65535 cannot fit the two-byte header, so only the first 65535
                // bytes are written.
                if (len > UInt16.MaxValue) {
                    len = UInt16.MaxValue;
                }
                ioStream.WriteByte((byte)(len / 256));
                ioStream.WriteByte((byte)(len & 255));
                ioStream.Write(outBuffer, 0, len);
                ioStream.Flush();
                // Returns the full encoded length plus the two header bytes. For example, "OK"
                // encodes to 4 bytes with header 0x00 0x04, so the method returns 6.
                return outBuffer.Length + 2;
            }

            public void Close() {
                // Closes the wrapped stream, which in WaitData is the same pipe object closed
                // again in finally.
                ioStream.Close();
            }
        }

    }
}
