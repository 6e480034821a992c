/*
 * Encrypts text into bytes and decrypts bytes back into a string.
 */
namespace MiteZa.SaveSystem
{
    public interface ICryptography
    {
        public byte[] Encrypt(string text);
        public string Decrypt(byte[] text);
    }
}
