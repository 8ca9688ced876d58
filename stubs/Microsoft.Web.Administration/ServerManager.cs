// Stand-in for IIS's Microsoft.Web.Administration: IIS can't run here, so this reads and writes
// an applicationHost.config in IIS's own layout, in the folder that IIS_CONFIG_DIR names (else the current folder).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.Web.Administration
{
    public class ServerManager
    {
        private readonly string _configFile;
        private readonly XDocument _config;

        public ServerManager() : this(ConfigFolder())
        {
        }

        private ServerManager(string configFolder)
        {
            _configFile = Path.Combine(configFolder, "applicationHost.config");
            _config = XDocument.Load(_configFile);
            var applicationHost = _config.Root.Element("system.applicationHost");
            ApplicationPools = applicationHost.Element("applicationPools").Elements("add").Select(x => new ApplicationPool(x, this)).ToList();
            Sites = new SiteCollection(applicationHost.Element("sites").Elements("site").Select(x => new Site(x, this)));
        }

        public SiteCollection Sites { get; }

        public List<ApplicationPool> ApplicationPools { get; }

        public static ServerManager OpenRemote(string serverName)
        {
            return new ServerManager(Path.Combine(ConfigFolder(), serverName));
        }

        public void CommitChanges()
        {
            _config.Save(_configFile);
        }

        // Start and Stop take effect at once, as in IIS: the state is written without waiting for CommitChanges.
        internal void SetState(XElement element, ObjectState state)
        {
            element.SetAttributeValue("state", state);
            CommitChanges();
        }

        internal static ObjectState GetState(XElement element)
        {
            return (string)element.Attribute("state") == nameof(ObjectState.Stopped) ? ObjectState.Stopped : ObjectState.Started;
        }

        private static string ConfigFolder()
        {
            return Environment.GetEnvironmentVariable("IIS_CONFIG_DIR") ?? Directory.GetCurrentDirectory();
        }
    }

    public class SiteCollection : List<Site>
    {
        public SiteCollection(IEnumerable<Site> sites) : base(sites)
        {
        }

        public Site this[string name] => Find(x => x.Name == name);
    }
}
