/*
 * An interface with no members; the project model exposes one as GlobalVariables.
 */
namespace CyneRex.InterfacesLibrary.ProjectModel.Collections
{
    public interface IGlobalVariables
    {
    }
}
