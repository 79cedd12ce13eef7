// Stand-in for the update server's content part (not in the code base) that the AU plug-ins 001
// (announcements) and 004 (personal messages) talk to. It serves, on loopback, the files of a
// content folder (<root>):
//   POST /personalnews.php  AgentID=..&Operation=GetConnection  -> 200
//                           AgentID=..&Operation=GetPersonalNews -> "/personalnews/a.json*/personalnews/b.json"
//                           (the *.json files of <root>/personalnews, with Content-Length)
//   POST /announce.php      Operation=GetConnection -> 200; Operation=GetAnnounce -> <root>/announce/announce.json
//   GET  /personalnews/<file>, /announce/<file> -> that file of <root>
// Start: Welletec.ContentServer [prefix] [root]; defaults http://127.0.0.1:8095/ and the "content"
// folder beside this program. The plug-ins are pointed at it by HKCU\SOFTWARE\WELLETEC\Welletec.Services\AU
// value ServerAddress = http://127.0.0.1:8095 (no trailing slash).
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Web;

namespace Welletec.ContentServer
{
    public class ContentServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly string root;

        public ContentServer(string prefix, string root)
        {
            this.root = root;
            listener.Prefixes.Add(prefix);
        }

        public void Start()
        {
            listener.Start();
            Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try
                    {
                        context = await listener.GetContextAsync();
                    }
                    catch (Exception)
                    {
                        return;
                    }
                    _ = Task.Run(() => Handle(context));
                }
            });
        }

        public void Dispose()
        {
            listener.Close();
        }

        private void Handle(HttpListenerContext context)
        {
            HttpListenerResponse response = context.Response;
            try
            {
                string path = context.Request.Url.AbsolutePath;
                if (context.Request.HttpMethod == "POST" && (path == "/personalnews.php" || path == "/announce.php"))
                {
                    string form;
                    using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                        form = reader.ReadToEnd();
                    string operation = HttpUtility.ParseQueryString(form)["Operation"];
                    if (operation == "GetConnection")
                        Send(response, 200, Encoding.UTF8.GetBytes("OK"));
                    else if (operation == "GetPersonalNews" && path == "/personalnews.php")
                        Send(response, 200, Encoding.UTF8.GetBytes(string.Join("*", Files("personalnews", "*.json").Select(f => "/personalnews/" + f))));
                    else if (operation == "GetAnnounce" && path == "/announce.php")
                        SendFile(response, Path.Combine(root, "announce", "announce.json"));
                    else
                        Send(response, 400, Array.Empty<byte>());
                }
                else if (context.Request.HttpMethod == "GET" && path.Count(c => c == '/') == 2 && (path.StartsWith("/personalnews/") || path.StartsWith("/announce/")))
                {
                    string[] parts = path.Split('/');
                    SendFile(response, Path.Combine(root, parts[1], Path.GetFileName(Uri.UnescapeDataString(parts[2]))));
                }
                else
                {
                    Send(response, 404, Array.Empty<byte>());
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e.Message);
                try { Send(response, 500, Array.Empty<byte>()); } catch (Exception) { }
            }
        }

        private string[] Files(string folder, string pattern)
        {
            string dir = Path.Combine(root, folder);
            return Directory.Exists(dir) ? Directory.GetFiles(dir, pattern).Select(Path.GetFileName).OrderBy(f => f).ToArray() : Array.Empty<string>();
        }

        private static void SendFile(HttpListenerResponse response, string file)
        {
            if (File.Exists(file))
                Send(response, 200, File.ReadAllBytes(file));
            else
                Send(response, 404, Array.Empty<byte>());
        }

        private static void Send(HttpListenerResponse response, int status, byte[] body)
        {
            response.StatusCode = status;
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
            response.Close();
        }
    }

    class Program
    {
        static void Main(string[] args)
        {
            string prefix = args.Length > 0 ? args[0] : "http://127.0.0.1:8095/";
            string root = args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "content");
            using (ContentServer server = new ContentServer(prefix, root))
            {
                server.Start();
                Console.WriteLine("Content server on " + prefix + " serving " + root);
                // Runs until a line (Enter) is read; with stdin closed, until the process is stopped.
                if (Console.In.ReadLine() == null)
                    System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
            }
        }
    }
}
