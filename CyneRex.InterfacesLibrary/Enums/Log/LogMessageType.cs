/*
 * Three levels a log message can carry: info, warning, error.
 */
namespace CyneRex.InterfacesLibrary.Enums.Log
{
    public enum LogMessageType
    {
        Info,
        Warning,
        Error
    }
}
