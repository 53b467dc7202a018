/*
 * An interface with no members; the project model exposes one as Profile.
 */
namespace CyneRex.InterfacesLibrary.ProjectModel
{
    public interface IProfile
    {
    }
}
