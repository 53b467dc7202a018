/*
 * Downloads a URL either into memory or into a uniquely named file under the system temp
 * directory, following redirects by hand. GetString and DownloadFile both call InternalDownloader,
 * which builds new Chilkat Http and HttpRequest objects for every hop, carries cookies from one
 * hop to the next, and collects each hop's status line and headers into ResultHeader. For file
 * downloads, GetFilePath picks the target name from those headers or from the URL. It uses the
 * FileExtensions table to turn a media type into an extension and a shared lock to pick a free
 * numbered name. Results and error state live in instance properties and fields, so one instance
 * serves one download at a time. ExtensionUtils adds MD5 hashing and checking of a file's
 * contents.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Chilkat;
using NLog;
using CyneRex.ModulesInfo;

namespace CyneRex.ModulesUpdater
{
    /// <summary>
    /// Maps MIME media types to file extensions. The key is the top-level type, and each list pairs
    /// a subtype with the extension to use; an empty extension means none is appended.
    /// </summary>
    static class FileExtensions
    {
        public static SortedList<string, List<Tuple<string, string>>> Extensions { get; set; }

        static FileExtensions()
        {
            // All six top-level keys are created first because the Add calls below index them
            // directly, and indexing a missing key would throw KeyNotFoundException.
            Extensions = new SortedList<string, List<Tuple<string, string>>>() {
            {"application", new List<Tuple<string, string>>()},{"audio", new List<Tuple<string, string>>()},{"image", new List<Tuple<string, string>>()},{"model", new List<Tuple<string, string>>()},{"text", new List<Tuple<string, string>>()},{"video", new List<Tuple<string, string>>()}
        }
            ;
            Extensions["application"].Add(new Tuple<string, string>("atom+xml", ".xml"));
            Extensions["application"].Add(new Tuple<string, string>("json", ".json"));
            Extensions["application"].Add(new Tuple<string, string>("javascript", ".js"));
            // With an empty extension, GetFilePath leaves a name that has no dot unchanged, so the
            // file gets no extension at all.
            Extensions["application"].Add(new Tuple<string, string>("octet-stream", ""));
            Extensions["application"].Add(new Tuple<string, string>("ogg", ".ogg"));
            Extensions["application"].Add(new Tuple<string, string>("pdf", ".pdf"));
            Extensions["application"].Add(new Tuple<string, string>("postscript", ".ps"));
            Extensions["application"].Add(new Tuple<string, string>("soap+xml", ".xml"));
            Extensions["application"].Add(new Tuple<string, string>("x-woff", ".woff"));
            Extensions["application"].Add(new Tuple<string, string>("xhtml+xml", ".xhtml"));
            Extensions["application"].Add(new Tuple<string, string>("xml-dtd", ".dtd"));
            Extensions["application"].Add(new Tuple<string, string>("xop+xml", ".xml"));
            Extensions["application"].Add(new Tuple<string, string>("zip", ".zip"));
            Extensions["application"].Add(new Tuple<string, string>("x-gzip", ".gzip"));
            Extensions["application"].Add(new Tuple<string, string>("x-bittorrent", ".torrent"));
            Extensions["application"].Add(new Tuple<string, string>("x-tex", ".tex"));
            Extensions["application"].Add(new Tuple<string, string>("vnd.oasis.opendocument.text", ".odt"));
            Extensions["application"].Add(new Tuple<string, string>("vnd.oasis.opendocument.text-template", ".ott"));
            Extensions["application"].Add(new Tuple<string, string>("vnd.oasis.opendocument.spreadsheet", ".ods"));
            Extensions["application"].Add(new Tuple<string, string>("vnd.oasis.opendocument.spreadsheet-template", ".ots"));
            Extensions["application"].Add(new Tuple<string, string>("vnd.oasis.opendocument.presentation", ".odp"));
            Extensions["application"].Add(new Tuple<string, string>("vnd.oasis.opendocument.presentation-template", ".otp"));
            Extensions["application"].Add(new Tuple<string, string>("vnd.oasis.opendocument.graphics", ".odg"));
            Extensions["application"].Add(new Tuple<string, string>("vnd.oasis.opendocument.graphics-template", ".otg"));
            Extensions["application"].Add(new Tuple<string, string>("vnd.oasis.opendocument.chart", ".odc"));
            Extensions["application"].Add(new Tuple<string, string>("vnd.oasis.opendocument.chart-template", ".otc"));
            Extensions["application"].Add(new Tuple<string, string>("vnd.oasis.opendocument.image", ".odi"));
            Extensions["application"].Add(new Tuple<string, string>("vnd.oasis.opendocument.image-template", ".oti"));
            Extensions["application"].Add(new Tuple<string, string>("vnd.oasis.opendocument.formula", ".odf"));
            Extensions["application"].Add(new Tuple<string, string>("vnd.oasis.opendocument.formula-template", ".otf"));
            Extensions["application"].Add(new Tuple<string, string>("vnd.oasis.opendocument.text-master", ".odm"));
            Extensions["application"].Add(new Tuple<string, string>("vnd.oasis.opendocument.text-web", ".oth"));
            Extensions["application"].Add(new Tuple<string, string>("vnd.ms-excel", ".xls"));
            Extensions["application"].Add(new Tuple<string, string>("vnd.openxmlformats-officedocument.spreadsheetml.sheet", ".xlsx"));
            Extensions["application"].Add(new Tuple<string, string>("vnd.ms-powerpoint", ".ppt"));
            Extensions["application"].Add(new Tuple<string, string>("vnd.openxmlformats-officedocument.presentationml.presentation", ".pptx"));
            Extensions["application"].Add(new Tuple<string, string>("msword", ".doc"));
            Extensions["application"].Add(new Tuple<string, string>("vnd.openxmlformats-officedocument.wordprocessingml.document", ".docx"));
            Extensions["application"].Add(new Tuple<string, string>("vnd.mozilla.xul+xml", ".xul"));
            Extensions["application"].Add(new Tuple<string, string>("vnd.google-earth.kml+xml", ".kml"));
            Extensions["application"].Add(new Tuple<string, string>("x-dvi", ".doc"));
            Extensions["application"].Add(new Tuple<string, string>("x-latex", ".latex"));
            Extensions["application"].Add(new Tuple<string, string>("x-font-ttf", ".ttf"));
            Extensions["application"].Add(new Tuple<string, string>("x-shockwave-flash", ".swf"));
            Extensions["application"].Add(new Tuple<string, string>("x-stuffit", ".sit"));
            Extensions["application"].Add(new Tuple<string, string>("x-sit", ".sit"));
            Extensions["application"].Add(new Tuple<string, string>("x-rar-compressed", ".rar"));
            Extensions["application"].Add(new Tuple<string, string>("x-tar", ".tar"));
            Extensions["application"].Add(new Tuple<string, string>("x-javascript", ".js"));
            Extensions["application"].Add(new Tuple<string, string>("x-pkcs12", ".p12"));
            Extensions["application"].Add(new Tuple<string, string>("x-pkcs7-certificates", ".p7b"));
            Extensions["application"].Add(new Tuple<string, string>("x-pkcs7-certreqresp", ".p7r"));
            Extensions["application"].Add(new Tuple<string, string>("x-pkcs7-mime", ".p7c"));
            Extensions["application"].Add(new Tuple<string, string>("x-pkcs7-signature", ".p7s"));
            Extensions["audio"].Add(new Tuple<string, string>("mp4", ".mp4"));
            Extensions["audio"].Add(new Tuple<string, string>("mpeg", ".mpeg"));
            Extensions["audio"].Add(new Tuple<string, string>("ogg", ".ogg"));
            Extensions["audio"].Add(new Tuple<string, string>("vorbis", ".ogg"));
            Extensions["audio"].Add(new Tuple<string, string>("x-ms-wma", ".wma"));
            Extensions["audio"].Add(new Tuple<string, string>("x-ms-wax", ".wax"));
            Extensions["audio"].Add(new Tuple<string, string>("vnd.rn-realaudio", ".rm"));
            Extensions["audio"].Add(new Tuple<string, string>("vnd.wave", ".wav"));
            Extensions["audio"].Add(new Tuple<string, string>("webm", ".webm"));
            Extensions["image"].Add(new Tuple<string, string>("gif", ".gif"));
            Extensions["image"].Add(new Tuple<string, string>("jpeg", ".jpg"));
            Extensions["image"].Add(new Tuple<string, string>("pjpeg", ".jpg"));
            Extensions["image"].Add(new Tuple<string, string>("png", ".png"));
            Extensions["image"].Add(new Tuple<string, string>("svg+xml", ".svg"));
            Extensions["image"].Add(new Tuple<string, string>("tiff", ".tiff"));
            Extensions["image"].Add(new Tuple<string, string>("vnd.microsoft.icon", ".ico"));
            Extensions["image"].Add(new Tuple<string, string>("vnd.wap.wbmp", ".wbmp"));
            Extensions["model"].Add(new Tuple<string, string>("example", ""));
            Extensions["model"].Add(new Tuple<string, string>("iges", ".igs"));
            Extensions["model"].Add(new Tuple<string, string>("mesh", ".msh"));
            Extensions["model"].Add(new Tuple<string, string>("vrml", ".wrl"));
            Extensions["model"].Add(new Tuple<string, string>("x3d+binary", ".x3db"));
            Extensions["model"].Add(new Tuple<string, string>("x3d+vrml", ".wrl"));
            Extensions["model"].Add(new Tuple<string, string>("x3d+xml", ".xml"));
            Extensions["text"].Add(new Tuple<string, string>("cmd", ""));
            Extensions["text"].Add(new Tuple<string, string>("css", ".css"));
            Extensions["text"].Add(new Tuple<string, string>("csv", ".csv"));
            Extensions["text"].Add(new Tuple<string, string>("html", ".html"));
            Extensions["text"].Add(new Tuple<string, string>("javascript ", ".js"));
            Extensions["text"].Add(new Tuple<string, string>("plain", ".txt"));
            Extensions["text"].Add(new Tuple<string, string>("xml", ".xml"));
            Extensions["text"].Add(new Tuple<string, string>("x-jquery-tmpl", ".html"));
            Extensions["video"].Add(new Tuple<string, string>("mpeg", ".mpeg"));
            Extensions["video"].Add(new Tuple<string, string>("mp4", ".mp4"));
            Extensions["video"].Add(new Tuple<string, string>("ogg", ".ogg"));
            Extensions["video"].Add(new Tuple<string, string>("quicktime", ".mov"));
            Extensions["video"].Add(new Tuple<string, string>("webm", ".webm"));
            Extensions["video"].Add(new Tuple<string, string>("x-ms-wmv", ".wmv"));
            Extensions["video"].Add(new Tuple<string, string>("x-flv", ".flv"));
        }

    }
    /// <summary>
    /// Holds the Chilkat objects of the current request and the results of the latest download;
    /// each call to GetString or DownloadFile resets those results and overwrites them.
    /// </summary>
    class Downloader
    {
        private static readonly NLog.Logger Log = NLog.LogManager.GetCurrentClassLogger();

        private Http _http;
        private HttpRequest _request;
        private HttpResponse _response;
        private string _tmpResultPath;
        /// <summary>
        /// Static, so the numbered-name search in GetFilePath runs one at a time across all
        /// Downloader instances in the process.
        /// </summary>
        private static readonly object SyncObject = new object();
        private bool _isExecuted;

        /// <summary>
        /// Sent as the request charset on every hop.
        /// </summary>
        private string _encoding = "utf-8";

        /// <summary>
        /// Set only when InternalDownloader catches an exception; an error status such as 404 alone
        /// leaves it false.
        /// </summary>
        public bool IsError { get; private set; }

        public byte[] ResultBytes { get; private set; }

        private List<byte> HeaderBytes { get; set; }

        /// <summary>
        /// Status code of the last response received, or 0 when no response arrived.
        /// </summary>
        public int ResponseCode { get; set; }

        /// <summary>
        /// Accumulates the status line and headers of every redirect hop and then of the final
        /// response, each block ending in CRLF.
        /// </summary>
        public string ResultHeader { get; set; }

        public string ResultString { get; set; }

        /// <summary>
        /// Temp file path chosen by GetFilePath; it is emptied again after a string download.
        /// </summary>
        public string ResultPath { get; set; }

        /// <summary>
        /// Runs once per process, before the first Downloader is created or any of its static
        /// members is used.
        /// </summary>
        static Downloader()
        {
            Global.Variables.SubscribeAssemblyResolve();
        }

        /// <summary>
        /// Performs a GET with manual redirect handling. It returns the file path when isFile is
        /// true and the response body text otherwise, and it leaves status, headers, bytes and
        /// error state in the properties.
        /// </summary>
        private string InternalDownloader(string address, bool isFile)
        {
            try
            {
                // Every result is reset first, so values from an earlier call on this instance
                // never carry over into this one.
                ResponseCode = 0;

                ResultPath = string.Empty;
                ResultString = string.Empty;
                ResultHeader = string.Empty;
                if (HeaderBytes == null)
                {
                    HeaderBytes = new List<byte>();
                }

                HeaderBytes.Clear();

                IsError = false;
                // The same value is used for both the connect timeout and the read timeout.
                var timeout = 60;
                var responseCode = 0;
                // The loop stops once this reaches 6, so at most six requests are made. If the
                // sixth still answers with a redirect, that redirect becomes the final response.
                var redirectCount = 0;
                var url = address;
                // Empty on the first hop; after a redirect it holds the cookies the previous host
                // set, in Chilkat's XML form.
                var cookieXml = string.Empty;
                bool success;
                do
                {
                    // make sure connections are closed and disposed of
                    if (_http != null)
                    {
                        // A fresh Http object per hop means no connection or setting from a
                        // previous hop is reused.
                        _http.CloseAllConnections();
                        _http.Dispose();
                    }
                    _http = new Http();

                    // make sure requests are disposed of
                    if (_request != null)
                    {
                        _request.Dispose();
                    }
                    _request = new HttpRequest();

                    success = _http.UnlockComponent("CHILKAT_UNLOCK_CODE");

                    if (isFile)
                    {
                        // From the second hop on, the file that a redirect's body was streamed
                        // into is deleted before a new name is chosen. ResultPath was cleared at
                        // the start, so the first hop skips this step.
                        if (!string.IsNullOrEmpty(ResultPath))
                        {
                            try
                            {
                                File.Delete(ResultPath);
                            }
                            catch (Exception) { }
                        }
                        // GetFilePath reads ResultHeader. On the first hop it is empty, and later
                        // it holds only the headers of the redirects seen so far, never those of
                        // the response about to be fetched.
                        ResultPath = GetFilePath(url);
                        // Chilkat writes the response body straight to this file.
                        _http.StreamResponseBodyPath = ResultPath;
                    }

                    _http.ReadTimeout = timeout;
                    _http.ConnectTimeout = timeout;
                    _http.OnProgressInfo += HttpOnProgressInfo;
                    _request.AddHeader("Accept",
                        @"text/html,application/xhtml+xml,application/xml;q=0.9,*/*;q=0.8");
                    _request.AddHeader("Accept-Encoding", "gzip, deflate");
                    _request.AddHeader("Accept-Language", "en-US,en;q=0.5");
                    _request.AddHeader("User-Agent",
                        "Mozilla/5.0 (Windows NT 10.0; WOW64; rv:45.0) Gecko/20100101 Firefox/45.0");
                    _request.HttpVerb = "GET";
                    _request.ContentType = "";
                    _request.Charset = _encoding;
                    // Redirects are followed by this loop rather than by Chilkat, so each hop's
                    // headers and cookies can be captured.
                    _http.FollowRedirects = false;
                    // The value memory keeps cookies in memory instead of a directory on disk, so
                    // SaveCookies and GetCookieXml work without touching the file system.
                    _http.CookieDir = "memory";
                    _http.SaveCookies = true;
                    _http.SendCookies = true;
                    _http.FetchFromCache = false;
                    Uri uri;
                    try
                    {
                        uri = new Uri(url);
                    }
                    catch
                    {
                        if (!url.StartsWith("http", StringComparison.OrdinalIgnoreCase))
                        {
                            url = "http://" + url;
                        }
                        uri = new Uri(url);
                    }
                    // Non-ASCII host names are converted to their ASCII Punycode form. The URL is
                    // then rebuilt from the scheme, that authority and the path with query, which
                    // drops any fragment.
                    var idnMapping = new IdnMapping();
                    var authority = idnMapping.GetAscii(uri.Authority);
                    url = uri.Scheme + "://" + authority + uri.PathAndQuery;
                    // Uri.Port supplies the scheme's default port, 80 or 443, when the URL names
                    // none.
                    var port = uri.Port;
                    var ssl = uri.Scheme.ToLower().Equals("https");
                    var host = uri.Host;

                    _request.SetFromUrl(url);
                    if (!string.IsNullOrEmpty(cookieXml))
                    {
                        // Cookies saved from the previous hop are sent again under the current
                        // host's name.
                        _http.SetCookieXml(host, cookieXml);
                    }

                    // The previous hop's response is disposed before being replaced, so only the
                    // final response object remains for the finally block.
                    if (_response != null)
                    {
                        _response.Dispose();
                    }
                    _response = _http.SynchronousRequest(host, port, ssl, _request);

                    _http.OnProgressInfo -= HttpOnProgressInfo;

                    if (_response != null)
                    {
                        responseCode = _response.StatusCode;
                        // Only 301, 302 and 307 count as redirects; any other status, 303 and 308
                        // included, ends the loop and is treated as the final response.
                        if (responseCode == 301 || responseCode == 302 || responseCode == 307)
                        {
                            redirectCount++;
                            // The next hop's URL comes from the redirect target Chilkat reports
                            // for this response.
                            url = _response.FinalRedirectUrl;
                            cookieXml = _http.GetCookieXml(host);
                            ResultHeader += _response != null
                                ? string.Format("{0}\r\n{1}\r\n", _response.StatusLine, _response.Header)
                                : string.Empty;
                        }
                    }
                } while ((redirectCount <= 5) && (_response != null) && (responseCode == 301 || responseCode == 302 || responseCode == 307));

                // ResponseCode stays 0 when the last request returned no response.
                if (_response != null)
                {
                    ResponseCode = _response.StatusCode;
                }

                // Get status header
                if (_response == null)
                {
                    ResultHeader = string.Empty;
                }

                // The final response's block is appended after any redirect blocks gathered in the
                // loop.
                ResultHeader += _response != null
                    ? string.Format("{0}\r\n{1}\r\n", _response.StatusLine, _response.Header)
                    : string.Empty;

                if (!isFile)
                {
                    // For a file download the body went to disk, so ResultString is left empty
                    // instead.
                    ResultString = _response != null ? _response.BodyStr : string.Empty;
                    ResultPath = string.Empty;
                }
                else if (isFile)
                {
                    ResultString = string.Empty;
                }
                // An empty array rather than null when no response came back.
                ResultBytes = _response != null ? _response.Body : new byte[0];
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception e)
            {
                // The full exception, including the stack trace, is logged at Warn level and the
                // method falls through to return whatever results were set before the failure.
                Log.Warn(e.ToString());
                IsError = true;
            }
            finally
            {
                _isExecuted = true;

                // Cleanup runs on every path, including after an exception, so no connection or
                // Chilkat object outlives the call.
                if (_http != null)
                {
                    _http.OnProgressInfo -= HttpOnProgressInfo;
                    _http.CloseAllConnections();
                    _http.Dispose();
                }

                if (_request != null)
                {
                    _request.Dispose();
                }

                if (_response != null)
                {
                    _response.Dispose();
                }
            }

            // After an exception this returns whatever was set before it, for example an empty
            // string or a path chosen before the request failed.
            return isFile ? ResultPath : ResultString;
        }

        /// <summary>
        /// Strips the characters Windows forbids in file names, along with line breaks, so header
        /// or URL text can serve as a file name; a quoted filename value therefore loses its
        /// quotes.
        /// </summary>
        private string ConvertToWinFormat(string text)
        {
            return text.Replace("\\", "").Replace("/", "").Replace(":", "").Replace("*", "").Replace("?", "").Replace("<", "").Replace(">", "").Replace("\"", "").Replace("|", "").Replace("\r", "").Replace("\r\n", "").Replace("\n", "");
        }

        /// <summary>
        /// Builds the full temp path for the next download. The name comes from a
        /// Content-Disposition filename if one is found, otherwise from the URL's last segment, and
        /// the extension comes from Content-Type when the name has no dot. A numbered variant is
        /// used if the file already exists.
        /// </summary>
        private string GetFilePath(string url)
        {
            var path = Path.GetTempPath();

            // A trailing backslash is ensured because the name is appended by plain string
            // formatting, not Path.Combine.
            if (!path.EndsWith("\\"))
            {
                path += "\\";
            }

            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            var result = string.Empty;

            // .txt is the fallback when no header yields a known media type.
            var ext = ".txt";
            var hasAttachmentName = false;
            if (!string.IsNullOrEmpty(ResultHeader))
            {
                // Headers are lowercased before matching, so an attachment name taken from them is
                // lowercase too.
                var header = ResultHeader.ToLowerInvariant();
                if (header.Contains("content-disposition"))
                {
                    // Captures everything after filename= up to the end of that header line; for
                    // example, Attachment; filename=Report.PDF yields report.pdf once lowercased.
                    var regex = new Regex(@"(?<=\s*content\s*-\s*disposition\s*:\s*attachment\s*;\s*filename\s*=\s*).*(?=\r\n|\r|\n|\s*|)");
                    var match = regex.Match(header);
                    if (match.Success)
                    {
                        var name = ConvertToWinFormat(match.Value);
                        result += string.Format("{0}{1}", path, name);
                        hasAttachmentName = true;
                    }
                }
                else if (header.Contains("content-type"))
                {
                    // Reached only when there is no Content-Disposition header at all; a
                    // disposition that is not an attachment with filename= leaves the extension at
                    // .txt.
                    var regex = new Regex(@"(?<=\s*content\s*-\s*type\s*:\s*).*(?=\r\n|\r|\n|\s*|)");
                    var matches = regex.Matches(header);
                    if (matches.Count > 0)
                    {
                        // The last match is used because ResultHeader lists hops in order, so that
                        // match is the most recent Content-Type.
                        var match = matches[matches.Count - 1];
                        if (match.Success)
                        {
                            // A value with parameters, such as text/html; charset=utf-8, splits
                            // into text and html; charset=utf-8. That subtype matches no table
                            // entry, so the extension stays .txt.
                            var mediaTypeParts = match.Value.Trim().Split(new[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
                            if (mediaTypeParts.Length == 2)
                            {
                                if (FileExtensions.Extensions.ContainsKey(mediaTypeParts[0]))
                                {
                                    var subtypeExtensions = FileExtensions.Extensions[mediaTypeParts[0]];
                                    // The subtype must match exactly and with case; the first
                                    // matching pair in the list wins.
                                    var tuple = subtypeExtensions.Find(o => o.Item1.Equals(mediaTypeParts[1]));
                                    if (tuple != null)
                                    {
                                        ext = tuple.Item2;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // default
            if (!hasAttachmentName)
            {
                var uri = new Uri(url);
                var last = uri.Segments.LastOrDefault();
                var name = last;

                // A URL with an empty path has no usable last segment, so the whole URL becomes
                // the name; sanitizing then removes its colon and slashes.
                if (string.IsNullOrEmpty(last) || last == "/")
                {
                    name = url;
                }

                name = ConvertToWinFormat(System.Web.HttpUtility.UrlDecode(name));

                // For a root URL the host's dots are also removed, so the check below appends the
                // extension from the header instead of treating the host's suffix as one.
                if (last == "/")
                {
                    name = name.Replace(".", "");
                }
                // A segment such as setup%20v2.zip decodes to setup v2.zip and keeps its own
                // extension, while a segment with no dot, such as download, becomes download.txt
                // under the defaults.
                if (!name.Contains("."))
                {
                    name += ext;
                }

                if (name.Length > 260)
                {
                    name = name.Substring(name.Length - 260 - 1);
                }

                result += string.Format("{0}{1}", path, name);
            }
            // The chosen name is split into a base name and an extension so that a counter can be
            // inserted between them.
            var fileInfo = new FileInfo(result);
            var fileName = fileInfo.Name;
            var fileExt = fileInfo.Extension;
            fileName = fileName.Substring(0, fileName.Length - fileExt.Length);
            lock (SyncObject)
            {
                // The exact path is checked first; only when it is taken is a numbered name built.
                if (File.Exists(result))
                {
                    var files = Directory.GetFiles(path);
                    // Files are first filtered by a plain substring test, and the regex then keeps
                    // only names shaped like base(number)ext.
                    var fileList = files.Where(o => o.Contains(fileName)).ToList();
                    var escapeFileName = Regex.Escape(fileName);
                    var escapeFileExtension = Regex.Escape(fileExt);
                    var regex = new Regex(string.Format(@"(?<=.*{0}\().*(?=\){1})", escapeFileName, escapeFileExtension));
                    var count = 0;
                    foreach (var val in fileList)
                    {
                        var match = regex.Match(val);
                        if (match.Success)
                        {
                            int counter;
                            // Text between the parentheses that is not an integer is ignored.
                            if (int.TryParse(match.Value, out counter))
                            {
                                if (count < counter)
                                {
                                    count = counter;
                                }
                            }
                        }
                    }

                    // One past the highest existing number, so gaps are never reused. With
                    // data(1).zip and data(3).zip present the new name is data(4).zip; with only
                    // data.zip present it is data(1).zip.
                    count = count + 1;
                    result = string.Format("{0}{1}({2}){3}", path, fileName, count, fileExt);
                }
                return result;
            }
        }

        /// <summary>
        /// Empty handler; it is attached only while each request runs.
        /// </summary>
        private void HttpOnProgressInfo(object sender, ProgressInfoEventArgs args)
        {

        }

        /// <summary>
        /// Returns the response body as text; ResultBytes, ResultHeader and ResponseCode are filled
        /// as well.
        /// </summary>
        public string GetString(string url)
        {
            return InternalDownloader(url, false);
        }

        /// <summary>
        /// Returns the temp path the body was written to, which differs between calls because
        /// existing files get a numbered name.
        /// </summary>
        public string DownloadFile(string url)
        {
            return InternalDownloader(url, true);
        }
    }

    #region Utils

    /// <summary>
    /// Extension methods on MD5 for checking the integrity of downloaded files.
    /// </summary>
    public static class ExtensionUtils
    {
        /// <summary>
        /// Streams the file through the hash and returns the digest as 32 lowercase hex characters;
        /// File.OpenRead throws if the path does not exist.
        /// </summary>
        public static string GetMd5Hash(this MD5 md5Hash, string path)
        {
            // Read the file and compute the hash.
            byte[] data;
            using (var stream = File.OpenRead(path))
            {
                data = md5Hash.ComputeHash(stream);

                // Create a new Stringbuilder to collect the bytes
                // and create a string.
                var sBuilder = new StringBuilder();

                // Loop through each byte of the hashed data 
                // and format each one as a hexadecimal string.
                foreach (var t in data)
                {
                    sBuilder.Append(t.ToString("x2"));

                }

                // Return the hexadecimal string.
                return sBuilder.ToString();
            }
        }

        /// <summary>
        /// The comparison ignores case, so an uppercase expected hash still matches the lowercase
        /// value from GetMd5Hash; a null expected hash compares as unequal.
        /// </summary>
        public static bool VerifyMd5Hash(this MD5 md5Hash, string path, string hash)
        {
            // Hash the input.
            var hashOfInput = GetMd5Hash(md5Hash, path);

            // Create a StringComparer an compare the hashes.
            var comparer = StringComparer.OrdinalIgnoreCase;

            return 0 == comparer.Compare(hashOfInput, hash);
        }
    }

    #endregion
}
