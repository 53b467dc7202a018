namespace Global.Interfaces
{
    using System.Collections.Generic;

    /// <summary>
    /// The IntelliSearchBase interface.
    /// </summary>
    public interface IIntelliSearchBase
    {
        #region Public Properties

        /// <summary>
        /// Gets the list of FieldTypes that can be detected by this plugin.
        /// </summary>
        List<string> FieldTypes { get; }

        /// <summary>
        /// Gets the list of FormTypes that can be detected by this plugin.
        /// </summary>
        List<string> FormTypes { get; }

        /// <summary>
        /// Gets the list of LinkTypes that can be detected by this plugin.
        /// </summary>
        List<string> LinkTypes { get; }

        /// <summary>
        /// Gets the list of CaptchaTypes that can be detected by this plugin.
        /// </summary>
        List<string> CaptchaTypes { get; }

        #endregion
    }
}
