namespace Global
{
    /// <summary>
    /// The internet connection state result.
    /// </summary>
    public enum InternetConnectionStateResult
    {
        /// <summary>
        /// The iNTERNE t_ connectio n_ configured.
        /// </summary>
        INTERNET_CONNECTION_CONFIGURED = 0x40, // Connection is configured 

        /// <summary>
        /// The iNTERNE t_ connectio n_ lan.
        /// </summary>
        INTERNET_CONNECTION_LAN = 0x02, // Local network access 

        /// <summary>
        /// The iNTERNE t_ connectio n_ modem.
        /// </summary>
        INTERNET_CONNECTION_MODEM = 0x01, // Local system uses a modem to connect to the Internet. 

        /// <summary>
        /// The iNTERNE t_ connectio n_ mode m_ busy.
        /// </summary>
        INTERNET_CONNECTION_MODEM_BUSY = 0x08, // Trying to access an unavailable modem.

        /// <summary>
        /// The iNTERNE t_ connectio n_ offline.
        /// </summary>
        INTERNET_CONNECTION_OFFLINE = 0x20, // Local system is in offline mode.

        /// <summary>
        /// The iNTERNE t_ connectio n_ proxy.
        /// </summary>
        INTERNET_CONNECTION_PROXY = 0x04, // Local system uses a proxy server to connect to the Internet

        /// <summary>
        /// The iNTERNE t_ ra s_ installed.
        /// </summary>
        INTERNET_RAS_INSTALLED = 0x10 // Local system has RAS installed.
    }
}
