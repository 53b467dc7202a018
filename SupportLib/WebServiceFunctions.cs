/*
 * Finds a reachable licensing web server and sends form-encoded POST requests to it for users,
 * sales, hardware, licenses, demo sales and Proxifier keys. Init must run first. It pings every
 * candidate URL, stores the fastest in the shared static FastPingServer, confirms a server over
 * HTTP into AvailableUrl, and builds the RSA packer that most request methods need. Every request
 * method posts through Request and reads the root "string" element of the reply. All but the two
 * user methods then base64-decode that text and accept it only if it decrypts cleanly and is
 * signed. Failures are logged and returned as error marker strings rather than thrown.
 */
#region

using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Web;
using InstInterface;
using InstUniPacker;


#endregion

namespace SupportLib
{
	public class WebServiceFunctions
	{
		/// <summary>
		/// Created only by a successful Init. Before that it is null, so any method that encrypts a
		/// seed throws inside its try and returns "[ERROR]".
		/// </summary>
		private RsaUniPacker _unPacker;
		/// <summary>
		/// Candidate server URLs, filled once by the constructor. Their order sets the ping order
		/// in PingServers and the tail order of the queue built by GetServersQueue.
		/// </summary>
		private readonly List<string> _urls;

		public string NameOfUsing;

		private bool _ready;

		private LocalizationType _localization;

		private string _availableUrl;

		/// <summary>
		/// Static, so every instance shares one fastest server. Init on any instance clears it for
		/// all of them before pinging.
		/// </summary>
		private static string _fastPingServer;

		/// <summary>
		/// Set only by Init, from its localization argument.
		/// </summary>
		public LocalizationType Localization
		{
			get
			{
				return _localization;
			}
			private set
			{
				_localization = value;
			}
		}

		/// <summary>
		/// Set by Init and used as the prefix of every endpoint address, as in AvailableUrl +
		/// "/GetSaleForUser". Setting it directly skips server selection but not the need for
		/// Init's packer.
		/// </summary>
		public string AvailableUrl
		{
			get
			{
				return _availableUrl;
			}
			set
			{
				_availableUrl = value;
			}
		}

		public static string FastPingServer
		{
			get
			{
				return _fastPingServer;
			}
			private set
			{
				_fastPingServer = value;
			}
		}

		/// <summary>
		/// True only when Init got through localization, pinging, server selection and key setup
		/// without an exception.
		/// </summary>
		public bool Initialized
		{
			get
			{
				return _ready;
			}
			private set
			{
				_ready = value;
			}
		}

		public WebServiceFunctions()
		{
			// The last entry comes from settings. GetServersQueue queues it first only for Cn, and
			// both server checks probe it at its WEBServiceFunctions.asmx page rather than at the
			// bare URL.
			_urls = new List<string>
			        {
			        	"http://ru-server.example/IVC",
			        	"http://en-server.example/IVC",
						SupportLibConf.Default.LicenseServerUrl
			        };
		}

		#region Web Functions

		#region Postbacks

