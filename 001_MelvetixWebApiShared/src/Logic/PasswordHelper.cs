using System;
using System.Security.Cryptography;
namespace Melvetix.WebApi.Shared.Logic
{
    public class PasswordHelper
    {
        public static string GetOAuthPasswordHash(string userName, string password)
        {
            var hmacsha512= CryptoHelper.GetHMACSHA512(Create512BitSalt(userName.Trim().ToLower()));
            var passwordBytes = CryptoHelper.GetAsciiBytes(password);
            var hashBytes = hmacsha512.ComputeHash(passwordBytes);
            var result = hashBytes.ToBase64String();
            return result;
        }
        public static byte[] Create512BitSalt(string value)
        {
            var retFix = new byte[512 >> 3];
            var valueBytes = CryptoHelper.GetAsciiBytes(value);
            for (var i = 0; i < retFix.Length; i++)
            {
                if (i < valueBytes.Length)
                {
                    retFix[i] = valueBytes[i];
                }
                else
                {
                    retFix[i] = byte.MaxValue;
                }
            }
            return retFix;
        }
	
    }
}
