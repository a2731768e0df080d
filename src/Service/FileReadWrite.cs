/*
 * Stores strings on disk with BinaryWriter and reads them back with BinaryReader, in
 * length-prefixed form. One pair writes and reads a single plain string, in a file created with
 * file-system encryption. The keyed pair writes an array through MyEncryption.Encrypt in repeated
 * passes and decrypts the first 16 strings back into the shared static Data array. A keyed read
 * fills Data correctly only when the same key wrote at least Data.Length strings.
 */
using System;
using System.IO;
using Perfect.Utils.Security2;

namespace Perfect.Service
{
    /// <summary>
    /// Đọc và ghi chuổi vào ổ cứng 
    /// File dạng an toàn nếu mã hóa khi giải mã không đúng sẽ không đọc được chuổi.
    /// </summary>
    class FileReadWrite
    {
        /// <summary>
        /// Đọc file 
        /// </summary>
        /// <param name="FilePath">Đường dẫn file</param>
        /// <returns>chuỗi</returns>
        public static string ReadFile(string FilePath)
        {
            // A missing file gives string.Empty, which a caller cannot tell apart from a stored
            // empty string.
            FileInfo FileExist = new FileInfo(FilePath);
            if (!FileExist.Exists) return string.Empty;

            FileStream fs = File.OpenRead(FilePath);
            BinaryReader Reader = new BinaryReader(fs);
            try
            {
                // Reads one length-prefixed string, the form WriteFile(string, string) writes; an
                // empty or truncated file throws EndOfStreamException.
                return Reader.ReadString();
            }
            finally
            {
                Reader.Close();
                fs.Close();
            }
        }
        /// <summary>
        /// Ghi file 
        /// </summary>
        /// <param name="FilePath">Đường dẫn file</param>
        /// <param name="Data">Chuỗi</param>
        public static void WriteFile(string FilePath, string Data)
        {
            // FileOptions.Encrypted asks the file system to encrypt the file for the current user,
            // apart from MyEncryption; File.Create overwrites an existing file.
            FileStream fs = File.Create(FilePath, 1024, FileOptions.Encrypted);
            BinaryWriter Writer = new BinaryWriter(fs);
            try
            {
                Writer.Write(Data);
            }
            finally
            {
                Writer.Close();
                fs.Close();
            }
        }

        /// <summary>
        /// Writes every element encrypted with Data[0] as key, 100 times over, so the file holds
        /// 100 × Data.Length strings.
        /// </summary>
        public static void WriteFile(string FilePath, string[] Data)
        {
            FileStream fs = File.Create(FilePath);
            BinaryWriter Writer = new BinaryWriter(fs);
            try
            {
                for (int i = 0; i < 100; i++)
                {
                    for(int k=0;k<Data.Length;k++)
                    {
                        Writer.Write(MyEncryption.Encrypt(Data[k],Data[0],true));
                    }
                }
            }
            finally
            {
                Writer.Close();
                fs.Close();
            }
        }

        public static void ExportFile(string FilePath, string[] Data)
        {
            FileStream fs = File.Create(FilePath);
            BinaryWriter Writer = new BinaryWriter(fs);
            try
            {
                for (int i = 0; i < 10; i++)
                {
                    for (int k = 0; k < Data.Length; k++)
                    {
                        Writer.Write(Data[k]);
                    }
                }
            }
            finally
            {
                Writer.Close();
                fs.Close();
            }
        }

        /// <summary>
        /// Register uses this overload; ReadFile(string, string) later reads back only the first
        /// pass of the 100.
        /// </summary>
        public static void WriteFile(string FilePath, string[] Data,string Key)
        {
            FileStream fs = File.Create(FilePath);
            BinaryWriter Writer = new BinaryWriter(fs);
            try
            {
                for (int i = 0; i < 100; i++)
                {
                    for (int k = 0; k < Data.Length; k++)
                    {
                        Writer.Write(MyEncryption.Encrypt(Data[k], Key, true));
                    }
                }
            }
            catch 
            {
                // Any failure in the loop, Encrypt's included, becomes this exception and the
                // original detail is lost; finally still closes the file.
                throw new ArgumentException("File Data is bad");
            }
            finally
            {
                Writer.Close();
                fs.Close();
            }
        }

        public static string[] Data = new string[16] { "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "" };

        /// <summary>
        /// Returns "OK" once all 16 slots are decrypted with Key; a short file throws midway and
        /// leaves Data partly overwritten.
        /// </summary>
        public static string ReadFile(string FilePath,string Key)
        {
            FileInfo FileExist = new FileInfo(FilePath);
            if (!FileExist.Exists) return string.Empty;

            FileStream fs = File.OpenRead(FilePath);
            BinaryReader Reader = new BinaryReader(fs);
            try
            {
                for (int k = 0; k < Data.Length; k++)
                {
                    Data[k] = MyEncryption.Decrypt(Reader.ReadString(), Key, true);
                }
            }
            finally
            {
                Reader.Close();
                fs.Close();
            }
            return "OK";
        }

        public static byte[] key = new byte[24];
        private static byte[] iv = new byte[8];


    }

    class CryptoHelpException : ApplicationException
    {
        public CryptoHelpException(string msg)
            : base(msg)
        {
        }
    }
}
