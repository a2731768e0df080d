/*
 * Round-trips a small folder through MyUtil's zip methods in memory and on disk. It checks
 * filters, progress and completion events, folder entries, streamed entries and entry names
 * outside the destination. The constructor builds data with a.txt of 30000 'a' and sub/b.log of
 * 50000 'b' in a fresh temporary folder, which Dispose removes. MyUtil's events are static, so
 * each test that subscribes removes its handler in a finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using Perfect.Service;
using Xunit;

namespace Security.Tests
{
    public class ZipTests : IDisposable
    {
        private readonly string m_Folder = Path.Combine(Path.GetTempPath(), "security-zip-" + Guid.NewGuid().ToString("N"));
        private readonly string m_Data;

        public ZipTests()
        {
            m_Data = Path.Combine(m_Folder, "data");
            Directory.CreateDirectory(Path.Combine(m_Data, "sub"));
            File.WriteAllText(Path.Combine(m_Data, "a.txt"), new string('a', 30000));
            File.WriteAllText(Path.Combine(m_Data, "sub", "b.log"), new string('b', 50000));
        }

        public void Dispose()
        {
            Directory.Delete(m_Folder, true);
        }

        [Fact]
        public void CompressFolder_InMemory_DecompressesToTheSameFiles()
        {
            string output = Path.Combine(m_Folder, "out");

            MyUtil.DecompressFolder(MyUtil.CompressFolder(m_Data), output);

            Assert.Equal(new string('a', 30000), File.ReadAllText(Path.Combine(output, "a.txt")));
            Assert.Equal(new string('b', 50000), File.ReadAllText(Path.Combine(output, "sub", "b.log")));
        }

        [Fact]
        public void CompressFolder_TakesOnlyFilteredFiles_AndDecompressRestoresThem()
        {
            string zip = Path.Combine(m_Folder, "filtered.zip");
            string output = Path.Combine(m_Folder, "out");

            // Both calls return a text ending in ms, and only a.txt matches the filter.
            Assert.EndsWith("ms", MyUtil.CompressFolder(m_Data, zip, "*.txt"));
            Assert.EndsWith("ms", MyUtil.Decompress(zip, output));

            Assert.Equal(new string('a', 30000), File.ReadAllText(Path.Combine(output, "a.txt")));
            Assert.False(File.Exists(Path.Combine(output, "sub", "b.log")));
        }

        [Fact]
        public void Unzipfile_ReportsEachEntrysProgressUpTo100()
        {
            string output = Path.Combine(m_Folder, "out");
            List<long> progress = new List<long>();
            bool completed = false;
            MyUtil.UnzipProcessEventHander onProcess = (sender, position) => progress.Add(position);
            MyUtil.UnzipCompleteEventHander onComplete = sender => completed = true;

            // ZipFiles puts data.zip inside the folder it zips, and its entries start with the
            // folder name, so the files land under output/data.
            MyUtil.ZipFiles(m_Data, "data.zip");
            MyUtil.UnzipProcess += onProcess;
            MyUtil.UnzipComplete += onComplete;
            try
            {
                Assert.Equal("b.log", MyUtil.Unzipfile(Path.Combine(m_Data, "data.zip"), output));
            }
            finally
            {
                MyUtil.UnzipProcess -= onProcess;
                MyUtil.UnzipComplete -= onComplete;
            }

            Assert.True(completed);
            Assert.All(progress, position => Assert.InRange(position, 0, 100));
            // Progress restarts for each file entry, so a fall marks the start of the next entry
            // and must come right after 100. Exactly one fall and a final 100 mean both files were
            // reported in full, one after the other.
            int ends = 0;
            for (int i = 1; i < progress.Count; i++)
                if (progress[i] < progress[i - 1])
                {
                    Assert.Equal(100, progress[i - 1]);
                    ends++;
                }
            Assert.Equal(1, ends);
            Assert.Equal(100, progress[progress.Count - 1]);
            Assert.Equal(new string('a', 30000), File.ReadAllText(Path.Combine(output, "data", "a.txt")));
            Assert.Equal(new string('b', 50000), File.ReadAllText(Path.Combine(output, "data", "sub", "b.log")));
        }

        [Fact]
        public void FolderEntries_AreExtractedAsFolders()
        {
            // An empty folder survives only as a directory entry, which both the in-memory path
            // and the file path must recreate.
            Directory.CreateDirectory(Path.Combine(m_Data, "empty"));
            MyUtil.ZipFiles(m_Data, "data.zip");
            string zip = Path.Combine(m_Data, "data.zip");

            MyUtil.DecompressFolder(File.ReadAllBytes(zip), Path.Combine(m_Folder, "memory"));
            MyUtil.Decompress(zip, Path.Combine(m_Folder, "file"));

            foreach (string output in new[] { "memory", "file" })
            {
                Assert.True(Directory.Exists(Path.Combine(m_Folder, output, "data", "empty")));
                Assert.Equal(new string('b', 50000), File.ReadAllText(Path.Combine(m_Folder, output, "data", "sub", "b.log")));
            }
        }

        /// <summary>
        /// A stream that cannot seek makes ZipOutputStream write each entry's sizes after its data
        /// instead of in the local header.
        /// </summary>
        private class UnseekableStream : MemoryStream
        {
            public override bool CanSeek { get { return false; } }
        }

        [Fact]
        public void Decompress_ReadsEntriesWhoseSizeComesAfterTheData()
        {
            string zip = Path.Combine(m_Folder, "streamed.zip");
            UnseekableStream buffer = new UnseekableStream();
            using (ZipOutputStream stream = new ZipOutputStream(buffer))
            {
                // Keeps buffer open when the ZipOutputStream is disposed.
                stream.IsStreamOwner = false;
                stream.PutNextEntry(new ZipEntry("a.txt"));
                stream.Write(new byte[] { 1, 2, 3 }, 0, 3);
            }
            File.WriteAllBytes(zip, buffer.ToArray());

            MyUtil.Decompress(zip, Path.Combine(m_Folder, "out"));

            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(Path.Combine(m_Folder, "out", "a.txt")));
        }

        [Fact]
        public void ZipFiles_OnAFolderUnderTheRoot_KeepsTheFolderName_AndClosesEachFile()
        {
            string name = "security-zip-" + Guid.NewGuid().ToString("N");
            // A folder right under the drive root; the entry name must still start with the
            // folder's own name.
            string folder = Path.Combine(Path.GetPathRoot(m_Folder), name);
            Directory.CreateDirectory(folder);
            try
            {
                File.WriteAllText(Path.Combine(folder, "a.txt"), "a");
                MyUtil.ZipFiles(folder, "data.zip");

                using (ZipFile zip = new ZipFile(Path.Combine(folder, "data.zip")))
                    Assert.Equal(name + "/a.txt", zip[0].Name);
                // On Windows this append throws if ZipFiles still held a.txt open.
                File.AppendAllText(Path.Combine(folder, "a.txt"), "a");
            }
            finally
            {
                // The folder lies outside m_Folder, so Dispose would not remove it.
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void EntriesPointingOutsideTheDestination_AreRefused()
        {
            string zip = Path.Combine(m_Folder, "evil.zip");
            using (ZipOutputStream stream = new ZipOutputStream(File.Create(zip)))
            {
                // Without a name transform, the entry keeps ../ as written, naming a file one
                // level above the output folder.
                stream.NameTransform = null;
                stream.PutNextEntry(new ZipEntry("../evil.txt"));
                stream.Write(new byte[] { 1, 2, 3 }, 0, 3);
            }
            string output = Path.Combine(m_Folder, "out");
            List<string> failures = new List<string>();
            MyUtil.UnzipFailEventHander onFail = (sender, message) => failures.Add(message);

            // The two decompress methods throw InvalidDataException, while Unzipfile instead
            // returns an empty string and raises UnzipFail once.
            Assert.Throws<InvalidDataException>(() => MyUtil.DecompressFolder(File.ReadAllBytes(zip), output));
            Assert.Throws<InvalidDataException>(() => MyUtil.Decompress(zip, output));
            MyUtil.UnzipFail += onFail;
            try
            {
                Assert.Equal("", MyUtil.Unzipfile(zip, output));
            }
            finally
            {
                MyUtil.UnzipFail -= onFail;
            }
            Assert.Single(failures);
            // m_Folder is the parent of output, where ../evil.txt would have landed.
            Assert.False(File.Exists(Path.Combine(m_Folder, "evil.txt")));
        }
    }
}
