namespace InstHost.Properties {
    using System.Runtime.CompilerServices;

    internal partial class Resources {

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static System.Drawing.Bitmap NMDPIIP7gf() {
            object obj = Manager.GetObject("Busy", resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static System.Drawing.Bitmap E5xPhxsGRQ() {
            object obj = Manager.GetObject("SkinDark", resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static System.Drawing.Bitmap lrCPwa6w75() {
            object obj = Manager.GetObject("SkinClean", resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
    }
}
