using UnityEngine;
using System;
using System.IO;
using System.Security;
using System.Security.Cryptography;
using System.Text;

// Good ol' Caveman Encryption
// http://forum.unity3d.com/threads/10253-How-can-I-increase-name-value-pairs-security-in-PlayerPrefs

public class EncryptedData : MonoBehaviour {
	private static string secretKey = "KEY_PLACEHOLDER"; 
	private static string _privateIV	= "1234567890111213";	 	// 16 bytes (128 bits)
	
	public enum encryptionTypes { type3DES, typeRIJNDAEL };
	/// <summary>
	/// Initialize overwrites this, so the starting value only matters before the first call.
	/// </summary>
	private static encryptionTypes _platformEncryption = encryptionTypes.type3DES;
	private static bool _initialized = false;

	/// <summary>
	/// Only iPhone uses 3DES; every other platform, the editor included, uses Rijndael.
	/// </summary>
	public static encryptionTypes GetEncryptionType() {
		// Rijndael is the default.  On iPhone 3DES is used, which requires
		// the key to be 16 or 24 bytes.
		encryptionTypes retType = encryptionTypes.typeRIJNDAEL;
		
		if( Application.platform == RuntimePlatform.IPhonePlayer ) {
			retType = encryptionTypes.type3DES;
		}
		
		return retType;
	}

	/// <summary>
	/// Runs once; every public entry point calls it first, so the key and IV are trimmed before any
	/// use.
	/// </summary>
	public static void Initialize() {
		if( _initialized )
			return;
		string innerBuddy;
		string startBuddy = "KEY_PART1";
		string wingMan = "KEY_PART3";
		
		_platformEncryption = GetEncryptionType();
		
		// Looks like inner buddy was left out.  Hide it here...
		innerBuddy = "KEY_PART_TWO__";
		
		// The key is the three parts joined in this order; changing a part or the order makes
		// earlier ciphertext unreadable.
		secretKey = startBuddy + innerBuddy + wingMan;
		
		// The joined key needs at least 24 characters for 3DES, or 32 for Rijndael, or Substring
		// throws.
		if( _platformEncryption == encryptionTypes.type3DES ) {
			// Must not make secret key longer than 24 bytes or shorter
			// than 16 bytes.  Have to edit IV as well.
			secretKey = secretKey.Substring(0,24);
			// 3DES has a 64-bit block, so the IV is cut to 8 bytes; Rijndael keeps all 16 for its
			// 128-bit block.
			_privateIV = _privateIV.Substring(0,8);
		} else if (_platformEncryption == encryptionTypes.typeRIJNDAEL ) {
			// IV edits not necessary for rijndael.  Must keep secret on
			// 32 bytes.
			secretKey = secretKey.Substring(0,32);
		}
		
		_initialized = true;
	}

	/// <summary>
	/// Returns null when decryption fails; null or empty input throws instead.
	/// </summary>
	public static string Decrypt( string encrypted ) {
		Initialize();
		
		return _DecryptString( encrypted, secretKey );
	}

