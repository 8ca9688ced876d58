  /*
   * Manages IIS sites and their application pools through Microsoft.Web.Administration, either
   * locally or on a remote node, and deploys packages that SevenZipSharp extracts into a private
   * temp folder. Unzip fills that folder and can run SanityCheck on its first top-level directory.
   * SiteCommand then maps one command onto a single site: start, stop, backup, deploy, dependency
   * copy or browse. Deploy and TextDiff read the first directory in the temp folder, so Unzip has
   * to run before them. RemoteWorker has to be called before any call that passes a remote node,
   * because it opens the remote manager those calls use.
   */
  using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using DifferenceEngine;
using Microsoft.Web.Administration;
using SevenZip;

namespace IISAutoDeployment
{
    public class Worker
    {
        private readonly DirectoryInfo _tempDir;
        /// <summary>
        /// Every CommitChanges call in this class commits through this local manager.
        /// </summary>
        private readonly ServerManager _serverManager = new ServerManager();
        private readonly Dependencies _dependencies = new Dependencies();

        /// <summary>
        /// Set only by RemoteWorker and null until that method runs.
        /// </summary>
        private ServerManager _remoteManager;

        /// <summary>
        /// These lists are copied when the constructor or RemoteWorker runs, so they do not reflect
        /// sites or pools that change in IIS afterwards.
        /// </summary>
        public List<Site> Sites;
        public List<ApplicationPool> ApplicationPools;
        public List<Site> RemoteSites;
        public List<ApplicationPool> RemoteApplicationPools;


        public Worker()
        {
            ApplicationPools = _serverManager.ApplicationPools.ToList();
            Sites = _serverManager.Sites.ToList();
            // Path.GetRandomFileName gives each Worker its own extraction folder name. The
            // constructor does not create the folder; the finalizer deletes it with all its
            // contents if it exists.
            _tempDir = new DirectoryInfo(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()));
        }

        public void RemoteWorker(string remoteNode)
        {
            _remoteManager = ServerManager.OpenRemote(remoteNode);
            RemoteApplicationPools = _remoteManager.ApplicationPools.ToList();
            RemoteSites = _remoteManager.Sites.ToList();
        }

        ~Worker()
        {
            if (_tempDir.Exists) _tempDir.Delete(true);
        }

