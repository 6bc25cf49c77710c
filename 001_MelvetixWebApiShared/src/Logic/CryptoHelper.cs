/*
 * Small factories and wrappers for keyed hashes: HMAC instances built from a key, and hashing of a
 * string's ASCII bytes with any given algorithm. The returned HMAC objects are disposable and
 * owned by the caller.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Melvetix.WebApi.Shared.Logic
{
    public static class CryptoHelper
    {
        public static HMACSHA256 GetHMACSHA256(string key)
        {
            return new HMACSHA256()
            {
                Key = GetAsciiBytes(key)
            };
        }
        public static HMACSHA256 GetHMACSHA256(byte[] key)
        {
            return new HMACSHA256()
            {
                Key = key
            };
        }
        public static HMACSHA512 GetHMACSHA512(byte[] key)
        {
            return new HMACSHA512()
            {
                Key = key
            };
        }
        /// <summary>
        /// Encoding.ASCII replaces each non-ASCII character with '?', so distinct strings such as
        /// "é" and "ü" give the same bytes.
        /// </summary>
        public static byte[] GetAsciiBytes(string value)
        {
            return Encoding.ASCII.GetBytes(value);
        }
        public static string GetHashValueString(string toHash,HashAlgorithm hashAlgorithm)
        {
            return GetHashValue(toHash, hashAlgorithm).ToBase64String();
        }
        public static byte[] GetHashValue(string toHash, HashAlgorithm hashAlgorithm)
        {
            var asciiBytes = GetAsciiBytes(toHash);
            var retBytes = hashAlgorithm.ComputeHash(asciiBytes);
            return retBytes;
        }
        
    }
}
