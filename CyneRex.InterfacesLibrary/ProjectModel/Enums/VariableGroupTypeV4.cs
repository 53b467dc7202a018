/*
 * Groups a local variable can belong to; Summary is the only one.
 */
namespace CyneRex.InterfacesLibrary.ProjectModel.Enums
{
    public enum VariableGroupTypeV4
    {
        Summary
    }
}
