/*
 * An interface with no members; the project model exposes one as LogOptions.
 */
namespace CyneRex.InterfacesLibrary.ProjectModel
{
    public interface ILogOptions
    {
    }
}
