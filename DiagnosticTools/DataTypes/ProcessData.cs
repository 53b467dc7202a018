/*
 * Holds one process's id, name, size and CPU value, all settable after construction.
 */
namespace DiagnosticTools.DataTypes
{
    public class ProcessData
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public double Size { get; set; }
        public double CPU { get; set; }

        public ProcessData(int id, string name, double size, double cpu)
        {
            Id = id;
            Name = name;
            Size = size;
            CPU = cpu;
        }
    }
}
