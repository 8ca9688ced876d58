// Replaces the DifferenceEngine line-diff library: DiffPlex compares the lines, and its blocks become DiffResultSpans.
using System;
using System.Collections;
using System.Diagnostics;
using DiffPlex;

namespace DifferenceEngine
{
    public class DiffEngine
    {
        private readonly ArrayList _report = new ArrayList();

        // Returns the seconds the comparison took.
        public double ProcessDiff(DiffListTextFile source, DiffListTextFile destination, DiffEngineLevel level)
        {
            // The level argument is ignored here: DiffPlex always runs the same line comparison,
            // unlike the library, where the level trades speed against how thoroughly it searches
            // for matching lines.
            var stopwatch = Stopwatch.StartNew();
            _report.Clear();
            int sourceIndex = 0, destIndex = 0;
            foreach (var block in Differ.Instance.CreateLineDiffs(source.Text, destination.Text, false).DiffBlocks)
            {
                AddSpan(DiffResultSpanStatus.NoChange, sourceIndex, destIndex, block.DeleteStartA - sourceIndex);
                var replaced = Math.Min(block.DeleteCountA, block.InsertCountB);
                AddSpan(DiffResultSpanStatus.Replace, block.DeleteStartA, block.InsertStartB, replaced);
                AddSpan(DiffResultSpanStatus.DeleteSource, block.DeleteStartA + replaced, block.InsertStartB + replaced, block.DeleteCountA - replaced);
                AddSpan(DiffResultSpanStatus.AddDestination, block.DeleteStartA + replaced, block.InsertStartB + replaced, block.InsertCountB - replaced);
                sourceIndex = block.DeleteStartA + block.DeleteCountA;
                destIndex = block.InsertStartB + block.InsertCountB;
            }
            AddSpan(DiffResultSpanStatus.NoChange, sourceIndex, destIndex, source.Count - sourceIndex);
            return stopwatch.Elapsed.TotalSeconds;
        }

        public ArrayList DiffReport()
        {
            return _report;
        }

        private void AddSpan(DiffResultSpanStatus status, int sourceIndex, int destIndex, int length)
        {
            if (length > 0) _report.Add(new DiffResultSpan(status, sourceIndex, destIndex, length));
        }
    }

    public class DiffResultSpan
    {
        internal DiffResultSpan(DiffResultSpanStatus status, int sourceIndex, int destIndex, int length)
        {
            Status = status;
            SourceIndex = sourceIndex;
            DestIndex = destIndex;
            Length = length;
        }

        public DiffResultSpanStatus Status { get; }

        public int SourceIndex { get; }

        public int DestIndex { get; }

        public int Length { get; }
    }

    public enum DiffResultSpanStatus
    {
        NoChange,
        Replace,
        DeleteSource,
        AddDestination
    }

    public enum DiffEngineLevel
    {
        Medium
    }
}
