/*
 * Checks both directions between server reply texts and ErrCode. ToErrCode turns a reply into a
 * code, and Utils.ToMessage turns a code into the Russian text shown to the user.
 */
using SupportLib;
using Xunit;

namespace Tests.SupportLib
{
    public class ErrorTextTests
    {
        /// <summary>
        /// A missing final period or surrounding spaces still match, and a different phrase can
        /// share a code. Empty text gives None, and any unrecognised text gives UnknownError.
        /// </summary>
        [Theory]
        [InlineData("No such user.", ErrCode.NoSuchUser)]
        [InlineData("no such key.", ErrCode.NoSuchUser)]
        [InlineData("No such user", ErrCode.NoSuchUser)]
        [InlineData("No product installed for this user.", ErrCode.NoSuchProduct)]
        [InlineData("This hardware is virtual PC.", ErrCode.ThisHardwareIsVirtualPc)]
        [InlineData("Cannot delete a hardware, because it is the only one hardware of this sale.", ErrCode.CanNotDeleteHardware)]
        [InlineData("Demo mode expired. To enter product, please create a new user.", ErrCode.DemoExpired)]
        [InlineData(" User already exists ", ErrCode.UserAlreadyExists)]
        [InlineData("No such hardware for this sale", ErrCode.NoSuchHardwareForThisSale)]
        [InlineData("", ErrCode.None)]
        [InlineData("Demo registration is closed.", ErrCode.UnknownError)]
        public void ServerTextBecomesItsErrCode(string text, ErrCode expected)
        {
            Assert.Equal(expected, text.ToErrCode());
        }

        [Fact]
        public void ErrCodeBecomesItsDescriptionText()
        {
            // The licence page shows these texts in its message boxes; SignInIsRefused expects the
            // NoSuchUser one after a refused sign-in.
            Assert.Equal("Неверное имя пользователя или пароль", Utils.ToMessage(ErrCode.NoSuchUser));
            Assert.Equal("Такой пользователь уже существует", Utils.ToMessage(ErrCode.UserAlreadyExists));
        }
    }
}
