/*
 * Returns the MD5 of the string's UTF-8 bytes as uppercase hex. BitConverter gives "A1-B2-..." for
 * the 16 bytes, and removing the dashes leaves 32 characters.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace MiteZa.SaveSystem
{
    public static class HashUtils
    {
        public static string Hash(string source)
        {
            byte[] tmpSource;
            byte[] tmpHash;

            tmpSource = ASCIIEncoding.UTF8.GetBytes(source);
            tmpHash = new MD5CryptoServiceProvider().ComputeHash(tmpSource);

            return BitConverter.ToString(tmpHash).Replace("-", String.Empty);
        }
    }
}
