namespace Global.IE
{
    /// <summary>
    /// The action type.
    /// </summary>
    public enum ActionType
    {
        /// <summary>
        /// The on.
        /// </summary>
        On, 

        /// <summary>
        /// The off.
        /// </summary>
        Off, 

        /// <summary>
        /// The get status.
        /// </summary>
        GetStatus
    }

    /// <summary>
    /// The condition.
    /// </summary>
    public enum Condition
    {
        /// <summary>
        /// The on.
        /// </summary>
        On, 

        /// <summary>
        /// The off.
        /// </summary>
        Off, 

        /// <summary>
        /// The undefined.
        /// </summary>
        Undefined
    }
}
