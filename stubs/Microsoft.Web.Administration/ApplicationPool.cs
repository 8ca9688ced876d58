// Stand-in for IIS's Microsoft.Web.Administration: an applicationPools/add element of applicationHost.config.
using System.Xml.Linq;

namespace Microsoft.Web.Administration
{
    public class ApplicationPool
    {
        private readonly XElement _element;
        private readonly ServerManager _serverManager;

        internal ApplicationPool(XElement element, ServerManager serverManager)
        {
            _element = element;
            _serverManager = serverManager;
        }

        public string Name => (string)_element.Attribute("name");

        public ObjectState State => ServerManager.GetState(_element);

        public void Start()
        {
            _serverManager.SetState(_element, ObjectState.Started);
        }

        public void Stop()
        {
            _serverManager.SetState(_element, ObjectState.Stopped);
        }

        // There is no worker process here to replace: a started pool stays started.
        public void Recycle()
        {
        }
    }

    public enum ObjectState
    {
        Started,
        Stopped
    }
}
