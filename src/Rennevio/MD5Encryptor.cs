/*
 * Hashes bytes, or a string encoded with the platform default encoding, using MD5, and returns the
 * digest as hyphen-separated hex pairs.
 */
using System;
using System.Text;
using System.Security.Cryptography;

namespace Rennevio
{
    public class MD5Encryptor
    {
        public MD5Encryptor()
        {
        }

        public string GetMD5(byte[] data)
        {
            MD5 Rennevio_MD5   = new MD5CryptoServiceProvider();
            return System.BitConverter.ToString(Rennevio_MD5.ComputeHash (data));
        }

        public string GetMD5(String data)
        {
            return GetMD5(System.Text.Encoding.Default.GetBytes(data));
        }
    }
}
