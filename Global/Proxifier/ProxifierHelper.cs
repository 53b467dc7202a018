/*
 * Sets NonexclusiveManualRules to DWORD 1 under the current user's Proxifier settings key, writing
 * only when the value is absent or differs; a missing key is left alone.
 */
using System;
using NLog;

namespace Global.Proxifier
{
    public static class ProxifierHelper
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Обновление настроек proxifier
        /// </summary>
        public static void UpdateSettings()
        {
            try
            {
                var key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Initex\Proxifier\Settings", Microsoft.Win32.RegistryKeyPermissionCheck.ReadWriteSubTree);
                if (key != null)
                {
                    var rulesValue = key.GetValue("NonexclusiveManualRules");
                    // The int cast throws if the stored value is not an integer; the catch then
                    // logs it at trace level and nothing is written.
                    if (rulesValue == null || (int)rulesValue != 1)
                    {
                        key.SetValue("NonexclusiveManualRules", 1, Microsoft.Win32.RegistryValueKind.DWord);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.TraceException("Error in ProxifierHelper.UpdateSettings", ex);
            }
        }
    }
}
