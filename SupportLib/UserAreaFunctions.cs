/*
 * Wraps a web-service client in one shared instance that checks user accounts, lists a user's
 * sales, registers, removes and toggles hardware against a sale, and downloads license data. Each
 * call forwards to the client and turns its reply into a result plus an ErrCode. Plain replies are
 * split on ':' and the part after the first colon is parsed as the code. The sales list arrives as
 * XML and is parsed into SaleDescription and HardwareDescription objects. Most calls record the
 * login and password they used, and ReportBug sends whichever pair was recorded last.
 */
using System;
using System.Xml;
using System.Reflection;
using System.Collections.Generic;
using System.Text;
using System.Globalization;

using InstInterface;
using SupportLib;
using Global;

namespace SupportLib
{
	public partial class UserAreaFunctions
	{
		private const string ERROR_PREFIX = "UserAreaFunctions: ";

		/// <summary>
		/// Created when the type is first initialized, which runs the constructor and reads
		/// UserAreaLocalization.Localization at that moment, so set that value before touching any
		/// static member of this class.
		/// </summary>
		private static UserAreaFunctions Inst = new UserAreaFunctions();

		public static UserAreaFunctions Instance { get { return Inst; } }

		public static class UserAreaLocalization
		{
			/// <summary>
			/// Read once, when the shared instance is built, and handed to the client's Init.
			/// </summary>
			public static string Localization { get; set; }

			public static string Error { get { return "Error"; } }
			/// <summary>
			/// Format string with three placeholders, {0} to {2}, for string.Format.
			/// </summary>
			public static string CantCheckProductRegInOurDB { get { return "Cannot check the registration of {0} ({1}, version {2})."; } }
			public static string CannotDetermineSaleID { get { return "Cannot determine the sale ID: "; } }
			public static string NoSaleID { get { return "The product has no sale ID."; } }
			public static string WaitConnectUserArea { get { return "Connecting to the user area..."; } }
			public static string HardwareGenerationAndLicensing { get { return "Hardware generation and licensing"; } }
			public static string HardwareCreation { get { return "Creating the hardware description..."; } }
			public static string LicensesNotFound { get { return "No licences were found."; } }
			public static string CaughtException { get { return "Error: {0}"; } }
		}

		public string NameOfUsing
		{
			get
			{
				return Svc.NameOfUsing;
			}
			set
			{
				Svc.NameOfUsing = value;
			}
		}

		public bool Initialized
		{
			get
			{
				return Svc != null && Svc.Initialized;
			}
		}

		private readonly WebServiceFunctions Svc;
		/// <summary>
		/// Credentials from the most recent call that records them; ReportBug sends these, and they
		/// are null until such a call has run.
		/// </summary>
		private string Login;
		private string Password;

		protected UserAreaFunctions()
		{
			Svc = new WebServiceFunctions();
			Svc.Init(UserAreaLocalization.Localization);
		}

		public bool IsUserExists(string login, string password, out ErrCode errCode)
		{
			string ans;
			Login = login;
			Password = password;
			ans = Svc.IsUserExists(login, password);

			errCode = ErrCode.None;
			// Only an exact OK reply counts as success; otherwise a reply with a colon yields its
			// second part as the code, and a reply with no colon returns false with errCode still
			// None.
			if (ans == Const.ResponseStatus.OK)
				return true;

			string[] ansParts = ans.Split(':');
			if (ansParts.Length >= 2)
				errCode = ansParts[1].ToErrCode();

			return false;
		}

		public string RegisterDemoUser(string login, string locale, string hash, out ErrCode errCode)
		{
			string ans = Svc.RegisterDemoUser(login, locale, hash);

			errCode = ErrCode.None;
			// The full reply is returned either way; errCode is set only when the reply starts
			// with the error status and contains a colon.
			if (ans.StartsWith(Const.ResponseStatus.ERROR))
			{
				string[] ansParts = ans.Split(':');
				if (ansParts.Length >= 2)
					errCode = ansParts[1].ToErrCode();
			}

			return ans;
		}

