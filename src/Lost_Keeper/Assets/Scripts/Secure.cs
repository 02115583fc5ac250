/*
 * Turns save strings into Base64 AES text and back, with the key and IV computed once in
 * Initialize by hashing two fixed seed strings with SHA-256. Encrypt and Decrypt each build a new
 * Aes object from those stored bytes. Initialize must run before either call, because both read
 * _key and _iv. Both directions use the same key and IV, so Decrypt(Encrypt(s)) gives back s.
 */
using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// 세이브 문자열 암호화 (AES-256-CBC, 결과는 Base64 문자열).
/// </summary>
public class Secure : SSingleton<Secure>
{
	private const string KEY_SEED = "LostKeeper.SaveData.Key";
	private const string IV_SEED = "LostKeeper.SaveData.IV";

	private byte[] _key;
	private byte[] _iv;

	protected override void Initialize()
	{
		using( SHA256 sha = SHA256.Create() )
		{
			_key = sha.ComputeHash( Encoding.UTF8.GetBytes( KEY_SEED ) );
			byte[] ivHash = sha.ComputeHash( Encoding.UTF8.GetBytes( IV_SEED ) );
			_iv = new byte[16];
			// SHA-256 yields 32 bytes, which is the full key for AES-256. The IV must be one
			// 16-byte AES block, so only the first 16 bytes of the second hash are kept.
			Array.Copy( ivHash, _iv, _iv.Length );
		}
	}

	public string Encrypt(string plain)
	{
		if( plain == null ) return null;

		using( Aes aes = Aes.Create() )
		{
			aes.Key = _key;
			aes.IV = _iv;
			using( ICryptoTransform encryptor = aes.CreateEncryptor() )
			{
				byte[] plainBytes = Encoding.UTF8.GetBytes( plain );
				byte[] cipherBytes = encryptor.TransformFinalBlock( plainBytes, 0, plainBytes.Length );
				return Convert.ToBase64String( cipherBytes );
			}
		}
	}

	public string Decrypt(string cipher)
	{
		if( cipher == null ) return null;

		using( Aes aes = Aes.Create() )
		{
			aes.Key = _key;
			aes.IV = _iv;
			using( ICryptoTransform decryptor = aes.CreateDecryptor() )
			{
				byte[] cipherBytes = Convert.FromBase64String( cipher );
				byte[] plainBytes = decryptor.TransformFinalBlock( cipherBytes, 0, cipherBytes.Length );
				return Encoding.UTF8.GetString( plainBytes );
			}
		}
	}
}