        /// <summary>
        /// When remoteNode is null or empty the site is looked up locally, otherwise on the remote
        /// manager, and an unknown site name returns false. The pool and path come from the first
        /// application and its first virtual directory. Commands not listed in the switch (Restart,
        /// Recycle, Null, Diff) still commit and return true.
        /// </summary>
        public bool SiteCommand(string site, AllCommands.IisCommands command, string backuplocation = null, string remoteNode = null)
        {                        
            var currentSite = string.IsNullOrEmpty(remoteNode) ? _serverManager.Sites[site] : _remoteManager.Sites[site];
            if (currentSite == null) return false;
            var appPoolName = currentSite.Applications[0].ApplicationPoolName;
            var applicationPool = string.IsNullOrEmpty(remoteNode) ? _serverManager.ApplicationPools.FirstOrDefault(x => x.Name == appPoolName) : _remoteManager.ApplicationPools.FirstOrDefault(x => x.Name == appPoolName);
            var physicalpath = currentSite.Applications[0].VirtualDirectories[0].PhysicalPath;
            // Example: "D:\Sites\App" with node "web01" has "D:\" replaced by "\\web01\D$\", which
            // gives "\\web01\D$\Sites\App" on the administrative share. This path is used only
            // when remoteNode is set.
            var remotepath = physicalpath.Replace(physicalpath.Substring(0, 3), "\\\\" + remoteNode + "\\" + physicalpath.Substring(0, 1) + "$\\");
            var sitePhysicalPath = new DirectoryInfo(string.IsNullOrEmpty(remoteNode) ? physicalpath : remotepath);
            switch (command)
            {
                case AllCommands.IisCommands.Start:
                case AllCommands.IisCommands.StartRemoteSite:
                    // The pool is started first, which does nothing if it is already started, and
                    // then recycled, so the site starts on fresh worker processes. Stop works in
                    // the reverse order: site first, then pool.
                    AppPoolCommand(applicationPool, AllCommands.IisCommands.Start);
                    AppPoolCommand(applicationPool, AllCommands.IisCommands.Recycle);
                    currentSite.Start();
                    break;
                case AllCommands.IisCommands.Stop:
                case AllCommands.IisCommands.StopRemoteSite:
                    currentSite.Stop();
                    AppPoolCommand(applicationPool, AllCommands.IisCommands.Stop);
                    break;
                case AllCommands.IisCommands.Backup:
                case AllCommands.IisCommands.BackupRemoteSite:
                    if (backuplocation == null) return false;
                    // A UNC backup location is used as it is. A drive path is mapped to the remote
                    // administrative share in the same way as the site path, but that mapped value
                    // applies only to remote nodes.
                    var backup = backuplocation.StartsWith("\\\\") ? backuplocation : backuplocation.Replace(backuplocation.Substring(0, 3), "\\\\" + remoteNode + "\\" + backuplocation.Substring(0, 1) + "$\\");
                    BackupSite(sitePhysicalPath, new DirectoryInfo(string.IsNullOrEmpty(remoteNode) ? backuplocation : backup));
                    break;
                case AllCommands.IisCommands.Deploy:
                case AllCommands.IisCommands.DeployRemoteSite:
                    // Returns false unless Unzip has left at least one directory in the temp
                    // folder.
                    if (!_tempDir.GetDirectories().Any()) return false;
                    DeploySite(sitePhysicalPath);
                    break;
                case AllCommands.IisCommands.Dependencies:
                case AllCommands.IisCommands.DependenciesRemoteSite:

                    // Returns the copy result directly, so this branch never commits.
                    return _dependencies.CopyBlbFiles(sitePhysicalPath);
                case AllCommands.IisCommands.Browse:
                    // Opens the host of the site's first binding.
                    BrowseToSite(currentSite.Bindings[0].Host);
                    break;
                case AllCommands.IisCommands.Skip:
                case AllCommands.IisCommands.None:
                    return true;
            }
            CommitChanges();
            return true;
        }

