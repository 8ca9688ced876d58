// Stand-in for IIS's Microsoft.Web.Administration: a site element of applicationHost.config.
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.Web.Administration
{
    public class Site
    {
        private readonly XElement _element;
        private readonly ServerManager _serverManager;

        internal Site(XElement element, ServerManager serverManager)
        {
            _element = element;
            _serverManager = serverManager;
            Applications = element.Elements("application").Select(x => new Application(x)).ToList();
            Bindings = element.Elements("bindings").Elements("binding").Select(x => new Binding(x)).ToList();
        }

        public string Name => (string)_element.Attribute("name");

        public List<Application> Applications { get; }

        public List<Binding> Bindings { get; }

        /// <summary>
        /// Unlike IIS, where Start and Stop return the resulting ObjectState, these return nothing
        /// and only write a state attribute, which SetState saves to applicationHost.config at
        /// once.
        /// </summary>
        public void Start()
        {
            _serverManager.SetState(_element, ObjectState.Started);
        }

        public void Stop()
        {
            _serverManager.SetState(_element, ObjectState.Stopped);
        }

        public override string ToString()
        {
            return Name;
        }
    }

    public class Application
    {
        internal Application(XElement element)
        {
            ApplicationPoolName = (string)element.Attribute("applicationPool");
            VirtualDirectories = element.Elements("virtualDirectory").Select(x => new VirtualDirectory((string)x.Attribute("physicalPath"))).ToList();
        }

        public string ApplicationPoolName { get; }

        public List<VirtualDirectory> VirtualDirectories { get; }
    }

    public class VirtualDirectory
    {
        internal VirtualDirectory(string physicalPath)
        {
            PhysicalPath = physicalPath;
        }

        public string PhysicalPath { get; }
    }

    public class Binding
    {
        internal Binding(XElement element)
        {
            // bindingInformation is "ip:port:host"
            Host = ((string)element.Attribute("bindingInformation")).Split(':').Last();
        }

        public string Host { get; }
    }
}
