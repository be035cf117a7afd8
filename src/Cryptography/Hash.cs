using System.Security.Cryptography;
using System.Text;

namespace Cryptography
{
    /// <summary>
    /// One-way hash of a string: SHA-256 of its UTF-8 bytes as lowercase hex (64 characters).
    /// </summary>
    public static class Hash
    {
        public static string ToHash(string input)
        {
            byte[] digest = SHA256.HashData(Encoding.UTF8.GetBytes(input));
            StringBuilder result = new StringBuilder(digest.Length * 2);
            foreach (byte b in digest)
            {
                result.Append(b.ToString("x2"));
            }
            return result.ToString();
        }
    }
}
