/*
 * Downloads an encrypted device key, decrypts it locally, and writes the two parts it contains
 * into a registry key under HKEY_LOCAL_MACHINE. GetDeviceKey drives the flow. It validates the
 * request, asks the repository for the ciphertext, and calls DecryptString with the request's
 * DeviceId and ServiceId as key material. It then splits the plain text at colons, protects one
 * part with machine-scope DPAPI and stores both values. No authorization value is written onto the
 * request here, so it reaches the repository as the caller built it.
 */
using pelsaZo.emsWebApi.gateway.Requests;
using Microsoft.Win32;
using System;
using System.IO;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text;

namespace pelsaZo.emsWebApi.gateway
{
    /// <summary>
    /// The DeviceKeyService class requests the device key from the pelsaZoAPI server through the DeviceKeyRepository class
    /// and stores the decrypted key values in the local machine registry
    /// </summary>
    public class DeviceKeyService : IDeviceKeyService
    {        
        private readonly IDeviceKeyRepository _deviceKeyRepository;        
        private readonly IBasicAuthorizationService _basicAuthorizationService;
        /// <summary>
        /// Modular constructor
        /// </summary>
        /// <param name="deviceKeyRepository"></param>
        public DeviceKeyService(IDeviceKeyRepository deviceKeyRepository)
        {
            _deviceKeyRepository = deviceKeyRepository ?? throw new ArgumentNullException(nameof(deviceKeyRepository));
        }

        public void GetDeviceKey(GetDeviceKeyRequest request)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }


            if (string.IsNullOrWhiteSpace(request.DeviceId))
            {
                throw new ArgumentException("DeviceId cannot be a null or empty string.", nameof(request.DeviceId));
            }

            if (string.IsNullOrWhiteSpace(request.ServiceId))
            {
                throw new ArgumentException("ServiceId cannot be 0 or less than zero.", nameof(request.ServiceId));
            }

            var deviceKey = _deviceKeyRepository.GetDeviceKey(request);
            // The decrypted text must contain a colon, otherwise reading index 1 throws
            // IndexOutOfRangeException. With a:b:c, a becomes encryptionKey, b becomes sqlPass and
            // c is ignored.
            var decrypedKeyArr = DecryptString(deviceKey, request.DeviceId, request.ServiceId).Split(':');
            string encryptionKey = decrypedKeyArr[0];
            string sqlPass = decrypedKeyArr[1];
            // Only the second part is protected: it is turned into ASCII bytes, protected by DPAPI
            // with LocalMachine scope and these purpose strings, then Base64 encoded. Reading it
            // back needs the same purpose strings and scope. The first part is stored as plain
            // text.
            string passEncrypted = Convert.ToBase64String(new DpapiDataProtector
                (
                "EvteZa",
                "SQLite Password",
                "Reasons"
                )
            { Scope = DataProtectionScope.LocalMachine }.Protect(Encoding.ASCII.GetBytes(sqlPass)));

            RegistryKey parentKey = Registry.LocalMachine;
            // This access rule grants the local SID read and write rights on the key, with no
            // inheritance to subkeys, and is passed to CreateSubKey.
            RegistrySecurity registrySecurity = new RegistrySecurity();
            SecurityIdentifier securityIdentifier = new SecurityIdentifier(WellKnownSidType.LocalSid, null);
            registrySecurity.AddAccessRule(new RegistryAccessRule(
                securityIdentifier, RegistryRights.ReadKey | RegistryRights.WriteKey,
                InheritanceFlags.None,
                PropagationFlags.None, AccessControlType.Allow));

            // CreateSubKey opens the key if it already exists and creates it otherwise, so
            // repeated calls overwrite the two values below.
            RegistryKey key = parentKey.CreateSubKey
                (
                "SOFTWARE\\evteZa\\pelsaZo\\4.0",
                RegistryKeyPermissionCheck.Default,
                registrySecurity
                );

            key.SetValue("DeviceKey", passEncrypted, RegistryValueKind.String);
            key.SetValue("dbEncryption", encryptionKey, RegistryValueKind.String);
            key.Close();
            key.Dispose();
            parentKey.Close();
            parentKey.Dispose();
            decrypedKeyArr = null;
            passEncrypted = string.Empty;
        }

       /// <summary>
       /// Reverses AES encryption of Base64 text. The key is the SHA-256 hash of the key string,
       /// giving 32 bytes for AES-256. The IV is the MD5 hash of the IV string, giving the 16 bytes
       /// of an AES block. The Aes defaults of CBC mode and PKCS7 padding apply, and GetDeviceKey
       /// passes DeviceId as key and ServiceId as IV. Text that is not valid Base64 throws
       /// FormatException, and a wrong key usually fails on padding with CryptographicException.
       /// </summary>
       static string DecryptString(string encryptedText, string key, string IV)
        {
            if (string.IsNullOrWhiteSpace(encryptedText))
            {
                throw new ArgumentNullException(nameof(encryptedText));
            }

            if (string.IsNullOrWhiteSpace(key))
            {
                throw new ArgumentNullException(nameof(key));
            }

            if (string.IsNullOrWhiteSpace(IV))
            {
                throw new ArgumentNullException(nameof(IV));
            }

            var decryptedString = string.Empty;
            using (Aes aes = Aes.Create())
            {
                var keyBytes = SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes(key));
                var vectorBytes = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(IV));

                aes.Key = keyBytes;
                aes.IV = vectorBytes;

                ICryptoTransform decryptor = aes.CreateDecryptor(aes.Key, aes.IV);
                using (MemoryStream msDecrypt = new MemoryStream(Convert.FromBase64String(encryptedText)))
                {
                    using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                    {
                        // StreamReader decodes the plaintext bytes using its default UTF-8
                        // encoding.
                        using (StreamReader streamReader = new StreamReader(csDecrypt))
                            decryptedString = streamReader.ReadToEnd();
                    }
                }
            }

            return decryptedString;
        }

        /// <summary>
        /// Dispose method for the class
        /// </summary>
        public void Dispose()
        {
            this._basicAuthorizationService?.Close();
        }
    }
}
