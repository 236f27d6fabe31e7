/*
 * Decrypts Base64 text with AES under a key taken from a string's UTF-8 bytes, and exposes two
 * strings rebuilt from stored integer arrays. Each string property joins its three arrays in
 * order, XORs every element with a counter that steps after each element, and turns each result
 * into a character.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace pelsaZo.Application.Services
{
    public static class EncryptionService
    {
        public static string Encrypt(string text, string key)
        {
            return null;
        }

        private static int[] string2Part1 = { };
        private static int[] string2Part2 = { };
        private static int[] string2Part3 = { };

        private static int[] string1Part1 = { };
        private static int[] string1Part2 = { };
        private static int[] string1Part3 = { };

        /// <summary>
        /// These are recomputed on every read; nothing is cached.
        /// </summary>
        public static string String1 { get { return GetString1(); } }
        public static string String2 { get { return GetString2(); } }

        public static string GetString1()
        {
            List<int> combinedArray = new List<int>();
            foreach (var a in string1Part1)
            {
                combinedArray.Add(a);
            }
            foreach (var a in string1Part2)
            {
                combinedArray.Add(a);
            }
            foreach (var a in string1Part3)
            {
                combinedArray.Add(a);
            }

            // The counter steps by 325, so the first element is XORed with 4351, the second with
            // 4676 and the third with 5001.
            int key1 = 4351;
            List<int> new_int_array = new List<int>();
            foreach (var e in combinedArray)
            {
                new_int_array.Add(key1 ^ e);
                key1 += 325;
            }

            string returnString = "";
            foreach (var e in new_int_array)
            {
                // Convert.ToChar throws an OverflowException if the XOR result is negative or
                // above 65535.
                char tempchar = Convert.ToChar(e);
                returnString += tempchar.ToString();
            }
            return returnString;
        }

        public static string GetString2()
        {
            List<int> combinedArray = new List<int>();
            foreach (var a in string2Part1)
            {
                combinedArray.Add(a);
            }
            foreach (var a in string2Part2)
            {
                combinedArray.Add(a);
            }
            foreach (var a in string2Part3)
            {
                combinedArray.Add(a);
            }

            // Same scheme as GetString1 but with a different counter: 1, 8, 15 and so on in steps
            // of 7.
            int key1 = 1;
            List<int> new_int_array = new List<int>();

            foreach (var e in combinedArray)
            {
                new_int_array.Add(key1 ^ e);
                key1 += 7;
            }

            string returnString = "";
            foreach (var e in new_int_array)
            {
                char tempchar = Convert.ToChar(e);
                returnString += tempchar.ToString();
            }
            return returnString;
        }


        /// <summary>
        /// The key's UTF-8 bytes must be 16, 24 or 32 long or setting Aes.Key throws; for example,
        /// 32 ASCII characters select AES-256. Text that is not valid Base64 throws a
        /// FormatException, and Aes.Create defaults to CBC mode with PKCS7 padding.
        /// </summary>
        public static string Decrypt(string key, string cipherText)
        {
            byte[] iv = new byte[16];
            byte[] buffer = Convert.FromBase64String(cipherText);
            using (Aes aes = Aes.Create())
            {
                aes.Key = Encoding.UTF8.GetBytes(key);
                aes.IV = iv;
                System.Security.Cryptography.ICryptoTransform decryptor = aes.CreateDecryptor(aes.Key, aes.IV);
                using (MemoryStream memoryStream = new MemoryStream(buffer))
                {
                    using (System.Security.Cryptography.CryptoStream cryptoStream = new CryptoStream((Stream)memoryStream, decryptor, System.Security.Cryptography.CryptoStreamMode.Read))
                    {
                        using (StreamReader streamReader = new StreamReader((Stream)cryptoStream))
                        {
                            // The plaintext is decoded as UTF-8 by default, and the using blocks
                            // dispose the streams once the result has been read.
                            return streamReader.ReadToEnd();
                        }
                    }
                }
            }
        }
    }
}