        /// <summary>
        /// The sanity check runs whenever runSanityCheck contains "True", for example a bool turned
        /// to text. Any exception, including a failed SanityCheck, is shown in a message box and
        /// becomes false. The 7-Zip library path is relative to the working directory.
        /// </summary>
        public bool Unzip(string deploymentPackage, string runSanityCheck)
        {
            try
            {
                SevenZipBase.SetLibraryPath(@".\7z64.dll");
                var file = new SevenZipExtractor(deploymentPackage);
                file.ExtractArchive(_tempDir.FullName);
                if (runSanityCheck.Contains("True")) SanityCheck();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns null when there is no backup location or the first extracted directory has no
        /// files. If the backup has no web.config, the result carries nulls and zero time.
        /// Otherwise both files are loaded and compared at Medium level, and load or compare errors
        /// are shown and return null.
        /// </summary>
        public DiffViewResults TextDiff(string backuplocation)
        {
            if (backuplocation == null || !_tempDir.GetDirectories().FirstOrDefault().GetFiles().Any()) return null;
            var oldWebConfigFile = new DirectoryInfo(backuplocation).GetFiles().FirstOrDefault(x => string.Compare(x.Name, "web.config", true) == 0);
            if (oldWebConfigFile == null) return new DiffViewResults(null, null, 0, null);
            var newWebConfigFile = _tempDir.GetDirectories().FirstOrDefault().GetFiles().FirstOrDefault(x => string.Compare(x.Name, "web.config", true) == 0);
            DiffListTextFile oldWebConfig, newWebConfig;

            try
            {
                oldWebConfig = new DiffListTextFile(oldWebConfigFile.FullName);
                newWebConfig = new DiffListTextFile(newWebConfigFile.FullName);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "File Error");
                return null;
            }            

            try
            {
                var diffEngine = new DiffEngine();
                var elapsedTime = diffEngine.ProcessDiff(oldWebConfig, newWebConfig, DiffEngineLevel.Medium);
                var reportArrayList = diffEngine.DiffReport();
                return new DiffViewResults(oldWebConfig, newWebConfig, elapsedTime, reportArrayList);
            }
            catch (Exception ex)
            {
                var msg = $"{ex.Message}{Environment.NewLine}{Environment.NewLine}***STACK***{Environment.NewLine}{ex.StackTrace}";
                MessageBox.Show(msg, "Compare Error");
                return null;
            }
        }

        /// <summary>
        /// Only directory names containing "ProdExternal", or containing "External"/"external"
        /// without "Staging"/"staging"/"Tst"/"tst", are checked. Example: "ShopExternal" is
        /// scanned, "ShopExternalTst" is not, but "ProdExternalTst" is scanned because the first
        /// test wins.
        /// </summary>
        public void SanityCheck()
        {
            var getApplication = _tempDir.GetDirectories().FirstOrDefault();
            if (getApplication == null) return;            
            var webConfig = getApplication.GetFiles().FirstOrDefault(x => string.Compare(x.Name, "web.config", true) == 0);

            var isProdExternalApp = getApplication.Name.Contains("ProdExternal");
            var isExternalOrExternalStagingOrExternalTstApp = getApplication.Name.Contains("External") || getApplication.Name.Contains("external");
            var isNotExternalStagingOrExternalTstApp = !getApplication.Name.Contains("Staging") && !getApplication.Name.Contains("staging") && !getApplication.Name.Contains("Tst") && !getApplication.Name.Contains("tst");
            var isExternalNonTestApp = (isExternalOrExternalStagingOrExternalTstApp && isNotExternalStagingOrExternalTstApp);
            if (isProdExternalApp || isExternalNonTestApp)
            {

                using (StreamReader reader = new StreamReader(webConfig.FullName))
                {
                    // Counts lines from 1, so the exception message names the line in the file
                    // where the check failed.
                    int lineNo = 0;

                    while (!reader.EndOfStream)
                    {
                        string line = reader.ReadLine();
                        lineNo++;
                        // A line that mentions connectionStrings but is neither self-closing nor
                        // closed on that same line opens the block. The inner loop then reads
                        // until the closing tag.
                        if (line.Contains("connectionStrings") && !line.Contains("/>") && !line.Contains("</connectionStrings>"))
                        {
                            while (true)
                            {
                                line = reader.ReadLine();
                                lineNo++;
                                if (line.Contains("</connectionStrings>"))
                                {
                                    break;
                                }
                                // Any line containing a comment opener is skipped as a whole, so
                                // commented-out entries never fail the check.
                                if (line.Contains("<!--")) // If its a comment
                                    continue;
                                // Each connection string inside the block must contain "api.dmz",
                                // "db03" or "DB03". The first one with none of these throws, and
                                // Unzip reports that as a failure.
                                if (line.Contains("connectionString"))
                                {
                                    if (line.Contains("api.dmz"))
                                        continue;
                                    if (line.Contains("db03") || line.Contains("DB03"))
                                    {
                                        continue;
                                    }
                                    throw new Exception("Does not contain correct connectionString line: " + lineNo);
                                }
                            }
                        }
                    }
                }
            }
        }

        private static void BrowseToSite(string site)
        {
            Process.Start("iexplore", site);
        }

        /// <summary>
        /// A null pool shows a message and returns without committing. Start and Stop are skipped
        /// when the pool is already in that state. Restart calls Stop recursively, and that inner
        /// call commits too, so a restart commits twice.
        /// </summary>
        private void AppPoolCommand(ApplicationPool applicationPool, AllCommands.IisCommands command)
        {
            if (applicationPool == null)
            {
                MessageBox.Show("Cannot find appPool for selected site");
                return;
            }
            switch (command)
            {
                case AllCommands.IisCommands.Recycle:
                    applicationPool.Recycle();
                    break;
                case AllCommands.IisCommands.Restart:
                    AppPoolCommand(applicationPool, AllCommands.IisCommands.Stop);
                    applicationPool.Start();
                    break;
                case AllCommands.IisCommands.Start:
                    if (applicationPool.State == ObjectState.Started) break;
                    applicationPool.Start();
                    break;
                case AllCommands.IisCommands.Stop:
                    if (applicationPool.State == ObjectState.Stopped) break;
                    applicationPool.Stop();
                    break;
            }
            CommitChanges();
        }

        /// <summary>
        /// Commit errors are shown rather than rethrown, so callers go on and return true even when
        /// the commit failed.
        /// </summary>
        private void CommitChanges()
        {
            try
            {
                _serverManager.CommitChanges();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }
        public static class AllCommands
        {
            /// <summary>
            /// Enum.TryParse is case-sensitive here and also accepts numeric text such as "3"
            /// (Recycle). Text it cannot parse becomes Null.
            /// </summary>
            public static IisCommands Parse(string command)
            {
                IisCommands iisCommand;
                return Enum.TryParse(command, out iisCommand) ? iisCommand : IisCommands.Null;
            }

            /// <summary>
            /// SiteCommand treats each RemoteSite variant exactly like its plain counterpart; the
            /// remoteNode argument alone decides the target server.
            /// </summary>
            public enum IisCommands
            {
                Start,
                Stop,
                Restart,
                Recycle,
                Backup,
                Deploy,
                Null,
                Browse,
                Diff,
                Dependencies,
                Skip,
                None,
                StopRemoteSite,
                StartRemoteSite,
                BackupRemoteSite,
                DeployRemoteSite,
                DependenciesRemoteSite
            }
        }

        /// <summary>
        /// A full recursive copy that overwrites files with the same name and removes nothing
        /// already at the backup location.
        /// </summary>
        private static void BackupSite(DirectoryInfo selectedSite, DirectoryInfo backupLocation)
        {
            DirectoryCopy(selectedSite, backupLocation, true);
        }

        /// <summary>
        /// Deletes every top-level subdirectory of the site except those whose names contain
        /// App_Data. Top-level files stay and are overwritten during the copy. Then the first
        /// extracted directory's contents are copied into the site path.
        /// </summary>
        private void DeploySite(DirectoryInfo sitePhysicalPath)
        {
            var getDirectories = sitePhysicalPath.GetDirectories();
            var deleteFiles = getDirectories.Where(directoryInfo => !directoryInfo.Name.Contains("App_Data"));
            foreach (var file in deleteFiles)
            {
                file.Delete(true);
            }
            var temp = _tempDir.GetDirectories().FirstOrDefault();
            if (temp == null) return;
            DirectoryCopy(temp, sitePhysicalPath, true);
        }

        /// <summary>
        /// Throws if the source is missing. The method returns without copying when the destination
        /// name contains App_Data, so App_Data folders at any depth keep their contents. Files are
        /// overwritten and each subdirectory is copied recursively.
        /// </summary>
        private static void DirectoryCopy(DirectoryInfo dir, DirectoryInfo destDirName, bool copySubDirs)
        {
            if (!dir.Exists)
                throw new DirectoryNotFoundException("Source directory does not exist or could not be found: "
                                                     + dir);
            if (destDirName.Name.Contains("App_Data")) return;
            // If the destination directory doesn't exist, create it. 
            if (!destDirName.Exists)
            {
                destDirName.Create();
            }
            // Get the file contents of the directory to copy.
            var files = dir.EnumerateFiles().ToList();

            foreach (var file in files)
            {
                // Create the path to the new copy of the file.
                var temppath = Path.Combine(destDirName.FullName, file.Name);

                // Copy the file.
                file.CopyTo(temppath, true);
            }

            // If copySubDirs is true, copy the subdirectories.
            if (!copySubDirs) return;
            {
                var directories = dir.EnumerateDirectories().ToList();
                foreach (var subdir in directories)
                {
                    // Create the subdirectory.
                    var temppath = Path.Combine(destDirName.FullName, subdir.Name);

                    // Copy the subdirectories.
                    DirectoryCopy(subdir, new DirectoryInfo(temppath), true);
                }
            }
        }
    }
}
