using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace FavoriteLinkChecker.Tests
{
    /// <summary>
    /// A local web server for the link checks: a path with /notfound answers 404, /error* 500, /redirect* a 302 to
    /// /ok, /slow* a page after 3 seconds, and every other path a 200 page with a title.
    /// </summary>
    public sealed class TestServer : IDisposable
    {
        readonly HttpListener listener = new();

        public string Url { get; } = $"http://127.0.0.1:{FreePort()}/";

        /// <summary>An address where nothing listens, so the connection is refused.</summary>
        public string Refused { get; } = $"http://127.0.0.1:{FreePort()}/refused";

        static TestServer()
        {
            // The checks block pool threads on locks and Invoke; with the pool's two threads per core a
            // page would wait for a thread longer than the 1-second timeout.
            ThreadPool.SetMinThreads(64, 64);
        }

        public TestServer()
        {
            listener.Prefixes.Add(Url);
            listener.Start();
            Task.Run(Serve);
        }

        static int FreePort()
        {
            TcpListener probe = new(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        async Task Serve()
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
                _ = Answer(context);
            }
        }

        async Task Answer(HttpListenerContext context)
        {
            string path = context.Request.Url.AbsolutePath;
            HttpListenerResponse response = context.Response;
            string body = "<html><head><title>Test page</title></head><body>ok</body></html>";
            if (path.Contains("/notfound"))
            {
                response.StatusCode = 404;
            }
            else if (path.StartsWith("/error"))
            {
                response.StatusCode = 500;
            }
            else if (path.StartsWith("/redirect"))
            {
                response.StatusCode = 302;
                response.RedirectLocation = Url + "ok";
            }
            else if (path.StartsWith("/slow"))
            {
                await Task.Delay(3000);
            }
            try
            {
                byte[] bytes = Encoding.UTF8.GetBytes(body);
                response.OutputStream.Write(bytes, 0, bytes.Length);
                response.Close();
            }
            catch (Exception)
            {
                // the client gave up (a timeout)
            }
        }

        public void Dispose() => listener.Close();
    }
}
