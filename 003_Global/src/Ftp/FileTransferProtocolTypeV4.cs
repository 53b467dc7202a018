namespace Global.Ftp
{
    /// <summary>
    /// The file transfer protocol type v 4.
    /// </summary>
    public enum FileTransferProtocolTypeV4
    {
        #region Constants and Fields

        /// <summary>
        /// The ft p.
        /// </summary>
        FTP, 

        /// <summary>
        /// The sfт p.
        /// </summary>
        sFTP,

        /// <summary>
        /// The fт ps.
        /// </summary>
        FTPs

        #endregion

    }
}