		/// <summary>
		/// Steps run in a fixed order. FastPingServer is cleared so an earlier run cannot leak into
		/// GetAvailableServer, then the localization is parsed, servers are pinged, and a server is
		/// confirmed over HTTP before keys are made. Any exception, including the two thrown here
		/// for an unknown localization or no reachable server, is logged and leaves Initialized
		/// false. Values set before the failure, such as an empty AvailableUrl, keep their new
		/// contents.
		/// </summary>
		public void Init(string localization)
		{
			try
			{
				FastPingServer = string.Empty;
				// A null localization throws inside ParseLocalization and ends in the catch below.
				Localization = ParseLocalization(localization);

				if(Localization == LocalizationType.None)
					throw new Exception("Не задана локализация");

				PingServers();

				AvailableUrl = GetAvailableServer(GetServersQueue(Localization, _urls));

				if(string.IsNullOrEmpty(AvailableUrl))
					throw new Exception("Нет доступных серверов");

				string randomSecret;

				// Only the part of the generated buffer before the first "<" is kept as the client
				// secret. If the buffer holds no "<", Split returns the whole text as its first
				// element.
				string buffer = new RsaUniPacker((string)null).GenKeysPair();

				string[] splitBuffer = buffer.Split(new[]{@"<"}, StringSplitOptions.None);
				randomSecret = splitBuffer[0];

				// The packer pairs that secret with the server public key list. It encrypts the
				// seeds sent with requests, and its DecryptData result reports decryption errors
				// and whether a reply was signed.
				_unPacker = new RsaUniPacker(randomSecret, new List<string> { "SERVER_PUBLIC_KEY_PLACEHOLDER" });
				Initialized = true;
			}
			catch(Exception e)
			{
				Logger.WriteE(string.Format("Не удалось найти доступные сервера. {0}\n{1}", e.Message, e.StackTrace));
				Initialized = false;
			}
		}

		/// <summary>
		/// Returns the ICMP round trip time in milliseconds to the URL's host, ignoring scheme,
		/// port and path. Any non-success reply or exception, such as an unresolvable host, yields
		/// long.MaxValue, which the callers read as unreachable.
		/// </summary>
		private static long PingWeb(string weburl)
		{
			try
			{
				var uri = new Uri(weburl);

				Ping ping = new Ping();

				var pingReply = ping.Send(uri.Host);

				if (pingReply == null || pingReply.Status != IPStatus.Success)
					return long.MaxValue;

				return pingReply.RoundtripTime;
			}
			catch(Exception e)
			{
				Logger.WriteE(string.Format("Не удалось подключиться к {0}. Причина {1} Stack Trace {2}", weburl, e.Message, e.StackTrace));
				return long.MaxValue;
			}
		}

		/// <summary>
		/// Rebuilt by every PingServers call, so it holds only the results of the last run.
		/// </summary>
		public Dictionary<string, long> ServersPings { get; private set; }

		private void PingServers()
		{
			try
			{
				Logger.Write("Поиск доступных серверов");

				ServersPings = new Dictionary<string, long>();

				foreach(string s in _urls)
				{
					long ping = PingWeb(s);

					Logger.Write(string.Format("Ping {0}...", s, ping));

					// If two candidate URLs are equal, Add throws on the duplicate key. The catch
					// below logs it, and FastPingServer stays empty.
					ServersPings.Add(s, ping);
				}

				// When the ru-server URL answers, the en-server entry is dropped so it cannot win
				// on speed. For example, pings of ru 80, en 30 and settings URL 50 remove en and
				// leave the settings URL fastest at 50.
				if(ServersPings["http://ru-server.example/IVC"] != long.MaxValue)
				{
					ServersPings.Remove("http://en-server.example/IVC");
				}
				else
				{
					Logger.Write(string.Format("{0} вне доступа", "http://ru-server.example/IVC"));
				}

				// A linear minimum search starting from long.MaxValue. Because the comparison is
				// strict, only reachable entries can win, and on equal times the first one
				// enumerated stays.
				var minPing = new KeyValuePair<string, long>("", long.MaxValue);

				foreach(var keyValuePair in ServersPings)
				{
					if(keyValuePair.Value < minPing.Value)
					{
						minPing = keyValuePair;
					}
				}

				// If every ping failed, FastPingServer keeps the empty value Init gave it, and
				// GetAvailableServer goes straight to its queue.
				if(minPing.Value != long.MaxValue)
				{
					FastPingServer = minPing.Key;
					Logger.Write(string.Format("Подключение к серверу {0} ...", FastPingServer));
				}
				else
				{
					Logger.Write("Нет доступных серверов");
				}

				Logger.Write("Сервер подключен");
			}
			catch(Exception e)
			{
				Logger.WriteE(string.Format("Не удалось подключиться к серверу приемнлемое время {0}\nTrace: {1}", e.Message, e.StackTrace));
			}
		}

