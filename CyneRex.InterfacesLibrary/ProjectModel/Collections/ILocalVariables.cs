/*
 * Read-only local variables: enumerated as name–variable pairs, looked up by name, names listed by
 * Keys.
 */
using System.Collections.Generic;

namespace CyneRex.InterfacesLibrary.ProjectModel.Collections
{
    public interface ILocalVariables : IEnumerable<KeyValuePair<string, ILocalVariable>>
    {
        ILocalVariable this[string variableName] { get; }
        IEnumerable<string> Keys { get; }
    }
}