		public List<SaleDescription> GetSalesForUser(string login, string password, ProductDescription product, out ErrCode errCode)
		{
			Login = login;
			Password = password;
			List<SaleDescription> sales = new List<SaleDescription>();
			errCode = ErrCode.None;

			// Version of the assembly running this code, sent alongside the product's own version.
			string localVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();

			string ans = Svc.GetSaleForUser(login, password, product.TypeID, product.Locale, product.Version, localVersion);

			try
			{
				// Re-encodes the reply with the system default code page and decodes those bytes
				// as UTF-8; where the default is already UTF-8 the text comes back unchanged.
				byte[] wrongBytes = Encoding.Default.GetBytes(ans);
				ans = Encoding.UTF8.GetString(wrongBytes);

				int index = ans.IndexOf('<');

				// Drops any text before the first '<': for "xx<data>" the index is 2 and the XML
				// then starts at '<'; an index of 0 or -1 leaves the reply as it is.
				if (index > 0)
					ans = ans.Substring(index, ans.Length - index);

				Logger.Write("Response: " + ans);

				XmlDocument xmlResponseDocument = new XmlDocument();
				// With no resolver, LoadXml does not fetch external DTDs or entities referenced by
				// the reply.
				xmlResponseDocument.XmlResolver = null;
				xmlResponseDocument.LoadXml(ans);

				XmlNode SalesDataNode = xmlResponseDocument.SelectSingleNode("/data");
				string status = SalesDataNode.Attributes[Global.Const.STATUS].Value;
				// Replace removes every occurrence of the error marker, not only the leading one,
				// before the rest is parsed as the code.
				if (status.StartsWith(Const.ResponseStatus.ERROR))
					status = status.Replace(Const.ResponseStatus.ERROR, "");
				errCode = status.ToErrCode();

				// Any status that does not map to ErrCode.None ends here with null, not an empty
				// list.
				if (errCode != ErrCode.None)
					return null;

				XmlNodeList salesXmlList = xmlResponseDocument.SelectNodes(Const.DataTags.SALE);
				// A success status with no sale elements is reported as NoSuchProduct.
				if (salesXmlList == null || salesXmlList.Count == 0)
				{
					errCode = ErrCode.NoSuchProduct;
					return null;
				}

				// Sale and hardware dates are parsed with this fixed culture, so the result does
				// not depend on the machine's regional settings.
				IFormatProvider culture = CultureInfo.CreateSpecificCulture(Const.CULTURE_NAME);
				foreach (XmlElement element in salesXmlList)
				{
					SaleDescription saleDescription = new SaleDescription();
					saleDescription.Id = element.SelectSingleNode(Const.DataTags.SALE_ID).InnerText;
					saleDescription.ProductPackName = element.SelectSingleNode(Const.DataTags.NAME).InnerText;
					saleDescription.SaleDate = DateTime.Parse(element.SelectSingleNode(Const.DataTags.SALE_DATE).InnerText, culture);
					saleDescription.HardwareLimit = Int32.Parse(element.SelectSingleNode(Const.DataTags.HARDWARE_LIMIT).InnerText);
					saleDescription.ActivatedLimit = Int32.Parse(element.SelectSingleNode(Const.DataTags.ACTIVATED_LIMIT).InnerText);
					saleDescription.CountOfAvailableRemovals = Int32.Parse(element.SelectSingleNode(Const.DataTags.COUNT_OF_AVAILABLE_REMOVALS).InnerText);

					// The hardware list is optional; a sale without it is added with no hardware
					// entries taken from the reply.
					XmlElement hardwareListElement = element[Const.DataTags.HARDWARE_LIST];
					if (hardwareListElement != null && hardwareListElement.ChildNodes.Count > 0)
					{
						foreach (XmlElement hardwareElement in hardwareListElement.ChildNodes)
						{
							HardwareDescription hardware = new HardwareDescription();
							hardware.Id = hardwareElement.Attributes[Const.DataTags.HARDWARE_ID].Value;
							hardware.Name = hardwareElement.Attributes[Const.DataTags.HARDWARE_NAME].Value;
							hardware.UsageDate = DateTime.Parse(hardwareElement.Attributes[Const.DataTags.HARDWARE_DATE].Value, culture);
							hardware.IsActivated = bool.Parse(hardwareElement.Attributes[Const.DataTags.HARDWARE_ACTIVATED].Value);
							saleDescription.HardwareList.Add(hardware);
						}
					}

					sales.Add(saleDescription);
				}
				return sales;
			}
			catch (Exception ex)
			{
				// Any failure while decoding or parsing, such as a missing node or an unparsable
				// number, date or bool, becomes ErrorRequest. It is logged, sent through ReportBug
				// with the stored credentials, and null is returned.
				errCode = ErrCode.ErrorRequest;
				Logger.WriteE(ERROR_PREFIX + ex);
				ReportBug(ERROR_PREFIX + ex.Message + "\n" + ex.StackTrace);
				return null;
			}
		}

		/// <summary>
		/// Sends the same request as GetSalesForUser but returns only sale IDs. It ignores the
		/// status attribute, skips sales lacking an ID element and stores no credentials. It has no
		/// try block, so XML errors reach the caller.
		/// </summary>
		public List<String> GetSaleIdsForUser(string login, string password, string productTypeId, string locale, string version)
		{
			List<String> sales = new List<String>();

			string localVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();

			string ans = Svc.GetSaleForUser(login, password, productTypeId, locale, version, localVersion);

			byte[] wrongBytes = Encoding.Default.GetBytes(ans);
			ans = Encoding.UTF8.GetString(wrongBytes);

			int index = ans.IndexOf('<');

			if (index > 0)
				ans = ans.Substring(index, ans.Length - index);

			XmlDocument xmlResponseDocument = new XmlDocument();
			xmlResponseDocument.XmlResolver = null;
			xmlResponseDocument.LoadXml(ans);

			XmlNodeList salesXmlList = xmlResponseDocument.SelectNodes(Const.DataTags.SALE);
			if (salesXmlList == null)
				return sales;

			foreach (XmlElement element in salesXmlList)
			{
				XmlNode id = element.SelectSingleNode(Const.DataTags.SALE_ID);
				if (id != null)
					sales.Add(id.InnerText);
			}

			return sales;
		}

