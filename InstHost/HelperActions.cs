/*
 * Activates hardware and installs licenses for a registered product through the user area service.
 * ActivateHardwareAndReloadLicenses checks the product registration, refuses a repeat start within
 * two minutes, reads the sale id from the current user's registry and gets working credentials. It
 * then runs the hardware id generator, whose file content is handled in a callback. The callback
 * looks the hardware up and either activates it through GetAndActivateHardware or downloads
 * licenses and saves them under ProductDir. Failures are shown in a message box or logged, and the
 * caller gets only a boolean.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.DXErrorProvider;
using DotNet4Replacement;
using Global;
using Global.SpecialForms;
using Global.UserAuth;
using InstInterface;
using InstInterface.InstallerActions;
using InstResources;
using Microsoft.Win32;
using SupportLib;
using License = InstInterface.License;
using UserAreaLocalization = SupportLib.UserAreaFunctions.UserAreaLocalization;

namespace InstHost
{
    public class HelperActions
    {
        /// <summary>
        /// The startup folder with every backslash turned into a forward slash. License files are
        /// saved in its "\Licenses" subfolder.
        /// </summary>
        public static readonly string ProductDir = Application.StartupPath.Replace("\\", "/");
        /// <summary>
        /// Full path of the hardware id generator in the res subfolder of the startup folder, built
        /// from the same slash-converted startup path.
        /// </summary>
        public static readonly string HidGenPath =
            string.Format(@"{0}\res\TrueNTHhidgen.exe", Application.StartupPath.Replace("\\", "/"));

        /// <summary>
        /// Returns true only when the callback installs licenses or activation succeeds. Any
        /// exception escaping the steps is caught at the end, shown to the user and turned into
        /// false.
        /// </summary>
        public static bool ActivateHardwareAndReloadLicenses(string locale, string productName, string version)
        {
            List<ProductDescription> allProducts;
            try
            {
                // Set first so that every localized message shown below uses the requested locale.
                UserAreaFunctions.UserAreaLocalization.Localization = locale;

                // Also outputs the full product list. Only the matched product is used afterwards,
                // for its locale, name and version.
                var completed = SupportLib.Utils.CheckProductRegistration(Names.Manufacturer, locale, productName, version, out ProductDescription product, out allProducts);
                if (!completed || product == null)
                {
                    XtraMessageBox.Show(string.Format(UserAreaLocalization.CantCheckProductRegInOurDB, productName, locale, version), UserAreaLocalization.Error);

                    return false;
                }

                var now = DateTime.Now;
                var fromLicenseHelper = SupportLib.Utils.GetLastLicenseHelperStart(Names.Manufacturer, locale, productName, version);
                var time = new TimeSpan(0, 2, 0);
                // A start is refused only when the last one lies at most two minutes in the past.
                // For example, a last start at 10:00:00 and now 10:01:30 gives 1:30, which is
                // within range. A last start later than now skips the check.
                if (now >= fromLicenseHelper && now - fromLicenseHelper <= time)
                {
                    Logger.WriteW(string.Format("Last helper start in range of less than two minutes, wait until {0}", (fromLicenseHelper + time).ToLongTimeString()));
                    Logger.Write("Helper exit without licensing and hardware generation");

                    return false;
                }

                // Recorded before the sale id and credential checks. A run that fails later still
                // blocks a new start for two minutes.
                SupportLib.Utils.SetLastLicenseHelperStart(Names.Manufacturer, locale, productName, version, now);

                var saleid = "";
                try
                {
                    var pathInRoot = string.Format(Names.RootRegPath + Names.SalesInfoPath,
                        locale, productName, version);
                    // A missing key is turned into an exception so it is logged the same way as a
                    // failed cast of a non-string value. saleid then stays empty and the check
                    // below ends the call.
                    using (var salesInfo = Registry.CurrentUser.OpenSubKey(pathInRoot))
                    {
                        if (salesInfo != null)
                            saleid = (string)salesInfo.GetValue(Names.SaleIDKey);
                        else
                            throw new Exception(string.Format(UserAreaLocalization.CantCheckProductRegInOurDB, productName, locale, version));
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteW(UserAreaLocalization.CannotDetermineSaleID + ex.Message);
                }

                if (string.IsNullOrEmpty(saleid))
                {
                    XtraMessageBox.Show(UserAreaLocalization.NoSaleID, UserAreaLocalization.Error);

                    return false;
                }

                UserAreaFunctions userArea;

                // The splash stays up while the shared user area instance is fetched.
                using (Splash wait = new Splash(UserAreaLocalization.WaitConnectUserArea))
                {
                    userArea = UserAreaFunctions.Instance;
                }

                userArea.NameOfUsing = UserAreaLocalization.HardwareGenerationAndLicensing;

                string login = null;
                string password = null;
                ErrCode errCode;
                // The registry is read again after each OK in the dialog. The loop only ends once
                // the stored login and password are non-empty and the service confirms the user,
                // so the dialog has to leave the credentials there. Cancel ends the call with
                // false.
                while (!UserAuthInfo.GetAuthInfoFromRegistry(null, product.Locale, product.Name, ref login, ref password)
                  || string.IsNullOrEmpty(login) || string.IsNullOrEmpty(password)
                  || !userArea.IsUserExists(login, password, out errCode))
                {
                    var getAuthCredentialsForm = new GetAuthCredentials(product.Locale, product.Name);
                    if (getAuthCredentialsForm.ShowDialog() != DialogResult.OK)
                        return false;
                }

                bool result = false;
                var userOperationsInstance = new UserOperations();
                // The outer method returns result after CreateHardwareFile finishes. It is true
                // only if this callback set it by then. The callback also reuses login, password,
                // saleid and errCode from the enclosing scope.
                userOperationsInstance.CreateHardwareFileDone = delegate (string fileContent)
                {
                    if (string.IsNullOrEmpty(fileContent))
                    {
                        XtraMessageBox.Show("Файл запроса лицензий пуст", UserAreaLocalization.Error);
                        return;
                    }

                    // Only the Id is filled in. The sale id read from the registry is enough to
                    // identify the sale for the hardware lookup and license download.
                    SaleDescription saleDescr = new SaleDescription
                    {
                        Id = saleid,
                    };

                    HardwareDescription hardware;
                    using (Splash wait = new Splash(UserAreaLocalization.HardwareCreation))
                    {
                        hardware = userArea.GetHardware(login, password, saleDescr, fileContent, out errCode);
                    }
                    if (errCode != ErrCode.None)
                    {
                        string errMessage = SupportLib.Utils.ToMessage(errCode);
                        XtraMessageBox.Show(string.Format("Не удалось получить доступ к оборудованию: {0}", errMessage), UserAreaLocalization.Error);
                        return;
                    }

                    // An all-zero id means this hardware is not activated yet. The activation
                    // result becomes the result of the outer call.
                    if (hardware.Id == "00000000-0000-0000-0000-000000000000")
                    {
                        Logger.Write("Оборудование не активировано, выполняется активация");
                        result = GetAndActivateHardware(userArea, login, password, product, fileContent, out errCode);
                        if (!result)
                        {
                            string errMessage = SupportLib.Utils.ToMessage(errCode);
                            XtraMessageBox.Show(string.Format("Не удалось активировать оборудование: {0}", errMessage), UserAreaLocalization.Error);
                        }
                        return;
                    }

                    License licenses;
                    using (Splash wait = new Splash(UserAreaLocalization.HardwareCreation))
                    {
                        licenses = userArea.DownloadLiscenseFiles(login, password,
                            product.Version, saleDescr, hardware, out errCode);
                    }
                    // A null license with no error code is still treated as a failure, and the
                    // message then says no licenses were received.
                    if (errCode != ErrCode.None || licenses == null)
                    {
                        string errMessage = errCode != ErrCode.None ? SupportLib.Utils.ToMessage(errCode) : "лицензии не получены";
                        XtraMessageBox.Show(string.Format("Не удалось загрузить лицензии: {0}", errMessage), UserAreaLocalization.Error);
                        return;
                    }

                    var setAction = new SetLicensesAction();
                    setAction.Licenses = new List<ILicense>() {licenses};
                    // Saving goes to a fixed folder under the program directory, the same one
                    // GetAndActivateHardware uses.
                    setAction.CustomSaveDir = ProductDir + "\\Licenses";
                    if (setAction.Do())
                    {
                        result = true;
                    }
                    else
                        XtraMessageBox.Show(UserAreaLocalization.LicensesNotFound, UserAreaLocalization.Error);
                };

                // Starts the generator that produces the file content handed to
                // CreateHardwareFileDone.
                using (Splash wait = new Splash(UserAreaLocalization.HardwareCreation))
                {
                    userOperationsInstance.CreateHardwareFile(HidGenPath);
                }
                return result;
            }
            catch (Exception ex)
            {
                XtraMessageBox.Show(string.Format(UserAreaLocalization.CaughtException, ex.Message), UserAreaLocalization.Error);
                return false;
            }
        }

        /// <summary>
        /// Tries every sale the user holds for the product against the given hardware file. It runs
        /// the cheapest available access operations and saves the resulting licenses. errCode
        /// carries the reason for a false return, and the caller shows that reason. hardwareXml is
        /// the generator output passed on from the callback.
        /// </summary>
        static bool GetAndActivateHardware(UserAreaFunctions userArea, string login, string password,
            ProductDescription product, string hardwareXml, out ErrCode errCode)
        {
            var user = new User
            {
                Login = login,
                PasswordHash = password,
            };

            // Any error while listing sales stops the activation before any hardware is looked up.
            List<SaleDescription> rights = userArea.GetSalesForUser(user.Login, user.PasswordHash, product, out errCode);
            if (errCode != ErrCode.None)
                return false;

            Dictionary<SaleDescription, HardwareDescription> hardwares = new Dictionary<SaleDescription, HardwareDescription>();
            foreach (SaleDescription sale in rights)
            {
                // A failed lookup for one sale aborts the whole activation, even if other sales
                // would succeed.
                var hardware = userArea.GetHardware(user.Login, user.PasswordHash, sale, hardwareXml, out errCode);
                if (errCode != ErrCode.None)
                    return false;

                // Dictionary.Add throws if the same sale appears twice in the list.
                hardwares.Add(sale, hardware);
            }
            List<SaleHardwareAccessibility> accessibilities = new List<SaleHardwareAccessibility>();
            foreach (var val in hardwares)
            {
                accessibilities.Add(new SaleHardwareAccessibility
                {
                    User = user,
                    Sale = val.Key,
                    Hardware = val.Value,
                });
            }

            Logger.Write("Определение операций доступа к оборудованию.");
            // Each accessibility must define its operations first. IsAvailable and Cost are read
            // only after this.
            accessibilities.ForEach(sale => sale.DefineOperations());
            List<SaleHardwareAccessibility> available = accessibilities.FindAll(b2 => b2.IsAvailable);

            if (available.Count == 0)
            {
                Logger.Write("Не смогли активировать это оборудование.");
                errCode = ErrCode.CannotActivateThisHardware;
                return false;
            }

            // Sorts by Cost in ascending order, so First picks the cheapest one. For example,
            // costs 3, 1 and 2 sort to 1, 2, 3 and the sale with cost 1 is chosen.
            available.Sort((a, b2) => a.Cost - b2.Cost);
            SaleHardwareAccessibility sel = DotNet4Replacement.Linq.First(available);

            Logger.Write("Установка доступа к новому оборудованию.");
            if (!sel.ExecuteOperations())
            {
                // The error reported is the one the chosen accessibility holds after its
                // operations fail.
                errCode = sel.ErrorCode;
                return false;
            }

            // Set after the operations run and before the licenses are requested for this
            // accessibility.
            sel.ProductVersion = product.Version;
            Logger.Write("Доступ к оборудованию установлен.");

            var licenses = sel.GetLicensesForThisAccessibility();
            if (licenses == null)
            {
                errCode = sel.ErrorCode;
                return false;
            }

            Logger.Write("Сохранение лицензий.");
            var setAction = new SetLicensesAction();
            setAction.Licenses = new List<ILicense>() { licenses };
            setAction.CustomSaveDir = ProductDir + "\\Licenses";

            if (setAction.Do())
            {
                return true;
            }

            // A failed save is shown here, but errCode keeps the value from the last service call.
            XtraMessageBox.Show(UserAreaLocalization.LicensesNotFound, UserAreaLocalization.Error);
            return false;
        }
    }
}
