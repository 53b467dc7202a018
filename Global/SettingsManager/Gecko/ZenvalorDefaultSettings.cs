namespace Global.SettingsManager.Gecko
{
    /// <summary>
    /// The zenvalor default settings.
    /// </summary>
    public static class ZenvalorDefaultSettings
    {
        /// <summary>
        /// The default user agent app miscode name.
        /// </summary>        
        public const string DefaultUserAgentAppCodeName = "Mozilla";

        /// <summary>
        /// The default user agent app miname.
        /// </summary>
        public const string DefaultUserAgentAppName = "Netscape";

        /// <summary>
        /// The default user agent app miversion.
        /// </summary>
        public const string DefaultUserAgentAppVersion = "5.0 (Windows)";

        /// <summary>
        /// The default user agent app miminor version.
        /// </summary>
        public const string DefaultUserAgentAppMinorVersion = "0";

        /// <summary>
        /// The default user agent browser language.
        /// </summary>
        public const string DefaultUserAgentBrowserLanguage = "en-US";

        /// <summary>
        /// The default user agent cpu class.
        /// </summary>
        public const string DefaultUserAgentCpuClass = "";

        /// <summary>
        /// The default user agent language.
        /// </summary>
        public const string DefaultUserAgentLanguage = "";

        /// <summary>
        /// The default user agent os cpu.
        /// </summary>
        public const string DefaultUserAgentOsCpu = "Windows NT 10.0; WOW64";

        /// <summary>
        /// The default user agent platform.
        /// </summary>
        public const string DefaultUserAgentPlatform = "Win32";

        /// <summary>
        /// The default user agent product.
        /// </summary>
        public const string DefaultUserAgentProduct = "Gecko";

        /// <summary>
        /// The default user agent product sub.
        /// </summary>
        public const string DefaultUserAgentProductSub = "20100101";

        /// <summary>
        /// The default user agent vendor.
        /// </summary>
        public const string DefaultUserAgentVendor = "";

        /// <summary>
        /// The default user agent vendor sub.
        /// </summary>
        public const string DefaultUserAgentVendorSub = "";

        /// <summary>
        /// The default user agent maximum touch points.
        /// </summary>
        public const string DefaultUserAgentMaxTouchPoints = "0";

        /// <summary>
        /// The default user agent ms manipulation views enabled.
        /// </summary>
        public const string DefaultUserAgentMsManipulationViewsEnabled = "false";

        /// <summary>
        /// The default user agent ms maximum touch points.
        /// </summary>
        public const string DefaultUserAgentMsMaxTouchPoints = "0";

        /// <summary>
        /// The default user agent ms pointer enabled.
        /// </summary>
        public const string DefaultUserAgentMsPointerEnabled = "true";

        /// <summary>
        /// The default user agent pointer enabled.
        /// </summary>
        public const string DefaultUserAgentPointerEnabled = "true";

        /// <summary>
        /// The default user agent web driver.
        /// </summary>
        public const string DefaultUserAgentWebDriver = "false";

        /// <summary>
        /// The default user agent languages.
        /// </summary>
        public const string DefaultUserAgentLanguages = "en-US,en";

        /// <summary>
        /// The default user agent hardware concurrency.
        /// </summary>
        public const string DefaultUserAgentHardwareConcurrency = "4";

        /// <summary>
        /// The default user agent build id.
        /// </summary>
        public const string DefaultUserAgentBuildId = "20160601155443";

        /// <summary>
        /// The default user agent.
        /// </summary>
        public const string DefaultUserAgent = "Mozilla/5.0 (Windows NT 10.0; WOW64; rv:45.0) Gecko/20100101 Firefox/45.0";

        /// <summary>
        /// The default accept.
        /// </summary>
        public const string DefaultAccept = "text/html,application/xhtml+xml,application/xml;q=0.9,*/*;q=0.8";

        /// <summary>
        /// The default accept charset.
        /// </summary>
        public const string DefaultAcceptCharset = "iso-8859-1,*,utf-8";

        /// <summary>
        /// The default accept encoding.
        /// </summary>
        public const string DefaultAcceptEncoding = "gzip, deflate";

        /// <summary>
        /// The default accept language.
        /// </summary>
        public const string DefaultAcceptLanguage = "en-US,en;q=0.5";

        /// <summary>
        /// The default do not track.
        /// </summary>
        public const string DefaultUserAgentDoNotTrack = "unspecified";

        /// <summary>
        /// The default window inner width.
        /// </summary>
        public const int DefaultWindowInnerWidth = 50505;

        /// <summary>
        /// The default window inner height.
        /// </summary>
        public const int DefaultWindowInnerHeight = 50505;

        /// <summary>
        /// The default window outer width shift.
        /// </summary>
        public const int DefaultWindowOuterWidthShift = 16;

        /// <summary>
        /// The default window outer height shift.
        /// </summary>
        public const int DefaultWindowOuterHeightShift = 108;

        /// <summary>
        /// The default window outer width.
        /// </summary>
        public const int DefaultWindowOuterWidth = 50505;

        /// <summary>
        /// The default window outer height.
        /// </summary>
        public const int DefaultWindowOuterHeight = 50505;

        /// <summary>
        /// The default window screen x.
        /// </summary>
        public const int DefaultWindowScreenX = -8;

        /// <summary>
        /// The default window screen y.
        /// </summary>
        public const int DefaultWindowScreenY = -8;

        /// <summary>
        /// The default screen left.
        /// </summary>
        public const int DefaultScreenLeft = 50505;

        /// <summary>
        /// The default screen top.
        /// </summary>
        public const int DefaultScreenTop = 50505;

        /// <summary>
        /// The default screen width.
        /// </summary>
        public const int DefaultScreenWidth = 50505;

        /// <summary>
        /// The default screen height.
        /// </summary>
        public const int DefaultScreenHeight = 50505;

        /// <summary>
        /// The default screen pixel depth.
        /// </summary>
        public const int DefaultScreenPixelDepth = 50505;

        /// <summary>
        /// The default screen color depth.
        /// </summary>
        public const int DefaultScreenColorDepth = 50505;

        /// <summary>
        /// The default screen avail left.
        /// </summary>
        public const int DefaultScreenAvailLeft = 50505;

        /// <summary>
        /// The default screen avail top.
        /// </summary>
        public const int DefaultScreenAvailTop = 50505;

        /// <summary>
        /// The default screen avail width.
        /// </summary>
        public const int DefaultScreenAvailWidth = 50505;

        /// <summary>
        /// The default screen avail height.
        /// </summary>
        public const int DefaultScreenAvailHeight = 50505;
    }

    /// <summary>
    /// The popup dialog result.
    /// </summary>
    public static class PopupDialogResult
    {
        /// <summary>
        /// The ok.
        /// </summary>
        public const int OK = 0;

        /// <summary>
        /// The cancel.
        /// </summary>
        public const int CANCEL = 1;

        /// <summary>
        /// The ignore.
        /// </summary>
        public const int IGNORE = 50505;
    }
}
