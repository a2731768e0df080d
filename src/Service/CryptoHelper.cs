/*
 * Encrypts one file into another under a password, and decrypts it back. Both directions build the
 * same AES key and IV from the password and the salt kept in the file's first 16 bytes. Both push
 * their bytes through Transfer, which reports progress. Decryption works in memory and creates the
 * output file only after the trailing hash matches.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;

namespace Perfect.Service
{
    /// <summary>
    /// Báo tiến độ mã hóa / giải mã: value chạy từ min đến max.
    /// </summary>
    public delegate void CryptoProgressCallBack(int min, int max, int value);

    /// <summary>
    /// Mã hóa một file sang file khác theo mật khẩu (AES, khóa lấy từ mật khẩu bằng PBKDF2 với salt ngẫu nhiên).
    /// File mã hóa gồm salt, rồi nội dung kèm SHA-256 của nó đã mã hóa, nên mật khẩu sai hay file hỏng
    /// đều ném CryptoHelpException.
    /// </summary>
    class CryptoHelper
    {
        private const int m_SaltSize = 16;
        private const int m_HashSize = 32;
        /// <summary>
        /// Changing this count changes every derived key, so files made before the change can no
        /// longer be decrypted.
        /// </summary>
        private const int m_Iterations = 10000;
        private const int m_BlockSize = 4096;
        private const string m_Refused = "Mật khẩu không đúng hoặc file bị hỏng.";

        public static void EncryptFile(string inFile, string outFile, string password, CryptoProgressCallBack callBack)
        {
            byte[] data = File.ReadAllBytes(inFile);
            byte[] salt = new byte[m_SaltSize];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
                rng.GetBytes(salt);

            using (SHA256 sha = SHA256.Create())
            using (Aes aes = CreateAes(password, salt))
            using (FileStream output = File.Create(outFile))
            {
                output.Write(salt, 0, salt.Length);
                using (CryptoStream crypto = new CryptoStream(output, aes.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    Transfer(data, 0, crypto, callBack);
                    // The hash goes through the same CryptoStream after the data, so it ends up
                    // encrypted. Disposing crypto then pads and flushes the last block: an empty
                    // input still gives 16 salt bytes plus 48 cipher bytes (32 hash and 16
                    // padding).
                    byte[] hash = sha.ComputeHash(data);
                    crypto.Write(hash, 0, hash.Length);
                }
            }
        }

        public static void DecryptFile(string inFile, string outFile, string password, CryptoProgressCallBack callBack)
        {
            byte[] data = File.ReadAllBytes(inFile);
            if (data.Length < m_SaltSize)
                throw new CryptoHelpException(m_Refused);
            byte[] plain;
            try
            {
                using (Aes aes = CreateAes(password, data.Take(m_SaltSize).ToArray()))
                using (MemoryStream buffer = new MemoryStream())
                {
                    // The inner using must end before ToArray. Disposing the CryptoStream flushes
                    // the final block and strips the padding, and MemoryStream.ToArray still works
                    // after the stream is closed. A wrong password usually fails here as a padding
                    // error.
                    using (CryptoStream crypto = new CryptoStream(buffer, aes.CreateDecryptor(), CryptoStreamMode.Write))
                        Transfer(data, m_SaltSize, crypto, callBack);
                    plain = buffer.ToArray();
                }
            }
            catch (CryptographicException)
            {
                throw new CryptoHelpException(m_Refused);
            }

            // Padding can pass by chance under a wrong key, so the SHA-256 trailer is the real
            // check. A negative length (fewer than 32 plain bytes) is refused before any hashing.
            int length = plain.Length - m_HashSize;
            using (SHA256 sha = SHA256.Create())
            {
                if (length < 0 || !sha.ComputeHash(plain, 0, length).SequenceEqual(plain.Skip(length)))
                    throw new CryptoHelpException(m_Refused);
            }
            using (FileStream output = File.Create(outFile))
                output.Write(plain, 0, length);
        }

        private static Aes CreateAes(string password, byte[] salt)
        {
            using (Rfc2898DeriveBytes derive = new Rfc2898DeriveBytes(password, salt, m_Iterations))
            {
                Aes aes = Aes.Create();
                // The first 32 PBKDF2 bytes become an AES-256 key and the next 16 the IV, so one
                // password and salt always rebuild both.
                aes.Key = derive.GetBytes(32);
                aes.IV = derive.GetBytes(16);
                return aes;
            }
        }

        private static void Transfer(byte[] data, int offset, Stream output, CryptoProgressCallBack callBack)
        {
            for (int position = offset; position < data.Length; position += m_BlockSize)
            {
                // For 10000 bytes from offset 0, this writes 4096, 4096 and 1808 bytes and reports
                // 4096, 8192 and 10000 against a maximum of 10000.
                int count = Math.Min(m_BlockSize, data.Length - position);
                output.Write(data, position, count);
                if (callBack != null)
                    callBack(0, data.Length, position + count);
            }
        }
    }
}