		/// <summary>
		/// Matching ignores case but not whitespace. "RU" maps to Ru, but " ru" maps to None, which
		/// makes Init fail.
		/// </summary>
		private static LocalizationType ParseLocalization(string localization)
		{
			switch(localization.ToLower())
			{
				case "ru":
					return LocalizationType.Ru;
				case "en":
					return LocalizationType.En;
				case "cn":
					return LocalizationType.Cn;
				default:
					return LocalizationType.None;
			}
		}

		/// <summary>
		/// Builds the order in which servers are tried over HTTP. The server for the localization
		/// comes first, then the remaining list entries in list order, without duplicates. The
		/// settings URL is left out of the tail, so it is tried only for Cn. For example, Ru gives
		/// ru-server then en-server, and Cn gives the settings URL, ru-server, en-server.
		/// </summary>
		private static Queue<string> GetServersQueue(LocalizationType localization, List<string> urls)
		{
			var queue = new Queue<string>();

			switch(localization)
			{
				case LocalizationType.Ru:
					queue.Enqueue("http://ru-server.example/IVC");
					break;
				case LocalizationType.En:
					queue.Enqueue("http://en-server.example/IVC");
					break;
				case LocalizationType.Cn:
					queue.Enqueue(SupportLibConf.Default.LicenseServerUrl);
					break;
			}

			foreach(string url in urls)
			{
				if(!url.Equals(SupportLibConf.Default.LicenseServerUrl) && !queue.Contains(url))
					queue.Enqueue(url);
			}

			return queue;
		}

		/// <summary>
		/// Tries FastPingServer first, then drains the queue, skipping the entry equal to
		/// FastPingServer because that one was already tried. Each check is a GET with a 20 second
		/// timeout and no keep-alive. The returned value is the bare URL, even when the probe went
		/// to the service page. An empty string means no candidate answered with OK.
		/// </summary>
		private static string GetAvailableServer(Queue<string> servers)
		{
			if(!string.IsNullOrEmpty(FastPingServer))
			{
				try
				{
					string address = FastPingServer == SupportLibConf.Default.LicenseServerUrl
						? string.Format("{0}/WEBServiceFunctions.asmx", FastPingServer)
						: FastPingServer;

					var request = (HttpWebRequest)WebRequest.Create(address);
					request.KeepAlive = false;
					request.Timeout = 20000;

					var response = (HttpWebResponse)request.GetResponse();
					HttpStatusCode status = response.StatusCode;
					response.Close();

					// Only status 200 counts. Any other status becomes an exception, so it is
					// logged and the next candidate is tried.
					if(status != HttpStatusCode.OK)
						throw new Exception(status.ToString());

					return FastPingServer;
				}
				catch(Exception e)
				{
					Logger.Write(string.Format("Сервер {0} недоступен: {1}", FastPingServer, e), Logger.MessageStatus.Warning);
				}
			}

			while(servers.Count > 0)
			{
				string server = servers.Dequeue();

				if(server == FastPingServer)
					continue;

				try
				{
					string address = server == SupportLibConf.Default.LicenseServerUrl
						? string.Format("{0}/WEBServiceFunctions.asmx", server)
						: server;

					var request = (HttpWebRequest)WebRequest.Create(address);
					request.KeepAlive = false;
					request.Timeout = 20000;

					var response = (HttpWebResponse)request.GetResponse();
					HttpStatusCode status = response.StatusCode;
					response.Close();

					if(status != HttpStatusCode.OK)
						throw new Exception(status.ToString());

					return server;
				}
				catch(Exception e)
				{
					Logger.Write(string.Format("Сервер {0} недоступен: {1}", server, e), Logger.MessageStatus.Warning);
				}
			}

			return string.Empty;
		}

