/*
 * An interface with no members; the project model exposes one as Environment.
 */
namespace CyneRex.InterfacesLibrary.ProjectModel
{
    public interface IProjectEnvironment
    {
    }
}
