/*
 * Turns the Windows error-reporting dialog off or back on for this machine and user.
 * DisableErrorReporting excludes each given process name through the native
 * AddERExcludedApplication call in faultrep.dll, then writes ErrorMode 2 under HKLM and DontShowUI
 * 1 under HKCU. EnableErrorReporting writes 0 to both values. Each method runs all its steps in
 * one try block, so the first failure skips the rest and is only logged.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using CyneRex.LogLibrary;

namespace Global
{
    public class ErrorReporting
    {
        /// <summary>
        /// DisableErrorReporting ignores this bool result, so a name that fails to be excluded goes
        /// unreported.
        /// </summary>
        [DllImport(@"faultrep.dll",
            EntryPoint = "AddERExcludedApplication", CharSet = CharSet.Unicode)]
        public static extern bool AddWERExcludedApplication(string procName);

        /// <summary>
        /// Отключает перехват Windows окна ошибки
        /// </summary>
        /// <param name="procNames">Исключаемые процессы</param>
        public static void DisableErrorReporting(List<string> procNames)
        {
            try
            {
                foreach (var procName in procNames)
                {
                    AddWERExcludedApplication(procName);
                }

                // Opening an HKLM key for writing needs administrator rights; without them
                // OpenSubKey throws, and the HKCU value below is never written. A missing key
                // returns null and is skipped without error.
                var regKey = Registry.LocalMachine.OpenSubKey(
                    @"SYSTEM\ControlSet001\Control\Windows", true);
                if (regKey != null)
                {
                    regKey.SetValue("ErrorMode", 2, RegistryValueKind.DWord);
                    regKey.Close();
                }


                regKey = Registry.CurrentUser.OpenSubKey(
                    @"Software\Microsoft\Windows\Windows Error Reporting", true);
                if (regKey != null)
                {
                    regKey.SetValue("DontShowUI", 1, RegistryValueKind.DWord);
                    regKey.Close();
                }
            }
            catch (Exception e)
            {
                InternalError.PutError(CyneRex.LogLibrary.InternalErrorStruct.ErrorType.Error, "Disable error report", e.Message, "ZenvalorPoster");
            }
        }

        /// <summary>
        /// Включает перехват Windows окна ошибки
        /// </summary>
        public static void EnableErrorReporting()
        {
            try
            {
                // Writes only the two registry values; the per-process exclusions added by
                // DisableErrorReporting stay in place.
                var regKey = Registry.LocalMachine.OpenSubKey(
                    @"SYSTEM\ControlSet001\Control\Windows", true);
                if (regKey != null)
                {
                    regKey.SetValue("ErrorMode", 0, RegistryValueKind.DWord);
                    regKey.Close();
                }


                regKey = Registry.CurrentUser.OpenSubKey(
                    @"Software\Microsoft\Windows\Windows Error Reporting", true);
                if (regKey != null)
                {
                    regKey.SetValue("DontShowUI", 0, RegistryValueKind.DWord);
                    regKey.Close();
                }
            }
            catch (Exception e)
            {
                InternalError.PutError(CyneRex.LogLibrary.InternalErrorStruct.ErrorType.Error, "Disable error report", e.Message, "ZenvalorPoster");
            }
        }
    }
}
