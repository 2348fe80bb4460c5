/*
 * Hash draws a 16-byte random salt, derives 32 bytes by PBKDF2 with 10000 iterations and writes
 * the format described below. Verify re-derives using the iteration count and salt stored in that
 * string, then compares the results. Derive turns a null password into an empty one.
 */
using System;
using System.Security.Cryptography;

namespace Application.Security.PasswordHashing
{
    /// <summary>
    /// Salted PBKDF2 password hashes. The hash string carries its own iteration count and salt:
    /// "PBKDF2$iterations$salt$hash", salt and hash in Base64.
    /// </summary>
    public static class SecurePasswordHasher
    {
        private const int SaltSize = 16;
        private const int HashSize = 32;
        private const int Iterations = 10000;

        public static string Hash(string password)
        {
            var salt = new byte[SaltSize];
            using (var rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(salt);
            }
            var hash = Derive(password, salt, Iterations);
            return string.Format("PBKDF2${0}${1}${2}", Iterations, Convert.ToBase64String(salt), Convert.ToBase64String(hash));
        }

        public static bool Verify(string password, string hashedPassword)
        {
            // Null, text without exactly four $-separated parts, or a different first part all
            // count as a plain mismatch. Bad Base64 or a non-numeric count instead throws from the
            // Convert calls.
            var parts = (hashedPassword ?? "").Split('$');
            if (parts.Length != 4 || parts[0] != "PBKDF2")
            {
                return false;
            }
            var salt = Convert.FromBase64String(parts[2]);
            var expected = Convert.FromBase64String(parts[3]);
            var actual = Derive(password, salt, Convert.ToInt32(parts[1]));
            // diff starts non-zero when the lengths differ. The loop then ORs every byte
            // difference without stopping early, so the time taken does not depend on where the
            // first mismatch lies.
            var diff = expected.Length ^ actual.Length;
            for (int i = 0; i < expected.Length && i < actual.Length; i++)
            {
                diff |= expected[i] ^ actual[i];
            }
            return diff == 0;
        }

        private static byte[] Derive(string password, byte[] salt, int iterations)
        {
            using (var pbkdf2 = new Rfc2898DeriveBytes(password ?? "", salt, iterations))
            {
                return pbkdf2.GetBytes(HashSize);
            }
        }
    }
}
