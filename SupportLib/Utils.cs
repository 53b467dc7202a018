/*
 * Helpers for a product-licensing layer that turn server error texts into ErrCode values and back
 * into messages, hash strings to lowercase MD5 hex, and read or write product records kept under
 * HKEY_CURRENT_USER\Software. The product records are laid out as
 * manufacturer\locale\name\version, with a flatter manufacturer\name layout also read by
 * CheckProductRegistration. The registry methods catch every exception, log it and return a
 * fallback value rather than throw. ToErrCode and ToMessage both pass their text to
 * UserAreaFunctions.Instance.ReportBug, so each mapping is reported as a side effect.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Runtime.CompilerServices;
using Microsoft.Win32;
using System.ComponentModel;
using System.Reflection;
using InstInterface;
using System.Security.AccessControl;
using System.Security.Principal;
using System.IO;


namespace SupportLib
{
	public static class Utils
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static ErrCode ToErrCode(this string errorText)
		{
			// Normalises before matching, so " No such user. " and "NO SUCH USER" reach the same
			// case; a null argument throws here because Trim is called on it.
			errorText = errorText.Trim().ToLower();
			if (errorText != "")
			{
				// Every non-empty text is reported, including the ones the switch recognises; only
				// the empty string skips reporting.
				UserAreaFunctions.Instance.ReportBug(errorText);
			}

			switch (errorText)
			{
				case "": return ErrCode.None;
				case "no such user.": return ErrCode.NoSuchUser;
				// Key and user lookups both map to NoSuchUser, as do the texts with and without
				// the trailing period.
				case "no such key.": return ErrCode.NoSuchUser;
				case "no such user": return ErrCode.NoSuchUser;
				case "no product installed for this user.": return ErrCode.NoSuchProduct;
				case "this hardware is virtual pc.": return ErrCode.ThisHardwareIsVirtualPc;
				case "cannot delete a hardware, because it is the only one hardware of this sale.": return ErrCode.CanNotDeleteHardware;
				case "demo mode expired. to enter product, please create a new user.": return ErrCode.DemoExpired;
				case "user already exists": return ErrCode.UserAlreadyExists;
				case "no such hardware for this sale": return ErrCode.NoSuchHardwareForThisSale;
			}

			// Only texts that match no case reach this log line, and they are returned as
			// UnknownError.
			Logger.WriteE(string.Format("ToErrCode.errorText:{0}", errorText));
			return ErrCode.UnknownError;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string ToMessage(ErrCode errCode)
		{
			string result;
			// Looks up the enum member's field by name so its Description attribute can serve as
			// the message text; a member without one falls back to its name, for example
			// "NoSuchUser".
			FieldInfo fi = errCode.GetType().GetField(errCode.ToString());
			DescriptionAttribute attribute = (DescriptionAttribute)Attribute.GetCustomAttribute(fi,
			                                                          typeof(DescriptionAttribute));
			if (attribute != null)
			{
				result = attribute.Description;
			}
			else
			{
				result = errCode.ToString();
			}
			// The chosen message is reported every time, whichever branch produced it.
			UserAreaFunctions.Instance.ReportBug(result);
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string HashString(string value)
		{
			// Create an instance of the object
			MD5CryptoServiceProvider md5_hash = new MD5CryptoServiceProvider();
			// Convert the string to bytes

			Byte[] key = Encoding.ASCII.GetBytes(value);

			// Compute the Hash. This returns an array of Bytes.
			Byte[] encryptedBytes = md5_hash.ComputeHash(key);

			// Builds the digest as lowercase hex, two characters per byte, so the 16-byte MD5
			// result always gives a 32-character string.
			String Result = "";

			for (int Counter = 0; Counter < encryptedBytes.Length; Counter++)
			{
				Result = Result + (encryptedBytes[Counter]).ToString("X2").ToLower();
			}

			return Result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool CheckProductRegistration(string manufacturer, string locale, string name, string version,
													out ProductDescription desc, out List<ProductDescription> otherDescriptions)
		{
			desc = new ProductDescription();
			otherDescriptions = new List<ProductDescription>();
			try
			{
				// The exact-version key; if it exists the method checks that the install is
				// present, otherwise it falls through to collect older installs.
				string path = string.Format(@"Software\{0}\{1}\{2}\{3}", manufacturer, locale, name, version);
				// A malformed version string throws here and ends in the catch, which returns
				// false with both outputs still empty.
				Version ver = new Version(version);
				Logger.Write(@"Try CurrentUserRegistryKey:\" + path + @"\");
				using (RegistryKey baseKey = Registry.CurrentUser.OpenSubKey(path))
				{
					if (baseKey != null)
					{
						desc.Name = name;
						desc.TypeID = (string)baseKey.GetValue("TypeID");
						// BuildDate is held as a string of the long from DateTime.ToBinary; a
						// missing value makes long.Parse throw and the method returns false.
						desc.BuildDate = DateTime.FromBinary(long.Parse((string)baseKey.GetValue("BuildDate")));
						desc.Version = (string)baseKey.GetValue("Version");
						desc.Locale = (string)baseKey.GetValue("Locale");
						desc.Manufacturer = @"torvatia";
						desc.RegistryPath = path;
						desc.InstallDir = (string)baseKey.GetValue("InstallDir");

						var files = new List<FileSystemInfo>();
						var installDir = (baseKey.GetValue("InstallDir") as string);
						var filesKey = baseKey.OpenSubKey(@"Files", false);
						if (filesKey != null)
						{
							foreach (var file in filesKey.GetValueNames())
							{
								// Each value name under Files is a path; a value of "Dir" marks a
								// directory, and any other value is treated as a file.
								files.Add((filesKey.GetValue(file) as string) != @"Dir"
												 ? (FileSystemInfo)new FileInfo(file)
												 : new DirectoryInfo(file));
							}
						}

						// Keeps only entries inside the install directory, with "\\" collapsed in
						// the prefix; for InstallDir "C:\App\" the prefix "C:\App\\" becomes
						// "C:\App\", so only the listed paths under that folder are checked.
						var installedEntries = files.FindAll(item =>
							item.FullName.Replace(Path.DirectorySeparatorChar, '\\').StartsWith((installDir + @"\").Replace(Path.DirectorySeparatorChar, '\\').Replace(@"\\", @"\")));

						var filesValid = true;
						foreach (var item in installedEntries)
						{
							// Any missing entry makes the result false; with no entries the result
							// stays true.
							filesValid &= item.Exists;
						}

						return filesValid;
					}

					// Reached only when the exact version is absent: other version keys under the
					// same product, and the flatter layout without a locale, are scanned for older
					// installs.
					var basePath = string.Format(@"Software\{0}\{1}\{2}", manufacturer, locale, name);
					var oldPath = string.Format(@"Software\{0}\{1}", manufacturer, name);
					using (RegistryKey key = Registry.CurrentUser.OpenSubKey(basePath))
					{
						if (key != null)
						{
							var versions = key.GetSubKeyNames();
							foreach (var v in versions)
							{
								using (RegistryKey versionKey = key.OpenSubKey(v))
								{
									if (versionKey != null)
									{
										ProductDescription current = new ProductDescription();
										current.Name = name;
										current.TypeID = (string)versionKey.GetValue("TypeID");
										current.BuildDate = DateTime.FromBinary(long.Parse((string)versionKey.GetValue("BuildDate")));
										current.Version = (string)versionKey.GetValue("Version");
										current.Locale = (string)versionKey.GetValue("Locale");
										current.Manufacturer = manufacturer;
										current.RegistryPath = string.Format(@"{0}\{1}", basePath, v);
										current.InstallDir = (string)versionKey.GetValue("InstallDir");
										Version cur = new Version(current.Version);
										// Keeps a version only if the requested version is
										// strictly newer and locale and name match ignoring case;
										// requesting 2.1.0 keeps a stored 2.0.5 but skips 2.1.0
										// and 3.0.
										if (!(ver > cur) || locale.ToLower() != current.Locale.ToLower() || name.ToLower() != current.Name.ToLower())
										{
											continue;
										}
										otherDescriptions.Add(current);
									}
								}
							}
						}
					}
					using (RegistryKey key = Registry.CurrentUser.OpenSubKey(oldPath))
					{
						if (key != null)
						{
							ProductDescription current = new ProductDescription();
							current.Name = name;
							current.TypeID = (string)key.GetValue("TypeID");
							current.BuildDate = DateTime.FromBinary(long.Parse((string)key.GetValue("BuildDate")));
							current.Version = key.GetValue("Version") as string;
							current.Locale = key.GetValue("Locale") as string;
							current.Manufacturer = @"torvatia";
							current.RegistryPath = oldPath;
							// In the flatter layout the stored InstallDir is the parent folder, so
							// the product name is appended to it.
							current.InstallDir = string.Format(@"{0}\{1}", key.GetValue("InstallDir"), name);
							current.OldInstallStyle = true;
							Version curVer = new Version(current.Version);
							if (ver > curVer &&
							   locale.ToLower() == current.Locale.ToLower() &&
							   name.ToLower() == current.Name.ToLower())
							{
								otherDescriptions.Add(current);
							}
						}
					}
				}

				// When no exact key exists the result is always false; callers see older installs
				// only through otherDescriptions.
				return false;
			}
			catch (Exception ex)
			{
				Logger.Write("CheckProductRegistration." + ex, Logger.MessageStatus.Error);
				return false;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static DateTime GetLastLicenseHelperStart(string manufacturer, string locale, string product, string version)
		{
			try
			{
				string path = string.Format(@"Software\{0}\{1}\{2}\{3}", manufacturer, locale, product, version);

				DateTime lastStart = new DateTime();

				using (RegistryKey baseKey = Registry.CurrentUser.OpenSubKey(path))
				{
					// If the key is missing, baseKey is null and this line throws, so the catch
					// returns DateTime.Now instead of the default value.
					object lastRunRaw = baseKey.GetValue("LastLicenseHelperStart");
					if (lastRunRaw == null)
					{
						// A missing value gives default(DateTime), which callers can take as
						// "never started".
						return lastStart;
					}

					lastStart = DateTime.FromBinary(long.Parse((string)baseKey.GetValue("LastLicenseHelperStart")));
				}

				return lastStart;
			}
			catch (Exception ex)
			{
				Logger.Write("GetLastLicenseHelperStart." + ex, Logger.MessageStatus.Warning);
				return DateTime.Now;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void SetLastLicenseHelperStart(string manufacturer, string locale, string product, string version, DateTime dateTime)
		{
			try
			{
				string path = string.Format(@"Software\{0}\{1}\{2}\{3}", manufacturer, locale, product, version);

				using (RegistryKey key = Registry.CurrentUser.OpenSubKey(path, true))
				{
					// Stores the DateTime.ToBinary value so the date and its Kind can be rebuilt
					// with DateTime.FromBinary; a missing key makes key null and the exception is
					// only logged.
					key.SetValue(@"LastLicenseHelperStart", dateTime.ToBinary());
				}
			}
			catch (Exception ex)
			{
				Logger.Write("SetLastLicenseHelperStart." + ex, Logger.MessageStatus.Warning);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool GetInstalledProducts(string manufacturer, out List<ProductDescription> products)
		{
			products = new List<ProductDescription>();
			try
			{
				Logger.Write(@"GetInstalledProducts!!!!Manufacturer" + manufacturer + @"\");
				// Product records here sit directly under the manufacturer key, one subkey per
				// product, with no locale or version level.
				RegistryKey manufacturerKey = Registry.CurrentUser.OpenSubKey(@"Software\" + manufacturer);
				if (manufacturerKey == null)
				{
					return false;
				}

				String[] productKeyNames = manufacturerKey.GetSubKeyNames();

				foreach (var s in productKeyNames)
				{
					RegistryKey productKey = manufacturerKey.OpenSubKey(s);
					ProductDescription product = new ProductDescription();
					// The subkey name becomes the product name; a subkey lacking BuildDate makes
					// long.Parse throw, so the whole call returns false and products holds only
					// the entries added before it.
					product.Name = s;
					product.TypeID = (string)productKey.GetValue("TypeID");
					product.BuildDate = DateTime.FromBinary(long.Parse((string)productKey.GetValue("BuildDate")));
					product.Version = (string)productKey.GetValue("Version");
					product.Locale = (string)productKey.GetValue("Locale");
					product.InstallDir = (string)productKey.GetValue("InstallDir");
					products.Add(product);
				}
				manufacturerKey.Close();
				return true;
			}
			catch (Exception ex)
			{
				Logger.Write("CheckProductRegistration." + ex, Logger.MessageStatus.Error);
				return false;
			}
		}
	}
}
