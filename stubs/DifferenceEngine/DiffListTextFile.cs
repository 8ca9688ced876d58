// Replaces the DifferenceEngine line-diff library: a text file read as its lines.
using System.IO;

namespace DifferenceEngine
{
    public class DiffListTextFile
    {
        private readonly string[] _lines;

        public DiffListTextFile(string fileName)
        {
            _lines = File.ReadAllLines(fileName);
        }

        internal int Count => _lines.Length;

        // Joined without a newline after the last line, so that DiffPlex sees as many lines as were read.
        internal string Text => string.Join("\n", _lines);

        public TextLine GetByIndex(int index)
        {
            return new TextLine(_lines[index]);
        }
    }

    public class TextLine
    {
        public TextLine(string line)
        {
            Line = line;
        }

        public string Line { get; }
    }
}
