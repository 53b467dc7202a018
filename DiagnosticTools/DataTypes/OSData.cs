/*
 * Defines named values for operating system details and local disks.
 */
namespace DiagnosticTools.DataTypes
{
    public enum OSData
    {
        Caption,
        Version,
        Bit,
        SystemDirectory,
        LocalDisks
    }
}
