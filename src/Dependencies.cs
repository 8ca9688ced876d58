/*
 * Copies every file whose name contains ".blb" from the System32 directory into the site's bin\DLL
 * folder. It creates that folder if needed and overwrites existing copies.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace IISAutoDeployment
{
    public class Dependencies
    {
        /// <summary>
        /// GetFiles runs once when the object is built. Only the name filter is re-run on each
        /// enumeration, so files added to System32 later are missed.
        /// </summary>
        private readonly IEnumerable<FileInfo> _blbSource =
            new DirectoryInfo(@"C:\Windows\System32").GetFiles().Where(x => x.Name.Contains(".blb"));

        public bool CopyBlbFiles(DirectoryInfo siteDir)
        {
            // With no matching files it returns false before creating any folder.
            if (!_blbSource.Any()) return false;
            var dllSite = new DirectoryInfo(Path.Combine(siteDir.FullName, "bin", "DLL"));
            if (!dllSite.Exists)
            {
                dllSite.Create();
            }
            foreach (var info in _blbSource)
            {
                info.CopyTo(Path.Combine(dllSite.FullName, info.Name),true);
            }
            return true;
            }
    }
}