		/// <summary>
		/// Posts the body and returns the reply text in both outcomes. isError is false for a
		/// normal response and true when the server answered with an error status. In that case the
		/// error body is returned so callers can pass the server's message through. Exceptions from
		/// creating the request or writing the body are not caught here and reach the caller's
		/// catch.
		/// </summary>
		private string Request(string requestAddr, string xml, out bool isError)
		{
			var request = (HttpWebRequest)WebRequest.Create(requestAddr);

			// Form values from HttpUtility.UrlEncode are already ASCII, so ContentLength equals
			// the body's character count.
			byte[] byteRequest = System.Text.Encoding.ASCII.GetBytes(xml);

			request.Method = "POST";

			request.ContentType = "text/xml; charset=utf-8";

			request.Timeout = 90000;

			request.ContentLength = byteRequest.Length;

			// The body is written and the stream closed before GetResponse, which completes the
			// request.
			Stream stream = request.GetRequestStream();

			stream.Write(byteRequest, 0, byteRequest.Length);
			stream.Close();

			try
			{
				var response = (HttpWebResponse)request.GetResponse();
				isError = false;

				string responseFromServer = new StreamReader(response.GetResponseStream()).ReadToEnd();
				response.Close();

				return responseFromServer;
			}
			catch(WebException e)
			{
				isError = true;

				// A WebException without a response, such as a timeout or a failed connection, has
				// a null Response. This line then throws, and the caller's catch returns its error
				// marker.
				string responseFromServer = new StreamReader(e.Response.GetResponseStream()).ReadToEnd();
				e.Response.Close();

				return responseFromServer;
			}
		}

		#endregion

		#region Users

		/// <summary>
		/// Sends the credentials as plain form fields and returns the reply element's text without
		/// decryption. Unlike the other methods, its failure marker is "ERROR" without brackets,
		/// and the isError path returns the server's raw error body.
		/// </summary>
		public string IsUserExists(string login, string password)
		{
			bool isError;
			string requestResult;
			try
			{
				string xml = string.Format("login={0}&password={1}",
										   HttpUtility.UrlEncode(login),
				                           HttpUtility.UrlEncode(password));

				string xmlResult = Request(string.Format("{0}/IsUserExists", AvailableUrl), xml, out isError);

				if(!isError)
				{
					var xmlDoc = new System.Xml.XmlDocument();
					// With no resolver, the document loads without fetching external DTDs or
					// entities.
					xmlDoc.XmlResolver = null;
					xmlDoc.LoadXml(xmlResult);
					// The indexer returns the document's child element named string, which is the
					// root of the reply. Any other root gives null and the error marker.
					var b = (System.Xml.XmlElement)xmlDoc["string"];
					if(b != null)
						requestResult = b.InnerText;
					else
						requestResult = "ERROR";
				}
				else
				{
					requestResult = xmlResult;
				}
			}
			catch(Exception e)
			{
				Logger.WriteE(string.Format("При регистрации данного пользователя произошла ошибка. {0}\n{1}", e.Message, e.StackTrace));
				requestResult = "ERROR";
			}

			return requestResult;
		}

		/// <summary>
		/// Uses the same flow as IsUserExists, but its marker is "[ERROR]". The reply is not
		/// decrypted, so this works whenever AvailableUrl is set, even without a packer.
		/// </summary>
		public string RegisterDemoUser(string login, string locale, string hash)
		{
			bool isError;
			string requestResult;
			try
			{
				string xml = string.Format("login={0}&locale={1}&hash={2}",
										   HttpUtility.UrlEncode(login),
				                           HttpUtility.UrlEncode(locale),
										   HttpUtility.UrlEncode(hash));


				string xmlResult = Request(string.Format("{0}/RegisterDemoUser", AvailableUrl), xml, out isError);

				if(!isError)
				{
					var xmlDoc = new System.Xml.XmlDocument();
					xmlDoc.XmlResolver = null;
					xmlDoc.LoadXml(xmlResult);
					var b = (System.Xml.XmlElement)xmlDoc["string"];
					if(b != null)
						requestResult = b.InnerText;
					else
						requestResult = "[ERROR]";
				}
				else
				{
					requestResult = xmlResult;
				}
			}
			catch(Exception e)
			{
				Logger.WriteE(string.Format("При регистрации данного пользователя произошла ошибка. {0}\n{1}", e.Message, e.StackTrace));
				// A caught exception whose message contains the invalid mail address text becomes
				// a parenthesized user message. Every other failure becomes "[ERROR]".
				if (e.Message == null || !e.Message.Contains("Почтовый адрес указан неверно. Пожалуйста, исправьте "))
					requestResult = "[ERROR]";
				else
					requestResult = "(Почтовый адрес указан неверно. Пожалуйста, исправьте адрес)";
			}

			return requestResult;
		}

