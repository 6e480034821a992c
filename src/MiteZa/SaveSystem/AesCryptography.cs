using System.IO;
using System.Security.Cryptography;

namespace MiteZa.SaveSystem
{
    /// <summary>
    /// Key and IV are fixed for the instance, so equal plaintexts always give equal ciphertext.
    /// </summary>
    public class AesCryptography : ICryptography
    {
        // Placeholder key material.
        readonly byte[] key = new byte[32];

        readonly byte[] IV = new byte[16];

        public byte[] Encrypt(string text)
        {
            byte[] encrypted;

            using (var aes = new AesCryptoServiceProvider())
            {
                aes.Key = key;
                aes.IV = IV;
                var encryptor = aes.CreateEncryptor(aes.Key, aes.IV);

                // Create the streams used for encryption.
                using (var memoryStream = new MemoryStream())
                {
                    // The writer must be disposed before ToArray so the final padded block is
                    // flushed into the memory stream.
                    using (var cryptoStream = new CryptoStream(memoryStream, encryptor,
                               CryptoStreamMode.Write))
                    {
                        using (var streamWriter = new StreamWriter(cryptoStream))
                        {
                            //Write all data to the stream.
                            streamWriter.Write(text);
                        }

                        // Read while the crypto stream is still open, after the writer has flushed
                        // and finished it.
                        encrypted = memoryStream.ToArray();
                    }
                }
            }

            // Return the encrypted bytes from the memory stream.
            return encrypted;
        }


        /// <summary>
        /// Needs the same key and IV as Encrypt; wrong data or padding throws a
        /// CryptographicException.
        /// </summary>
        public string Decrypt(byte[] text)
        {
            // Create an AesCryptoServiceProvider object
            // with the specified key and IV.
            using (var aesAlg = new AesCryptoServiceProvider())
            {
                aesAlg.Key = key;
                aesAlg.IV = IV;
                // Create a decryptor to perform the stream transform.
                var decryptor = aesAlg.CreateDecryptor(aesAlg.Key, aesAlg.IV);

                // Create the streams used for decryption.
                using (var memoryStream = new MemoryStream(text))
                using (var cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read))
                using (var streamReader = new StreamReader(cryptoStream))
                {
                    // Read the decrypted bytes from the decrypting stream
                    // and place them in a string.
                    return streamReader.ReadToEnd();
                }
            }
        }
    }
}
