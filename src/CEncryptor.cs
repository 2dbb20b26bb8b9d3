/*
 * Static helpers that encrypt and decrypt bytes, strings and files through Rennevio.AESEncryptor
 * with the 256-bit option, making a fresh encryptor on each call so no state is shared. Encryption
 * turns the input bytes into a cipher string and stores that string as UTF-8 bytes. Decryption
 * reverses this: it decodes the stored UTF-8 bytes back into the cipher string and asks the
 * encryptor for the plain bytes. Output from the encrypt-to-file or encrypt-to-byte methods can be
 * read back by the matching decrypt methods, given the same password.
 */
using System.IO;
using System.Text;
using Rennevio;

public static class CEncryptor
{
    #region 파일 암호화 ############################################
    public static void EncryptFileToFile(string source, string target, string password)
    {
        string FileName = source;
        FileInfo fi = new FileInfo(FileName);
        // If the source file is missing, the method returns without writing anything and without
        // raising an error.
        if (fi.Exists)
        {
            System.IO.FileStream MyFile = System.IO.File.OpenRead(FileName);
            // The whole file is held in memory, sized from the stream length.
            byte[] EscapeData = new byte[MyFile.Length];
            MyFile.Read(EscapeData, 0, (int)MyFile.Length);

            MyFile.Close();

            var enc = new Rennevio.AESEncryptor(password, EncryptionOptions.AESBits.BITS256);
            string pR_cipher = enc.Encrypt(EscapeData);

            // The file holds the cipher string's UTF-8 bytes, not raw cipher bytes, so the decrypt
            // methods must decode UTF-8 before decrypting.
            byte[] strencoder = System.Text.UTF8Encoding.UTF8.GetBytes(pR_cipher);

            //-- 파일쓰기
            using (FileStream fileStream = new FileStream(target, FileMode.Create, FileAccess.Write, FileShare.Read))
            {
                fileStream.Write(strencoder, 0, strencoder.Length);
                fileStream.Flush();
            }
            //--
        }
    }

    public static void EncryptByteToFile(byte[] byteArray, string target, string password)
    {
        // This gives the same file layout as EncryptFileToFile, but it starts from bytes already
        // in memory.
        var enc = new Rennevio.AESEncryptor(password, EncryptionOptions.AESBits.BITS256);
        string pR_cipher = enc.Encrypt(byteArray);

        byte[] strencoder = System.Text.UTF8Encoding.UTF8.GetBytes(pR_cipher);

        //-- 파일쓰기
        using (FileStream fileStream = new FileStream(target, FileMode.Create, FileAccess.Write, FileShare.Read))
        {
            fileStream.Write(strencoder, 0, strencoder.Length);
            fileStream.Flush();
        }
        //--

    }

    public static byte[] EncryptByteToByte(byte[] byteArray, string target, string password)
    {
        var enc = new Rennevio.AESEncryptor(password, EncryptionOptions.AESBits.BITS256);
        string pR_cipher = enc.Encrypt(byteArray);

        // The returned array is the UTF-8 form of the cipher string, which DecryptByteToByte turns
        // back into the plain bytes.
        byte[] strencoder = System.Text.UTF8Encoding.UTF8.GetBytes(pR_cipher);

        return strencoder;
    }

    /// <summary>
    /// The text stays as a string at both ends, so no UTF-8 step is done here.
    /// </summary>
    public static string EncryptStringToString(string str, string password)
    {
        var enc = new Rennevio.AESEncryptor(password, EncryptionOptions.AESBits.BITS256);
        return enc.Encrypt(str);
    }

    public static string DecryptStringToString(string str, string password)
    {
        var enc = new Rennevio.AESEncryptor(password, EncryptionOptions.AESBits.BITS256);
        return enc.Decrypt(str);
    }

    public static byte[] DecryptFileToByte(string source, string password)
    {
        // A missing source gives null rather than an exception, so callers must check the result.
        if (File.Exists(source))
        {
            string FileName = null;
            byte[] a_byteResult = null;
            #region 파일 읽기(Read)
            using (FileStream fs = File.OpenRead(source))
            {
                a_byteResult = new byte[fs.Length];
                fs.Read(a_byteResult, 0, (int)fs.Length);
                UTF8Encoding temp = new UTF8Encoding(true);
                // The decoded text is the cipher string written by the encrypt methods, and
                // FileName holds it here.
                FileName = temp.GetString(a_byteResult);
            }
            #endregion

            var enc = new Rennevio.AESEncryptor(password, EncryptionOptions.AESBits.BITS256);
            return enc.DecryptToBytes(FileName);
        }
        else
        {
            return null;
        }
    }

    public static byte[] DecryptByteToByte(byte[] byteArray, string password)
    {
        // Null input returns null instead of throwing.
        if (byteArray != null)
        {
            string FileName = null;

            UTF8Encoding temp = new UTF8Encoding(true);
            FileName = temp.GetString(byteArray);

            var enc = new Rennevio.AESEncryptor(password, EncryptionOptions.AESBits.BITS256);
            return enc.DecryptToBytes(FileName);
   
        }
        else
        {
            return null;
        }
    }

    public static void DecryptFileToFile(string source, string target, string password)
    {
      
        // If the source is missing, nothing is written and no error is raised.
        if (File.Exists(source))
        {
            string FileName = source;
            byte[] a_byteResult = null;
       
            #region 파일 읽기(Read)
            using (FileStream fs = File.OpenRead(FileName))
            {
                a_byteResult = new byte[fs.Length];
                fs.Read(a_byteResult, 0, (int)fs.Length);

                UTF8Encoding temp = new UTF8Encoding(true);
                FileName = temp.GetString(a_byteResult);
            }
            #endregion

            var enc = new Rennevio.AESEncryptor(password, EncryptionOptions.AESBits.BITS256);
            // The decrypted plain bytes are written to the target unchanged, replacing any file
            // that is already there.
            byte[] byEncoder = enc.DecryptToBytes(FileName);

            #region 파일 쓰기(Write)
			
            using (FileStream fileStream = new FileStream(target, FileMode.Create, FileAccess.Write, FileShare.Read))
            {
                fileStream.Write(byEncoder, 0, byEncoder.Length);
                fileStream.Flush();
            }
			#endregion	
        }
    }	
	#endregion #######################################
}