		#endregion

		#region Sales

		/// <summary>
		/// The spin field carries an empty string, encrypted by the packer and base64-encoded. The
		/// reply text is base64-decoded and decrypted, and only a signed, error-free result is
		/// returned. A bad signature throws inside the try and ends as "[ERROR]", so callers can
		/// tell it from a network failure only by the log.
		/// </summary>
		public string GetSaleForUser(string login, string password, string productTypeID, string locale, string version,
		                             string supportLibVersion)
		{
			bool isError;
			string result;
			try
			{
                string xml = string.Format("login={0}&password={1}&productTypeID={2}&locale={3}&version={4}&supportLibVersion={5}&spin={6}",
				                           HttpUtility.UrlEncode(login),
				                           HttpUtility.UrlEncode(password),
				                           HttpUtility.UrlEncode(productTypeID),
				                           HttpUtility.UrlEncode(locale),
				                           HttpUtility.UrlEncode(version),
				                           HttpUtility.UrlEncode(supportLibVersion),
				                           HttpUtility.UrlEncode(Convert.ToBase64String(_unPacker.EncryptData(string.Empty))));

				string xmlResult = Request(string.Format("{0}/GetSaleForUser", AvailableUrl), xml, out isError);

				if(!isError)
				{
					var xmlDoc = new System.Xml.XmlDocument();
					xmlDoc.XmlResolver = null;
					xmlDoc.LoadXml(xmlResult);
					var b = (System.Xml.XmlElement)xmlDoc["string"];

					if(b == null)
						result = "[ERROR]";
					else
					{
						var a = _unPacker.DecryptData(Convert.FromBase64String(b.InnerText));

						if (a.IsErrorDecryption || !a.IsSigned)
							throw new Exception("Ошибка использования цифровой подписи!");

						result = a.DecryptionResult;
					}
				}
				else
				{
					result = xmlResult;
				}
			}
			catch(Exception e)
			{
				Logger.WriteE(string.Format("Получение информации о программном продукте завершилось неудачно {0}\n{1}", e.Message, e.StackTrace));
				result = "[ERROR]";
			}

			return result;
		}

		#endregion

		#region Hardwares

		/// <summary>
		/// Follows the GetSaleForUser flow, with cryptoSeed as the encrypted empty seed. The
		/// hardware file travels as base64 text, URL-encoded so that '+', '/' and '=' survive the
		/// form body.
		/// </summary>
		public string AddHardware(string login, string password, string saleId, string base64HardwareIdFile,
		                          string computerName)
		{
			bool isError;
			string result;
			try
			{
				string xml = string.Format("login={0}&password={1}&saleId={2}&base64HardwareIdFile={3}&computerName={4}&cryptoSeed={5}",
				                           HttpUtility.UrlEncode(login),
				                           HttpUtility.UrlEncode(password),
				                           HttpUtility.UrlEncode(saleId),
				                           HttpUtility.UrlEncode(base64HardwareIdFile),
				                           HttpUtility.UrlEncode(computerName),
				                           HttpUtility.UrlEncode(Convert.ToBase64String(_unPacker.EncryptData(string.Empty))));

				string xmlResult = Request(string.Format("{0}/AddHardware", AvailableUrl), xml, out isError);

				if(!isError)
				{
					var xmlDoc = new System.Xml.XmlDocument();
					xmlDoc.XmlResolver = null;
					xmlDoc.LoadXml(xmlResult);
					var b = (System.Xml.XmlElement)xmlDoc["string"];

					if(b == null)
						result = "[ERROR]";
					else
					{
						var a = _unPacker.DecryptData(Convert.FromBase64String(b.InnerText));

						if (a.IsErrorDecryption || !a.IsSigned)
							throw new Exception("Ошибка использования цифровой подписи!");

						result = a.DecryptionResult;
					}
				}
				else
				{
					result = xmlResult;
				}
			}
			catch(Exception e)
			{
				Logger.WriteE(string.Format("Добавление в базу оборудования завершилось неудачей. {0}\n{1}", e.Message, e.StackTrace));
				result = "[ERROR]";
			}

			return result;
		}

