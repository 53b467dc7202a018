/*
 * Wraps the shared UserAreaFunctions instance in a callback-style API. Each public method makes
 * synchronous calls and then passes its result to the matching Done delegate, if one is set,
 * instead of returning it. Init must run first, because every other method goes through the
 * functions field it assigns. The outputs chain together: GetUserDone supplies the User,
 * CreateHardwareFileDone supplies the base64 file for GetAvailableSales, and its entries go to
 * GetLicenses. Callbacks run on the calling thread, and CreateHardwareFile can block that thread
 * for about five minutes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using InstInterface;

namespace SupportLib
{
	public class UserOperations
	{
		UserAreaFunctions functions;
		public DotNet4Replacement.Action<User, ErrCode> GetUserDone { get; set; }
		public DotNet4Replacement.Action<User, bool, ErrCode> AddDemoSaleDone { get; set; }
		public Action<string> CreateHardwareFileDone { get; set; }
		public DotNet4Replacement.Action<List<SaleHardwareAccessibility>, ErrCode> GetAvailableSalesDone { get; set; }
		public DotNet4Replacement.Action<License, ErrCode> GetLicensesDone { get; set; }
		public Action<string> GetProxifierLicenseKeyDone { get; set; }

		/// <summary>
		/// False before Init, and also when the shared instance reports that it is not initialized.
		/// </summary>
		public bool Initialized { get { return functions != null && functions.Initialized; } }

		public void Init()
		{
			functions = UserAreaFunctions.Instance;
			functions.NameOfUsing = "demo2";
		}

		/// <summary>
		/// The User handed out is built locally from the given credentials, not loaded from the
		/// server. It is passed only when IsUserExists returns true; otherwise null goes out with
		/// the errCode.
		/// </summary>
		public void GetUser(string login, string passwordHash)
		{
			ErrCode errCode;
			User user = null;
			var fakeUser = new User();
			fakeUser.Login = login;
			fakeUser.PasswordHash = passwordHash;

			if (functions.IsUserExists(login, passwordHash, out errCode))
			{
				user = fakeUser;
			}

			if (GetUserDone != null)
			{
				GetUserDone(user, errCode);
			}
		}

		/// <summary>
		/// Registration sends a hash of email, locale and a fixed salt. The returned User instead
		/// carries a hash of the user id the server returns, and later calls authenticate with that
		/// value. On any error the callback receives null.
		/// </summary>
		public void RegisterDemoUser(string email, string locale)
		{
			User user = null;
			ErrCode errCode;
			string secretKey = (email + locale + "YOUR_SALT_HERE");
			string passwordHash = Utils.HashString(secretKey);

			string userId = functions.RegisterDemoUser(email, locale, passwordHash, out errCode);

			if (errCode == ErrCode.None)
			{
				user = new User();
				user.Login = email;
				user.PasswordHash = Utils.HashString(userId);
			}

			if (GetUserDone != null)
			{
				GetUserDone(user, errCode);
			}
		}

		public void AddDemoSaleForUser(User user, string locale, string productTypeId)
		{
			ErrCode errCode;
			var result = functions.AddDemoSale(user.Login, user.PasswordHash, locale, productTypeId, out errCode);

			if (AddDemoSaleDone != null)
			{
				AddDemoSaleDone(user, result, errCode);
			}
		}

		public void CreateHardwareFile(string hidgenPath) // base64HidFile
		{
			string base64file = "";
			try
			{
				string workingDirectory = Path.GetDirectoryName(hidgenPath);

				//Удаление *.bin в папке с hidgen
				var files = new List<String>(Directory.GetFiles(workingDirectory, "*.bin"));
				foreach (var file in files)
				{
					File.Delete(file);
				}

				//Выполнение hidgen
				var startInfo = new ProcessStartInfo(hidgenPath);
				startInfo.WorkingDirectory = workingDirectory;
				startInfo.WindowStyle = ProcessWindowStyle.Hidden;

				// The process is not awaited; completion is detected by polling for a .bin file.
				Process.Start(startInfo);
				Logger.Write("OperationsManager: Running hidgen: " + hidgenPath);
				Logger.Write("    File path: " + workingDirectory);

				//Выполнение ожидания создания файла
				string hardwareFilePath = "";
				// Checks once per second, 300 times, so the wait lasts at most about 300 seconds.
				int iterations = 300;
				for (int i = 0; i < iterations; i++)
				{
					Thread.Sleep(1000);
					var binFiles = new List<String>(Directory.GetFiles(workingDirectory, "*.bin"));
					if (binFiles.Count > 0)
					{
						// If several .bin files appear, the first one GetFiles returns is used.
						hardwareFilePath = binFiles[0];
						break;
					}
				}
				if (hardwareFilePath == "")
				{
					throw new Exception("HID not found! HidGen error. Process timeout.");
				}

				//Чтение результата
				var hardwareFileBytes = File.ReadAllBytes(hardwareFilePath);
				base64file = Convert.ToBase64String(hardwareFileBytes);
			}
			catch (Exception e)
			{
				// Errors are logged, not rethrown. The finally block then reports an empty string,
				// so an empty result is how failure shows.
				Logger.WriteE("OperationsManager: Create Hardware error! e = " + e);
			}
			finally
			{
				if (CreateHardwareFileDone != null)
				{
					CreateHardwareFileDone(base64file);
				}
			}

		}

		public void GetAvailableSales(User user, ProductDescription product, string base64HidFile)
		{
			var result = new List<SaleHardwareAccessibility>();
			ErrCode errCode = ErrCode.None;
			try
			{
				//продажи на сервере с учетом продукта
				var salesInServer = functions.GetSalesForUser(user.Login, user.PasswordHash, product, out errCode);
				// Returning here still runs the finally block, so the callback gets an empty list
				// along with the error code.
				if (errCode != ErrCode.None) return;

				var availableSales = new Dictionary<SaleDescription, HardwareDescription>();

				HardwareDescription hardware = null;
				foreach (var sale in salesInServer)
				{
					// A hardware failure for any single sale aborts the whole listing and discards
					// the sales already gathered.
					hardware = functions.GetHardware(user.Login, user.PasswordHash, sale, base64HidFile, out errCode);

					if (errCode != ErrCode.None) return;
					availableSales.Add(sale, hardware);
				}

				//сюда инжектим те операции и права, которые нужны каждому приложению
				var check = new List<SaleHardwareAccessibility>();
				foreach (var pair in availableSales)
				{
					var accessibility = new SaleHardwareAccessibility();
					accessibility.User = user;
					accessibility.Sale = pair.Key;
					accessibility.Hardware = pair.Value;
					check.Add(accessibility);
				}
				// DefineOperations must run on every entry before IsAvailable is read by the
				// filter below.
				check.ForEach(b => b.DefineOperations());
				result = check.FindAll(b => b.IsAvailable);
			}
			finally
			{
				if (GetAvailableSalesDone != null)
				{
					GetAvailableSalesDone(result, errCode);
				}
			}
		}

		public void GetLicenses(User user, ProductDescription product, SaleHardwareAccessibility accessibility)
		{
			var errCode = ErrCode.None;
			License license = null;
			try
			{
				// Operations run before the license request. If any fails, the callback gets a
				// null license and the entry's ErrorCode.
				var allOperationsSuccess = accessibility.ExecuteOperations();
				if (!allOperationsSuccess)
				{
					errCode = accessibility.ErrorCode;
					return;
				}
				accessibility.ProductVersion = product.Version;
				license = accessibility.GetLicensesForThisAccessibility();
				if (license == null)
				{
					errCode = accessibility.ErrorCode;
				}
			}
			finally
			{
				if (GetLicensesDone != null)
				{
					GetLicensesDone(license, errCode);
				}
			}
		}

		/// <summary>
		/// No error code is reported; the callback receives whatever string the call returns.
		/// </summary>
		public void GetProxifierLicenseKey(User user, SaleDescription sale)
		{
			string result = functions.GetProxifierLicenseKey(user.Login, user.PasswordHash, sale);

			if (GetProxifierLicenseKeyDone != null)
			{
				GetProxifierLicenseKeyDone(result);
			}
		}
	}
}
