/*
 * An interface with no members; the project model exposes one as Lists.
 */
namespace CyneRex.InterfacesLibrary.ProjectModel.Collections
{
    public interface ILists
    {
    }
}
