/*
 * Packs folders into zip archives and unpacks them with SharpZipLib. Some methods work on byte
 * arrays in memory and others on zip files on disk. The extractors pass each entry's target path
 * through IsInsideFolder before writing, and throw or report failure when it leaves the
 * destination. Unzipfile reports progress, failure and completion through static events that every
 * caller shares, with a null sender. The CompressFolder and Decompress pair returns elapsed time
 * as text.
 */
using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.Checksum;


namespace Perfect.Service
{
    class MyUtil
    {
        public static byte[] CompressFolder(string folderPath)
        {
            // A null or empty path returns null instead of an empty archive.
            if (folderPath == null || folderPath.Length <= 0)
            {
                return null;
            }

            using (MemoryStream buf = new MemoryStream())
            {
                using (ZipOutputStream zip = new ZipOutputStream(buf))
                {
                    Crc32 crc = new Crc32();
                    zip.SetLevel(9);//压缩级别

                    // The same folder goes in as base and current, so entry names come out
                    // relative to it.
                    DoCompressFolder(buf, zip, crc, folderPath, folderPath);//压缩文件夹

                    zip.Finish();

                    // Copied after Finish so the central directory is in the bytes, and before
                    // Close, which also ends the stream.
                    byte[] result = new byte[buf.Length];

                    buf.Seek(0, SeekOrigin.Begin);
                    buf.Read(result, 0, result.Length);

                    zip.Close();

                    return result;
                }
            }
        }

        /// <summary>
        /// Adds only files, recursing into subfolders, so an empty folder leaves no entry in the
        /// archive.
        /// </summary>
        private static void DoCompressFolder(MemoryStream buf, ZipOutputStream zip, Crc32 crc, string baseFolderPath, string currentFolderPath)
        {
            string[] files = Directory.GetFiles(currentFolderPath);
            foreach (string filePath in files)
            {
                // With base "C:\a" and file "C:\a\b\c.txt" the part is "\b\c.txt" and the name
                // "b\c.txt".
                string partPath = filePath.Substring(baseFolderPath.Length);
                string name = partPath.Trim(new char[] { '\\' });
                using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                {
                    using (BinaryReader br = new BinaryReader(fs))
                    {
                        byte[] data = new byte[fs.Length];
                        fs.Read(data, 0, data.Length);

                        ZipEntry entry = new ZipEntry(name);
                        entry.DateTime = DateTime.Now;
                        entry.Size = data.Length;
                        // One Crc32 serves every entry, so it is reset and set on the entry before
                        // PutNextEntry.
                        crc.Reset();
                        crc.Update(data);
                        entry.Crc = crc.Value;
                        zip.PutNextEntry(entry);

                        zip.Write(data, 0, data.Length);
                    }
                }
            }

            files = Directory.GetDirectories(currentFolderPath);
            foreach (string folderPath in files)
            {
                DoCompressFolder(buf, zip, crc, baseFolderPath, folderPath);
            }
        }

