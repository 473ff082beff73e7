using System.Security.Cryptography;
using System.Text;

namespace BrisaRio.Core.Helper
{
    public class EncryptDecrypt
    {
        private const string PassPhrase = "SolriRa.TorvaDor";

        /// <summary>
        /// The key is the SHA-256 of the pass phrase, 32 bytes, so AES-256 is used. It is
        /// recomputed on every access.
        /// </summary>
        private static byte[] Key => SHA256.HashData(Encoding.UTF8.GetBytes(PassPhrase));

        /// <summary>
        /// Reversible encryption (AES, random IV in front); the Base64 output is safe as one command-line argument.
        /// </summary>
        public static string Encrypt(string plainText)
        {
            try
            {
                using (Aes aes = Aes.Create())
                {
                    aes.Key = Key;
                    // Each Aes instance gets a fresh random IV, so the same text encrypts to
                    // different output each time.
                    byte[] cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(plainText ?? string.Empty), aes.IV);
                    // Output layout is the 16-byte IV followed by the ciphertext, all in Base64.
                    return Convert.ToBase64String(aes.IV.Concat(cipher).ToArray());
                }
            }
            catch (Exception) { throw; }
        }

        public static string Decrypt(string cipherText)
        {
            try
            {
                byte[] data = Convert.FromBase64String(cipherText);
                using (Aes aes = Aes.Create())
                {
                    aes.Key = Key;
                    // The first 16 bytes are read as the IV. Input that is shorter, not Base64, or
                    // wrongly padded throws.
                    return Encoding.UTF8.GetString(aes.DecryptCbc(data.AsSpan(16), data.AsSpan(0, 16)));
                }
            }
            catch (Exception) { throw; }
        }

        /// <summary>
        /// MD5 of the text, upper-case hex.
        /// </summary>
        public static string GetMD5Hash(string input)
        {
            try
            {
                // Always 32 hex characters. Null input hashes the same as an empty string.
                return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input ?? string.Empty)));
            }
            catch (Exception) { throw; }
        }

        /// <summary>
        /// One-way derivation of the activation id from an installation id: upper-case hex in groups of five joined by dashes.
        /// </summary>
        public static string EncryptLicense(string installationID)
        {
            try
            {
                // Keeps the first 25 hex characters of the HMAC. Five groups of five plus four
                // dashes give a 29-character ID.
                string hex = Convert.ToHexString(HMACSHA256.HashData(Key, Encoding.UTF8.GetBytes(installationID ?? string.Empty))).Substring(0, 25);
                return string.Join("-", Enumerable.Range(0, 5).Select(i => hex.Substring(i * 5, 5)));
            }
            catch (Exception) { throw; }
        }
    }
}
