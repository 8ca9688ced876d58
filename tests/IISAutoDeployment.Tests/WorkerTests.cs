/*
 * Tests Worker's site commands and sanity check against a fake disk and IIS config built in a
 * temporary folder. The constructor fills that folder with a System32 mirror holding one
 * non-dependency file and an applicationHost.config for the site "shop", then makes it the current
 * folder; Dispose undoes both. Tests add .blb files when they need them, then check what
 * SiteCommand returns and which files it copied.
 */
using System;
using System.IO;
using System.Reflection;
using Xunit;

namespace IISAutoDeployment.Tests
{
    // Worker reads C:\Windows\System32 and the IIS stand-in's applicationHost.config from the current folder,
    // so each test runs in a fresh temp folder made current; one class keeps them from running side by side.
    public class WorkerTests : IDisposable
    {
        /// <summary>
        /// Captured before the constructor changes the current folder, so Dispose can put it back.
        /// </summary>
        private readonly string _previousFolder = Directory.GetCurrentDirectory();
        private readonly string _root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public WorkerTests()
        {
            // The Windows path is joined onto _root, so Worker's fixed path lands inside the test
            // folder once _root is current.
            Directory.CreateDirectory(Path.Combine(_root, @"C:\Windows\System32"));
            File.WriteAllText(Path.Combine(_root, @"C:\Windows\System32", "readme.txt"), "not a dependency");
            WriteConfig(_root, @"C:\inetpub\shop");
            // Runs last, after the files exist, because ServerManager loads applicationHost.config
            // from the current folder when IIS_CONFIG_DIR is unset.
            Directory.SetCurrentDirectory(_root);
        }

        public void Dispose()
        {
            // Restored before the delete, so the folder being deleted is no longer current.
            Directory.SetCurrentDirectory(_previousFolder);
            Directory.Delete(_root, true);
        }

        [Fact]
        public void DependenciesCopiesOnlyBlbFilesIntoBinDllOfAKnownSite()
        {
            AddBlbFiles();
            var worker = new Worker();

            Assert.True(worker.SiteCommand("shop", Worker.AllCommands.IisCommands.Dependencies));
            var dllFolder = Path.Combine(_root, @"C:\inetpub\shop", "bin", "DLL");
            Assert.True(File.Exists(Path.Combine(dllFolder, "one.blb")));
            Assert.True(File.Exists(Path.Combine(dllFolder, "two.blb")));
            // readme.txt sits next to the .blb files, so this shows the copy filters on the
            // extension.
            Assert.False(File.Exists(Path.Combine(dllFolder, "readme.txt")));

            Assert.False(worker.SiteCommand("unknown", Worker.AllCommands.IisCommands.Dependencies));
        }

        [Fact]
        public void DependenciesFailsWithoutBlbFiles()
        {
            var worker = new Worker();

            // Only readme.txt is in System32 here, so there is nothing to copy.
            Assert.False(worker.SiteCommand("shop", Worker.AllCommands.IisCommands.Dependencies));
        }

        [Fact]
        public void DependenciesRemoteSiteCopiesToTheSecondaryNodesAdminShare()
        {
            AddBlbFiles();
            // ServerManager.OpenRemote("node2") reads _root/node2/applicationHost.config.
            WriteConfig(Path.Combine(_root, "node2"), @"D:\sites\shop");
            var worker = new Worker();
            worker.RemoteWorker("node2");

            Assert.True(worker.SiteCommand("shop", Worker.AllCommands.IisCommands.DependenciesRemoteSite, null, "node2"));
            // The remote site's D:\sites\shop maps to the admin share \\node2\D$\sites\shop, with
            // the drive's colon replaced by $.
            Assert.True(File.Exists(Path.Combine(_root, @"\\node2\D$\sites\shop", "bin", "DLL", "one.blb")));
        }

        [Fact]
        public void NoneDoesNothingForASiteThatIsNotLoadBalanced()
        {
            var worker = new Worker();

            Assert.True(worker.SiteCommand("shop", Worker.AllCommands.IisCommands.None, null, null));
        }

        [Fact]
        public void SanityCheckPassesAnExternalAppWhoseConnectionStringsElementClosesOnItsLine()
        {
            var worker = new Worker();
            // Reads the private _tempDir field by name, so renaming or retyping that field breaks
            // this test.
            var tempDir = (DirectoryInfo)typeof(Worker).GetField("_tempDir", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(worker);
            var application = tempDir.CreateSubdirectory("ProdExternalShop");
            File.WriteAllText(Path.Combine(application.FullName, "web.config"),
                "<configuration>\n  <connectionStrings configSource=\"connectionStrings.config\" />\n</configuration>\n");

            // No assertion follows: the test passes as long as SanityCheck does not throw.
            worker.SanityCheck();
            // Dispose deletes only _root, so the folder made here is removed explicitly.
            tempDir.Delete(true);
        }

        private void AddBlbFiles()
        {
            File.WriteAllText(Path.Combine(_root, @"C:\Windows\System32", "one.blb"), "1");
            File.WriteAllText(Path.Combine(_root, @"C:\Windows\System32", "two.blb"), "2");
        }

        private static void WriteConfig(string folder, string physicalPath)
        {
            Directory.CreateDirectory(folder);
            // The pool has no state attribute, so ServerManager.GetState reports it as Started.
            File.WriteAllText(Path.Combine(folder, "applicationHost.config"),
                "<configuration><system.applicationHost>" +
                "<applicationPools><add name=\"shopPool\" /></applicationPools>" +
                "<sites><site name=\"shop\"><application path=\"/\" applicationPool=\"shopPool\">" +
                "<virtualDirectory path=\"/\" physicalPath=\"" + physicalPath + "\" /></application>" +
                "<bindings><binding protocol=\"http\" bindingInformation=\"*:80:shop.local\" /></bindings></site></sites>" +
                "</system.applicationHost></configuration>");
        }
    }
}
