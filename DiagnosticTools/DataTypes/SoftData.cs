/*
 * Defines named software categories, from antivirus to runtimes, plus Other.
 */
namespace DiagnosticTools.DataTypes
{
    public enum SoftData
    {
        Antivirus,
        NETFrameworks,
        VS2008,
        VS2010x86,
        VS2010x64,
        VS2013x64,
        VS2013x86,
        Other,        
    }
}
