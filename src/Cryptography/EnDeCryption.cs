using System;
using System.Security.Cryptography;
using System.Text;

namespace Cryptography
{
    /// <summary>
    /// AES (CBC, PKCS7) with the key and IV below, carried as base64 text. Both ends of a request
    /// use this class.
    /// </summary>
    public static class EnDeCryption
    {
        private static readonly byte[] KEY = Encoding.ASCII.GetBytes("mz7Q2rTk9VbX4wLp8NcY3hJd6GsF1eUa");
        private static readonly byte[] IV = Encoding.ASCII.GetBytes("Rq5Wn2Zt8Kx4Hv7M");

        public static string EncryptWithBase64(string input)
        {
            using (Aes aes = Create())
            {
                byte[] plain = Encoding.UTF8.GetBytes(input);
                return Convert.ToBase64String(aes.EncryptCbc(plain, IV));
            }
        }

        public static string DecryptBase64(string input)
        {
            using (Aes aes = Create())
            {
                byte[] cipher = Convert.FromBase64String(input);
                return Encoding.UTF8.GetString(aes.DecryptCbc(cipher, IV));
            }
        }

        private static Aes Create()
        {
            Aes aes = Aes.Create();
            aes.Key = KEY;
            return aes;
        }
    }
}
