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
		static UserAuthInfo()
		{
            string manufacturer = "CyneRex";
			string os = "RU";
			string productName = "";
			string path = Application.StartupPath;
			try
			{
				string[] prms = path.Split(new[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries);
				int ind = Array.IndexOf(prms, "Progs");
				productName = prms[ind - 2];
			}
			catch (Exception ex)
			{
				Log.DebugException(string.Format("UserAuthInfo strange path = {0}", path), ex);
			}
			if (!manufacturer.StartsWith("$") && !string.IsNullOrEmpty(productName))
			{
				RegPath = string.Format(@"SOFTWARE\{0}\{1}\{2}", manufacturer, os, productName);
			}
		}

		public static bool StoreAuthInfoToRegistry(string manufacturer, string login, string passwordHash)
		{
			try
			{
                if (RegPath != null)
                {
                    var rkMy = Registry.CurrentUser.OpenSubKey(RegPath, true) ?? Registry.CurrentUser.CreateSubKey(RegPath);
                    if (rkMy == null) return false;
                    rkMy.SetValue("login", login);
                    rkMy.SetValue("passwordHash", passwordHash);
                    rkMy.Close();
                }

                var rkm0Current = Registry.CurrentUser.OpenSubKey("SOFTWARE");
                if (rkm0Current != null)
                {
                    var swNames = rkm0Current.GetSubKeyNames();
                    var rkmCurrent = swNames.Contains(manufacturer) ? Registry.CurrentUser.OpenSubKey(@"SOFTWARE\" + manufacturer, true) : Registry.CurrentUser.CreateSubKey(@"SOFTWARE\" + manufacturer);
                    if (rkmCurrent != null)
                    {
                        if (string.IsNullOrEmpty(rkmCurrent.GetValue("login") as string))
                        {
                            rkmCurrent.SetValue("login", login);
                            rkmCurrent.SetValue("passwordHash", passwordHash);
                        }
                        rkmCurrent.Close();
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
			        var rkMy = Registry.CurrentUser.OpenSubKey(RegPath);
			        if (rkMy != null)
			        {
			            login = rkMy.GetValue("login") as string;
			            passwordHash = rkMy.GetValue("passwordHash") as string;
			        }
			        if (!string.IsNullOrEmpty(passwordHash)) return true;
			    }

				var rkmCurrent = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\" + manufacturer, true);
				if (rkmCurrent != null)
				{
					login = rkmCurrent.GetValue("login") as string;
					passwordHash = rkmCurrent.GetValue("passwordHash") as string;
				}
				else
					return false;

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
			return string.Format(@"SOFTWARE\{0}\{1}\{2}", string.IsNullOrEmpty(manufacturer) ? "CyneRex" : manufacturer, locale, productName);
		}

		public static bool StoreAuthInfoToRegistry(string manufacturer, string locale, string productName, string login, string passwordHash)
		{
			try
			{
				var rkMy = Registry.CurrentUser.CreateSubKey(GetRegPath(manufacturer, locale, productName));
				if (rkMy == null) return false;
				rkMy.SetValue("login", login);
				rkMy.SetValue("passwordHash", passwordHash);
				rkMy.Close();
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
				var rkMy = Registry.CurrentUser.OpenSubKey(GetRegPath(manufacturer, locale, productName));
				if (rkMy == null) return false;
				login = rkMy.GetValue("login") as string;
				passwordHash = rkMy.GetValue("passwordHash") as string;
				rkMy.Close();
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
