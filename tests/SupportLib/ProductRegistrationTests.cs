/*
 * Checks product registration in the registry through SupportLib.Utils. Each test registers
 * TestProduct versions under a manufacturer name unique to the test instance. It then asks whether
 * a version is registered, which older versions exist, and when the licence helper last started.
 * Dispose undoes every registration and deletes the manufacturer's key under HKCU.
 */
using System;
using System.Collections.Generic;
using System.IO;
using InstInterface;
using InstInterface.InstallerActions;
using Microsoft.Win32;
using SupportLib;
using Utils = SupportLib.Utils;
using Xunit;

namespace Tests.SupportLib
{
    public class ProductRegistrationTests : IDisposable
    {
        private readonly string _manufacturer = "SupportLibTests" + Guid.NewGuid().ToString("N");
        private readonly string _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        private readonly List<RegisterProductAction> _registered = new List<RegisterProductAction>();

        /// <summary>
        /// Runs RegisterProductAction with the product as its own processor. When Do fails, the
        /// text reported through InstallProcessError becomes the assertion message. Each done
        /// action is kept so Dispose can undo it.
        /// </summary>
        private TestProduct Register(string version)
        {
            var product = new TestProduct(_manufacturer, "GallaNo Demo", version, _folder);
            var action = new RegisterProductAction { Product = product, Processor = product };
            Assert.True(action.Do(), product.Error);
            _registered.Add(action);
            return product;
        }

        public void Dispose()
        {
            foreach (var action in _registered)
                action.Undo();
            // Passing false means no exception if the key is already gone.
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\" + _manufacturer, false);
        }

        [Fact]
        public void RegisteredProductIsFound()
        {
            TestProduct product = Register("2.6.2.0");

            ProductDescription found;
            List<ProductDescription> older;
            Assert.True(Utils.CheckProductRegistration(_manufacturer, "RU", "GallaNo Demo", "2.6.2.0", out found, out older));
            Assert.Equal(product.ProductDescription.TypeID, found.TypeID);
            Assert.Equal("2.6.2.0", found.Version);
            Assert.Equal(product.InstallProductPath, found.InstallDir);

            // Listing a file under the registration's Files key, a file the test never creates,
            // makes the same check fail.
            using (RegistryKey files = Registry.CurrentUser.CreateSubKey(found.RegistryPath + @"\Files"))
                files.SetValue(product.InstallProductPath + @"\Progs\GallaNo.exe", "");
            Assert.False(Utils.CheckProductRegistration(_manufacturer, "RU", "GallaNo Demo", "2.6.2.0", out found, out older));
        }

        [Fact]
        public void OlderRegistrationIsReportedBesideAMissingVersion()
        {
            Register("2.5.0.0");

            ProductDescription found;
            List<ProductDescription> older;
            Assert.False(Utils.CheckProductRegistration(_manufacturer, "RU", "GallaNo Demo", "2.6.2.0", out found, out older));
            Assert.Equal("2.5.0.0", Assert.Single(older).Version);
        }

        [Fact]
        public void LicenceHelperStartIsRememberedForTheTwoMinuteWindow()
        {
            Register("2.6.2.0");
            TimeSpan window = TimeSpan.FromMinutes(2);

            // With no start stored yet, the returned time lies more than two minutes in the past.
            Assert.True(DateTime.Now - Utils.GetLastLicenseHelperStart(_manufacturer, "RU", "GallaNo Demo", "2.6.2.0") > window);

            DateTime start = DateTime.Now;
            Utils.SetLastLicenseHelperStart(_manufacturer, "RU", "GallaNo Demo", "2.6.2.0", start);
            Assert.Equal(start, Utils.GetLastLicenseHelperStart(_manufacturer, "RU", "GallaNo Demo", "2.6.2.0"));

            Utils.SetLastLicenseHelperStart(_manufacturer, "RU", "GallaNo Demo", "2.6.2.0", start - TimeSpan.FromMinutes(3));
            Assert.True(DateTime.Now - Utils.GetLastLicenseHelperStart(_manufacturer, "RU", "GallaNo Demo", "2.6.2.0") > window);

            // For a version never registered, the getter returns a time within the last two
            // minutes.
            Assert.True(DateTime.Now - Utils.GetLastLicenseHelperStart(_manufacturer, "RU", "GallaNo Demo", "9.9.9.9") < window);
        }
    }
}
