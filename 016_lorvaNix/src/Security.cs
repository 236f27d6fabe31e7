/*
 * Encrypts and decrypts strings with a caller-supplied symmetric algorithm, using its key, IV and
 * mode as set. Text is written through a CryptoStream into a memory buffer and returned as Base64.
 * Decrypt reverses this from Base64 back to text. Each transform is created on first use and then
 * reused for later calls.
 */
using System;
using System.Linq;

using System.IO;
using System.Security.Cryptography;
using System.Xml.Serialization;

namespace lorvaNix
{
	internal class Security
	{

		private SymmetricAlgorithm _encryptMgr = null;

		private bool _toBase64 = true;

		private ICryptoTransform _decryptor = null;

		private ICryptoTransform _encryptor = null;

		public ICryptoTransform Decryptor
		{
			get
			{
				if (_decryptor == null)
					_decryptor = _encryptMgr.CreateDecryptor();
				return _decryptor;
			}
		}

		public ICryptoTransform Encryptor
		{
			get
			{
				if (_encryptor == null)
					_encryptor = _encryptMgr.CreateEncryptor();
				return _encryptor;
			}
		}

		internal Security(SymmetricAlgorithm encryptMgr,bool toBase64=true)
		{
			_encryptMgr = encryptMgr;
			_toBase64 = toBase64;
		}
		public byte[] Encrypt(string text)
		{
			using (MemoryStream teStream = new MemoryStream())
			{
				using (CryptoStream csEncrypt = new CryptoStream(teStream, Encryptor, CryptoStreamMode.Write))
				{
					using (StreamWriter swEncrypt = new StreamWriter(csEncrypt))
						swEncrypt.Write(text);
					// ToArray runs after the writer's using block has closed the CryptoStream,
					// which writes the final padded block; reading earlier would miss it.
					return teStream.ToArray();
				}
			}
		}
		public string StringEncrypt(string text)
		{
			if (_toBase64)
				return Convert.ToBase64String(Encrypt(text));
			// Decrypt always expects Base64, so the ciphertext is returned in that form here too.
			return Convert.ToBase64String(Encrypt(text));
		}

		public string Decrypt(string encText)
		{
			byte[] encBytes = Convert.FromBase64String(encText);
			using (MemoryStream cipherStream = new MemoryStream(encBytes))
			{
				using (CryptoStream decryptStream = new CryptoStream(cipherStream, Decryptor, CryptoStreamMode.Read))
				{
					using (StreamReader srDecrypt = new StreamReader(decryptStream))
						return srDecrypt.ReadToEnd();
				}
			}
		}
	}
}
