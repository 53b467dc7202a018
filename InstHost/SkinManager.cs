using DevExpress.UserSkins;

namespace InstHost
{
    internal static class SkinManager
    {
        private static bool registered;

        /// <summary>
        /// Enables skinned forms and registers the Office skins once per process.
        /// </summary>
        public static void Register()
        {
            if (registered)
                return;
            DevExpress.Skins.SkinManager.EnableFormSkins();
            OfficeSkins.Register();
            registered = true;
        }
    }
}
