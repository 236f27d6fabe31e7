// Stand-in for MDTComm.tripleDES (MDTComm.dll, not served by a package registry): the cipher that turns a
// password or PIN into the form the server and the local USERS table keep. TripleDES, ECB, PKCS7 padding,
// over the UTF-8 text, keyed with the 24 UTF-8 bytes of the stand-in key below; the server stand-in
// (stubs/EmsServer, seed.json settings.cipherKey) uses the same key, so the forms agree.
using System.Security.Cryptography;
using System.Text;

namespace MDTComm
{
    /// <summary>Encrypts text the same way each time, so two encrypted forms can be compared.</summary>
    public class tripleDES
    {
        private const string CipherKey = "pelsaZoStandInCipherKey!";

        /// <summary>
        /// Encrypts the UTF-8 bytes of text. With useHashing the key is first hashed with MD5 (a 16-byte
        /// two-key TripleDES key); without it the 24 key bytes are used as they are (every caller passes false).
        /// </summary>
        public byte[] Encrypt(string text, bool useHashing)
        {
            byte[] key = Encoding.UTF8.GetBytes(CipherKey);
            if (useHashing)
            {
                using (var md5 = MD5.Create())
                {
                    key = md5.ComputeHash(key);
                }
            }

            using (var des = TripleDES.Create())
            {
                des.Key = key;
                des.Mode = CipherMode.ECB;
                des.Padding = PaddingMode.PKCS7;
                byte[] bytes = Encoding.UTF8.GetBytes(text);
                using (var encryptor = des.CreateEncryptor())
                {
                    return encryptor.TransformFinalBlock(bytes, 0, bytes.Length);
                }
            }
        }
    }
}
