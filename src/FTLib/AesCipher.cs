/*
 * Encrypts and decrypts strings with AES and carries the random IV inside the Base64 result.
 * Encrypt writes the 16-byte IV followed by the ciphertext of the text's UTF-8 bytes. Decrypt
 * reads those first 16 bytes back as the IV and decrypts the rest. The key string's UTF-8 bytes
 * are used directly as the AES key, so they must come to 16, 24 or 32 bytes. Any failure in either
 * method, including a wrong key size, makes it return null.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;

namespace FTLib
{
    public class AesCipher
    {
        public static string Encrypt(string str, string key)
        {
            try
            {
                byte[] iv = new byte[16];

                using (Aes aes = Aes.Create())
                {
                    aes.Key = System.Text.Encoding.UTF8.GetBytes(key);
                    aes.GenerateIV();

                    ICryptoTransform encryptor = aes.CreateEncryptor(aes.Key, aes.IV);
                    using (MemoryStream memoryStream = new MemoryStream())
                    {
                        // The IV is written first and unencrypted, so Decrypt can recover it from
                        // the first 16 bytes without it being passed separately.
                        memoryStream.Write(aes.IV, 0, aes.IV.Length);
                        using (CryptoStream cryptoStream = new CryptoStream((Stream)memoryStream, encryptor, CryptoStreamMode.Write))
                        {
                            using (StreamWriter streamWriter = new StreamWriter((Stream)cryptoStream))
                                streamWriter.Write(str);

                            // Disposing the writer flushes it and closes the CryptoStream, which
                            // writes the final padded block. ToArray still works on the closed
                            // MemoryStream, so the result holds the IV and the whole ciphertext.
                            return Convert.ToBase64String(memoryStream.ToArray());
                        }
                    }
                }
            }
            catch { }

            return default(string);
        }

        public static string Decrypt(string str, string key)
        {
            try
            {
                byte[] iv = new byte[16];
                byte[] buffer = Convert.FromBase64String(str);
                // Input shorter than 16 bytes makes this copy throw, which ends in the null return
                // below.
                Array.Copy(buffer, iv, iv.Length);
                using (Aes aes = Aes.Create())
                {
                    aes.Key = System.Text.Encoding.UTF8.GetBytes(key);
                    aes.IV = iv;
                    ICryptoTransform decryptor = aes.CreateDecryptor(aes.Key, aes.IV);
                    using (MemoryStream memoryStream = new MemoryStream(buffer, iv.Length, buffer.Length - iv.Length))
                    {
                        using (CryptoStream cryptoStream = new CryptoStream((Stream)memoryStream, decryptor, CryptoStreamMode.Read))
                        {
                            using (StreamReader streamReader = new StreamReader((Stream)cryptoStream))
                                return streamReader.ReadToEnd();
                        }
                    }
                }
            }
            catch
            {
            }

            return default(string);
        }
    }
}
