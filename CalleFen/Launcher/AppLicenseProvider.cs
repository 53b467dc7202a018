using System;
using System.ComponentModel;

namespace Launcher
{
	/// <summary>
	/// The launcher's licence check. It grants no licence, so LicenseManager.Validate throws
	/// LicenseException.
	/// </summary>
	public class AppLicenseProvider : LicenseProvider
	{
		public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
		{
			return null;
		}
	}
}
