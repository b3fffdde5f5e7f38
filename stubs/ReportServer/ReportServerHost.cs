// Stands in for the report server's HTTP front: the ReportService2005 SOAP endpoint, a plain-text
// view of the catalog (GET), and the product's web service under /ZENTAVIOWebService/.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace ReportServer
{
    public sealed class ReportServerHost : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly Catalog catalog = new Catalog();
        private readonly WebService webService;

        public ReportServerHost(int port, int webServicePort, bool domainAccount)
        {
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            if (webServicePort > 0 && webServicePort != port)
            {
                listener.Prefixes.Add("http://127.0.0.1:" + webServicePort + WebService.Root);
            }
            webService = new WebService(domainAccount);
        }

        public void Start()
        {
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        private void Serve()
        {
            // One request at a time, so the catalog needs no locking.
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return; // the listener was closed
                }
                try
                {
                    Handle(context);
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine(ex);
                    context.Response.StatusCode = 500;
                }
                finally
                {
                    context.Response.Close();
                }
            }
        }

        private void Handle(HttpListenerContext context)
        {
            string path = context.Request.Url.AbsolutePath;
            string body;
            using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
            {
                body = reader.ReadToEnd();
            }
            int status = 200;
            string reply, contentType = "text/xml; charset=utf-8";
            if (path.StartsWith(WebService.Root, StringComparison.OrdinalIgnoreCase))
            {
                reply = webService.Handle(path.Substring(WebService.Root.Length), body, out status);
                contentType = "application/json; charset=utf-8";
            }
            else if (context.Request.HttpMethod == "POST" && path.EndsWith("/ReportService2005.asmx", StringComparison.OrdinalIgnoreCase))
            {
                reply = catalog.HandleSoap(body, out status);
            }
            else
            {
                // Any other request, whatever its method or path, gets the plain-text catalog dump
                // with status 200, where the real report server would answer with its own pages or
                // an error.
                reply = catalog.Dump();
                contentType = "text/plain; charset=utf-8";
            }
            byte[] bytes = Encoding.UTF8.GetBytes(reply);
            context.Response.StatusCode = status;
            context.Response.ContentType = contentType;
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
