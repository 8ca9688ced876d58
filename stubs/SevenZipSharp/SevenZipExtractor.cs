// Replaces SevenZipSharp, which wraps the native Windows 7z64.dll: SharpCompress extracts the archive here.
using System.IO;
using System.Linq;
using SharpCompress.Archives;
using SharpCompress.Common;

namespace SevenZip
{
    public abstract class SevenZipBase
    {
        // Kept as SevenZipSharp keeps it; no native library is loaded from it here.
        private static string _libraryPath;

        public static void SetLibraryPath(string libraryPath)
        {
            _libraryPath = libraryPath;
        }
    }

    public class SevenZipExtractor : SevenZipBase
    {
        private readonly string _archiveFileName;

        public SevenZipExtractor(string archiveFileName)
        {
            _archiveFileName = archiveFileName;
        }

        // Finds the archive's format from the file itself and extracts every entry with its folders.
        public void ExtractArchive(string directory)
        {
            Directory.CreateDirectory(directory);
            using (var archive = ArchiveFactory.Open(_archiveFileName))
            {
                foreach (var entry in archive.Entries.Where(x => !x.IsDirectory))
                {
                    entry.WriteToDirectory(directory, new ExtractionOptions { ExtractFullPath = true, Overwrite = true });
                }
            }
        }
    }
}
