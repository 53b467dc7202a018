/*
 * Orders entries by ascending Id, which is their creation order, so InternalError.GetErrors
 * returns entries oldest first across all Guids.
 */
using System.Collections.Generic;
using System.Reflection;

namespace CyneRex.LogLibrary
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class InternalErrorStructComparer : IComparer<InternalErrorStruct>
    {
        public int Compare(InternalErrorStruct x, InternalErrorStruct y)
        {
            if (x.Id > y.Id)
                return 1;

            if (x.Id < y.Id)
                return -1;

            else
                return 0;
        }
    }
}
