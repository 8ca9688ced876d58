/*
 * Carries the deployment settings dictionary and the UI dispatcher into the BackgroundWorker as
 * its single argument object.
 */
using System.Collections.Generic;
using System.Windows.Threading;

namespace IISAutoDeployment
{
    public class WorkerInfo
    {
        public WorkerInfo(Dictionary<string, string> args, Dispatcher dispatcher)
        {
            Args = args;
            Dispatcher = dispatcher;
        }

        public Dictionary<string, string> Args { get; set; }
        public Dispatcher Dispatcher { get; set; }
    }
}
