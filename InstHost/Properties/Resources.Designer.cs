namespace InstHost.Properties {
    using System.Runtime.CompilerServices;
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [

    System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal partial class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager Manager {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                if ((resourceMan == null)) {
                    resourceMan = new global::System.Resources.ResourceManager("InstHost.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                return resourceCulture;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set {
                resourceCulture = value;
            }
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static System.Drawing.Bitmap ArtMonochrome() {
            object obj = Manager.GetObject("ArtMonochrome", resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static System.Drawing.Bitmap ArtNormal() {
            object obj = Manager.GetObject("ArtNormal", resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static System.Drawing.Bitmap ArtNormalVertical() {
            object obj = Manager.GetObject("ArtNormalVertical", resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static System.Drawing.Bitmap ArtUpgrade() {
            object obj = Manager.GetObject("ArtUpgrade", resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static System.Drawing.Bitmap ArtMonochrome1() {
            object obj = Manager.GetObject("ArtMonochrome1", resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static System.Drawing.Bitmap ErrorArt() {
            object obj = Manager.GetObject("ErrorArt", resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static System.Drawing.Bitmap ErrorArtBorder() {
            object obj = Manager.GetObject("ErrorArtBorder", resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static System.Drawing.Bitmap ExitArt() {
            object obj = Manager.GetObject("ExitArt", resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static System.Drawing.Bitmap ImgBad() {
            object obj = Manager.GetObject("ImgBad", resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static System.Drawing.Bitmap ImgOK() {
            object obj = Manager.GetObject("ImgOK", resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
    }
}
