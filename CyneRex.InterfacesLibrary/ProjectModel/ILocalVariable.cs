/*
 * A project's local variable: its name, comment, text value and group, each readable and settable.
 */
using CyneRex.InterfacesLibrary.ProjectModel.Enums;

namespace CyneRex.InterfacesLibrary.ProjectModel
{
    public interface ILocalVariable
    {
        string Name { get; set; }
        string Comment { get; set; }
        string Value { get; set; }
        VariableGroupTypeV4 Group { get; set; }
    }
}
