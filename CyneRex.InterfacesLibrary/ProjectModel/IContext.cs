/*
 * An interface with no members; the project model exposes one as Context.
 */
namespace CyneRex.InterfacesLibrary.ProjectModel
{
    public interface IContext
    {
    }
}
