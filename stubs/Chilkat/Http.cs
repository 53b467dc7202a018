// Stands in for the Chilkat HTTP component (ChilkatDotNet4: Chilkat.Http, HttpRequest, HttpResponse,
// ProgressInfoEventArgs), a native Windows library no registry serves. Requests go through the framework's
// HttpWebRequest; redirects are followed only when FollowRedirects is set, gzip/deflate bodies are
// decompressed, and cookies are kept in memory per Http object.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;

namespace Chilkat
{
    /// <summary>
    /// This class has no members in this stub, whereas Chilkat's ProgressInfo arguments carry a
    /// Name and a Value for each report.
    /// </summary>
    public class ProgressInfoEventArgs : EventArgs
    {
    }

    public delegate void ProgressInfoEventHandler(object sender, ProgressInfoEventArgs args);

    public class HttpRequest : IDisposable
    {
        internal readonly List<KeyValuePair<string, string>> Headers = new List<KeyValuePair<string, string>>();

        internal string PathAndQuery = "/";

        public string HttpVerb { get; set; }

        public string ContentType { get; set; }

        public string Charset { get; set; }

        public HttpRequest()
        {
            HttpVerb = "GET";
        }

        public void AddHeader(string name, string value)
        {
            Headers.Add(new KeyValuePair<string, string>(name, value));
        }

        public void SetFromUrl(string url)
        {
            PathAndQuery = new Uri(url).PathAndQuery;
        }

        public void Dispose()
        {
        }
    }

    public class HttpResponse : IDisposable
    {
        public int StatusCode { get; internal set; }

        public string StatusLine { get; internal set; }

        public string Header { get; internal set; }

        public byte[] Body { get; internal set; }

        public string BodyStr { get; internal set; }

        public string FinalRedirectUrl { get; internal set; }

        public void Dispose()
        {
        }
    }

    public class Http : IDisposable
    {
        private readonly List<Cookie> _cookies = new List<Cookie>();

        /// <summary>
        /// This event is never raised in this stub, whereas Chilkat raises it with progress details
        /// while a request runs.
        /// </summary>
        public event ProgressInfoEventHandler OnProgressInfo;

        public string StreamResponseBodyPath { get; set; }

        public int ReadTimeout { get; set; }

        public int ConnectTimeout { get; set; }

        public bool FollowRedirects { get; set; }

        /// <summary>
        /// CookieDir is never read here, so cookies live only in this object's memory; Chilkat
        /// saves them as files in that directory unless it is set to "memory".
        /// </summary>
        public string CookieDir { get; set; }

        public bool SaveCookies { get; set; }

        public bool SendCookies { get; set; }

        public bool FetchFromCache { get; set; }

        public Http()
        {
            FollowRedirects = true;
            ReadTimeout = 20;
            ConnectTimeout = 30;
        }

        public bool UnlockComponent(string unlockCode)
        {
            return true;
        }

        public bool CloseAllConnections()
        {
            return true;
        }

        /// <summary>
        /// Dispose does nothing here, whereas Chilkat's releases the native object behind the Http
        /// instance.
        /// </summary>
        public void Dispose()
        {
        }

        public string GetCookieXml(string domain)
        {
            var cookies = new XElement("cookies");
            foreach (var cookie in _cookies.Where(c => MatchesDomain(domain, c.Domain)))
            {
                cookies.Add(new XElement("cookie",
                    new XAttribute("name", cookie.Name), new XAttribute("value", cookie.Value),
                    new XAttribute("path", cookie.Path), new XAttribute("domain", cookie.Domain)));
            }
            return cookies.ToString();
        }

