/*
 * Plain data holder with three settable string properties and no behaviour of its own.
 */
namespace SupportLib
{
    using System.Security.Cryptography;
    using System.Windows.Forms;
    using System.Runtime.CompilerServices;
    
    public class User
    {
        public string Name { get; set; }
        public string Login { get; set; }
        public string PasswordHash { get; set; }       
    }
}
