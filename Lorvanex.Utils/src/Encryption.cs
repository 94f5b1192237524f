/*
 * Encrypts and decrypts with Rijndael, either on raw bytes with a caller-supplied key and IV or on
 * strings with a password. The string overloads derive a 32-byte key and a 16-byte IV from the
 * password through PBKDF2 with a fixed salt, then call the byte overloads. Text therefore decrypts
 * only with the password it was encrypted with. Strings become UTF-16 bytes, and the ciphertext is
 * carried as Base64.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Lorvanex.Utils
{
    /* Shorthand for encrypting/decrypting a string */
    public static class Encryption
    {
        private const string defaultPassword = "DEFAULT_PASSWORD_PLACEHOLDER";

        public static byte[] Encrypt(byte[] clearData, byte[] key, byte[] iv)
        {
            byte[] encryptedBytes;
            using (MemoryStream ms = new MemoryStream())
            {
                using (Rijndael alg = Rijndael.Create())
                {
                    alg.Key = key;
                    alg.IV = iv;
                    // Closing the CryptoStream flushes the final padded block into ms, so ToArray
                    // must come after Close or the last block would be lost.
                    CryptoStream cs = new CryptoStream(ms, alg.CreateEncryptor(), CryptoStreamMode.Write);
                    cs.Write(clearData, 0, clearData.Length);
                    cs.Close();
                    encryptedBytes = ms.ToArray();
                }
            }
            return encryptedBytes;
        }

        public static string Encrypt(string clearText, string password = Encryption.defaultPassword)
        {
            byte[] clearBytes = Encoding.Unicode.GetBytes(clearText);
            byte[] encryptedBytes;
            using (Rfc2898DeriveBytes pdb = new Rfc2898DeriveBytes(password, new byte[] { 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08, 0x09, 0x0a, 0x0b, 0x0c, 0x0d }))
            {
                // Key bytes are drawn before IV bytes from one derived stream; Decrypt draws them
                // in the same order, otherwise the pair would differ.
                encryptedBytes = Encryption.Encrypt(clearBytes, pdb.GetBytes(32), pdb.GetBytes(16));
            }
            return Convert.ToBase64String(encryptedBytes);
        }

        public static byte[] Decrypt(byte[] cipherData, byte[] key, byte[] iv)
        {
            byte[] decryptedBytes;
            try
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    using (Rijndael alg = Rijndael.Create())
                    {
                        alg.Key = key;
                        alg.IV = iv;
                        CryptoStream cs = new CryptoStream(ms, alg.CreateDecryptor(), CryptoStreamMode.Write);
                        cs.Write(cipherData, 0, cipherData.Length);
                        cs.Close();
                        decryptedBytes = ms.ToArray();
                    }
                }
            } catch (Exception e)
            {
                // Any failure, such as a wrong key or bad padding, yields the bytes of this
                // message instead of an exception.
                decryptedBytes = new ASCIIEncoding().GetBytes("Unable to Decrypt the string: " + e.Message);
            }
            return decryptedBytes;
        }

        public static string Decrypt(string cipherText, string password = Encryption.defaultPassword)
        {
            // Null or empty input returns an empty string before Base64 decoding; malformed Base64
            // still throws.
            if (String.IsNullOrEmpty(cipherText))
            {
                return "";
            }
            byte[] decryptedBytes;
            byte[] cipherBytes = Convert.FromBase64String(cipherText);
            using (Rfc2898DeriveBytes pdb = new Rfc2898DeriveBytes(password, new byte[] { 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08, 0x09, 0x0a, 0x0b, 0x0c, 0x0d }))
            {
                decryptedBytes = Encryption.Decrypt(cipherBytes, pdb.GetBytes(32), pdb.GetBytes(16));
            }
            return Encoding.Unicode.GetString(decryptedBytes);
        }
    }
}
