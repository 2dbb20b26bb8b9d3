using System;
using System.Text;
using System.Security.Cryptography;
using System.IO;

namespace Rennevio
{
    /// <summary>
    /// Triple DES encryption of strings and byte arrays with a password.
    /// </summary>
    public class TripleDESEncryptor
    {
        private String fPassword;
        /// <summary>
        /// This salt is used unless the two-argument constructor or the Salt setter replaces it.
        /// Encryption and decryption must use the same salt.
        /// </summary>
        private byte[] fSalt = { 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08, 0x09, 0x0A, 0x0B, 0x0C, 0x0D };
    
        /// <summary>
        ///  Initializes a new instance of the Rennevio.TripleDESEncryptor class using a user defined password.
        /// </summary>
        /// <param name="password"></param>
        public TripleDESEncryptor(String password)
        {
            fPassword = password;
        }

        /// <summary>
        /// Initializes a new instance of the Rennevio.TripleDESEncryptor class using a user defined password and a salt.
        /// </summary>
        /// <param name="password"></param>
        /// <param name="salt"></param>
        public TripleDESEncryptor(String password, byte[] salt)
        {
            fPassword = password;
            fSalt = salt;
        }

        private byte[] iEncrypt(byte[] data, byte[] key, byte[] iv)
        {
            MemoryStream msIn = new MemoryStream();
            TripleDES tdes =  TripleDES.Create();

            tdes.Key = key;
            tdes.IV = iv;

            CryptoStream cryptoStream = new CryptoStream(msIn, tdes.CreateEncryptor(), CryptoStreamMode.Write);
            cryptoStream.Write(data,0,data.Length);
            // Close flushes the final padded block into msIn. ToArray still works on a closed
            // MemoryStream.
            cryptoStream.Close();
             
            return msIn.ToArray();
        }
        
        /// <summary>
        /// Encrypts a given string.
        /// </summary>
        /// <param name="data"></param>
        /// <returns>Encrypted string</returns>
        public string Encrypt(string data)
        {
            // Strings are encoded as UTF-16, and Decrypt(string) must decode them the same way.
            // The result is Base64.
            byte[] toEncrypt = System.Text.Encoding.Unicode.GetBytes(data);

            // A new PasswordDeriveBytes on each call makes key and IV always come from the start
            // of the derived stream. The order matters: the first 16 bytes are the key and the
            // next 8 the IV, which is the 3DES block size.
            PasswordDeriveBytes pdb = new PasswordDeriveBytes(fPassword, fSalt);
        
            return Convert.ToBase64String(iEncrypt(toEncrypt, pdb.GetBytes(16), pdb.GetBytes(8)));
           
        }

        /// <summary>
        /// Encrypts a given byte array.
        /// </summary>
        /// <param name="data"></param>
        /// <returns>Encrypted byte array</returns>
        public byte[] Encrypt(byte[] data)
        {
            PasswordDeriveBytes pdb = new PasswordDeriveBytes(fPassword, fSalt);
        
            return iEncrypt(data, pdb.GetBytes(16), pdb.GetBytes(8));
        }

        private byte[] iDecrypt(byte[] data, byte[] key, byte[] iv)
        {
            MemoryStream msIn = new MemoryStream();
            TripleDES tdes =  TripleDES.Create();

            tdes.Key = key;
            tdes.IV = iv;

            CryptoStream cryptoStream = new CryptoStream(msIn, tdes.CreateDecryptor(), CryptoStreamMode.Write);
            cryptoStream.Write(data,0,data.Length);
            // Close strips the padding here. A wrong password or salt usually throws
            // CryptographicException at this point.
            cryptoStream.Close();
             
            return msIn.ToArray();
		}		
        
        /// <summary>
        /// Decrypts a string
        /// </summary>
        /// <param name="data"></param>
        /// <returns>Decrypted string</returns>
        public string Decrypt(string data)
        {
            // Accepts only the Base64 produced by Encrypt(string). The byte overload takes raw
            // cipher bytes instead.
            byte[] toDecrypt = Convert.FromBase64String(data);

            PasswordDeriveBytes pdb = new PasswordDeriveBytes(fPassword, fSalt);
        
            return System.Text.Encoding.Unicode.GetString(iDecrypt(toDecrypt, pdb.GetBytes(16), pdb.GetBytes(8)));
         }

        /// <summary>
        /// Decrypts a given byte array
        /// </summary>
        /// <param name="data"></param>
        /// <returns>Decrypted byte array</returns>
        public byte[] Decrypt(byte[] data)
        {
            PasswordDeriveBytes pdb = new PasswordDeriveBytes(fPassword, fSalt);
        
            return iDecrypt(data, pdb.GetBytes(16), pdb.GetBytes(8));
        }
    
        /// <summary>
        /// Gets/Sets the password for encryption and decryption.
        /// </summary>
        public String Password
        {
            get { return fPassword; }
            set { fPassword = value; }
        }

        /// <summary>
        /// Gets / Sets salt for encryption and decryption
        /// </summary>
        public Byte[] Salt
        {
            get { return fSalt; }
            set { fSalt = value; }
        }
    }
}
