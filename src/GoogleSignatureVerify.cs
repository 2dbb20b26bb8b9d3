using System;
using System.Security.Cryptography;
using System.Text;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;

/// <summary>
/// Checks in-app purchase signatures as SHA1 with RSA over the ASCII bytes of the message, using
/// the imported public key.
/// </summary>
public class GoogleSignatureVerify
{
	// information I need to keep between calls
	private RSAParameters _rsaKeyInfo;
	
	
	//Constructor 
	public GoogleSignatureVerify()
	{
		
	}
	/// <summary>
	/// Import a base-64 encoded public key from Google → Setting the RSA parameters. 
	/// </summary>
	/// <param name="GooglePublicKey">
	/// The Google public key.
	/// </param>
	public void Init(string GooglePublicKey)
	{
		RsaKeyParameters publicKeyParams = (Org.BouncyCastle.Crypto.Parameters.RsaKeyParameters)PublicKeyFactory.CreateKey(Convert.FromBase64String(GooglePublicKey));
		
		byte[] Exponent = publicKeyParams.Exponent.ToByteArray();
		
		byte[] ModulusArray = publicKeyParams.Modulus.ToByteArray();
		
		// BigInteger.ToByteArray is big-endian two's complement and adds a leading zero byte when
		// the top bit is set. RSAParameters wants the unsigned modulus, so leading zeros are
		// stripped: a 2048-bit modulus comes out as 257 bytes and becomes 256.
		int countZeros = 0;
		for(int i =0; i < ModulusArray.Length; ++i){

			if( ModulusArray[i] == '\0'){
				countZeros++;	

				continue;
			} else {
				break;
			}
		}
		
		
		byte[] ModulusArray2 = new byte[ModulusArray.Length-countZeros];
		Array.Copy(ModulusArray, countZeros, ModulusArray2, 0, ModulusArray.Length-countZeros);
		
		
		_rsaKeyInfo = new RSAParameters { Exponent = Exponent, Modulus = ModulusArray2};
	}
	
	
	
	/// <summary>
	///  Verify the signature and values (the hashed data) returned by IAP
	/// </summary>
	/// <returns>
	/// True if signature is verified; false if the signature cannot be verified.
	/// </returns>
	/// <param name='Message'>
	/// Message.
	/// </param>
	/// <param name='Signature'>
	/// Signature.
	/// </param>
	public bool Verify(string Message, string Signature)
	{
		using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
		{
			rsa.ImportParameters(_rsaKeyInfo);
			
			// ASCII encoding turns non-ASCII characters into '?', so such messages fail
			// verification.
			return rsa.VerifyData(Encoding.ASCII.GetBytes(Message), "SHA1", Convert.FromBase64String(Signature));
		}
	}
}