        public static void DecompressFolder(byte[] input, string folderPath)
        {
            if (!Directory.Exists(folderPath))
            {
                Directory.CreateDirectory(folderPath);
            }

            using (MemoryStream ms = new MemoryStream(input))
            {
                using (ZipInputStream zip = new ZipInputStream(ms))
                {
                    ZipEntry theEntry;

                    while ((theEntry = zip.GetNextEntry()) != null)
                    {
                        // Each entry is read fully into memory before its path is checked, so a
                        // large entry costs its whole size in RAM.
                        using (MemoryStream buf = new MemoryStream())
                        {
                            byte[] block = new byte[4096];
                            int readCount = 0;

                            while (true)
                            {
                                readCount = zip.Read(block, 0, block.Length);

                                if (readCount > 0)
                                {
                                    buf.Write(block, 0, readCount);
                                }
                                else
                                {
                                    break;
                                }
                            }

                            // GetFullPath resolves any ".." in the entry name, so the check sees
                            // the real target.
                            string tempFilePath = Path.Combine(folderPath, theEntry.Name);
                            if (!IsInsideFolder(folderPath, tempFilePath))
                                throw new InvalidDataException("Zip entry path is outside the destination folder: " + theEntry.Name);
                            // For a directory entry "sub/" the combined path ends in a separator,
                            // so GetDirectoryName yields the folder itself and creates it before
                            // the skip.
                            if (!Directory.Exists(Path.GetDirectoryName(tempFilePath)))
                                Directory.CreateDirectory(Path.GetDirectoryName(tempFilePath));
                            if (theEntry.IsDirectory)
                                continue;
                            // Deleting first lets FileMode.CreateNew succeed, so an existing file
                            // is replaced.
                            if (File.Exists(tempFilePath))
                            {
                                File.Delete(tempFilePath);
                            }

                            using (BinaryReader br = new BinaryReader(buf))
                            {
                                using (FileStream fso = new FileStream(tempFilePath, FileMode.CreateNew, FileAccess.Write))
                                {
                                    using (BinaryWriter bw = new BinaryWriter(fso))
                                    {
                                        byte[] data = new byte[buf.Length];
                                        buf.Seek(0, SeekOrigin.Begin);
                                        br.Read(data, 0, (int)buf.Length);
                                        bw.Write(data);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        private static bool IsInsideFolder(string folderPath, string targetPath)
        {
            // An empty folder means the current directory.
            string basePath = Path.GetFullPath(string.IsNullOrEmpty(folderPath) ? "." : folderPath);
            // The trailing separator stops "C:\out" from matching "C:\outer\x"; the comparison
            // ignores case.
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
                basePath += Path.DirectorySeparatorChar;
            string fullTarget = Path.GetFullPath(targetPath);
            return fullTarget.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }

        public static void ZipFiles(string inputFolderPath, string outputPathAndFile)
        {
            ArrayList ar = GenerateFileList(inputFolderPath); //generate file list
            // Names are kept from the input folder's own name: for "C:\data\logs" the parent
            // "C:\data" gives 7 + 1 = 8, so "C:\data\logs\a.txt" becomes "logs\a.txt".
            int TrimLength = Directory.GetParent(inputFolderPath).ToString().TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar).Length;
            // find number of chars to remove from orginal file path
            TrimLength += 1; //remove '\'
            // The archive is created inside the input folder, but after the file list is made, so
            // it does not list itself.
            string outPath = inputFolderPath + "\\" + outputPathAndFile;
            FileStream ostream;
            byte[] obuffer;

            ZipOutputStream oZipStream = new ZipOutputStream(File.Create(outPath)); // create zip stream

            oZipStream.SetLevel(9); // maximum compression

            ZipEntry oZipEntry;
            foreach (string Fil in ar) // for each file, generate a zipentry
            {
                oZipEntry = new ZipEntry(Fil.Remove(0, TrimLength));
                oZipStream.PutNextEntry(oZipEntry);

                // A folder marked by GenerateFileList gets an entry with no data.
                if (!Fil.EndsWith(@"/")) // if a file ends with '/' its a directory
                {
                    ostream = File.OpenRead(Fil);
                    obuffer = new byte[ostream.Length];
                    ostream.Read(obuffer, 0, obuffer.Length);
                    oZipStream.Write(obuffer, 0, obuffer.Length);
                    ostream.Close();
                }
            }
            oZipStream.Finish();
            oZipStream.Close();
        }

        #region UnzipFile
        /// <summary>
        /// Each event is static, so one handler added stays subscribed for every later call in the
        /// process.
        /// </summary>
        public delegate void UnzipProcessEventHander(object sender, long position);
        public delegate void UnzipFailEventHander(object sender, string Message);
        public delegate void UnzipCompleteEventHander(object sender);

        public static event UnzipProcessEventHander UnzipProcess;
        public static event UnzipFailEventHander UnzipFail;
        public static event UnzipCompleteEventHander UnzipComplete;

        static void RaiseUnzipProcessEventHander(long position)
        {
            if (UnzipProcess != null) UnzipProcess(null, position);
        }
        static void RaiseUnzipFailEventHander(string Message)
        {
            if (UnzipFail != null) UnzipFail(null, Message);
        }
        static void RaiseUnzipCompleteEventHander()
        {
            if (UnzipComplete != null) UnzipComplete(null);
        }
        /// <summary>
        /// Giải nén file 
        /// </summary>
        /// <param name="ZipPath"></param>
        /// <param name="UnzipPath"></param>
        public static string Unzipfile(string ZipPath, string UnzipPath)
        {
            // Progress starts at 0. Any failure raises UnzipFail. A failure inside the entry loop
            // returns "", other failures return the exception message, and success returns the
            // last entry's file name. The archive and the file being written are closed on every
            // path.
            ZipInputStream s = null;
            FileStream streamWriter = null;
            try
            {
                RaiseUnzipProcessEventHander(0L);
                s = new ZipInputStream(File.OpenRead(ZipPath));
                ZipEntry theEntry;
                string File_Name = "";
                long TotalRead = 0;
                while ((theEntry = s.GetNextEntry()) != null) //giải nén các file
                {
                    string directoryName = "";
                    try
                    {
                        // Both paths end in a separator, so an entry name such as "..\x" is caught
                        // before any folder is made.
                        if (!IsInsideFolder(UnzipPath + "\\", UnzipPath + "\\" + theEntry.Name))
                            throw new InvalidDataException("Zip entry path is outside the destination folder: " + theEntry.Name);
                        // For entry "a/b.txt" this is "a", and the file is written as
                        // UnzipPath\a\b.txt.
                        directoryName = Path.GetDirectoryName(theEntry.Name);
                        if (!Directory.Exists(UnzipPath + "\\" + directoryName))
                        {
                            Directory.CreateDirectory(UnzipPath + "\\" + directoryName);
                        }
                    }
                    catch (Exception e)
                    {
                        RaiseUnzipFailEventHander(e.Message);
                        return "";
                    }
                    File_Name = Path.GetFileName(theEntry.Name);
                    try
                    {
                        // A directory entry has an empty file name, so only its folder is made.
                        if (File_Name != String.Empty)
                        {
                            streamWriter = File.Create(UnzipPath + "\\" + directoryName + "\\" + File_Name);
                            int size = 20480;
                            byte[] data = new byte[20480];
                            TotalRead = 0;
                            while (true)
                            {
                                size = s.Read(data, 0, data.Length);
                                // For an entry of 40960 bytes, two 20480-byte reads report 50 and
                                // 100, and the final zero-byte read reports 100 again.
                                TotalRead += size;
                                // TotalRead counts the bytes read of the current entry, so each
                                // entry's progress runs from 0 to 100 against its own size. An
                                // entry with a size of zero or less reports 100.
                                RaiseUnzipProcessEventHander(theEntry.Size > 0 ? TotalRead * 100 / theEntry.Size : 100);
                                if (size > 0)
                                {
                                    streamWriter.Write(data, 0, size);
                                }
                                else
                                {
                                    break;
                                }
                            }
                            streamWriter.Close();
                        }
                    }
                    catch (Exception e)
                    {
                        RaiseUnzipFailEventHander(e.Message);
                        return "";
                    }
                }

                // Closes the last file again, so the finally close repeats harmlessly.
                if (streamWriter != null)
                {
                    streamWriter.Close();
                }
                s.Close();//đóng dòng nhập
                RaiseUnzipCompleteEventHander();
                return File_Name;// thành công
            }
            catch (Exception Err)
            {
                RaiseUnzipFailEventHander(Err.Message);
                return Err.Message;
            }
            finally
            {
                if (streamWriter != null) streamWriter.Close();
                if (s != null) s.Close();
            }
        }
        #endregion

        #region ZipFiles
        /// <summary>
        /// Lists files in depth-first order; a folder with no files and no subfolders is listed as
        /// itself with "/" appended.
        /// </summary>
        private static ArrayList GenerateFileList(string Dir)
        {
            ArrayList Fils = new ArrayList();
            bool Empty = true;
            foreach (string Files in Directory.GetFiles(Dir)) // add each file in directory
            {
                Fils.Add(Files);
                Empty = false;
            }

            if (Empty)
            {
                // A folder with subfolders but no files is not listed itself, since its files
                // appear under the subfolders.
                if (Directory.GetDirectories(Dir).Length == 0) // if directory is empty, add it
                {
                    Fils.Add(Dir + "/"); // put a '/' on the end - when adding dir you get an exception - don't ask why... !
                }
            }

            foreach (string Dirs in Directory.GetDirectories(Dir)) // recursive
            {
                foreach (object obj in GenerateFileList(Dirs)) { Fils.Add(obj); } // add list for sub dire
            }
            return Fils; // return file list
        }
        #endregion

        #region CompressFolder
        public static string CompressFolder(string srcDir, string destZipFile, string filter)
        {
            DateTime sTime = DateTime.Now;
            ZipOutputStream zos = new ZipOutputStream(File.Create(destZipFile));
            AddFilesFoldersToZip(srcDir, srcDir, filter, ref zos);
            zos.Finish();
            zos.Flush();
            zos.Close();

            DateTime eTime = DateTime.Now;
            TimeSpan sValue = eTime - sTime;
            // With format "F" the elapsed time reads like "12.50ms".
            return sValue.TotalMilliseconds.ToString("F") + "ms";
        }

        public static void AddFilesFoldersToZip(string srcDir, string rootDir, string filter, ref ZipOutputStream zos)
        {
            // The filter applies at each level, but every subfolder is visited whatever its name.
            string[] files = Directory.GetFiles(srcDir, filter);

            foreach (var filePath in files)
            {
                zos.SetLevel(9);
                FileInfo f = new FileInfo(filePath);
                // The name is the subfolder path relative to rootDir plus the file name, with no
                // leading separator, so a file directly in rootDir becomes "a.txt".
                // Convert.ToInt32 throws OverflowException for a file longer than int.MaxValue.
                ZipEntry entry = new ZipEntry((srcDir.Remove(0, rootDir.Length) + "\\" + f.Name).TrimStart('\\', '/'));
                FileStream fs = File.OpenRead(filePath);
                byte[] buffer = new byte[Convert.ToInt32(fs.Length)];
                fs.Read(buffer, 0, (int)fs.Length);
                entry.DateTime = f.LastWriteTime;
                entry.Size = fs.Length;
                fs.Close();
                zos.PutNextEntry(entry);
                zos.Write(buffer, 0, buffer.Length);
                buffer = null;
            }

            string[] dirs = Directory.GetDirectories(srcDir);
            foreach (string dir in dirs)
            {
                AddFilesFoldersToZip(dir, rootDir, filter, ref zos);
            }
        }
        #endregion

        #region Decompress
        public static string Decompress(string zipFile, string destDir)
        {
            DateTime sTime = DateTime.Now;
            using (ZipInputStream s = new ZipInputStream(File.OpenRead(zipFile)))
            {
                ZipEntry theEntry;

                while ((theEntry = s.GetNextEntry()) != null)
                {
                    // Entry names combine with destDir and are checked before any folder or file
                    // is made.
                    string pathToZip = Path.Combine(destDir, theEntry.Name);
                    if (!IsInsideFolder(destDir, pathToZip))
                        throw new InvalidDataException("Zip entry path is outside the destination folder: " + theEntry.Name);
                    FileInfo fileInfo = new FileInfo(pathToZip);

                    if (!Directory.Exists(fileInfo.DirectoryName)) Directory.CreateDirectory(fileInfo.DirectoryName);
                    // A directory entry only gets its folder; the check above runs first.
                    if (theEntry.IsDirectory) continue;
                    using (FileStream streamWriter = File.Create(pathToZip))
                    {
                        int size;
                        // The buffer has a fixed size: the declared size is -1 for an entry whose
                        // sizes follow its data, and may be huge. An empty entry leaves an empty file.
                        byte[] data = new byte[4096];
                        while (true)
                        {
                            size = s.Read(data, 0, data.Length);
                            if (size > 0)
                                streamWriter.Write(data, 0, size);
                            else
                                break;
                        }
                        streamWriter.Close();

                    }
                }
                s.Close();
            }

            DateTime eTime = DateTime.Now;
            TimeSpan sValue = eTime - sTime;
            return sValue.TotalMilliseconds.ToString("F") + "ms";
        }
        #endregion

        #region Example
        /// <summary>
        /// Writes only the top-level files of sPath to a fixed archive path, each named by file
        /// name alone.
        /// </summary>
        private static void CompressZip(string sPath)
        {
            ZipOutputStream zos = new ZipOutputStream(File.Create(@"C:\Temp\test.zip"));
            string[] files = Directory.GetFiles(sPath);
            foreach (string filePath in files)
            {
                FileInfo f = new FileInfo(filePath);
                ZipEntry entry = new ZipEntry(f.Name);
                FileStream fs = File.OpenRead(filePath);
                byte[] buffer = new byte[Convert.ToInt32(fs.Length)];
                fs.Read(buffer, 0, (int)fs.Length);
                entry.DateTime = f.LastWriteTime;
                entry.Size = fs.Length;
                fs.Close();
                zos.PutNextEntry(entry);
                zos.Write(buffer, 0, buffer.Length);
            }
            zos.Finish();
            zos.Close();

            Console.WriteLine("Done!!");
        }

        //Uncompress Zip
        private static void UncompressZip(string sFile)
        {
            using (ZipInputStream zis = new ZipInputStream(File.OpenRead(sFile)))
            {
                ZipEntry entry;
                while ((entry = zis.GetNextEntry()) != null)
                {
                    if (!IsInsideFolder(@"C:\Temp\", @"C:\Temp\" + entry.Name))
                        throw new InvalidDataException("Zip entry path is outside the destination folder: " + entry.Name);
                    // A file entry's folder must already exist, as made by an earlier directory
                    // entry, for File.Create to succeed.
                    if (entry.IsDirectory)
                    {
                        Directory.CreateDirectory(@"C:\Temp\" + entry.Name);
                        continue;
                    }
                    FileStream fileWriter = File.Create(@"C:\Temp\" + entry.Name);
                    int size;
                    byte[] data = new byte[4096];
                    while (true)
                    {
                        size = zis.Read(data, 0, data.Length);
                        if (size > 0)
                            fileWriter.Write(data, 0, size);
                        else
                            break;
                    }
                    fileWriter.Close();
                }

                Console.WriteLine("Done!!");
            }
        }
        #endregion
    } 
}
