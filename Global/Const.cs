/*
 * String constants for the server's replies: status prefixes, the XPath that selects sales, the
 * names of sale and hardware fields, and a culture name.
 */
namespace Global
{
    /// <summary>
    /// Words of the user-area server's replies: plain answers are "OK", "OK:value" or
    /// "ERROR:text"; sales come as &lt;data status="..."&gt;&lt;sale&gt;...&lt;/sale&gt;&lt;/data&gt;.
    /// </summary>
    public static class Const
    {
        /// <summary>
        /// The name of the status attribute on the data element of sale replies.
        /// </summary>
        public const string STATUS = "status";
        public const string CULTURE_NAME = "en-US";

        public static class ResponseStatus
        {
            public const string OK = "OK";
            /// <summary>
            /// Unlike OK, ERROR includes the colon that comes before the error text.
            /// </summary>
            public const string ERROR = "ERROR:";
        }

        public static class DataTags
        {
            /// <summary>
            /// An absolute XPath: it selects each sale element directly under the root data
            /// element.
            /// </summary>
            public const string SALE = "/data/sale";
            public const string SALE_ID = "id";
            public const string NAME = "name";
            public const string SALE_DATE = "date";
            public const string HARDWARE_LIMIT = "hardwareLimit";
            public const string ACTIVATED_LIMIT = "activatedLimit";
            public const string COUNT_OF_AVAILABLE_REMOVALS = "countOfAvailableRemovals";
            public const string HARDWARE_LIST = "hardwareList";
            /// <summary>
            /// HARDWARE_ID, HARDWARE_NAME and HARDWARE_DATE hold the same strings as SALE_ID, NAME
            /// and SALE_DATE.
            /// </summary>
            public const string HARDWARE_ID = "id";
            public const string HARDWARE_NAME = "name";
            public const string HARDWARE_DATE = "date";
            public const string HARDWARE_ACTIVATED = "activated";
        }
    }
}
