/*
 * Defines two named values: a user and program versions.
 */
namespace DiagnosticTools.DataTypes
{
    public enum ZPData
    {
        User,
        ProgramsVersion,
    }
}
