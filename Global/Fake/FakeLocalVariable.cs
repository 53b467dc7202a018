/*
 * A plain data holder that implements ILocalVariable with four unchecked auto-properties; deriving
 * from MarshalByRefObject lets it be used by reference across application domains.
 */
using System;
using CyneRex.InterfacesLibrary.ProjectModel;
using CyneRex.InterfacesLibrary.ProjectModel.Enums;

namespace Global.Fake
{
    [Serializable]
    public class FakeLocalVariable : MarshalByRefObject, ILocalVariable
    {
        public string Name
        {
            get; set;
        }

        public string Comment
        {
            get; set;
        }

        public string Value
        {
            get; set;
        }

        public VariableGroupTypeV4 Group
        {
            get; set;
        }
    }
}
