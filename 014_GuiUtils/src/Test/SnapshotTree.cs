using System.IO;
using System.IO.Compression;
using System.Text;

namespace GuiUtils.Test
{
    /// <summary>
    /// One snapshot file: a tree of SnapshotNodes saved as "&lt;file&gt;.zip" holding one entry, the
    /// XML text, which is what SnapshotComparator reads back.
    /// </summary>
    class SnapshotTree
    {
        public SnapshotTree(string rootName)
        {
            Root = new SnapshotNode(rootName);
        }

        public SnapshotNode Root { get; }

        public void Save(string fileName)
        {
            var sb = new StringBuilder();
            Root.Save(0, sb);
            var zipPath = fileName + ".zip";
            Directory.CreateDirectory(Path.GetDirectoryName(zipPath));
            if (File.Exists(zipPath))
                File.Delete(zipPath);
            using (var archive = ZipFile.Open(zipPath, ZipArchiveMode.Create))
            {
                var entry = archive.CreateEntry(Path.GetFileName(fileName));
                using (var writer = new StreamWriter(entry.Open(), new UTF8Encoding(false)))
                    writer.Write(sb.ToString());
            }
        }
    }
}
