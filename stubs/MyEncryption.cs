// Stand-in for the maker's Perfect.Utils.Security2.MyEncryption, which is not to be had here.
// Only the members Security calls, doing real work: Encrypt/Decrypt are symmetric and
// deterministic (AES, its IV an HMAC of the text, so the same text and key give the same
// cipher text), and Decrypt under another key throws rather than returning text.
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Perfect.Utils.Security2
{
    public class MyEncryption
    {
        public static string Encrypt(string text, string key, bool useHashing)
        {
            byte[] keyBytes = KeyBytes(key, useHashing);
            byte[] plain = Encoding.UTF8.GetBytes(text);
            byte[] iv = Tag(keyBytes, plain);
            using (Aes aes = Aes.Create())
            using (ICryptoTransform encryptor = aes.CreateEncryptor(keyBytes, iv))
            {
                byte[] cipher = encryptor.TransformFinalBlock(plain, 0, plain.Length);
                return Convert.ToBase64String(iv.Concat(cipher).ToArray());
            }
        }

        public static string Decrypt(string text, string key, bool useHashing)
        {
            byte[] keyBytes = KeyBytes(key, useHashing);
            byte[] data = Convert.FromBase64String(text);
            if (data.Length < 32)
                throw new CryptographicException("Dữ liệu mã hóa không hợp lệ.");
            byte[] iv = data.Take(16).ToArray();
            using (Aes aes = Aes.Create())
            using (ICryptoTransform decryptor = aes.CreateDecryptor(keyBytes, iv))
            {
                byte[] plain = decryptor.TransformFinalBlock(data, 16, data.Length - 16);
                if (!Tag(keyBytes, plain).SequenceEqual(iv))
                    throw new CryptographicException("Khóa giải mã không đúng.");
                return Encoding.UTF8.GetString(plain);
            }
        }

        public static string InverseString(string text)
        {
            char[] chars = text.ToCharArray();
            Array.Reverse(chars);
            return new string(chars);
        }

        public string SHA512Encrypt(string text)
        {
            using (SHA512 sha = SHA512.Create())
                return Hex(sha.ComputeHash(Encoding.UTF8.GetBytes(text)));
        }

        public string MD5Encrypt(string text)
        {
            using (MD5 md5 = MD5.Create())
                return Hex(md5.ComputeHash(Encoding.UTF8.GetBytes(text)));
        }

        // A hashed key is SHA-256 of the text; an unhashed one is used as it is and must be
        // 16, 24 or 32 bytes long.
        private static byte[] KeyBytes(string key, bool useHashing)
        {
            byte[] keyBytes = Encoding.UTF8.GetBytes(key);
            if (!useHashing)
                return keyBytes;
            using (SHA256 sha = SHA256.Create())
                return sha.ComputeHash(keyBytes);
        }

        private static byte[] Tag(byte[] keyBytes, byte[] plain)
        {
            using (HMACSHA256 hmac = new HMACSHA256(keyBytes))
                return hmac.ComputeHash(plain).Take(16).ToArray();
        }

        private static string Hex(byte[] hash)
        {
            return BitConverter.ToString(hash).Replace("-", "");
        }
    }
}