		public HardwareDescription GetHardware(string login, string password, SaleDescription sale, string base64HardwareIdFile, out ErrCode errCode)
		{
			HardwareDescription hardware;
			Login = login;
			Password = password;
			string ans = Svc.GetHardwareId(login, password, sale.Id, base64HardwareIdFile, "");

			errCode = ErrCode.None;
			string[] ansParts = ans.Split(':');

			// A reply without ':' cannot carry both a status and a value; "OK" alone gives one
			// part and so ErrorResponseFormat.
			if (ansParts.Length == 1)
			{
				errCode = ErrCode.ErrorResponseFormat;
				return null;
			}

			if (ansParts[0] != Const.ResponseStatus.OK)
			{
				errCode = ansParts[1].ToErrCode();
				return null;
			}

			hardware = new HardwareDescription();
			// For "OK:42" the parts are "OK" and "42", so the hardware ID becomes "42"; the
			// uploaded file content is also kept on the result.
			hardware.Id = ansParts[1];
			hardware.Base64FileContent = base64HardwareIdFile;
			return hardware;
		}

		public HardwareDescription AddHardware(string login, string password, SaleDescription sale, string base64HardwareIdFile, string computerName, out ErrCode errCode)
		{
			HardwareDescription hardware;
			Login = login;
			Password = password;
			string ans = Svc.AddHardware(login, password, sale.Id, base64HardwareIdFile, computerName);

			errCode = ErrCode.None;
			string[] ansParts = ans.Split(':');

			if (ansParts.Length == 1)
			{
				errCode = ErrCode.ErrorResponseFormat;
				return null;
			}

			if (ansParts[0] != Const.ResponseStatus.OK)
			{
				errCode = ansParts[1].ToErrCode();
				return null;
			}

			// Unlike GetHardware, the result carries only the ID and not the file content.
			hardware = new HardwareDescription();
			hardware.Id = ansParts[1];
			return hardware;
		}

		public bool RemoveHardware(string login, string password, SaleDescription sale, HardwareDescription hardware, out ErrCode errCode)
		{
			Login = login;
			Password = password;
			string ans = Svc.RemoveHardware(login, password, sale.Id, hardware.Id);

			errCode = ErrCode.None;

			if (ans == Const.ResponseStatus.OK)
				return true;

			string[] ansParts = ans.Split(':');
			// As in IsUserExists, a non-OK reply with no colon returns false while errCode stays
			// None.
			if (ansParts.Length >= 2)
				errCode = ansParts[1].ToErrCode();

			return false;
		}

		public bool SetHardwareActivateStatus(string login, string password, SaleDescription sale, HardwareDescription hardware, bool status, out ErrCode errCode)
		{
			Login = login;
			Password = password;
			string ans = Svc.SetHardwareActivateStatus(login, password, sale.Id, hardware.Id, status);

			errCode = ErrCode.None;

			if (ans == Const.ResponseStatus.OK)
				return true;

			string[] ansParts = ans.Split(':');
			if (ansParts.Length >= 2)
				errCode = ansParts[1].ToErrCode();

			return false;
		}

		public License DownloadLiscenseFiles(string login, string password, string productVersion, SaleDescription sale, HardwareDescription hardware, out ErrCode errCode)
		{
			Login = login;
			Password = password;
			string ans = Svc.DownloadLiscenseFiles(login, password, sale.Id, productVersion, hardware.Id);

			errCode = ErrCode.None;
			// Any reply not starting with the error status is taken as Base64 license data;
			// Convert.FromBase64String throws FormatException on invalid Base64, and nothing here
			// catches it.
			if (ans.StartsWith(Const.ResponseStatus.ERROR))
			{
				string[] ansParts = ans.Split(':');
				if (ansParts.Length >= 2)
					errCode = ansParts[1].ToErrCode();
				return null;
			}

			License license = new License();
			license.Content = Convert.FromBase64String(ans);

			return license;
		}

		public bool AddDemoSale(string login, string pass, string locale, string productTypeId, out ErrCode errCode)
		{
			Login = login;
			Password = pass;
			string ans = Svc.AddDemoSale(login, pass, locale, productTypeId);

			errCode = ErrCode.None;

			if (ans == Const.ResponseStatus.OK)
				return true;

			string[] ansParts = ans.Split(':');
			if (ansParts.Length >= 2)
				errCode = Utils.ToErrCode(ansParts[1]);

			return false;
		}

		public string GetProxifierLicenseKey(string login, string pass, SaleDescription sale)
		{
			// Returns the reply unchanged and does not record the credentials for ReportBug.
			string ans = Svc.GetProxifierLicenseKey(login, pass, sale);
			return ans;
		}

		public void ReportBug(string message)
		{
			// Uses the credentials recorded by the most recent recording call, which need not be
			// the call whose failure is being reported.
			Svc.ReportBug(Login, Password, message);
		}
	} // class UserAreaFunctions
} // namespace SupportLib
