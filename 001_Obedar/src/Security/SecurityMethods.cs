using System;
using System.Security.Cryptography;
using System.Text;

namespace Obedar.Security
{
    public static class SecurityMethods
    {
        public enum HashAlgorithmType
        {
            SHA256
        }

        /// <summary>
        /// Returns the hash of the UTF-8 bytes of the value as lower-case hexadecimal digits.
        /// </summary>
        public static string CreateHash(string value, HashAlgorithmType type)
        {
            using (HashAlgorithm algorithm = SHA256.Create())
            {
                byte[] hash = algorithm.ComputeHash(Encoding.UTF8.GetBytes(value));

                return BitConverter.ToString(hash).Replace("-", String.Empty).ToLowerInvariant();
            }
        }
    }
}
