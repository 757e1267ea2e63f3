/*
 * Returns the MD5 of the string's UTF-8 bytes as 32 lower-case hex digits, made by stripping the
 * dashes from BitConverter's output; null or empty input, or any failure, comes back unchanged.
 */
using System.Security.Cryptography;
using System.Text;

namespace FTLib
{
    public static class HashUtils
    {
        public static string GetMd5Hash(string str)
        {
            try
            {
                if (string.IsNullOrEmpty(str) == false)
                {
                    using (MD5 md5Hash = MD5.Create())
                    {
                        byte[] data = md5Hash.ComputeHash(Encoding.UTF8.GetBytes(str));
                        return System.BitConverter.ToString(data).Replace("-", "").ToLower();
                    }
                }
            }
            catch { }
            return str;
        }
    }
}
