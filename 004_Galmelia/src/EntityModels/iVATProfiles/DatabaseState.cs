/*
 * Holds a single integer, DBVersion, recording the database version.
 */
namespace Galmelia.EntityModels.iVATProfiles
{
    public class DatabaseState
    {
        public int DBVersion { get; set; }
    }
}
