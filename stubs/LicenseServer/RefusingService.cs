// Stands in for the licence web service's calls (the ASMX-style methods WebServiceFunctions posts to).
// Plain calls are answered as the service does, an XML <string> holding "ERROR:<text>". Calls that
// carry an RsaUniPacker envelope expect a reply sealed and signed with the service's private key,
// which this stand-in does not have; they are refused through an HTTP error status, whose body the
// client reads as the answer without decrypting it.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Security;
using System.Text;
using System.Web;

namespace LicenseServer
{
    /// <summary>
    /// Handle routes each request: a GET gets a 200 text reply, any other non-POST method gets 405,
    /// and a POST body is parsed as form fields and handed with the last URL path segment to
    /// Answer. An OK answer goes out wrapped as an ASMX string element; any other status sends the
    /// answer as plain text. Log serialises console output across the thread-pool requests.
    /// </summary>
    internal class RefusingService
    {
        public const string NoSuchUser = "ERROR:No such user.";
        public const string RegistrationClosed = "ERROR:Demo registration is closed.";

        private static readonly Dictionary<string, string> SealedField = new Dictionary<string, string>
        {
            { "GetSaleForUser", "spin" },
            { "GetHardwareId", "authSeed" },
            { "AddHardware", "cryptoSeed" },
            { "RemoveHardware", "cryptoSeed" },
            { "SetHardwareActivateStatus", "cryptoSeed" },
            { "DownloadLicenseFiles", "cryptoSeed" },
            { "RegisterDemoSale", "productTypeId" },
            { "GetProxifierLicenseKey", "cryptoData" }
        };

        private readonly object _consoleLock = new object();

        public void Handle(HttpListenerContext context)
        {
            try
            {
                HttpListenerRequest request = context.Request;
                if (request.HttpMethod == "GET")
                {
                    Reply(context, HttpStatusCode.OK, "text/plain", "Licence service stand-in: every call is refused.");
                    Log("GET {0} -> 200", request.Url.AbsolutePath);
                    return;
                }

                if (request.HttpMethod != "POST")
                {
                    Reply(context, HttpStatusCode.MethodNotAllowed, "text/plain", "ERROR:Method not allowed.");
                    return;
                }

                string body;
                using (var reader = new StreamReader(request.InputStream, Encoding.ASCII))
                    body = reader.ReadToEnd();
                NameValueCollection fields = HttpUtility.ParseQueryString(body);
                string method = request.Url.Segments[request.Url.Segments.Length - 1].Trim('/');

                string answer = Answer(method, fields, out HttpStatusCode status);
                if (status == HttpStatusCode.OK)
                    Reply(context, status, "text/xml; charset=utf-8", AsmxString(answer));
                else
                    Reply(context, status, "text/plain; charset=utf-8", answer);
                Log("POST {0} login={1} -> {2} {3}", method, fields["login"], (int)status, answer);
            }
            catch (Exception e)
            {
                Log("request failed: {0}", e.Message);
                try { context.Response.Abort(); } catch { }
            }
        }

        public static string Answer(string method, NameValueCollection fields, out HttpStatusCode status)
        {
            status = HttpStatusCode.OK;
            switch (method)
            {
                case "IsUserExists":
                    return NoSuchUser;
                case "RegisterDemoUser":
                    return RegistrationClosed;
            }

            string field;
            if (!SealedField.TryGetValue(method, out field))
            {
                status = HttpStatusCode.NotFound;
                return "ERROR:Unknown method.";
            }

            if (!Envelope.IsWellFormed(fields[field]))
            {
                status = HttpStatusCode.BadRequest;
                return "ERROR:Invalid request.";
            }

            status = HttpStatusCode.Forbidden;
            // The client takes any non-empty key text as a key, so the refused key is an empty one.
            return method == "GetProxifierLicenseKey" ? string.Empty : NoSuchUser;
        }

        private static string AsmxString(string text)
        {
            return "<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<string xmlns=\"http://tempuri.org/\">" +
                   SecurityElement.Escape(text) + "</string>";
        }

        private static void Reply(HttpListenerContext context, HttpStatusCode status, string contentType, string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            HttpListenerResponse response = context.Response;
            response.StatusCode = (int)status;
            response.ContentType = contentType;
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.Close();
        }

        private void Log(string format, params object[] args)
        {
            lock (_consoleLock)
                Console.WriteLine(format, args);
        }
    }
}
