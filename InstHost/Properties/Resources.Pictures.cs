/*
 * Three bitmap getters on the partial Resources class. Each fetches a named object from Manager
 * for resourceCulture and casts it to Bitmap.
 */
namespace InstHost.Properties {
    using System.Runtime.CompilerServices;

    internal partial class Resources {

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static System.Drawing.Bitmap Busy() {
            object obj = Manager.GetObject("Busy", resourceCulture);
            // A null result stays null; an object of another type throws InvalidCastException.
            return ((System.Drawing.Bitmap)(obj));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static System.Drawing.Bitmap SkinDark() {
            object obj = Manager.GetObject("SkinDark", resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static System.Drawing.Bitmap SkinClean() {
            object obj = Manager.GetObject("SkinClean", resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
    }
}
