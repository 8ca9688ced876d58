using System.Collections;
using DifferenceEngine;

namespace IISAutoDeployment
{
    public class DiffViewResults
    {
        public readonly DiffListTextFile FileA;
        public readonly DiffListTextFile FileB;
        public readonly double Time;
        public readonly ArrayList ArrayList;
        public bool FirstTimeDeploy = false;
        public DiffViewResults(DiffListTextFile fileA, DiffListTextFile fileB, double time,ArrayList arrayList )
        {
            FileA = fileA;
            FileB = fileB;
            Time = time;
            ArrayList = arrayList;
            if (FileA == null) FirstTimeDeploy = true;
        }
    }
}
