using System;
using System.Text.RegularExpressions;
using NLog;

namespace Global.Network
{
    /// <summary>
    /// Хелпер для работы со строками прокси
    /// </summary>
    public static class ProxyHelper
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Matches "user:pass@host:port". Only a trailing port needs digits, so "a:b@c:8080"
        /// matches while "host:8080" does not.
        /// </summary>
        private const string PROXY_WITH_CREDENTIALS_PATTERN = @".*:.*@.*:\d+";

        /// <summary>
        /// Парсинг строки с прокси
        /// </summary>
        /// <param name="proxy">строка с прокси</param>
        /// <param name="proxyType">тип прокси</param>
        /// <param name="ip">ip</param>
        /// <param name="port">порт</param>
        /// <param name="login">логин</param>
        /// <param name="pass">пароль</param>
        /// <param name="needProxyAuth">требуется ли авторизация</param>
        /// <returns>признак успешности операции</returns>
        public static bool ParseProxyString(string proxy, out ProxyProtocolV4 proxyType, out string ip, out int port, out string login, out string pass, out bool needProxyAuth)
        {
            // The out values are set first so callers get HTTP, empty strings and port 0 on every
            // false return.
            proxyType = ProxyProtocolV4.HTTP;
            ip = login = pass = string.Empty;
            port = 0;
            needProxyAuth = false;
            try
            {
                // Null or empty input returns false without logging.
                if (!String.IsNullOrEmpty(proxy))
                {
                    string proxyWithoutProtocol = GetProxyWithoutProtocol(proxy, out proxyType);

                    var regex = new Regex(PROXY_WITH_CREDENTIALS_PATTERN);
                    var match = regex.Match(proxyWithoutProtocol);
                    if (match.Success)
                    {
                        needProxyAuth = true;

                        string credentials, proxyWithoutCredentials;
                        SplitProxyWithCredentials(proxyWithoutProtocol, out credentials, out proxyWithoutCredentials);

                        // Only the first two parts are kept, so a password containing ':' is cut
                        // short, and credentials with no ':' throw here and return false.
                        var parts = credentials.Split(':');
                        login = parts[0];
                        pass = parts[1];

                        parts = proxyWithoutCredentials.Split(':');
                        ip = parts[0];
                        port = Convert.ToInt32(parts[1]);
                    }
                    else
                    {
                        var parts = proxyWithoutProtocol.Split(':');
                        ip = parts[0];
                        port = Convert.ToInt32(parts[1]);
                    }

                    return true;
                }
            }
            catch (Exception ex)
            {
                Log.DebugException("Error in ProxyHelper.ParseProxyString", ex);
            }

            return false;
        }

        /// <summary>
        /// Парсинг строки с прокси
        /// </summary>
        /// <param name="proxy">строка с прокси</param>
        /// <param name="proxyType">тип прокси</param>
        /// <param name="ip">ip</param>
        /// <param name="port">порт</param>
        /// <param name="login">логин</param>
        /// <param name="pass">пароль</param>
        /// <param name="needProxyAuth">требуется ли авторизация</param>
        /// <returns>признак успешности операции</returns>
        public static bool ParseProxyString(string proxy, out string proxyType, out string ip, out int port, out string login, out string pass, out bool needProxyAuth)
        {
            ProxyProtocolV4 type;
            var retVal = ParseProxyString(proxy, out type, out ip, out port, out login, out pass, out needProxyAuth);
            // The text form is the enum name lowercased, for example "socks5". It is set even when
            // parsing fails, and then reads "http".
            proxyType = type.ToString().ToLower();
            return retVal;
        }

        /// <summary>
        /// Получить адрес прокси без учетных данных
        /// </summary>
        /// <param name="proxy">строка с прокси</param>
        /// <returns>Адрес прокси без учетных данных</returns>
        public static string GetProxyWithoutCredentials(string proxy)
        {
            // This does no port validation, so any non-empty input comes back with only the scheme
            // and credentials removed.
            if (!String.IsNullOrEmpty(proxy))
            {
                ProxyProtocolV4 proxyType;
                string proxyWithoutProtocol = GetProxyWithoutProtocol(proxy, out proxyType);

                var regex = new Regex(PROXY_WITH_CREDENTIALS_PATTERN);
                var match = regex.Match(proxyWithoutProtocol);
                if(match.Success)
                {
                    string credentials, proxyWithoutCredentials;
                    SplitProxyWithCredentials(proxyWithoutProtocol, out credentials, out proxyWithoutCredentials);
                    return proxyWithoutCredentials;
                }
                else
                    return proxyWithoutProtocol;
            }

            return string.Empty;
        }

        /// <summary>
        /// Получить адрес прокси без протокола
        /// </summary>
        /// <param name="proxy">строка с прокси</param>
        /// <param name="proxyType">тип прокси</param>
        /// <returns>Адрес прокси без протокола</returns>
        private static string GetProxyWithoutProtocol(string proxy, out ProxyProtocolV4 proxyType)
        {
            proxyType = ProxyProtocolV4.HTTP;
            string retProxy = proxy;

            if (proxy.ToLower().StartsWith("socks4://"))
            {
                proxyType = ProxyProtocolV4.SOCKS4;
                retProxy = proxy.Substring(9);
            }
            else if (proxy.ToLower().StartsWith("socks5://"))
            {
                proxyType = ProxyProtocolV4.SOCKS5;
                retProxy = proxy.Substring(9);
            }
            else if (proxy.ToLower().StartsWith("socks://"))
            {
                proxyType = ProxyProtocolV4.SOCKS4;
                retProxy = proxy.Substring(8);
            }
            else if (proxy.ToLower().StartsWith("http://"))
            {
                proxyType = ProxyProtocolV4.HTTP;
                retProxy = proxy.Substring(7);
            }

            return retProxy;
        }

        /// <summary>
        /// Разбитие прокси с учетными данными на учетные данные и прокси без учетных данных
        /// </summary>
        /// <param name="proxyWithoutProtocol">прокси с учетными данными без протокола</param>
        /// <param name="credentials">учетные данные</param>
        /// <param name="proxyWithoutCredentials">адрес прокси без учетных данных</param>
        private static void SplitProxyWithCredentials(string proxyWithoutProtocol, out string credentials, out string proxyWithoutCredentials)
        {
            credentials = proxyWithoutCredentials = string.Empty;
            // The last '@' is used, so a password containing '@' stays in the credentials, for
            // example "u:p@x@h:1" gives "u:p@x" and "h:1".
            var pos = proxyWithoutProtocol.LastIndexOf('@');

            if(pos >= 0)
            {
                credentials = proxyWithoutProtocol.Substring(0, pos);
                proxyWithoutCredentials = proxyWithoutProtocol.Substring(pos + 1);
            }
        }
    }
}
