/*
 * Exercises UserAuthInfo's registry store of a login and password hash under HKEY_CURRENT_USER,
 * and the GetAuthCredentials dialog that writes the same store. The store is keyed either by
 * vendor, locale and product or by a manufacturer name. Each test instance gets product and
 * manufacturer names made unique by a fresh GUID, and Dispose deletes both trees, so tests never
 * see each other's values. One test runs a compiled program inside a ProgramFolder whose path
 * looks like an installed product, to check that the store then follows the folder's locale and
 * product.
 */
using System;
using System.IO;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Global;
using Global.UserAuth;
using Global.ZenvalorExtensions;
using Microsoft.Win32;
using Xunit;

namespace Tests.Global
{
    public class CredentialsTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance per test, so each test gets its own names and its own keys
        /// to clean up.
        /// </summary>
        private readonly string _product = "Product" + Guid.NewGuid().ToString("N");
        private readonly string _manufacturer = "Maker" + Guid.NewGuid().ToString("N");

        public void Dispose()
        {
            // The false argument lets Dispose run after tests that never created one of the keys.
            Registry.CurrentUser.DeleteSubKeyTree(@"SOFTWARE\CyneRex\EN\" + _product, false);
            Registry.CurrentUser.DeleteSubKeyTree(@"SOFTWARE\" + _manufacturer, false);
        }

        [Fact]
        public void CredentialsAreStoredPerLocaleAndProductAndReadBack()
        {
            Assert.True(UserAuthInfo.StoreAuthInfoToRegistry("CyneRex", "EN", _product, "user@example.com", "hash1"));

            using (var key = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\CyneRex\EN\" + _product))
                Assert.Equal("user@example.com", key.GetValue("login"));
            string login = null, hash = null;
            // Reading with a null vendor still finds the value written under CyneRex, so null
            // stands for that vendor here.
            Assert.True(UserAuthInfo.GetAuthInfoFromRegistry(null, "EN", _product, ref login, ref hash));
            Assert.Equal("user@example.com", login);
            Assert.Equal("hash1", hash);
        }

        [Fact]
        public void NothingStoredForTheProductReadsFalseAndKeepsTheValues()
        {
            string login = "kept", hash = "kept";
            Assert.False(UserAuthInfo.GetAuthInfoFromRegistry("CyneRex", "EN", _product, ref login, ref hash));
            Assert.Equal("kept", login);
        }

        [Fact]
        public void ManufacturerKeyKeepsTheFirstLogin()
        {
            Assert.True(UserAuthInfo.StoreAuthInfoToRegistry(_manufacturer, "first@example.com", "h1"));
            // The second store still reports success, but the reads below show that the first
            // login and hash are kept.
            Assert.True(UserAuthInfo.StoreAuthInfoToRegistry(_manufacturer, "second@example.com", "h2"));

            string login, hash;
            Assert.True(UserAuthInfo.GetAuthInfoFromRegistry(_manufacturer, out login, out hash));
            Assert.Equal("first@example.com", login);
            Assert.Equal("h1", hash);
            Assert.False(UserAuthInfo.GetAuthInfoFromRegistry("Absent" + _manufacturer, out login, out hash));
        }

        [Fact]
        public void InstalledProgramKeepsCredentialsUnderItsProductKey()
        {
            // The nested folder names put a locale and a product into the program's path, and the
            // output asserted below shows the store took RU and the product name from them.
            var program = new ProgramFolder(true, Path.Combine(_product, "RU " + _product + " 1.0", "Progs"));
            string output;
            program.Run("UserAuthInfo.StoreAuthInfoToRegistry(\"" + _manufacturer + "\", \"user@example.com\", \"h\"); Console.Write(UserAuthInfo.RegPathToVariant);", out output);
            try
            {
                Assert.Equal(@"SOFTWARE\CyneRex\RU\" + _product, output);
                string login = null, hash = null;
                // The program used the manufacturer overload, yet the value landed under the
                // locale and product key, which the test process reads back here.
                Assert.True(UserAuthInfo.GetAuthInfoFromRegistry("CyneRex", "RU", _product, ref login, ref hash));
                Assert.Equal("user@example.com", login);
            }
            finally
            {
                // Dispose deletes only the EN tree, so the RU tree is removed here.
                Registry.CurrentUser.DeleteSubKeyTree(@"SOFTWARE\CyneRex\RU\" + _product, false);
            }
        }

        [Fact]
        public void CredentialsDialogStoresLoginAndPasswordHashOnOk()
        {
            using (var dialog = new GetAuthCredentials("EN", _product))
            {
                dialog.Show();
                ((TextEdit)dialog.Controls.Find("_teLogin", true)[0]).EditValue = "user@example.com";
                ((TextEdit)dialog.Controls.Find("_tePass", true)[0]).EditValue = "secret";
                ((SimpleButton)dialog.Controls.Find("_sbOk", true)[0]).PerformClick();
                Assert.Equal(DialogResult.OK, dialog.DialogResult);
            }

            string login = null, hash = null;
            Assert.True(UserAuthInfo.GetAuthInfoFromRegistry(null, "EN", _product, ref login, ref hash));
            Assert.Equal("user@example.com", login);
            Assert.Equal("secret".GetMD5Hash(), hash);
            // The literal pins the hash format as 32 lowercase hex digits with no separators.
            Assert.Equal("5ebe2294ecd0e0f08eab7690d2a6ee69", hash);
        }

        [Fact]
        public void CredentialsDialogOkWithNothingTypedStoresEmptyLogin()
        {
            using (var dialog = new GetAuthCredentials("EN", _product))
            {
                dialog.Show();
                ((SimpleButton)dialog.Controls.Find("_sbOk", true)[0]).PerformClick();
                Assert.Equal(DialogResult.OK, dialog.DialogResult);
            }

            string login = null, hash = null;
            Assert.True(UserAuthInfo.GetAuthInfoFromRegistry(null, "EN", _product, ref login, ref hash));
            Assert.Equal("", login);
        }

        [Fact]
        public void CredentialsDialogOpensWithTheStoredHashAndKeepsIt()
        {
            UserAuthInfo.StoreAuthInfoToRegistry("CyneRex", "EN", _product, "user@example.com", "storedhash");
            // Opening the dialog over a stored hash and pressing OK without typing a password must
            // keep that hash unchanged.
            using (var dialog = new GetAuthCredentials("EN", _product))
            {
                dialog.Show();
                Assert.Equal("user@example.com", ((TextEdit)dialog.Controls.Find("_teLogin", true)[0]).EditValue);
                ((SimpleButton)dialog.Controls.Find("_sbOk", true)[0]).PerformClick();
            }

            string login = null, hash = null;
            UserAuthInfo.GetAuthInfoFromRegistry("CyneRex", "EN", _product, ref login, ref hash);
            Assert.Equal("storedhash", hash);
        }
    }
}
