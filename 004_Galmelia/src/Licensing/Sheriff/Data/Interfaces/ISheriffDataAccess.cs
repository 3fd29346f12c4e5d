/*
 * Looks up ReferenceCodeInfo either singly by reference code or as a list for a machine code.
 */
using System.Collections.Generic;
using Galmelia.Licensing.Sheriff.Service;

namespace Galmelia.Licensing.Sheriff.Data.Interfaces
{
    public interface ISheriffDataAccess
    {
        ReferenceCodeInfo GetReferenceCode(string referenceCode);
        List<ReferenceCodeInfo> GetReferenceCodes(string machineCode);
    }
}
