// Stand-in for the Welletec help server (not in the code base), which the help launcher starts in
// local mode as "Welletec.HelpServer -p <port>". It serves the help pages on loopback:
// http://localhost:<port>/<path> answers the file <root>/<path> (index.html for a folder), where
// <root> is WELLETEC_HELP_ROOT or the "help" folder beside this program.
using System;
using System.IO;
using System.Net;

namespace Welletec.HelpServer
{
    class Program
    {
        static void Main(string[] args)
        {
            string port = "8100";
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "-p")
                    port = args[i + 1];
            }
            string root = Environment.GetEnvironmentVariable("WELLETEC_HELP_ROOT") ?? Path.Combine(AppContext.BaseDirectory, "help");

            var listener = new HttpListener();
            listener.Prefixes.Add($"http://localhost:{port}/");
            listener.Start();
            while (true)
            {
                var context = listener.GetContext();
                string path = Path.GetFullPath(Path.Combine(root, Uri.UnescapeDataString(context.Request.Url.AbsolutePath).TrimStart('/')));
                if (Directory.Exists(path))
                    path = Path.Combine(path, "index.html");
                if (path.StartsWith(Path.GetFullPath(root)) && File.Exists(path))
                {
                    context.Response.ContentType = "text/html; charset=utf-8";
                    byte[] page = File.ReadAllBytes(path);
                    context.Response.OutputStream.Write(page, 0, page.Length);
                }
                else
                {
                    context.Response.StatusCode = 404;
                }
                context.Response.Close();
            }
        }
    }
}
