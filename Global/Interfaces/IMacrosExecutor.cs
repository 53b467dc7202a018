namespace Global.Interfaces
{
    /// <summary>
    /// The MacrosExecutor interface.
    /// </summary>
    public interface IMacrosExecutor
    {
        #region Public Methods and Operators

        /// <summary>
        /// The exec complex macross.
        /// </summary>
        /// <param name="value">
        /// The value.
        /// </param>
        /// <returns>
        /// The <see cref="string"/>.
        /// </returns>
        string ExecComplexMacross(string value);

        #endregion
    }
}
