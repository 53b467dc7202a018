/*
 * Defines five named hardware values, from processor to total memory.
 */
namespace DiagnosticTools.DataTypes
{
    public enum HardData
    {
        CPU,
        RAM,
        Storage,
        GPU,
        TotalRAM,        
    }
}
