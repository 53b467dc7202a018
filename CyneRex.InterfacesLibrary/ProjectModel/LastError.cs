/*
 * An empty serializable class, returned by the project model's GetLastError.
 */
using System;

namespace CyneRex.InterfacesLibrary.ProjectModel
{
    [Serializable]
    public class LastError
    {
    }
}