		/// <summary>
		/// The authSeed form field is filled with the encrypted empty seed, just as cryptoSeed is
		/// in the other hardware methods.
		/// </summary>
		public string GetHardwareId(string login, string password, string saleId, string base64HardwareIdFile, string authSeed)
		{
			bool isError;
			string result;
			try
			{
				string xml = string.Format("login={0}&password={1}&saleId={2}&base64HardwareIdFile={3}&authSeed={4}",
				                           HttpUtility.UrlEncode(login),
				                           HttpUtility.UrlEncode(password),
				                           HttpUtility.UrlEncode(saleId),
				                           HttpUtility.UrlEncode(base64HardwareIdFile),
				                           HttpUtility.UrlEncode(Convert.ToBase64String(_unPacker.EncryptData(string.Empty))));

				string xmlResult = Request(string.Format("{0}/GetHardwareId", AvailableUrl), xml, out isError);

				if(!isError)
				{
					var xmlDoc = new System.Xml.XmlDocument();
					xmlDoc.XmlResolver = null;
					xmlDoc.LoadXml(xmlResult);
					var b = (System.Xml.XmlElement)xmlDoc["string"];

					// Returning here skips the log that the catch would write. The caller gets
					// only the marker.
					if (b == null)
						return "[ERROR]";

					var a = _unPacker.DecryptData(Convert.FromBase64String(b.InnerText));

					if (a.IsErrorDecryption || !a.IsSigned)
						throw new Exception("Ошибка использования цифровой подписи!");

					result = a.DecryptionResult;
				}
				else
				{
					result = xmlResult;
				}
			}
			catch(Exception e)
			{
				Logger.WriteE(string.Format("При получиении Hardware Id произошла ошибка {0}\n{1}", e.Message, e.StackTrace));
				result = "[ERROR]";
			}

			return result;
		}

		/// <summary>
		/// Follows the same encrypt, post, verify and decrypt flow as AddHardware. A missing reply
		/// element returns "[ERROR]" directly, without logging.
		/// </summary>
		public string RemoveHardware(string login, string password, string saleId, string hardwareId)
		{
			bool isError;
			string result;
			try
			{
				string xml = string.Format("login={0}&password={1}&saleId={2}&hardwareId={3}&cryptoSeed={4}",
				                           HttpUtility.UrlEncode(login),
				                           HttpUtility.UrlEncode(password),
				                           HttpUtility.UrlEncode(saleId),
				                           HttpUtility.UrlEncode(hardwareId),
				                           HttpUtility.UrlEncode(Convert.ToBase64String(_unPacker.EncryptData(string.Empty))));

				string xmlResult = Request(string.Format("{0}/RemoveHardware", AvailableUrl), xml, out isError);

				if(!isError)
				{
					var xmlDoc = new System.Xml.XmlDocument();
					xmlDoc.XmlResolver = null;
					xmlDoc.LoadXml(xmlResult);
					var b = (System.Xml.XmlElement)xmlDoc["string"];

					if (b == null)
						return "[ERROR]";

					var a = _unPacker.DecryptData(Convert.FromBase64String(b.InnerText));

					if (a.IsErrorDecryption || !a.IsSigned)
						throw new Exception("Ошибка использования цифровой подписи!");

					result = a.DecryptionResult;
				}
				else
				{
					result = xmlResult;
				}
			}
			catch(Exception e)
			{
				Logger.WriteE(
					string.Format("Удаление данного оборудования из Базы данных произошла ошибка {0}\n{1}", e.Message, e.StackTrace));
				result = "[ERROR]";
			}

			return result;
		}