	/// <summary>
	/// The same text always gives the same 24-character string, a 16-byte MD5 digest in Base64.
	/// </summary>
	public static string HashLocal( string plainText ) {
		Initialize();
		plainText += "SALT_PLACEHOLDER";
		return Convert.ToBase64String(MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(plainText)));
	}
	
	// I/O Stolen a bit from
	// http://msdn.microsoft.com/en-us/library/system.security.cryptography.aescryptoserviceprovider%28v=vs.100%29.aspx
	// Given a string that was originally produced via a _EncryptString,
	// and the passphrase in sharedSecret, return the original string
	private static string _DecryptString(string cipherText, string sharedSecret)
	{
		// These throws sit outside the try, so they reach the caller instead of being logged.
		if (string.IsNullOrEmpty(cipherText))
			throw new ArgumentNullException("cipherText");
		if (string.IsNullOrEmpty(sharedSecret))
			throw new ArgumentNullException("sharedSecret");
		
		// Declare the stream used to decrypt to an in memory
		// array of bytes and return a string.
		string plaintext = null;
		
		// Algorithm object used to decrypt the data.
		SymmetricAlgorithm aesAlg = null;

		try
		{
			if( _platformEncryption == encryptionTypes.type3DES ) {
				TripleDESCryptoServiceProvider d3desAlg = new TripleDESCryptoServiceProvider() {
					KeySize = 128,
					BlockSize = 64,
				};
				aesAlg = d3desAlg;
			} else {
				RijndaelManaged rDaelAlg = new RijndaelManaged() {
					KeySize = 128
				};
				aesAlg = rDaelAlg;
			}


			// No comment...
			byte[] spagKey = System.Text.Encoding.Default.GetBytes(sharedSecret);
			// Byte counts match character counts only for single-byte text, and the key and IV
			// sizes rely on that.
			byte[] flDaSpagIV = System.Text.Encoding.Default.GetBytes(_privateIV);
			// Assigning Key resets KeySize to the key's length, so 24 bytes gives 192-bit 3DES and
			// 32 bytes 256-bit Rijndael.
			aesAlg.Key = spagKey;
			aesAlg.IV = flDaSpagIV;
			
			// Create a decrytor to perform the stream transform.
			
			ICryptoTransform decryptor = aesAlg.CreateDecryptor(spagKey, flDaSpagIV);
			
			//Convert from base 64 to string
			// Create the streams used for decryption.
			byte[] bytes = Convert.FromBase64String(cipherText);
			using (MemoryStream msDecrypt = new MemoryStream(bytes))
			{
				using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
				{
					using (StreamReader srDecrypt = new StreamReader(csDecrypt))
					{
						// Read the decrypted bytes from the decrypting stream
						// and place them in a string.
						plaintext = srDecrypt.ReadToEnd();
					}
				}
			}
		}
		catch (Exception e) {
			// Bad Base64, a wrong key or bad padding all end here; only the editor logs, and null
			// is returned.
			if (Application.isEditor) {
				Debug.LogError("Exception in _DecryptString decryption.  Input string: " + cipherText + "\nException = " + e.ToString());
			}
		}
		finally
		{
			// Clear the algorithm object.
			if (aesAlg != null)
				aesAlg.Clear();
		}
		
		
		return plaintext;
		
	}
	
	// Package up unencrypted as a string, pass out an opaque string
	// which can be decrypted via Decrypt.
	public static string Encrypt( string unencrypted ) {
		Initialize();
		return _EncryptString( unencrypted, secretKey );
	}
	
	// Stolen a bit from
	// http://msdn.microsoft.com/en-us/library/system.security.cryptography.aescryptoserviceprovider%28v=vs.100%29.aspx
	// Encrypt plainText such that only a string using the same passphrase
	// and then passed through _DecryptString can get the original result.
	private static string _EncryptString(string plainText, string sharedSecret)
	{
		// Empty text throws rather than encrypting to an empty result.
		if (string.IsNullOrEmpty(plainText))
			throw new ArgumentNullException("plainText");
		if (string.IsNullOrEmpty(sharedSecret))
			throw new ArgumentNullException("sharedSecret");
		
		string outStr = null;                       // Encrypted string to return
		SymmetricAlgorithm aesAlg = null;              // Algorithm object used to encrypt the data.
		
		try
		{
			if( _platformEncryption == encryptionTypes.type3DES ) {
				TripleDESCryptoServiceProvider d3desAlg = new TripleDESCryptoServiceProvider() {
					KeySize = 128,
					BlockSize = 64,
				};
				aesAlg = d3desAlg;
			} else {
				RijndaelManaged rDaelAlg = new RijndaelManaged() {
					KeySize = 128
				};
				aesAlg = rDaelAlg;
			}
			
			// Overkill line...
			byte[] spagKey = System.Text.Encoding.Default.GetBytes(sharedSecret);
			byte[] flDaSpagIV = System.Text.Encoding.Default.GetBytes(_privateIV);
			aesAlg.Key = spagKey;
			aesAlg.IV = flDaSpagIV;
			
			// Create an encryptor to perform the stream transform.
			ICryptoTransform encryptor = aesAlg.CreateEncryptor(spagKey, flDaSpagIV);

			// Create the streams used for encryption.
			using (MemoryStream msEncrypt = new MemoryStream())
			{
				using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
				{
					using (StreamWriter swEncrypt = new StreamWriter(csEncrypt))
					{
						swEncrypt.Write(plainText);
					}
				}
				
				// Read only after the writer and crypto stream are disposed, which writes the
				// final padded block.
				outStr = Convert.ToBase64String(msEncrypt.ToArray());
			}
		}
		catch {
			// Any failure returns null; only the editor logs it.
			if (Application.isEditor) {
				Debug.Log("Exception in _EncryptString encryption.");
			}
		}
		finally
		{
			// Clear the algorithm object.
			if (aesAlg != null)
				aesAlg.Clear();
		}
		
		// Return the encrypted bytes from the memory stream.
		return outStr;
		
	}


}
