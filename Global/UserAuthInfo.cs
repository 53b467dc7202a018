/*
 * Reads and writes a login and password hash under HKEY_CURRENT_USER. The static constructor works
 * out a product key from the startup path. The three-argument methods use that key and also a
 * manufacturer-level key that serves as a fallback. The five-argument methods address
 * SOFTWARE\manufacturer\locale\product directly. Exceptions are logged at debug level, and each
 * method then reports failure by returning false.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using CyneRex.LogLibrary;
using Microsoft.Win32;
using NLog;
using Global.ZenvalorExtensions;
using Global.UserAuth;

namespace Global
{
	public class UserAuthInfo
	{
		private static readonly Logger Log = LogManager.GetCurrentClassLogger();
	    private static readonly string RegPath;

	    public static string RegPathToVariant
	    {
	        get
	        {
	            return RegPath;
	        }
	    }
		/// <summary>
		/// For example, C:\A\Prod\Bin\Progs splits into [C:, A, Prod, Bin, Progs]. "Progs" is at
		/// index 4, so index 2 gives Prod and RegPath becomes SOFTWARE\CyneRex\RU\Prod. If "Progs"
		/// is missing or sits at index 0 or 1, the index goes negative, the exception is caught,
		/// and RegPath stays null.
		/// </summary>
		static UserAuthInfo()
		{
            string manufacturer = "CyneRex";
			string locale = "RU";
			string productName = "";
			string path = Application.StartupPath;
			try
			{
				string[] pathParts = path.Split(new[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries);
				int progsIndex = Array.IndexOf(pathParts, "Progs");
				productName = pathParts[progsIndex - 2];
			}
			catch (Exception ex)
			{
				Log.DebugException(string.Format("UserAuthInfo strange path = {0}", path), ex);
			}
			if (!manufacturer.StartsWith("$") && !string.IsNullOrEmpty(productName))
			{
				RegPath = string.Format(@"SOFTWARE\{0}\{1}\{2}", manufacturer, locale, productName);
			}
		}

		public static bool StoreAuthInfoToRegistry(string manufacturer, string login, string passwordHash)
		{
			try
			{
                // When RegPath is null, only the manufacturer-level key is written.
                if (RegPath != null)
                {
                    var productKey = Registry.CurrentUser.OpenSubKey(RegPath, true) ?? Registry.CurrentUser.CreateSubKey(RegPath);
                    if (productKey == null) return false;
                    productKey.SetValue("login", login);
                    productKey.SetValue("passwordHash", passwordHash);
                    productKey.Close();
                }

                var softwareKey = Registry.CurrentUser.OpenSubKey("SOFTWARE");
                if (softwareKey != null)
                {
                    var softwareKeyNames = softwareKey.GetSubKeyNames();
                    var manufacturerKey = softwareKeyNames.Contains(manufacturer) ? Registry.CurrentUser.OpenSubKey(@"SOFTWARE\" + manufacturer, true) : Registry.CurrentUser.CreateSubKey(@"SOFTWARE\" + manufacturer);
                    if (manufacturerKey != null)
                    {
                        // The manufacturer-level values are written only when no login is stored
                        // there yet, so the first saved account stays as the shared fallback and
                        // later saves leave it untouched.
                        if (string.IsNullOrEmpty(manufacturerKey.GetValue("login") as string))
                        {
                            manufacturerKey.SetValue("login", login);
                            manufacturerKey.SetValue("passwordHash", passwordHash);
                        }
                        manufacturerKey.Close();
                    }
                    else
                        return false;
                }
                else
                    return false;

                return true;
			}
			catch (Exception ex)
			{
				Log.DebugException("StoreAuthInfoToRegistry", ex);
			}
			return false;
		}

		public static bool GetAuthInfoFromRegistry(string manufacturer, out string login, out string passwordHash)
		{
			login = string.Empty;
			passwordHash = string.Empty;
			try
			{
			    if (RegPath != null)
			    {
			        var productKey = Registry.CurrentUser.OpenSubKey(RegPath);
			        if (productKey != null)
			        {
			            login = productKey.GetValue("login") as string;
			            passwordHash = productKey.GetValue("passwordHash") as string;
			        }
			        // A non-empty product hash ends the lookup. Otherwise the manufacturer key is
			        // read, and its values replace whatever the product key gave.
			        if (!string.IsNullOrEmpty(passwordHash)) return true;
			    }

				var manufacturerKey = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\" + manufacturer, true);
				if (manufacturerKey != null)
				{
					login = manufacturerKey.GetValue("login") as string;
					passwordHash = manufacturerKey.GetValue("passwordHash") as string;
				}
				else
					return false;

				// True is returned whenever the manufacturer key exists, even if its values are
				// missing; in that case login and passwordHash come back null.
				return true;
			}
			catch (Exception ex)
			{
				Log.DebugException("GetAuthInfoFromRegistry", ex);
			}
			return false;
		}

		private static string GetRegPath(string manufacturer, string locale, string productName)
		{
			// An empty or null manufacturer falls back to CyneRex, so ("", "EN", "Prod") gives
			// SOFTWARE\CyneRex\EN\Prod.
			return string.Format(@"SOFTWARE\{0}\{1}\{2}", string.IsNullOrEmpty(manufacturer) ? "CyneRex" : manufacturer, locale, productName);
		}

		public static bool StoreAuthInfoToRegistry(string manufacturer, string locale, string productName, string login, string passwordHash)
		{
			try
			{
				// CreateSubKey opens the key if it already exists and creates it otherwise, so
				// repeated saves overwrite the same values.
				var productKey = Registry.CurrentUser.CreateSubKey(GetRegPath(manufacturer, locale, productName));
				if (productKey == null) return false;
				productKey.SetValue("login", login);
				productKey.SetValue("passwordHash", passwordHash);
				productKey.Close();
				return true;
			}
			catch (Exception ex)
			{
				Log.DebugException("StoreAuthInfoToRegistry", ex);
			}
			return false;
		}

		public static bool GetAuthInfoFromRegistry(string manufacturer, string locale, string productName, ref string login, ref string passwordHash)
		{
			try
			{
				var productKey = Registry.CurrentUser.OpenSubKey(GetRegPath(manufacturer, locale, productName));
				// When the key is missing, the ref arguments are left exactly as the caller passed
				// them.
				if (productKey == null) return false;
				login = productKey.GetValue("login") as string;
				passwordHash = productKey.GetValue("passwordHash") as string;
				productKey.Close();
				return true;
			}
			catch (Exception ex)
			{
				Log.DebugException("GetAuthInfoFromRegistry", ex);
			}
			return false;
		}
	}
}
