/*
 * Bundles one diff run's inputs and result: the two compared files, the elapsed time and the span
 * list, the same values DiffResultsWindow takes.
 */
using System.Collections;
using DifferenceEngine;

namespace IISAutoDeployment
{
    public class DiffViewResults
    {
        public readonly DiffListTextFile FileA;
        public readonly DiffListTextFile FileB;
        public readonly double Time;
        public readonly ArrayList DiffLines;
        public bool FirstTimeDeploy = false;
        public DiffViewResults(DiffListTextFile fileA, DiffListTextFile fileB, double time,ArrayList diffLines )
        {
            FileA = fileA;
            FileB = fileB;
            Time = time;
            DiffLines = diffLines;
            // A null FileA is the only case that sets FirstTimeDeploy here. The field is public
            // and writable, so outside code can change it later.
            if (FileA == null) FirstTimeDeploy = true;
        }
    }
}
