namespace InstHost
{
    internal static class AppBootstrap
    {
        /// <summary>
        /// Registers the skins the wizard is drawn with.
        /// </summary>
        public static void Initialize()
        {
            SkinManager.Register();
        }
    }
}