		/// <summary>
		/// status is sent as the text of bool.ToString, "True" or "False".
		/// </summary>
		public string SetHardwareActivateStatus(string login, string password, string saleId, string hardwareId,
		                                        bool status)
		{
			bool isError;
			string result;
			try
			{
				string xml = string.Format("login={0}&password={1}&saleId={2}&hardwareId={3}&status={4}&cryptoSeed={5}",
				                           HttpUtility.UrlEncode(login),
				                           HttpUtility.UrlEncode(password),
				                           HttpUtility.UrlEncode(saleId),
				                           HttpUtility.UrlEncode(hardwareId),
				                           HttpUtility.UrlEncode(status.ToString()),
				                           HttpUtility.UrlEncode(Convert.ToBase64String(_unPacker.EncryptData(string.Empty))));


				string xmlResult = Request(string.Format("{0}/SetHardwareActivateStatus", AvailableUrl), xml, out isError);

				if(!isError)
				{
					var xmlDoc = new System.Xml.XmlDocument();
					xmlDoc.XmlResolver = null;
					xmlDoc.LoadXml(xmlResult);
					var b = (System.Xml.XmlElement)xmlDoc["string"];

					if (b == null)
						return "[ERROR]";

					var a = _unPacker.DecryptData(Convert.FromBase64String(b.InnerText));

					if (a.IsErrorDecryption || !a.IsSigned)
						throw new Exception("Ошибка использования цифровой подписи!");

					result = a.DecryptionResult;
				}
				else
				{
					result = xmlResult;
				}
			}
			catch(Exception e)
			{
				Logger.WriteE(string.Format("Активация/деактивация доступа данного оборудования завершились не удачей {0}\n{1}",
				                            e.Message, e.StackTrace));
				result = "[ERROR]";
			}

			return result;
		}

		#endregion

		#region Licenses

		/// <summary>
		/// productVersion is not a separate form field. It travels only inside cryptoSeed as "ver"
		/// followed by the version, so version 2.1 is encrypted as "ver2.1". The endpoint path is
		/// spelled DownloadLicenseFiles.
		/// </summary>
		public string DownloadLiscenseFiles(string login, string password, string saleid, string productVersion, string hardwareId)
		{
			bool isError;
			string result;
			try
			{
				string xml = string.Format("login={0}&password={1}&saleid={2}&hardwareId={3}&cryptoSeed={4}",
				                           HttpUtility.UrlEncode(login),
				                           HttpUtility.UrlEncode(password),
				                           HttpUtility.UrlEncode(saleid),
				                           HttpUtility.UrlEncode(hardwareId),
				                           HttpUtility.UrlEncode(Convert.ToBase64String(_unPacker.EncryptData("ver" + productVersion))));

				string xmlResult = Request(string.Format("{0}/DownloadLicenseFiles", AvailableUrl), xml, out isError);

				if(!isError)
				{
					var xmlDoc = new System.Xml.XmlDocument();
					xmlDoc.XmlResolver = null;
					xmlDoc.LoadXml(xmlResult);
					var b = (System.Xml.XmlElement)xmlDoc["string"];

					if (b == null)
						return "[ERROR]";

					var a = _unPacker.DecryptData(Convert.FromBase64String(b.InnerText));

					if (a.IsErrorDecryption || !a.IsSigned)
						throw new Exception("Ошибка использования цифровой подписи!");

					result = a.DecryptionResult;
				}
				else
				{
					result = xmlResult;
				}
			}
			catch(Exception e)
			{
				Logger.WriteE(
					string.Format("Получение файлов для подтверждения использования программного продукта завершилось неудачей. {0}\n{1}",
					              e.Message, e.StackTrace));
				result = "[ERROR]";
			}

			return result;
		}

