/*
 * Computes MD5 digests and returns them as lowercase hexadecimal text, from either a UTF-8 encoded
 * string or raw bytes.
 */
using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;

namespace DrateRia
{
    public static class CryptHelper
    {
        #region MD5

        /// <summary>
        /// Example: the 16-byte digest becomes 32 characters, two hex digits per byte, so a byte of
        /// 10 becomes 0a.
        /// </summary>
        public static string MD5(string input)
        {
            var md5Hash = new MD5CryptoServiceProvider();
            // UTF-8 encoding makes the bytes hashed for a given text independent of the system
            // code page.
            var data = Encoding.UTF8.GetBytes(input);

            // Convert the input string to a byte array and compute the hash.
            data = md5Hash.ComputeHash(data);

            // Create a new Stringbuilder to collect the bytes
            // and create a string.
            var sBuilder = new StringBuilder();

            // Loop through each byte of the hashed data 
            // and format each one as a hexadecimal string.
            foreach (var t in data)
            {
                sBuilder.Append(t.ToString("x2"));
            }

            // Return the hexadecimal string.
            return sBuilder.ToString();
        }

        /// <summary>
        /// Gives the same output format as the string overload, hashing the bytes as given.
        /// </summary>
        public static string MD5(byte[] bytes)
        {
            var md5Hash = new MD5CryptoServiceProvider();

            // Compute the hash.
            bytes = md5Hash.ComputeHash(bytes);

            // Create a new Stringbuilder to collect the bytes
            // and create a string.
            var sBuilder = new StringBuilder();

            // Loop through each byte of the hashed data 
            // and format each one as a hexadecimal string.
            foreach (var t in bytes)
            {
                sBuilder.Append(t.ToString("x2"));
            }

            // Return the hexadecimal string.
            return sBuilder.ToString();
        }
        #endregion

    }
}
