using System.Security.Cryptography;
using System.Text;

namespace TallyConsoleApplication.SecureConnect
{
    /// <summary>
    /// PBKDF2 (RFC 2898, HMAC-SHA1) key derivation from a password and a text salt.
    /// </summary>
    public class Pbkdf2Simple
    {
        /// <summary>
        /// Derives length bytes; the salt is used as its UTF-8 bytes and must give at least 8.
        /// </summary>
        public byte[] Pbkdf2DeriveBytes(string password, string salt, int iterations, int length)
        {
            using (Rfc2898DeriveBytes pbkdf2 = new Rfc2898DeriveBytes(password, Encoding.UTF8.GetBytes(salt), iterations))
            {
                return pbkdf2.GetBytes(length);
            }
        }
    }
}
