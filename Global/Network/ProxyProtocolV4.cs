namespace Global.Network
{
    /// <summary>
    /// The proxy protocol type v 4.
    /// </summary>
    public enum ProxyProtocolV4
    {
        #region Constants and Fields

        /// <summary>
        /// The http.
        /// </summary>
        HTTP, 

        /// <summary>
        /// The socks 4.
        /// </summary>
        SOCKS4 = 4, 

        /// <summary>
        /// The socks 5.
        /// </summary>
        SOCKS5 = 5
        #endregion
    }
}
