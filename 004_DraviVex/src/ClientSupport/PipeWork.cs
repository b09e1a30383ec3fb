/*
 * Runs a blocking loop that serves one named-pipe client per pass: it reads a length-prefixed
 * UTF-16 request, parses its JSON code, forwards the content to the HTTP backend chosen by that
 * code and writes the reply back over the same pipe. StreamString frames both directions as a
 * two-byte big-endian byte count followed by the encoded text. The latest request and reply are
 * kept in shared static fields. A read failure inside StreamString logs the error, sends a logout
 * request and ends the process.
 */
using System;
using System.Text;
using System.IO;
using System.IO.Pipes;
using System.Security.Principal;
using ToolBoxClient;

namespace ClientSupport
{
    public class PipeWork
    {
        /// <summary>
        /// Public static and overwritten on every pass, so they hold only the most recent exchange.
        /// </summary>
        public static string request;
        public static string result;


        /// <summary>
        /// Loops until an exception other than IOException escapes; each pass creates a fresh pipe
        /// instance, serves one client and closes it in finally before accepting the next.
        /// </summary>
        public static void WaitData()
        {
            while (true)
            {
                //接收到来自浏览器的指令
                NamedPipeServerStream pipeServer = null;
                try
                {
                    // Allows up to 10 server instances, but only one exists at a time here because
                    // each is closed before the next is created.
                    pipeServer =
                        new NamedPipeServerStream("Clientpipe", PipeDirection.InOut, 10);

                    // Wait for a client to connect
                    pipeServer.WaitForConnection();

                    // Byte mode keeps no message boundaries, so framing rests entirely on the
                    // length prefix that StreamString reads.
                    pipeServer.ReadMode = PipeTransmissionMode.Byte;

                    StreamString ss = new StreamString(pipeServer);
                    request = ss.ReadString();
                    LogRecord.WriteInfo("收到插件请求：");

                    if (request != null)
                    {
                        string str = request;

                        //进行解析
                        JsonAnalysis jsonAnalysis = new JsonAnalysis(str);
                        string strCode = jsonAnalysis.getStringValue("code");
                        // Int32.Parse throws on null or non-numeric text; only IOException is
                        // caught below, so such input ends WaitData after finally closes the pipe.
                        int pipeWorkCode = Int32.Parse(strCode);
                        LogRecord.WriteInfo("准备向服务器发送请求");


                        if (pipeWorkCode == 1)
                        {
                            //向表单处理后台发送请求
                            string requestInfo = jsonAnalysis.getStringValue("content");
                            HttpService submitRequestResponse = new HttpService(HttpService.HttpService_MsRequestAddress, requestInfo,
                                HttpService.HttpServiceCode);
                            result = submitRequestResponse.result;
                        }
                        else if (pipeWorkCode == 2)
                        {
                            //向功能函数处理后台发送请求
                            string requestInfo = jsonAnalysis.getStringValue("content");
                            ToolBoxHttpRequest functionRequest = new ToolBoxHttpRequest(HttpService.HttpService_FunctionRequestAddress, requestInfo);
                            result = functionRequest.getResult();
                      
                        }
                        else
                        {
                            result = null;
                        }
                 




                    }
                    else
                    {
                        result = "1";
                    }

                    // A non-empty result is sent as is; null or empty becomes "0". For example,
                    // code 3 leaves result null, so the client receives "0", while a null request
                    // sends "1".
                    if (result != "" && result != null)
                    {
                        LogRecord.WriteInfo("收到服务器响应");
                        ss.WriteString(result);
                    }
                    else
                    {
                        LogRecord.WriteInfo("收到服务器响应,但是有异常");
                   
                        ss.WriteString("0");
                    }               
                    ss.Close();
                }
                catch (System.IO.IOException e) {
                    LogRecord.WriteLogTxt(e);
                }
                finally
                {
                    //每个请求之后关闭管道，再等待下一个请求
                    if (pipeServer != null)
                        pipeServer.Close();
                }

            }
        }


        
        public class StreamString
        {
            private Stream ioStream;
            private UnicodeEncoding streamEncoding;



            public StreamString(Stream ioStream)
            {
                this.ioStream = ioStream;
                streamEncoding = new UnicodeEncoding();
            }
            //处理接收到的来自浏览器的指令
            public string ReadString()
            {
                try
                {
                    // Big-endian length: bytes 0x01, 0x02 give 1*256+2 = 258 bytes, which is 129
                    // UTF-16 characters. ReadByte returns -1 at end of stream, so a closed pipe
                    // makes the sum negative, e.g. -256 + -1 = -257.
                    int len = ioStream.ReadByte() * 256;
                    len += ioStream.ReadByte();
                    if (len < 0)
                        return null;    //长度字节之前管道已关闭

                    //len是读取的字符串的长度  获得请求，可能分几次到达
                    byte[] inBuffer = new byte[len];
                    int read = 0;
                    // Read may return fewer bytes than requested, so this loops until len bytes
                    // are gathered; a zero count means the peer closed.
                    while (read < len)
                    {
                        int count = ioStream.Read(inBuffer, read, len - read);
                        if (count == 0)
                            return null;    //请求未读完管道已关闭
                        read += count;
                    }

                    return streamEncoding.GetString(inBuffer);
                }
                catch (Exception e) {
                    // Both branches log, post a logout request with msNumber "00000000" and call
                    // Environment.Exit(0); a matching message only adds a dialog box first.
                    if (e.Message == "算术运算导致溢出。")
                    {
                        System.Windows.Forms.MessageBox.Show("客户端权限过高，请重新启动客户端，请不要以管理员身份运行客户端", "sorry");                        
                        LogRecord.WriteLogTxt(e);
                        ScriptRequest obj = new ScriptRequest();
                        obj.msNumber = "00000000";
                        string request = StringAndJsonConvert.StructToJson(obj);
                        new HttpService(HttpService.HttpService_LogoutAddress,
                         request, 3);
                        Environment.Exit(0);
                    }
                    else { 
                        LogRecord.WriteLogTxt(e);
                        ScriptRequest obj = new ScriptRequest();
                        obj.msNumber = "00000000";
                    string request = StringAndJsonConvert.StructToJson(obj);
                    new HttpService(HttpService.HttpService_LogoutAddress,
                     request, 3);
                        Environment.Exit(0);

                    }

                    return null;
                }
            }


            public int WriteString(string outString)
            {
                byte[] outBuffer = streamEncoding.GetBytes(outString);
            int len = outBuffer.Length;
            // Two header bytes hold at most 65535, so longer payloads are cut to that many bytes,
            // while the return value still counts the full encoded length plus two.
            if (len > UInt16.MaxValue)
            {
                len = UInt16.MaxValue;
            }
            // Example: "ok" encodes to 4 bytes, so the header is 0x00 0x04 and the method returns
            // 6.
            ioStream.WriteByte((byte)(len / 256));
            ioStream.WriteByte((byte)(len & 255));
            ioStream.Write(outBuffer, 0, len);
            ioStream.Flush();
            
            return outBuffer.Length + 2;
        }

        /// <summary>
        /// Closes the wrapped stream, which in WaitData is the pipe server that finally closes
        /// again.
        /// </summary>
        public void Close()
        {
            ioStream.Close();
        }
       }
    }
}
