/*
 * Builds the address of the update server as a root URL followed by a sub-folder.
 */
using Galmelia.Core.Update.Enums;

namespace Galmelia.Core.Update
{
    public class UpdateServer
    {
        private string fServerRootPath = "http://auto-update.updates.example/";
        private string fServerSubFolder = "";

        public UpdateServer(UpdateServerType anUpdateServerType)
        {
        }

        public string GetUpdatePath(FileGroupType aFileGroupType)
        {
            // The sub-folder is empty, so the result is just the root path.
            return fServerRootPath + fServerSubFolder;
        }
    }
}
