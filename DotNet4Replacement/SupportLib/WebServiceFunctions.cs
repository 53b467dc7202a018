/*
 * Picks a reachable licensing web-service server and calls its XML endpoints for account, sale,
 * hardware and license operations. Init must run first: it reads the language code, pings every
 * known server, builds a candidate queue that starts with the language's own server, and keeps the
 * first server that answers HTTP OK in AvailableUrl. It then creates the RsaUniPacker that every
 * request method after RegisterDemoUser uses to encrypt one parameter and to decrypt and check the
 * signature of the reply. Each request method posts URL-encoded parameters through SendXmlRequest
 * and unwraps one XML element. It logs any failure and returns a fixed per-method fallback string
 * instead of throwing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Xml;
using System.Web;

namespace SupportLib
{
    using InstUniPacker;
    /// <summary>
    /// Holds the chosen server and the packer between Init and the request methods, so one instance
    /// has to be initialized before any request is made on it.
    /// </summary>
    public class WebServiceFunctions
    {
        /// <summary>
        /// Created only at the end of a successful Init; if Init fails it stays null, and every
        /// method that encrypts a parameter then fails inside its try block and returns its
        /// fallback string.
        /// </summary>
        InstUniPacker.RsaUniPacker m_packerHelper; 
        public string NameOfUsing;
        /// <summary>
        /// Three candidate server paths; their order is the ping order and, for every language
        /// except the one that adds 26760 first, the order in which the servers are tried in
        /// GetAvailableServers.
        /// </summary>
        readonly List<string> serversPath = new List<string>
        {
            HiddenStrings.Get(21186),
            HiddenStrings.Get(26690),
            HiddenStrings.Get(26760)
        };

        /// <summary>
        /// Set from the language code in Init; None makes Init stop before any network work.
        /// </summary>
        public LocalizationType Localization { get; private set; }
        /// <summary>
        /// Holds the server path that answered first; the request methods format their endpoint
        /// URLs from it, so it must be set, by Init or by the caller, before they are called.
        /// </summary>
        public string AvailableUrl { get; set; }
        /// <summary>
        /// Static, so it is shared by every instance and reset to empty by each Init call; it stays
        /// empty when no server answered the ping.
        /// </summary>
        public static string FastPingServer { get; private set; }
        /// <summary>
        /// Maps each pinged server path to its round trip in milliseconds, or long.MaxValue when it
        /// was unreachable.
        /// </summary>
        public Dictionary<string, long> ServersPings { get; private set; }
        /// <summary>
        /// True only when Init got through server selection and packer creation without an
        /// exception.
        /// </summary>
        public bool Initialized { get; private set; }

        #region Пинги

        /// <summary>
        /// Does no work; Init has to be called before any request method is used.
        /// </summary>
        public WebServiceFunctions()
        {
        }

        /// <summary>
        /// Order matters here: the pings fill FastPingServer, which GetBestServer reads, and the
        /// packer is built only once a server has been found. Any exception, including a null
        /// localization, is logged and leaves Initialized false rather than reaching the caller.
        /// </summary>
        public void Init( string localization )
        {
            try
            {
                // Cleared first so a result left over from an earlier Init cannot be used if this
                // round's pings fail.
                FastPingServer = String.Empty;

                Localization = GetLocalization( localization );

                if ( Localization == LocalizationType.None )
                    throw new Exception(HiddenStrings.Get(26830));

                InitServersPings();

                Queue<string> availableServers = GetAvailableServers( Localization, serversPath );

                AvailableUrl = GetBestServer( availableServers );

                if ( String.IsNullOrEmpty( AvailableUrl ) )
                {
                    throw new Exception(HiddenStrings.Get(26908));
                }

                // Generates a fresh key pair and splits the result on the separator string; only
                // the first part is kept.
                String[] bundle = new InstUniPacker.RsaUniPacker( (string)null ).GenKeysPair().Split( new string[] { HiddenStrings.Get(26974) }, StringSplitOptions.None );

                string keyModul = bundle[ 0 ];

                // The packer receives a list holding exactly one certificate string.
                List<String> allServerCertificates = new List<String> { HiddenStrings.Get(26986) };

                // Built from the first part of the generated pair and the certificate list; its
                // EncryptData and DecryptData are what every request method below RegisterDemoUser
                // relies on.
                m_packerHelper = new InstUniPacker.RsaUniPacker( keyModul, allServerCertificates );

                Initialized = true;
            }
            catch ( Exception ex )
            {
                // The exception is logged instead of rethrown, so a caller can only detect the
                // failure by checking Initialized.
                InstInterface.Logger.WriteE(String.Format(HiddenStrings.Get(27820), ex.Message, ex.StackTrace));

                Initialized = false;
            }
        }

        /// <summary>
        /// Sends an ICMP ping to the host part of the URL and returns the round trip in
        /// milliseconds. Any failure returns long.MaxValue, which the callers treat as unreachable.
        /// </summary>
        private long PingService( string uriString )
        {
            try
            {
                Uri uri = new Uri( uriString );

                Ping pingSender = new Ping();

                // Only the host is pinged, so the URL's scheme, port and path play no part in the
                // measurement.
                PingReply result = pingSender.Send( uri.Host );

                if ( result == null ||
                     result.Status != IPStatus.Success )
                {
                    // Using long.MaxValue as the sentinel lets InitServersPings rank servers with
                    // a plain less-than comparison; an unreachable server can then never win.
                    return long.MaxValue;
                }

                return result.RoundtripTime;
            }
            catch ( Exception ex )
            {
                // A malformed URL or a ping exception ends here, is logged with the URL, and
                // counts as unreachable.
                InstInterface.Logger.WriteE(
                    String.Format(HiddenStrings.Get(27924),
                                  uriString,
                                  ex.Message, ex.StackTrace) );
                return long.MaxValue;
            }
        }

        /// <summary>
        /// Pings each server path, records the results in ServersPings, and stores the fastest
        /// reachable path in FastPingServer. Errors are logged and swallowed, and FastPingServer
        /// then stays empty.
        /// </summary>
        private void InitServersPings()
        {
            try
            {
                InstInterface.Logger.Write(HiddenStrings.Get(27992));

                // A new dictionary per call, so results from an earlier Init are discarded.
                ServersPings = new Dictionary<string, long>( );

                foreach ( string path in serversPath )
                {
                    long ping = PingService( path );

                    InstInterface.Logger.Write(String.Format(HiddenStrings.Get(28040), path, ping));

                    // Add throws on a duplicate key; with three distinct paths each one is added
                    // exactly once.
                    ServersPings.Add( path, ping );
                }

                // When the first server answered, the second one is removed and cannot become the
                // fastest. When the first did not answer, all three paths stay in the race and the
                // miss is logged.
                if ( ServersPings[HiddenStrings.Get(21186)] != long.MaxValue )
                {
                    ServersPings.Remove(HiddenStrings.Get(26690));
                }
                else
                {
                    InstInterface.Logger.Write(String.Format(HiddenStrings.Get(28104), HiddenStrings.Get(21186)));
                }

                // Starts from long.MaxValue, so a server is chosen only if its ping is strictly
                // lower. Example: pings {A: 40, C: 40} keep A, the earlier entry, because 40 < 40
                // is false.
                KeyValuePair< String, long > fast = new KeyValuePair< string, long >( "", long.MaxValue );

                foreach ( KeyValuePair<String, long> server in ServersPings )
                {
                    if ( server.Value < fast.Value )
                    {
                        fast = server;
                    }
                }

                // If every ping returned long.MaxValue, the sentinel with its empty key is still
                // the winner, and FastPingServer is left empty.
                if ( fast.Value != long.MaxValue )
                {
                    FastPingServer = fast.Key;

                    InstInterface.Logger.Write(String.Format(HiddenStrings.Get(28184), FastPingServer));
                }
                else
                {
                    InstInterface.Logger.Write(HiddenStrings.Get(28266));
                }

                InstInterface.Logger.Write(HiddenStrings.Get(28362));
            }
            catch ( Exception ex )
            {
                InstInterface.Logger.WriteE(String.Format(HiddenStrings.Get(28406), ex.Message, ex.StackTrace));
            }
        }

        #endregion
        #region Получить список доступным серверов для текущего языка

        /// <summary>
        /// Compares the lower-cased code against three fixed strings; anything else gives None. A
        /// null argument throws, and Init's catch handles it.
        /// </summary>
        private static LocalizationType GetLocalization( string localization )
        {
            string lowered = localization.ToLower();

            if ( lowered == HiddenStrings.Get(8846) )
                return LocalizationType.Ru;
            if ( lowered == HiddenStrings.Get(28522) )
                return LocalizationType.En;
            if ( lowered == HiddenStrings.Get(28530) )
                return LocalizationType.Cn;

            return LocalizationType.None;
        }

        /// <summary>
        /// Builds the order in which servers are tried. The language's own server goes first, then
        /// every other path except 26760 that is not already queued. Ru gives 21186, 26690; En
        /// gives 26690, 21186; Cn gives 26760, 21186, 26690; None gives 21186, 26690.
        /// </summary>
        private static Queue<string> GetAvailableServers( LocalizationType localization, List<string> serversPath)
        {
            Queue<string> results = new Queue<string>();

            switch ( localization )
            {
                case LocalizationType.Ru:
                    results.Enqueue(HiddenStrings.Get(21186));
                    break;

                case LocalizationType.En:
                    results.Enqueue(HiddenStrings.Get(26690));
                    break;

                case LocalizationType.Cn:
                    results.Enqueue(HiddenStrings.Get(26760));
                    break;
            }

            // The Contains check stops the language's own server from being queued a second time.
            // The 26760 path is skipped here, so it is tried only for the Cn language.
            foreach ( string t in serversPath )
            {
                if ( !t.Equals(HiddenStrings.Get(26760)) && !results.Contains( t ) )
                {
                    results.Enqueue( t );
                }
            }

            return results;
        }

        #endregion
        #region Ping сервера

        /// <summary>
        /// Returns the first server path whose HTTP GET answers OK within 20 seconds.
        /// FastPingServer is tried first, then the queue in order; the result is an empty string
        /// when none answers.
        /// </summary>
        private static string GetBestServer( Queue<string> availableServers )
        {
            // FastPingServer is tried even when it is not in the queue, so the fastest reachable
            // server wins over the language preference.
            if ( !String.IsNullOrEmpty( FastPingServer ) )
            {
                try
                {
                    // For the 26760 path the probe URL is built with a format string; the method
                    // still returns the bare path, so AvailableUrl never holds the formatted URL.
                    string serverPath = FastPingServer == HiddenStrings.Get(26760) ? String.Format(HiddenStrings.Get(28538), FastPingServer) : FastPingServer;

                    // The probe request is created the same way in the queue loop below.
                    HttpWebRequest httpWebRequest = (HttpWebRequest)HttpWebRequest.Create( serverPath );
                    httpWebRequest.KeepAlive = false;
                    // The timeout is in milliseconds, so each unresponsive candidate costs up to
                    // 20 seconds.
                    httpWebRequest.Timeout = 20000;

                    HttpWebResponse response = (HttpWebResponse)httpWebRequest.GetResponse();
                    HttpStatusCode status = response.StatusCode;

                    // The response is closed before the status is checked, so the connection is
                    // released even when the status is rejected.
                    response.Close();

                    // Only 200 OK counts; any other status is turned into an exception and logged
                    // like a network failure. The next candidate is then tried.
                    if ( status != HttpStatusCode.OK )
                    {
                        throw new Exception(status.ToString());
                    }

                    return FastPingServer;
                }
                catch ( Exception exception )
                {
                    InstInterface.Logger.Write(
                        String.Format(HiddenStrings.Get(28592), FastPingServer, exception), InstInterface.Logger.MessageStatus.Warning);
                }
            }

            // Dequeue empties the queue as it goes, so each candidate gets one attempt per call.
            while ( availableServers.Count > 0 )
            {
                string serverPath = availableServers.Dequeue();

                // Skips the fast server, which was already probed above whether that probe passed
                // or failed.
                if ( serverPath == FastPingServer )
                    continue;
                try
                {
                    string url = serverPath == HiddenStrings.Get(26760) ? String.Format(HiddenStrings.Get(28538), serverPath) : serverPath;

                    HttpWebRequest httpWebRequest = (HttpWebRequest)HttpWebRequest.Create( url );
                    httpWebRequest.KeepAlive = false;
                    httpWebRequest.Timeout = 20000;

                    HttpWebResponse httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                    HttpStatusCode status = httpWebResponse.StatusCode;

                    httpWebResponse.Close();

                    if ( status != HttpStatusCode.OK )
                    {
                        throw new Exception(status.ToString());
                    }

                    return serverPath;
                }
                catch ( Exception exception )
                {
                    // A failed candidate is logged as a warning only, because a later one may
                    // still succeed.
                    InstInterface.Logger.Write(String.Format(HiddenStrings.Get(28592), serverPath, exception), InstInterface.Logger.MessageStatus.Warning);
                    continue;
                }
            }

            // An empty result makes Init throw, and Initialized ends up false.
            return string.Empty;
        }

        #endregion

        #region XML Requests

        /// <summary>
        /// Posts the body to the URI and returns the response body as text. On a WebException it
        /// sets hasError and returns the body of the error response instead, so callers parse XML
        /// only when hasError is false.
        /// </summary>
        private string SendXmlRequest( string uri, string xmlDocument, out bool hasError )
        {
            hasError = false;
            // ASCII encoding works because every caller URL-encodes its values first, so the body
            // holds only ASCII characters.
            byte[] requestBuffer = System.Text.Encoding.ASCII.GetBytes( xmlDocument );

            System.Net.HttpWebRequest httpRequest = ( System.Net.HttpWebRequest )System.Net.WebRequest.Create( uri );

            httpRequest.Method = HiddenStrings.Get(28646);
            httpRequest.ContentType = HiddenStrings.Get(28658);
            // ContentLength must equal the byte count written below, or the request is rejected
            // before sending.
            httpRequest.ContentLength = requestBuffer.Length;
            // 90 seconds in milliseconds, longer than the 20-second probe in GetBestServer.
            httpRequest.Timeout = 90000;
            // Writing the body happens outside the try, so a failure to connect or write reaches
            // the caller's own catch instead of setting hasError.
            using ( Stream reqStrm = httpRequest.GetRequestStream() )
                reqStrm.Write( requestBuffer, 0, requestBuffer.Length );

            try
            {
                return new StreamReader( ((HttpWebResponse)httpRequest.GetResponse()).GetResponseStream() ).ReadToEnd();
            }
            catch ( WebException ex )
            {
                hasError = true;
                // This reads ex.Response; when the WebException carries no response, the
                // dereference throws out of this catch and the exception reaches the caller's
                // handler.
                return new StreamReader( ex.Response.GetResponseStream() ).ReadToEnd();
            }
        }

        /// <summary>
        /// Sends the login and password and returns the text of the reply's result element. If the
        /// server returned an error body, that text is passed back unchanged; a missing element or
        /// any exception gives the 28870 fallback.
        /// </summary>
        public string IsUserExists(string login, string password)
        {
            try
            {
                // Each value is URL-encoded before it goes into the format string, so characters
                // such as & or = cannot break the form body.
                string uriString = string.Format(HiddenStrings.Get(28728),
                                                 HttpUtility.UrlEncode(login), HttpUtility.UrlEncode(password));

                XmlDocument xmlDoc = null;

                bool hasError;

                // The endpoint is formatted from AvailableUrl, so an empty or unset server gives
                // an invalid URI, which the catch turns into the fallback.
                string resultString = SendXmlRequest(string.Format(HiddenStrings.Get(28776), AvailableUrl), uriString, out hasError);

                if ( !hasError )
                {
                    xmlDoc = new XmlDocument();

                    xmlDoc.LoadXml(resultString);

                    // The indexer looks up a top-level child element by name and returns null when
                    // none is found, which the check below relies on.
                    XmlElement root = (XmlElement)xmlDoc[HiddenStrings.Get(28854)];

                    if ( root != null )
                        resultString = root.InnerText;
                    else
                        resultString = HiddenStrings.Get(28870);
                }

                return resultString;
            }
            catch ( Exception ex )
            {
                InstInterface.Logger.WriteE(
                    String.Format(HiddenStrings.Get(28948), ex.Message, ex.StackTrace)
                );
                return HiddenStrings.Get(28870);
            }
        }

        /// <summary>
        /// Same flow as IsUserExists, but it sends no encrypted parameter, so it does not depend on
        /// m_packerHelper; its fallback string is 29178.
        /// </summary>
        public string RegisterDemoUser(string login, string locale, string hash)
        {
            try
            {
                string uriString = string.Format(HiddenStrings.Get(29048), HttpUtility.UrlEncode(login), HttpUtility.UrlEncode(locale),
                                                 HttpUtility.UrlEncode(hash));
                XmlDocument xmlDoc = null;
                bool nameCase;
                string resultString = SendXmlRequest(
                    String.Format(HiddenStrings.Get(29110), AvailableUrl), uriString, out nameCase);

                if (!nameCase)
                {
                    xmlDoc = new XmlDocument();
                    xmlDoc.LoadXml(resultString);

                    XmlElement root = (XmlElement) xmlDoc[HiddenStrings.Get(28854)];
                    return root != null ? root.InnerText : HiddenStrings.Get(29178);
                }
                else
                {
                    // When the server answered with an error status, the error body is returned as
                    // the result and is not parsed.
                    return resultString;
                }
            }
            catch (Exception ex)
            {
                InstInterface.Logger.WriteE(
                    String.Format(HiddenStrings.Get(29264), ex.Message, ex.StackTrace));

                // The exception message picks the fallback: if it contains the 29372 text, 29400
                // is returned, otherwise 29178. A null or empty message always gives 29178.
                return !String.IsNullOrEmpty(ex.Message) && ex.Message.Contains(HiddenStrings.Get(29372)) ? 
                    HiddenStrings.Get(29400) : HiddenStrings.Get(29178);
            }
        }

        /// <summary>
        /// Web-сервис позволяющий получить данные о покупки пользователя
        /// </summary>
        /// <param name="login">Email пользователя</param>
        /// <param name="password">Пароль пользоваетля</param>
        /// <param name="productTypeID">ProductID</param>
        /// <param name="locale">Локализация (ru, en ...)</param>
        /// <param name="version">Версия</param>
        /// <param name="supportLibVersion">Версия SupportLib.dll</param>
        /// <returns>Информация о покупке</returns>
        public string GetSaleForUser(string login, string password, string productTypeID, string locale, string version, string supportLibVersion)
        {
            // Like every method from here down, it sends one encrypted Base64 parameter and
            // accepts a reply only if the packer can decrypt it and reports it as signed.
            try
            {
                string parameters = String.Format(HiddenStrings.Get(29436), new object[] { 
                    HttpUtility.UrlEncode(login), 
                    HttpUtility.UrlEncode( password ), 
                    HttpUtility.UrlEncode(productTypeID),
                    HttpUtility.UrlEncode(locale),
                    HttpUtility.UrlEncode( version ), 
                    HttpUtility.UrlEncode(supportLibVersion),
                    HttpUtility.UrlEncode( Convert.ToBase64String( m_packerHelper.EncryptData( "" ) ) )
                } );

                XmlDocument xmlResult = new XmlDocument();

                string result;
                bool resultStatus;

                // The out flag is true on an HTTP error, so an error body skips decryption and is
                // returned as-is.
                result = SendXmlRequest(String.Format(HiddenStrings.Get(29636), AvailableUrl), parameters, out resultStatus);

                if ( !resultStatus )
                {
                    xmlResult.LoadXml(result);

                    XmlElement root = (XmlElement)xmlResult[HiddenStrings.Get(28854)];

                    if ( root != null )
                    {
                        // The element text must be valid Base64; if it is not, FromBase64String
                        // throws and the method returns the fallback.
                        InstUniPacker.RsaUniPackerResult packerResult = m_packerHelper.DecryptData( Convert.FromBase64String( root.InnerText ) );

                        // Both conditions must hold: a decrypted but unsigned reply is rejected
                        // the same way as one that fails to decrypt.
                        if ( !packerResult.IsErrorDecryption &&
                             packerResult.IsSigned )
                            result = packerResult.DecryptionResult;
                        else
                            throw new Exception(HiddenStrings.Get(29718));
                    }
                    else
                    {
                        // The same fallback string is returned by the catch block, so a caller
                        // cannot tell a missing element from an exception.
                        result = HiddenStrings.Get(29754);
                    }
                }

                return result;
            }
            catch ( Exception ex)
            {
                InstInterface.Logger.WriteE(String.Format(HiddenStrings.Get(29836), ex.Message, ex.StackTrace));

                return HiddenStrings.Get(29754);
            }
        }

        /// <summary>
        /// Добавить оборудование в буфер на сервере под оффлайновую активацию
        /// </summary>
        /// <param name="login">Емал пользователя</param>
        /// <param name="password">Пароль пользователя</param>
        /// <param name="saleId">Id sale для данного пользоваетля</param>
        /// <param name="base64HardwareIdFile">Строка кодированая BASE64 и содержащая файл HardwareId</param>
        /// <param name="computerName">Имя компьютера на  использоващий продукт</param>
        /// <returns>Сообщение об успешности регистрации</returns>
        public string AddHardware(string login, string password, string saleId,
            string base64HardwareIdFile, string computerName)
        {
            // Follows the same request, decrypt and signature-check path as GetSaleForUser, with
            // its own endpoint and 30188 fallback.
            try
            {
                // The hardware file content is already Base64 text and is URL-encoded again here,
                // because Base64 can contain + and / characters.
                string parameters = String.Format(HiddenStrings.Get(29940), new object[] { 
                    HttpUtility.UrlEncode(login), 
                    HttpUtility.UrlEncode(password),
                    HttpUtility.UrlEncode(saleId),
                    HttpUtility.UrlEncode(base64HardwareIdFile), 
                    HttpUtility.UrlEncode(computerName),
                    HttpUtility.UrlEncode( Convert.ToBase64String( m_packerHelper.EncryptData( "" ) ) )
                } );

                XmlDocument xmlResult = new XmlDocument();

                string result;
                bool resultStatus;

                result = SendXmlRequest(String.Format(HiddenStrings.Get(30112), AvailableUrl), parameters, out resultStatus);

                if ( !resultStatus )
                {
                    xmlResult.LoadXml(result);

                    XmlElement root = (XmlElement)xmlResult[HiddenStrings.Get(28854)];

                    if ( root != null )
                    {
                        InstUniPacker.RsaUniPackerResult packerResult =
                            m_packerHelper.DecryptData(Convert.FromBase64String(root.InnerText));
                        if (!packerResult.IsErrorDecryption &&
                            packerResult.IsSigned)
                            result = packerResult.DecryptionResult;
                        else
                            throw new Exception(HiddenStrings.Get(29718));
                    }
                    else
                    {
                        // A missing result element and any caught exception both return 30188.
                        result = HiddenStrings.Get(30188);
                    }
                }

                return result;
            }
            catch ( Exception ex)
            {
                InstInterface.Logger.WriteE(String.Format(HiddenStrings.Get(30264), ex.Message, ex.StackTrace));
                return HiddenStrings.Get(30188);
            }
        }

        /// <summary>
        /// Получить HardwareId для данного пользователя
        /// </summary>
        /// <param name="login">Email пользователя</param>
        /// <param name="password">Пароль пользователя</param>
        /// <param name="saleId">Id sale</param>
        /// <param name="base64HardwareIdFile">Строка кодированая BASE64 и содержащая файл HardwareId</param>
        /// <returns>Строка HardwareId</returns>
        public string GetHardwareId(string login, string password, string saleId, string base64HardwareIdFile, string authSeed)
        {
            // Same flow as AddHardware with one parameter fewer in the body and the 30588
            // fallback; authSeed does not appear in the request.
            try
            {
                string parameters = String.Format(HiddenStrings.Get(30362), new object[] { 
                    HttpUtility.UrlEncode(login), 
                    HttpUtility.UrlEncode(password),
                    HttpUtility.UrlEncode(saleId),
                    HttpUtility.UrlEncode(base64HardwareIdFile),
                    HttpUtility.UrlEncode( Convert.ToBase64String( m_packerHelper.EncryptData( "" ) ) )
                } );

                string result;

                XmlDocument xmlResult = new XmlDocument();

                bool resultStatus;

                result = SendXmlRequest(String.Format(HiddenStrings.Get(30508), AvailableUrl), parameters, out resultStatus);

                if ( !resultStatus )
                {
                    xmlResult.LoadXml(result);

                    XmlElement root = (XmlElement)xmlResult[HiddenStrings.Get(28854)];

                    if ( root != null )
                    {
                        InstUniPacker.RsaUniPackerResult packerResult =
                            m_packerHelper.DecryptData(Convert.FromBase64String(root.InnerText));
                        if (!packerResult.IsErrorDecryption &&
                            packerResult.IsSigned)
                            result = packerResult.DecryptionResult;
                        else
                            throw new Exception(HiddenStrings.Get(29718));
                    }
                    else
                    {
                        result = HiddenStrings.Get(30588);
                    }
                }

                return result;
            }
            catch ( Exception ex)
            {
                InstInterface.Logger.WriteE(String.Format(HiddenStrings.Get(30668), ex.Message, ex.StackTrace));
                return HiddenStrings.Get(30588);
            }
        }

        /// <summary>
        /// Открепить оборудование от данного пользователя
        /// </summary>
        /// <param name="login">Email пользователя</param>
        /// <param name="password">Пароль пользователя</param>
        /// <param name="saleId">Sale Id</param>
        /// <param name="hardwareId">HardwareId</param>
        /// <returns>Данные для добавления hardware в файл на клиенте</returns>
        public string RemoveHardware(string login, string password, string saleId, string hardwareId)
        {
            // Sends the hardware id as plain text and returns the decrypted, signed reply, or
            // 30968 on any failure.
            try
            {
                string parameters = String.Format(HiddenStrings.Get(30770), new object[] { 
                    HttpUtility.UrlEncode(login), 
                    HttpUtility.UrlEncode(password),
                    HttpUtility.UrlEncode(saleId),
                    HttpUtility.UrlEncode(hardwareId), 
                    HttpUtility.UrlEncode( Convert.ToBase64String( m_packerHelper.EncryptData( "" ) ) ) 
                } );

                string result = "";
                bool resultStatus;

                result = SendXmlRequest(String.Format(HiddenStrings.Get(30886), AvailableUrl), parameters, out resultStatus);

                XmlDocument xmlResult = new XmlDocument();

                if ( !resultStatus )
                {
                    xmlResult.LoadXml(result);

                    XmlElement root = (XmlElement)xmlResult[HiddenStrings.Get(28854)];

                    if ( root != null )
                    {
                        InstUniPacker.RsaUniPackerResult packerResult =
                            m_packerHelper.DecryptData(
                                Convert.FromBase64String(root.InnerText));

                        // Rejects the reply unless it decrypted cleanly and is signed; the check
                        // is inverted from the form used above, with the same effect.
                        if ( packerResult.IsErrorDecryption ||
                             !packerResult.IsSigned )
                            throw new Exception(HiddenStrings.Get(29718));

                        result = packerResult.DecryptionResult;
                    }
                    else
                    {
                        result = HiddenStrings.Get(30968);
                    }
                }

                return result;
            }
            catch ( Exception ex)
            {
                InstInterface.Logger.WriteE(String.Format(HiddenStrings.Get(31050), ex.Message, ex.StackTrace));
                return HiddenStrings.Get(30968);
            }
        }

        /// <summary>
        /// Активировать или деактовировать оффлайн оборудование
        /// </summary>
        /// <param name="login">Емаил пользователя</param>
        /// <param name="password">Пароль пользователя</param>
        /// <param name="saleId">Id sale для данного пользователя</param>
        /// <param name="hardwareId">Hardware id</param>
        /// <param name="status">Статус</param>
        public string SetHardwareActivateStatus(string login, string password,
            string saleId, string hardwareId, bool status)
        {
            // The bool is sent as its ToString form, True or False, before URL encoding.
            try
            {
                string parameters = String.Format(HiddenStrings.Get(31154), new object[] { 
                    HttpUtility.UrlEncode(login), 
                    HttpUtility.UrlEncode(password),
                    HttpUtility.UrlEncode(saleId), 
                    HttpUtility.UrlEncode(hardwareId), 
                    HttpUtility.UrlEncode(status.ToString()),
                    HttpUtility.UrlEncode(Convert.ToBase64String(m_packerHelper.EncryptData(""))) 
                } );

                string result;
                bool resultStatus;

                result = SendXmlRequest(String.Format(HiddenStrings.Get(31284), AvailableUrl), parameters, out resultStatus);

                XmlDocument xmlResult = new XmlDocument();

                if ( !resultStatus )
                {
                    xmlResult.LoadXml(result);

                    XmlElement root = (XmlElement)xmlResult[HiddenStrings.Get(28854)];

                    if ( root != null )
                    {
                        InstUniPacker.RsaUniPackerResult packerResult =
                            m_packerHelper.DecryptData(Convert.FromBase64String(root.InnerText));
                        if ( packerResult.IsErrorDecryption ||
                             !packerResult.IsSigned )
                            throw new Exception(HiddenStrings.Get(29718));

                        result = packerResult.DecryptionResult;
                    }
                    else
                    {
                        // Fallback 31388 is returned both here and from the catch block.
                        result = HiddenStrings.Get(31388);
                    }
                }
                return result;
            }
            catch ( Exception ex)
            {
                InstInterface.Logger.WriteE(string.Format(HiddenStrings.Get(31492), ex.Message, ex.StackTrace));
                return HiddenStrings.Get(31388);
            }
        }

        /// <summary>
        /// Скачать файлы лицензии
        /// </summary>
        /// <param name="login">Email пользователя</param>
        /// <param name="password">Пароль пользователя</param>        
        /// <param name="saleid">Id sale</param>
        /// <param name="productVersion">Версия продукта</param>
        /// <param name="hardwareId">HardwareId (не кодировать в base64)</param>
        /// <returns>Файлы лицензии</returns>
        public string DownloadLiscenseFiles(string login, string password, string saleid, string productVersion, string hardwareId)
        {
            // Unlike the methods above, the encrypted parameter carries data: a fixed prefix
            // joined directly to productVersion, with no separator added.
            try
            {
                string parameters =
                    String.Format(
                        HiddenStrings.Get(31618),
                        new object[] { 
                            HttpUtility.UrlEncode( login ), 
                            HttpUtility.UrlEncode( password ), 
                            HttpUtility.UrlEncode( saleid ),
                            HttpUtility.UrlEncode( hardwareId ),
                            HttpUtility.UrlEncode(
                                Convert.ToBase64String(
                                    m_packerHelper.EncryptData(HiddenStrings.Get(31726) + productVersion ) ) )
                        } );

                bool resultStatus;
                string result = SendXmlRequest(String.Format(HiddenStrings.Get(31746), AvailableUrl), parameters, out resultStatus);

                XmlDocument xmlResult = new XmlDocument();

                if ( !resultStatus )
                {
                    xmlResult.LoadXml(result);

                    XmlElement root = (XmlElement)xmlResult[HiddenStrings.Get(28854)];
                    
                    if ( root  != null )
                    {
                        InstUniPacker.RsaUniPackerResult packerResult =
                            m_packerHelper.DecryptData(Convert.FromBase64String(root.InnerText));

                        if ( packerResult.IsErrorDecryption || !packerResult.IsSigned )
                            throw new Exception(HiddenStrings.Get(29718));

                        result = packerResult.DecryptionResult;
                    }
                    else
                    {
                        // Fallback 31842 is used for a missing element and for every exception.
                        result = HiddenStrings.Get(31842);
                    }
                }
                return result;
            }
            catch ( Exception ex)
            {
                InstInterface.Logger.WriteE(string.Format(HiddenStrings.Get(31938), ex.Message, ex.StackTrace));
                return HiddenStrings.Get(31842);
            }
        }

        /// <summary>
        /// productTypeId is the only value that is encrypted; login, password and locale are sent
        /// as URL-encoded plain text.
        /// </summary>
        public string AddDemoSale(string login, string password, string locale, string productTypeId)
        {
            try
            {
                string parameters = String.Format(HiddenStrings.Get(32056), new object[] { 
                    HttpUtility.UrlEncode(login), 
                    HttpUtility.UrlEncode(password),
                    HttpUtility.UrlEncode(locale),
                    HttpUtility.UrlEncode( Convert.ToBase64String( m_packerHelper.EncryptData( productTypeId ) ) )
                } );

                bool resultStatus;
                string result = SendXmlRequest(String.Format(HiddenStrings.Get(32152), AvailableUrl), parameters, out resultStatus);

                XmlDocument xmlResult = new XmlDocument();

                if ( !resultStatus )
                {
                    xmlResult.LoadXml(result);

                    XmlElement root = (XmlElement)xmlResult[HiddenStrings.Get(28854)];

                    if ( root != null )
                    {
                        InstUniPacker.RsaUniPackerResult packerResult =
                                m_packerHelper.DecryptData(
                                    Convert.FromBase64String(root.InnerText));

                        if ( packerResult.IsErrorDecryption ||
                             !packerResult.IsSigned )
                            throw new Exception(HiddenStrings.Get(29718));

                        result = packerResult.DecryptionResult;
                    }
                    else
                    {
                        // Fallback 32228 is shared with the catch block.
                        result = HiddenStrings.Get(32228);
                    }
                }

                return result;
            }
            catch ( Exception ex)
            {
                InstInterface.Logger.WriteE(String.Format(HiddenStrings.Get(32304), ex.Message, ex.StackTrace));
                return HiddenStrings.Get(32228);
            }
        }

        /// <summary>
        /// Encrypts only the sale's Id. Unlike the other methods, the result is assigned in both
        /// the try and the catch and returned after them, so a null sale or a missing packer ends
        /// in the 32538 fallback.
        /// </summary>
        public string GetProxifierLicenseKey(string login, string password, SaleDescription sale)
        {
            string result;
            bool resultStatus;

            try
            {
                string parameters = String.Format(HiddenStrings.Get(32402), 
                    HttpUtility.UrlEncode( login ), 
                    HttpUtility.UrlEncode( password ),
                    HttpUtility.UrlEncode(
                        Convert.ToBase64String( m_packerHelper.EncryptData( sale.Id ) ) )
                );

                // An error body sets resultStatus and is returned unchanged, without parsing or
                // decryption.
                result = SendXmlRequest(String.Format(HiddenStrings.Get(32468), AvailableUrl), parameters, out resultStatus);

                if (!resultStatus)
                {
                    XmlDocument xmlResult = new XmlDocument();
                    xmlResult.LoadXml(result);

                    XmlElement root = (XmlElement)xmlResult[HiddenStrings.Get(28854)];

                    if (root != null)
                    {
                        InstUniPacker.RsaUniPackerResult packerResult =
                                m_packerHelper.DecryptData(
                                    Convert.FromBase64String(root.InnerText));

                        if (packerResult.IsErrorDecryption ||
                            !packerResult.IsSigned)
                            throw new Exception(HiddenStrings.Get(29718));

                        result = packerResult.DecryptionResult;
                    }
                    else
                    {
                        result = HiddenStrings.Get(32538);
                    }
                }
            }
            catch (Exception exception)
            {
                InstInterface.Logger.WriteE(string.Format(HiddenStrings.Get(32636), exception.Message, exception.StackTrace));
                // Every exception, including a rejected signature, ends with the 32538 fallback.
                result = HiddenStrings.Get(32538);
            }

            return result;
        }
        
        #endregion

        public void ReportBug(string login, string pass, string message)
        {
        }
    }
}
