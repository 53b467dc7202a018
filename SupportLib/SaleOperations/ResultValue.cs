namespace SupportLib.SaleOperations
{
    /// <summary>
    /// The result value.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class ResultValue<T>
    {
        /// <summary>
        /// The instantiates the <see cref="ResultValue{T}" /> class.
        /// </summary>
        public ResultValue()
        {
        }

        /// <summary>
        /// The instantiates the <see cref="ResultValue{T}" /> class.
        /// </summary>
        /// <param name="value">
        /// The value.
        /// </param>
        public ResultValue(T value)
        {
            Value = value;
        }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        public T Value { get; set; }

        /// <summary>
        /// The to string.
        /// </summary>
        /// <returns>
        /// The <see cref="string" />.
        /// </returns>
        public override string ToString()
        {
            // Equals with default(T) treats null references and also value-type defaults as empty,
            // so an int of 0 or false prints "null".
            if (!Equals(Value, default(T)))
            {
                // The value is read a second time here, so a concurrent change after the check can
                // still reach ToString.
                return Value.ToString();
            }

            return "null";
        }
    }
}
