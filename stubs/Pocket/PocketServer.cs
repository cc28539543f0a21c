// Stand-in for Pocket's OAuth sign-in service, which can't be reached here: it issues request codes,
// lets a user approve one on the sign-in page, and trades an approved code for an access token.
// Bodies are form-encoded, as Pocket answers by default.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Web;

namespace Pocket
{
    public sealed class PocketServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();

        // Issued request codes: the consumer key that asked for each, and the user who approved it.
        private readonly Dictionary<string, (string ConsumerKey, string User)> codes =
            new Dictionary<string, (string ConsumerKey, string User)>();

        /// <summary>
        /// Listens on 127.0.0.1 at a free port.
        /// </summary>
        public PocketServer()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            BaseAddress = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            listener.Prefixes.Add(BaseAddress + "/");
            listener.Start();
            listener.BeginGetContext(Serve, null);
        }

        /// <summary>
        /// The address to use in place of https://getpocket.com (POCKET_URL).
        /// </summary>
        public string BaseAddress { get; }

        public void Dispose() => listener.Close();

        private void Serve(IAsyncResult result)
        {
            HttpListenerContext context;
            try
            {
                context = listener.EndGetContext(result);
                listener.BeginGetContext(Serve, null);
            }
            catch (Exception e) when (e is ObjectDisposedException || e is HttpListenerException)
            {
                return;
            }

            var request = context.Request;
            var response = context.Response;
            var form = HttpUtility.ParseQueryString(new StreamReader(request.InputStream).ReadToEnd());
            var body = "";
            lock (codes)
            {
                switch (request.Url.AbsolutePath)
                {
                    case "/v3/oauth/request":
                        var code = Guid.NewGuid().ToString("N");
                        codes[code] = (form["consumer_key"], null);
                        body = "code=" + code;
                        break;
                    case "/auth/authorize":
                        var token = request.QueryString["request_token"] ?? "";
                        if (codes.TryGetValue(token, out var issued))
                        {
                            codes[token] = (issued.ConsumerKey, form["username"]);
                            response.Redirect(request.QueryString["redirect_uri"]);
                        }
                        else
                        {
                            response.StatusCode = 403;
                        }
                        break;
                    case "/v3/oauth/authorize":
                        var approved = form["code"] ?? "";
                        if (codes.TryGetValue(approved, out var grant) && grant.User != null && grant.ConsumerKey == form["consumer_key"])
                        {
                            codes.Remove(approved);
                            body = "access_token=" + Guid.NewGuid().ToString("N") + "&username=" + HttpUtility.UrlEncode(grant.User);
                        }
                        else
                        {
                            response.StatusCode = 403;
                        }
                        break;
                    default:
                        response.StatusCode = 404;
                        break;
                }
            }

            var bytes = Encoding.UTF8.GetBytes(body);
            response.ContentType = "application/x-www-form-urlencoded";
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.Close();
        }
    }
}