        public bool SetCookieXml(string domain, string cookieXml)
        {
            try
            {
                foreach (var cookie in XElement.Parse(cookieXml).Elements("cookie"))
                {
                    Keep(new Cookie((string)cookie.Attribute("name"), (string)cookie.Attribute("value"),
                        (string)cookie.Attribute("path"), (string)cookie.Attribute("domain")));
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static bool MatchesDomain(string host, string cookieDomain)
        {
            var domain = cookieDomain.TrimStart('.');
            return host.Equals(domain, StringComparison.OrdinalIgnoreCase) || host.EndsWith("." + domain, StringComparison.OrdinalIgnoreCase);
        }

        private void Keep(Cookie cookie)
        {
            _cookies.RemoveAll(c => c.Name == cookie.Name && c.Path == cookie.Path && c.Domain.Equals(cookie.Domain, StringComparison.OrdinalIgnoreCase));
            _cookies.Add(cookie);
        }

        public HttpResponse SynchronousRequest(string domain, int port, bool ssl, HttpRequest req)
        {
            var uri = new UriBuilder(ssl ? "https" : "http", domain, port).Uri;
            uri = new Uri(uri, req.PathAndQuery);
            var request = (HttpWebRequest)WebRequest.Create(uri);
            request.Method = req.HttpVerb;
            request.AllowAutoRedirect = FollowRedirects;
            request.AutomaticDecompression = DecompressionMethods.None;
            request.KeepAlive = false;
            request.Timeout = ConnectTimeout * 1000;
            request.ReadWriteTimeout = ReadTimeout * 1000;
            if (!string.IsNullOrEmpty(req.ContentType))
            {
                request.ContentType = req.ContentType;
            }
            foreach (var header in req.Headers)
            {
                switch (header.Key.ToLowerInvariant())
                {
                    case "accept":
                        request.Accept = header.Value;
                        break;
                    case "user-agent":
                        request.UserAgent = header.Value;
                        break;
                    default:
                        request.Headers[header.Key] = header.Value;
                        break;
                }
            }
            request.CookieContainer = new CookieContainer();
            if (SendCookies)
            {
                foreach (var cookie in _cookies.Where(c => MatchesDomain(domain, c.Domain)))
                {
                    request.CookieContainer.Add(cookie);
                }
            }

            HttpWebResponse response;
            try
            {
                response = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException e)
            {
                response = e.Response as HttpWebResponse;
                if (response == null)
                {
                    return null;
                }
            }

            using (response)
            {
                if (SaveCookies)
                {
                    foreach (Cookie cookie in response.Cookies)
                    {
                        if (string.IsNullOrEmpty(cookie.Domain))
                        {
                            cookie.Domain = domain;
                        }
                        Keep(cookie);
                    }
                }

                var result = new HttpResponse
                {
                    StatusCode = (int)response.StatusCode,
                    StatusLine = string.Format("HTTP/{0} {1} {2}", response.ProtocolVersion, (int)response.StatusCode, response.StatusDescription),
                    Header = string.Concat(response.Headers.AllKeys.Select(k => k + ": " + response.Headers[k] + "\r\n")),
                    Body = new byte[0],
                    BodyStr = string.Empty
                };
                var location = response.Headers[HttpResponseHeader.Location];
                result.FinalRedirectUrl = location != null ? new Uri(uri, location).AbsoluteUri : response.ResponseUri.AbsoluteUri;

                using (var body = Decode(response.GetResponseStream(), response.Headers[HttpResponseHeader.ContentEncoding]))
                {
                    if (!string.IsNullOrEmpty(StreamResponseBodyPath) && result.StatusCode >= 200 && result.StatusCode < 300)
                    {
                        using (var file = File.Create(StreamResponseBodyPath))
                        {
                            body.CopyTo(file);
                        }
                    }
                    else
                    {
                        var memory = new MemoryStream();
                        body.CopyTo(memory);
                        result.Body = memory.ToArray();
                        var encoding = GetEncoding(response.ContentType);
                        var preamble = encoding.GetPreamble();
                        var start = preamble.Length > 0 && result.Body.Take(preamble.Length).SequenceEqual(preamble) ? preamble.Length : 0;
                        result.BodyStr = encoding.GetString(result.Body, start, result.Body.Length - start);
                    }
                }
                return result;
            }
        }

        private static Stream Decode(Stream body, string contentEncoding)
        {
            switch ((contentEncoding ?? string.Empty).Trim().ToLowerInvariant())
            {
                case "gzip":
                    return new GZipStream(body, CompressionMode.Decompress);
                case "deflate":
                    var memory = new MemoryStream();
                    body.CopyTo(memory);
                    var bytes = memory.ToArray();
                    // A zlib header (RFC 1950) precedes the raw deflate data unless the server sends it bare.
                    var offset = bytes.Length >= 2 && (bytes[0] & 0x0F) == 8 && (bytes[0] * 256 + bytes[1]) % 31 == 0 ? 2 : 0;
                    return new DeflateStream(new MemoryStream(bytes, offset, bytes.Length - offset), CompressionMode.Decompress);
                default:
                    return body;
            }
        }

        private static Encoding GetEncoding(string contentType)
        {
            var charset = (contentType ?? string.Empty).Split(';').Select(p => p.Trim())
                .FirstOrDefault(p => p.StartsWith("charset=", StringComparison.OrdinalIgnoreCase));
            try
            {
                return charset == null ? Encoding.UTF8 : Encoding.GetEncoding(charset.Substring(8).Trim('"'));
            }
            catch (ArgumentException)
            {
                return Encoding.UTF8;
            }
        }
    }
}
