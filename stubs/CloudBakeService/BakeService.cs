// Stand-in for the local bake service, a renderer that is not rebuilt here.
// On 127.0.0.1:15678 it reads one BakeCommand JSON per connection and, for the active scene
// (loadedScenes[0]), writes a placeholder bake result listing the files it was sent into
// outTempFolder at the scene's output folder, then done.txt into outTempFolder last.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Web.Script.Serialization;

namespace CloudBakeService
{
    public class BakeService
    {
        static void Main()
        {
            new BakeService().Start();
            Console.WriteLine("CloudBakeService listening on 127.0.0.1:15678");
            Thread.Sleep(Timeout.Infinite);
        }

        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 15678);

        public void Start()
        {
            listener.Start();
            Thread thread = new Thread(Serve);
            thread.IsBackground = true;
            thread.Start();
        }

        public void Stop()
        {
            listener.Stop();
        }

        private void Serve()
        {
            while (true)
            {
                string json;
                try
                {
                    using (TcpClient client = listener.AcceptTcpClient())
                    using (StreamReader reader = new StreamReader(client.GetStream(), Encoding.UTF8))
                        json = reader.ReadToEnd();
                }
                catch (Exception)
                {
                    return;    // stopped
                }
                try
                {
                    Bake(json);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine(e);
                }
            }
        }

        private static void Bake(string json)
        {
            Console.WriteLine(json);
            Dictionary<string, object> command = (Dictionary<string, object>)new JavaScriptSerializer().DeserializeObject(json);
            string outTempFolder = (string)command["outTempFolder"];
            string scene = (string)((IList)command["loadedScenes"])[0];
            string sceneFolder = Path.Combine(outTempFolder, Path.ChangeExtension(scene, null));
            Directory.CreateDirectory(sceneFolder);
            IEnumerable<string> files = ((IList)command["files"]).Cast<string>();
            File.WriteAllLines(Path.Combine(sceneFolder, "BakeResult.txt"), files);
            File.WriteAllText(Path.Combine(outTempFolder, "done.txt"), "");
            Console.WriteLine("baked " + scene + " into " + sceneFolder);
        }
    }
}
