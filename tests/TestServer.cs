using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace FavoriteLinkChecker.Tests
{
    /// <summary>
    /// A local web server for the link checks: a path with /notfound answers 404, /error* 500, /redirect* a 302 to
    /// /ok with the same query, /slow* a page after 3 seconds, and every other path a 200 page with a title.
    /// </summary>
    public sealed class TestServer : IDisposable
    {
        readonly HttpListener listener = new();

        public string Url { get; } = $"http://127.0.0.1:{FreePort()}/";

        /// <summary>An address where nothing listens, so the connection is refused.</summary>
        public string Refused { get; } = $"http://127.0.0.1:{FreePort()}/refused";

        readonly TcpListener secure = new(IPAddress.Loopback, 0);
        readonly TcpListener stalled = new(IPAddress.Loopback, 0);

        /// <summary>
        /// An http address on a port that speaks only TLS: the http request fails without a status, and the
        /// same address over https answers 200, with the self-signed certificate localhost.pfx.
        /// </summary>
        public string HttpsOnly => $"http://127.0.0.1:{((IPEndPoint)secure.LocalEndpoint).Port}/secure";

        /// <summary>A 404 page on the port of HttpsOnly, whose parent folder /drop, asked over http, is closed unanswered.</summary>
        public string MissingUnderDroppedParent => $"http://127.0.0.1:{((IPEndPoint)secure.LocalEndpoint).Port}/drop/x/notfound";

        /// <summary>As HttpsOnly, but the https request gets no answer for 6 seconds.</summary>
        public string HttpsSlow => $"http://127.0.0.1:{((IPEndPoint)stalled.LocalEndpoint).Port}/secure";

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
            secure.Start();
            stalled.Start();
            Task.Run(() => ServeTls(secure, true));
            Task.Run(() => ServeTls(stalled, false));
        }

        async Task ServeTls(TcpListener tcp, bool reply)
        {
            X509Certificate2 certificate = new(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "localhost.pfx"), "");
            while (true)
            {
                TcpClient client;
                try
                {
                    client = await tcp.AcceptTcpClientAsync();
                }
                catch (Exception)
                {
                    return;
                }
                _ = Task.Run(async () =>
                {
                    using (client)
                    {
                        NetworkStream stream = client.GetStream();
                        byte[] first = new byte[1];
                        // A plain http request is closed unanswered, but for a /notfound path, which gets 404; a TLS
                        // handshake starts with 0x16.
                        if (await stream.ReadAsync(first, 0, 1) != 1 || first[0] != 0x16)
                        {
                            byte[] request = new byte[4096];
                            if (Encoding.ASCII.GetString(request, 0, await stream.ReadAsync(request, 0, request.Length)).Split('\n')[0].Contains("/notfound"))
                            {
                                byte[] notFound = Encoding.ASCII.GetBytes("HTTP/1.1 404 Not Found\r\nContent-Length: 0\r\nConnection: close\r\n\r\n");
                                await stream.WriteAsync(notFound, 0, notFound.Length);
                            }
                            return;
                        }
                        if (!reply)
                        {
                            await Task.Delay(6000);
                            return;
                        }
                        using SslStream tls = new(new PrefixedStream(first[0], stream));
                        await tls.AuthenticateAsServerAsync(certificate);
                        await tls.ReadAsync(new byte[4096], 0, 4096);
                        byte[] answer = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: text/html\r\nContent-Length: 56\r\nConnection: close\r\n\r\n"
                            + "<html><head><title>Secure page</title></head></html>".PadRight(56));
                        await tls.WriteAsync(answer, 0, answer.Length);
                    }
                });
            }
        }

        /// <summary>The network stream with its first byte, read to tell TLS from http, put back in front.</summary>
        sealed class PrefixedStream(byte first, Stream inner) : Stream
        {
            bool pending = true;
            public override int Read(byte[] buffer, int offset, int count)
            {
                if (!pending || count == 0)
                {
                    return inner.Read(buffer, offset, count);
                }
                pending = false;
                buffer[offset] = first;
                return 1;
            }
            public override void Write(byte[] buffer, int offset, int count) => inner.Write(buffer, offset, count);
            public override void Flush() => inner.Flush();
            public override bool CanRead => true;
            public override bool CanWrite => true;
            public override bool CanSeek => false;
            public override long Length => throw new NotSupportedException();
            public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
            public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
            public override void SetLength(long value) => throw new NotSupportedException();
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
                response.RedirectLocation = Url + "ok" + context.Request.Url.Query;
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

        public void Dispose()
        {
            listener.Close();
            secure.Stop();
            stalled.Stop();
        }
    }
}
