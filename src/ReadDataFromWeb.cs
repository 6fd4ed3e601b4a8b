using System;
using System.Collections;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/// <summary>
/// Class that provides the means of reading a file from a website.
/// </summary>
public class ReadDataFromWeb : MonoBehaviour
{
	// Shared secret between both the server and client.
	private string secretKey = "SECRET_KEY_PLACEHOLDER";
	private string suffix = "SUFFIX_PH";
	private string prefix = "PREFIX_PH";

	// Encryption types for the file being downloaded.
	enum encryptionTypes
	{
		type3DES,       // 3DES
		typeRIJNDAEL    // Rijndael.
	};

	// iOS platforms will be 3des, android platforms will be Rijndael...
	private static encryptionTypes _platformEncryption;

	// Events passing out the data to anyone interested.
	public static event Action<string> DataReceived;
	/// <summary>
	/// This is a plain delegate field, not an event. The sender passed to it is this instance.
	/// </summary>
	public static EventHandler DataReadFailed;

	// Public/Private IV
	private static string _privateIV = "1234567890111213";

	void NETLOG(string str)
	{
	}

	///<summary>
	///Start this instance.
	///</summary>
	void Start()
	{
		// The platform picks the cipher: iPhone uses 3DES and every other platform uses Rijndael.
		// _SendQuery tells the server the same choice through the device field.
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			_platformEncryption = encryptionTypes.type3DES;
		}
		else
		{
			_platformEncryption = encryptionTypes.typeRIJNDAEL;
		}

		string serialKey = "MIDDLE_SECRET0";

		secretKey = prefix + serialKey + suffix;

		if (_platformEncryption == encryptionTypes.type3DES)
		{
			// 3DES takes a 24-byte key and an 8-byte IV, so both strings are cut down. Substring
			// throws if the joined secret is shorter than the cut length.
			secretKey = secretKey.Substring(0, 24);
			_privateIV = _privateIV.Substring(0, 8);
		}
		else if (_platformEncryption == encryptionTypes.typeRIJNDAEL)
		{
			// Rijndael takes a 32-byte key and keeps the full IV string.
			secretKey = secretKey.Substring(0, 32);
		}
	}

	public void OnDataReceived(string data)
	{
		if (DataReceived != null)
		{
			DataReceived(data);
		}
	}

	public void OnDataReadFailed()
	{
		if (DataReadFailed != null)
		{
			DataReadFailed(this, new EventArgs());
		}
	}

	/// Retrieve the specified remote file.
	public void SendQuery(string URL)
	{
		// Start must run first, because it sets the cipher and trims the key and IV that
		// decryption uses.
		StartCoroutine(_SendQuery(URL));
	}

	/// <summary>
	/// Posts the device field, waits for the reply, then raises exactly one of DataReceived or
	/// DataReadFailed.
	/// </summary>
	IEnumerator _SendQuery(string URL)
	{
		// Set our form and field data
		WWWForm form = new WWWForm();

		if (_platformEncryption == encryptionTypes.type3DES)
		{
			form.AddField("device", "ios");
		}
		else
		{
			form.AddField("device", "android");
		}

		// Load the URL
		WWW download = new WWW(URL, form);
		yield return download;

		if (download.error != null)
		{
			NETLOG("_SendQuery failed with result: " + download.error);
			OnDataReadFailed();
		}
		else
		{
			// decrypt and return the results...
			NETLOG("_SendQuery returned encrypted result: " + download.text);
			// A reply of zero or one character counts as a failure and is not decrypted.
			if (download.text != null && download.text.Length > 1)
			{
				string sData;
				try
				{
					sData = DecryptString(download.text, secretKey);
				}
				catch (Exception e)
				{
					// Text that is not base64 or not our ciphertext, such as an error page.
					NETLOG("_SendQuery could not decrypt the result: " + e.Message);
					OnDataReadFailed();
					yield break;
				}
				NETLOG("_SendQuery decrypted result: " + sData);
				OnDataReceived(sData);
			}
			else
			{
				OnDataReadFailed();
			}
		}
	}

	/// <summary>
	/// Decrypts the string using the passed in shared secret.
	/// </summary>
	/// <returns>The string.</returns>
	/// <param name="cipherText">The encrypted cipher text.</param>
	/// <param name="sharedSecret">The shared secret.</param>
	private static string DecryptString(string cipherText, string sharedSecret)
	{
		// Empty input throws, and _SendQuery catches that and reports a failed read.
		if (string.IsNullOrEmpty(cipherText))
		{
			throw new ArgumentNullException("cipherText");
		}

		if (string.IsNullOrEmpty    (sharedSecret))
		{
			throw new ArgumentNullException("sharedSecret");
		}

		SymmetricAlgorithm mobjCryptoService = null;

		string Value = null;

		try
		{
			if (_platformEncryption == encryptionTypes.type3DES)
			{
				TripleDESCryptoServiceProvider serviceProvider = new TripleDESCryptoServiceProvider();
				serviceProvider.KeySize = 128;        // in bits
				serviceProvider.BlockSize = 64;

				mobjCryptoService = serviceProvider;
			}
			else
			{
				RijndaelManaged serviceProvider = new RijndaelManaged();
				serviceProvider.KeySize = 128;        // in bits

				mobjCryptoService = serviceProvider;
			}

			byte[] key = Encoding.Default.GetBytes(sharedSecret);
			byte[] iv = Encoding.Default.GetBytes(_privateIV);

			mobjCryptoService.Key = key;
			mobjCryptoService.IV = iv;

			ICryptoTransform decryptor = mobjCryptoService.CreateDecryptor(key, iv);

			// Convert the ciphertext string into a byte array.
			byte[] buffer = Convert.FromBase64String(cipherText);
			using (var ms = new MemoryStream(buffer))
				using (var cs = new CryptoStream(ms, decryptor, CryptoStreamMode.Read))
					using (var sr = new StreamReader(cs))
						Value = sr.ReadToEnd();
		}
		finally
		{
			// Clear runs even when decoding or decrypting throws, so the algorithm is released on
			// every path.
			if (mobjCryptoService != null)
			{
				mobjCryptoService.Clear();
			}
		}
		return Value;
	}

}
