/*
 * Activates this machine's hardware for a registered product and installs the resulting license.
 * ActivateHardwareAndReloadLicenses checks the product's registration and refuses a second start
 * within two minutes. It reads the sale id from the current user's registry and shows a
 * credentials dialog until stored credentials verify. It then generates a hardware file with the
 * tool at HidGenPath, and a callback sends that file to the user area. When the returned hardware
 * id matches a given text, the callback uses ActivateAvailableSale instead, and either way
 * licenses are written under ProductDir.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.Win32;
using InstInterface;
using InstInterface.InstallerActions;

using DevExpress.XtraEditors;
using SupportLib;
using InstGlobal;
using InstGlobal.UserAuth;

using DotNet4Replacement;
using InstGlobal.SpecialForms;

namespace InstHost
{
	public class HelperActions
	{
		/// <summary>
		/// Returns true only when the callback reaches its last assignment; every failure path
		/// shows a message or logs and returns false, and any exception escaping these steps is
		/// shown in one message box.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static bool ActivateHardwareAndReloadLicenses(string locale, string productName, string version)
		{
			try
			{
				// Set before UserAreaFunctions.Instance is obtained further down.
				UserAreaFunctions.UserAreaLocalization.Localization = locale;

				ProductDescription product = null;
				List<ProductDescription> productsOvers = null;
				bool result = Utils.CheckProductRegistration(LookupText(534), locale, productName, version,
					out product, out productsOvers);

				if(!result || product == null)
				{
					XtraMessageBox.Show(String.Format(LookupText(1834), productName, locale, version), LookupText(1908));
					return false;
				}

				DateTime now = DateTime.Now;
				DateTime dtLastHelperStart = Utils.GetLastLicenseHelperStart(LookupText(534), locale, productName, version);
				TimeSpan time = new TimeSpan(0, 2, 0 /* min */);

				// A start within two minutes of the recorded one is refused. Example: recorded
				// 10:00:00 and now 10:01:30 give 90 s, so the call logs 10:02:00 and returns
				// false; a recorded time later than now does not block.
				if (now >= dtLastHelperStart && (now - dtLastHelperStart) <= time)
				{
					Logger.WriteW(String.Format(LookupText(1940), (dtLastHelperStart + time).ToLongTimeString()));
					Logger.Write(LookupText(2052));
					return false;
				}

				// The timestamp is stored before any later step, so a run that fails afterwards
				// still blocks a retry for two minutes.
				Utils.SetLastLicenseHelperStart(LookupText(534), locale, productName, version, now);

				string saleid = "";

				// A missing key or a non-string value throws here; the catch only logs, so saleid
				// stays empty and the check below reports it.
				try
				{
					string key = String.Format(LookupText(2066), locale, productName, version);
					RegistryKey rkProduct = Registry.CurrentUser.OpenSubKey(key);

					try
					{
						if (rkProduct != null)
							saleid = (string)rkProduct.GetValue(LookupText(2128));
						else
							throw new Exception(
								String.Format(LookupText(1834), productName, locale, version));
					}
					finally
					{
						if (rkProduct != null)
							rkProduct.Dispose();
					}
				}
				catch (Exception exc)
				{
					Logger.WriteW(LookupText(2144) + exc.Message);
				}

				if (String.IsNullOrEmpty(saleid))
				{
					XtraMessageBox.Show(LookupText(2160), LookupText(1908));
					return false;
				}

				UserAreaFunctions userArea = null;

				// The splash is disposed as soon as the singleton is obtained.
				using (Splash o = new Splash(LookupText(2210)))
					userArea = UserAreaFunctions.Instance;

				userArea.NameOfUsing = LookupText(2266);

				string login, password;
				ErrCode errCode;

				// Loops until registry credentials exist, are non-empty and pass IsUserExists,
				// reading the registry again after each dialog; cancelling returns false, and an
				// OK that leaves the stored credentials unchanged shows the dialog again.
				while (!UserAuthInfo.GetAuthInfoFromRegistry(LookupText(534),
					product.Locale, product.Name, out login, out password) || 
					(String.IsNullOrEmpty(login) || String.IsNullOrEmpty(password) ||
					!userArea.IsUserExists(login, password, out errCode)))
				{
					GetAuthCredentials login_fm = 
						new GetAuthCredentials(product.Locale, product.Name);

					if (login_fm.ShowDialog() != DialogResult.OK)
						return false;
				}

				// result is reused as the flag the callback writes; it is read after
				// CreateHardwareFile returns, so it is true only if the callback has completed by
				// then.
				result = false;

				UserOperations userOps = new UserOperations();
				// Receives the generated hardware file text; each early return leaves result
				// false.
				userOps.CreateHardwareFileDone = delegate(string fileContent)
				{
					if (String.IsNullOrEmpty(fileContent))
					{
						XtraMessageBox.Show(LookupText(19394), LookupText(1908));
						return;
					}

					SaleDescription sale = new SaleDescription();
					sale.Id = saleid;

					HardwareDescription hardware = null;

					using (Splash o = new Splash(LookupText(2312)))
						hardware = userArea.GetHardware(login, password, sale, fileContent, out errCode);

					if (errCode != ErrCode.Ok)
					{
						XtraMessageBox.Show(String.Format(LookupText(19470), Utils.ToMessage(errCode)), LookupText(1908));
						return;
					}

					// A hardware id equal to this text switches from the stored sale to choosing
					// among all of the user's sales.
					if (hardware.Id == LookupText(19568))
					{
						Logger.Write(LookupText(19580));
						result = ActivateAvailableSale(userArea, login, password, product, fileContent, out errCode);

						if (!result)
							XtraMessageBox.Show(String.Format(LookupText(19740), Utils.ToMessage(errCode)), LookupText(1908));

						return;
					}

					License license = null;

					using (Splash o = new Splash(LookupText(2312)))
						license = userArea.DownloadLiscenseFiles(login, password, product.Version, sale, hardware, out errCode);

					if (errCode != ErrCode.Ok || license == null)
					{
						string message = errCode == ErrCode.Ok ? LookupText(19786) : Utils.ToMessage(errCode);
						XtraMessageBox.Show(String.Format(LookupText(19832), message), LookupText(1908));
						return;
					}

					SetLicensesAction setAction = new SetLicensesAction();
					setAction.CustomSaveDir = ProductDir + LookupText(2828);
					setAction.Licenses = new List<ILicense> { license };

					if (!setAction.Do())
					{
						XtraMessageBox.Show(LookupText(2848), LookupText(1908));
						return;
					}

					result = true;
				};

				// Starts hardware file generation with the tool path; the callback above handles
				// its output.
				using (Splash o = new Splash(LookupText(2312)))
					userOps.CreateHardwareFile(HidGenPath);

				return result;
			}
			catch (Exception ex)
			{
				XtraMessageBox.Show(String.Format(LookupText(2354), ex.Message), LookupText(1908));
				return false;
			}
		}

		/// <summary>
		/// Both paths come from the startup folder with the same text replacement; HidGenPath
		/// places it into a format template.
		/// </summary>
		public static readonly string ProductDir = Application.StartupPath.Replace(LookupText(2912), LookupText(2936));
		public static readonly string HidGenPath =
			String.Format(LookupText(2952), Application.StartupPath.Replace(LookupText(2912), LookupText(2936)));

		/// <summary>
		/// Queries hardware for each of the user's sales with the same file content, then activates
		/// the cheapest sale whose accessibility reports IsAvailable; any failing query returns
		/// false with its error code.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static bool ActivateAvailableSale(UserAreaFunctions userArea, string login, string password, ProductDescription product,
			string fileContent, out ErrCode errCode)
		{
			User user = new User();
			user.Login = login;
			// The password passed in goes into PasswordHash unchanged.
			user.PasswordHash = password;

			List<SaleDescription> sales = userArea.GetSalesForUser(user.Login, user.PasswordHash, product, out errCode);

			if (errCode != ErrCode.Ok)
				return false;

			Dictionary<SaleDescription, HardwareDescription> availabilities = new Dictionary<SaleDescription, HardwareDescription>();

			foreach (SaleDescription sale in sales)
			{
				HardwareDescription hardware = userArea.GetHardware(user.Login, user.PasswordHash, sale, fileContent, out errCode);

				if (errCode != ErrCode.Ok)
					return false;

				// Dictionary.Add throws on a duplicate key, and the exception reaches the caller's
				// catch.
				availabilities.Add(sale, hardware);
			}

			List<SaleHardwareAccessibility> accessibilities = new List<SaleHardwareAccessibility>();

			foreach (KeyValuePair<SaleDescription, HardwareDescription> pair in availabilities)
			{
				accessibilities.Add(new SaleHardwareAccessibility()
				{
					User = user,
					Sale = pair.Key,
					Hardware = pair.Value
				});
			}

			Logger.Write(LookupText(2434));
			// DefineOperations runs on every entry before IsAvailable is read.
			accessibilities.ForEach(x => x.DefineOperations());

			List<SaleHardwareAccessibility> available = accessibilities.FindAll(x => x.IsAvailable);

			// An empty sales list also ends here with CannotActivateThisHardware.
			if (available.Count == 0)
			{
				Logger.Write(LookupText(2516));
				errCode = ErrCode.CannotActivateThisHardware;
				return false;
			}

			// Sorts ascending by Cost: costs 5, 2, 7 become 2, 5, 7, so First picks the entry
			// costing 2.
			available.Sort((x, y) => x.Cost - y.Cost);

			SaleHardwareAccessibility accessibility = Linq.First(available);

			Logger.Write(LookupText(2600));

			if (!accessibility.ExecuteOperations())
			{
				errCode = accessibility.ErrorCode;
				return false;
			}

			// Set only after ExecuteOperations succeeds and before the license is requested.
			accessibility.ProductVersion = product.Version;
			Logger.Write(LookupText(2684));

			License license = accessibility.GetLicensesForThisAccessibility();

			if (license == null)
			{
				errCode = accessibility.ErrorCode;
				return false;
			}

			Logger.Write(LookupText(2756));
			SetLicensesAction setAction = new SetLicensesAction();
			setAction.CustomSaveDir = ProductDir + LookupText(2828);
			setAction.Licenses = new List<ILicense> { license };

			if (!setAction.Do())
			{
				// errCode is still Ok at this point, so the caller also shows its failure message
				// with that code.
				XtraMessageBox.Show(LookupText(2848), LookupText(1908));
				return false;
			}

			return true;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static string LookupText(int id)
		{
			// Every text and registry name in this class is fetched by numeric id from
			// HiddenStrings.
			return HiddenStrings.Get(id);
		}
	}
}