		#endregion

		#region Demo

		/// <summary>
		/// Posts to RegisterDemoSale. productTypeId goes in the field of the same name, but
		/// encrypted rather than as plain text.
		/// </summary>
		public string AddDemoSale(string login, string password, string locale, string productTypeId)
		{
			bool isError;
			string result;
			try
			{
				string xml = string.Format("login={0}&password={1}&locale={2}&productTypeId={3}",
				                           HttpUtility.UrlEncode(login),
				                           HttpUtility.UrlEncode(password),
				                           HttpUtility.UrlEncode(locale),
				                           HttpUtility.UrlEncode(Convert.ToBase64String(_unPacker.EncryptData(productTypeId))));


				string xmlResult = Request(string.Format("{0}/RegisterDemoSale", AvailableUrl), xml, out isError);

				if(!isError)
				{
					var xmlDoc = new System.Xml.XmlDocument();
					xmlDoc.XmlResolver = null;
					xmlDoc.LoadXml(xmlResult);
					var b = (System.Xml.XmlElement)xmlDoc["string"];

					if (b == null)
						result = "[ERROR]";
					else
					{
						var a = _unPacker.DecryptData(Convert.FromBase64String(b.InnerText));

						if (a.IsErrorDecryption || !a.IsSigned)
							throw new Exception("Ошибка использования цифровой подписи!");

						result = a.DecryptionResult;
					}
				}
				else
				{
					result = xmlResult;
				}
			}
			catch(Exception e)
			{
				Logger.WriteE(string.Format("Резистрация демо-версии завершилась неудачей {0}\n{1}", e.Message, e.StackTrace));
				result = "[ERROR]";
			}

			return result;
		}

		#endregion

		#region Proxifier

		/// <summary>
		/// The sale Id is the only sale data sent, encrypted into cryptoData. A null sale throws
		/// and is returned as "[ERROR]".
		/// </summary>
		public string GetProxifierLicenseKey(string login, string password, SaleDescription sale)
		{
			bool isError;
			string result;

			try
			{
				string xml = string.Format("login={0}&password={1}&cryptoData={2}",
				                           HttpUtility.UrlEncode(login),
				                           HttpUtility.UrlEncode(password),
				                           HttpUtility.UrlEncode(Convert.ToBase64String(_unPacker.EncryptData(sale.Id))));


				string xmlResult = Request(string.Format("{0}/GetProxifierLicenseKey", AvailableUrl), xml, out isError);

				if(!isError)
				{
					var xmlDoc = new System.Xml.XmlDocument();
					xmlDoc.XmlResolver = null;
					xmlDoc.LoadXml(xmlResult);
					var b = (System.Xml.XmlElement)xmlDoc["string"];

					if (b == null)
						return "[ERROR]";

					var a = _unPacker.DecryptData(Convert.FromBase64String(b.InnerText));

					if (a.IsErrorDecryption || !a.IsSigned)
						throw new Exception("Ошибка использования цифровой подписи!");

					result = a.DecryptionResult;
				}
				else
				{
					result = xmlResult;
				}
			}
			catch(Exception e)
			{
				Logger.WriteE(string.Format("Запрос ключа для программы Proxifier завершилась неудачей {0}\nStackTrace:{1}", e.Message, e.StackTrace));
				result = "[ERROR]";
			}

			return result;
		}

		#endregion

		#region Support

		public void ReportBug(string login, string pass, string message)
		{
		}

		#endregion

		#endregion
	}
}
