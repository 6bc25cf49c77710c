/*
 * Hashes a password with HMAC-SHA512 keyed by a 64-byte salt made from the user name, and returns
 * the digest through ToBase64String.
 */
using System;
using System.Security.Cryptography;
using System.Text;
namespace Melvetix.WebApi.Shared.Logic
{
    public class PasswordHelper
    {
        public static string GetOAuthPasswordHash(string userName, string password)
        {
            // The name is trimmed and lower-cased first, so "Bob " and "bob" give the same key; a
            // null name throws.
            using (var hmacsha512= CryptoHelper.GetHMACSHA512(Create512BitSalt(userName.Trim().ToLower())))
            {
                // UTF-8 keeps every character apart, and an ASCII password keeps its ASCII bytes.
                var passwordBytes = Encoding.UTF8.GetBytes(password);
                var hashBytes = hmacsha512.ComputeHash(passwordBytes);
                var result = hashBytes.ToBase64String();
                return result;
            }
        }
        public static byte[] Create512BitSalt(string value)
        {
            // 512 >> 3 is 64 bytes: the name's ASCII bytes fill the start and the rest are 255, so
            // "bob" gives 98, 111, 98 and 61 bytes of 255; longer names are cut at 64.
            var salt = new byte[512 >> 3];
            var valueBytes = CryptoHelper.GetAsciiBytes(value);
            for (var i = 0; i < salt.Length; i++)
            {
                if (i < valueBytes.Length)
                {
                    salt[i] = valueBytes[i];
                }
                else
                {
                    salt[i] = byte.MaxValue;
                }
            }
            return salt;
        }
	
    }
}
