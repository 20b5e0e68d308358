/*
 * Produces a salted hash string: the UTF-8 text followed by the salt is hashed with the named
 * algorithm, and the hash followed by the salt is returned as Base64.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace GarneVio.Entities
{
    public class SimpleHash
    {
        public static string ComputeHash(string plainText, string hashAlgorithm, byte[] saltBytes)
        {
            if (saltBytes == null)
            {
                // Without a salt, 4 to 7 nonzero random bytes are generated, since the upper bound
                // of Next is exclusive.
                var rnd = new Random();
                var saltSize = rnd.Next(4, 8);
                saltBytes = new byte[saltSize];
                var rng = new RNGCryptoServiceProvider();
                rng.GetNonZeroBytes(saltBytes);
            }

            var plainTextBytes = Encoding.UTF8.GetBytes(plainText);
            var plainTextWithSaltBytes = new byte[plainTextBytes.Length + saltBytes.Length];

            for (var i = 0; i < plainTextBytes.Length; i++)
            {
                plainTextWithSaltBytes[i] = plainTextBytes[i];
            }

            for (var i = 0; i < saltBytes.Length; i++)
            {
                plainTextWithSaltBytes[plainTextBytes.Length + i] = saltBytes[i];
            }

            if (hashAlgorithm == null)
            {
                hashAlgorithm = "";
            }

            HashAlgorithm hash;
            // Names are matched case-insensitively; a null or unrecognised name falls through to
            // MD5.
            switch (hashAlgorithm.ToUpper())
            {
                case "SHA1":
                    hash = new SHA1Managed();
                    break;
                case "SHA256":
                    hash = new SHA256Managed();
                    break;
                case "SHA384":
                    hash = new SHA384Managed();
                    break;
                case "SHA512":
                    hash = new SHA512Managed();
                    break;
                default:
                    hash = new MD5CryptoServiceProvider();
                    break;
            }

            var hashBytes = hash.ComputeHash(plainTextWithSaltBytes);

            // Appending the salt lets a caller recover it from the output: for SHA256 the first 32
            // decoded bytes are the hash and the rest are the salt. Passing that salt back
            // reproduces the same string.
            var hashWithSaltBytes = new byte[hashBytes.Length + saltBytes.Length];

            for (var i = 0; i < hashBytes.Length; i++)
            {
                hashWithSaltBytes[i] = hashBytes[i];
            }

            for (var i = 0; i < saltBytes.Length; i++)
            {
                hashWithSaltBytes[hashBytes.Length + i] = saltBytes[i];
            }

            return Convert.ToBase64String(hashWithSaltBytes);
        }
    }
}
