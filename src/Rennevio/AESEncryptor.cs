using System;
using System.Text;
using System.Security.Cryptography;
using System.IO;

namespace Rennevio
{
    /// <summary>
    /// AES encryption of strings and byte arrays with a password.
    /// </summary>
    public class AESEncryptor
    {
        private String fPassword;
        private EncryptionOptions.AESBits fEncryptionBits;
        private byte[] fSalt = { 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08, 0x09, 0x0A, 0x0B, 0x0C, 0x0D };

        /// <summary>
        /// Initializes a new instance of the Rennevio.AESEncryptor class using a user defined password and key size.
        /// </summary>
        /// <param name="password"></param>
        /// <param name="encryptionBits"></param>
        public AESEncryptor(String password, EncryptionOptions.AESBits encryptionBits)
        {
            fPassword = password;
            fEncryptionBits = encryptionBits;
        }

        private byte[] iCrypt(byte[] data, bool bEncrypt)
        {
            // Key and IV come from the password and salt, so the same password always gives the same cipher.
            int iKeyLength = (int)fEncryptionBits / 8;
            byte[] derived = Rfc2898DeriveBytes.Pbkdf2(fPassword, fSalt, 1000, HashAlgorithmName.SHA1, iKeyLength + 16);
            byte[] key = new byte[iKeyLength];
            byte[] iv = new byte[16];
            Array.Copy(derived, 0, key, 0, iKeyLength);
            Array.Copy(derived, iKeyLength, iv, 0, 16);

            MemoryStream msIn = new MemoryStream();
            Aes aes = Aes.Create();

            aes.KeySize = (int)fEncryptionBits;
            aes.Key = key;
            aes.IV = iv;

            CryptoStream cryptoStream = new CryptoStream(msIn, bEncrypt ? aes.CreateEncryptor() : aes.CreateDecryptor(), CryptoStreamMode.Write);
            cryptoStream.Write(data, 0, data.Length);
            cryptoStream.Close();

            return msIn.ToArray();
        }

        /// <summary>
        /// Encrypts a given string.
        /// </summary>
        /// <param name="data"></param>
        /// <returns>Encrypted string (Base64)</returns>
        public string Encrypt(string data)
        {
            return Encrypt(Encoding.UTF8.GetBytes(data));
        }

        /// <summary>
        /// Encrypts a given byte array.
        /// </summary>
        /// <param name="data"></param>
        /// <returns>Encrypted string (Base64)</returns>
        public string Encrypt(byte[] data)
        {
            return Convert.ToBase64String(iCrypt(data, true));
        }

        /// <summary>
        /// Decrypts a string to the bytes it was made from.
        /// </summary>
        /// <param name="data"></param>
        /// <returns>Decrypted bytes</returns>
        public byte[] DecryptToBytes(string data)
        {
            return iCrypt(Convert.FromBase64String(data), false);
        }

        /// <summary>
        /// Decrypts a string
        /// </summary>
        /// <param name="data"></param>
        /// <returns>Decrypted string</returns>
        public string Decrypt(string data)
        {
            return Encoding.UTF8.GetString(DecryptToBytes(data));
        }
    }
}
