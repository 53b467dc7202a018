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
        /// The sft p.
        /// </summary>
        sFTP,

        /// <summary>
        /// The ft ps.
        /// </summary>
        FTPs

        #endregion

    }
}
