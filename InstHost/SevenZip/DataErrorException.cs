using System;

using System.Runtime.CompilerServices;
namespace InstHost.SevenZip
{
    /// <summary>
    /// The exception that is thrown when a data error occurs.
    /// </summary>
    public class DataErrorException : ApplicationException
    {
    }

    /// <summary>
    /// The exception that is thrown when a parameter is invalid.
    /// </summary>
    public class InvalidParamException : ApplicationException
    {
    }
}
