/*
 * Converts strings to Base64 AES ciphertext and back, using the same fixed key and IV, built from
 * the two constants, in both directions. Text is UTF-8 encoded before encryption and decoded as
 * UTF-8 afterwards, so DecryptString(EncryptString(s)) returns s.
 */
namespace IXVEVO.Utt.QcConnection
{
    using System.IO;
    using System.Text;
    using System.Security.Cryptography;

    /// <summary>
    /// Encyption relevent methods like encrypt, decrypt string etc
    /// </summary>
    public static class EncryptionUtil
    {
        private const string RgbIvStr = "IV-PLACEHOLDER-1";
        private const string KeyStr = "KEY-PLACEHOLDER-0000000000000000";

        /// <summary>
        /// Get the encrypted string for the given string
        /// </summary>
        /// <param name="clearText">given content</param>
        /// <returns>encrypted string content</returns>
        public static string EncryptString(string clearText)
        {
            byte[] clearBytes = Encoding.UTF8.GetBytes(clearText);
            // Aes.Create defaults to CBC mode with PKCS7 padding; the decryptor strips that
            // padding again.
            SymmetricAlgorithm symmetricAlgorithm = Aes.Create();
            MemoryStream encryptedStream = new MemoryStream();

            byte[] rgbIv = Encoding.ASCII.GetBytes(RgbIvStr);
            // The ASCII byte counts of the key and IV must be valid AES key and block sizes,
            // otherwise CreateEncryptor throws.
            byte[] key = Encoding.ASCII.GetBytes(KeyStr);

            CryptoStream cryptoStream = new CryptoStream(encryptedStream, symmetricAlgorithm.CreateEncryptor(key, rgbIv), CryptoStreamMode.Write);

            cryptoStream.Write(clearBytes, 0, clearBytes.Length);
            // Closing the CryptoStream writes the final padded block, which the ToArray call below
            // needs.
            cryptoStream.Close();

            return System.Convert.ToBase64String(encryptedStream.ToArray());
        }

        /// <summary>
        /// Get the decrypted string for the given encrypted string
        /// </summary>
        public static string DecryptString(string encryptedText)
        {
            // Null or empty input is returned unchanged. Any other input must be valid Base64 of
            // data encrypted with this key, otherwise FromBase64String or the decryptor throws.
            if (string.IsNullOrEmpty(encryptedText))
                return encryptedText;
            byte[] encryptedBytes = System.Convert.FromBase64String(encryptedText);

            MemoryStream clearStream = new MemoryStream();

            SymmetricAlgorithm symmetricAlgorithm = Aes.Create();

            byte[] rgbIv = Encoding.ASCII.GetBytes(RgbIvStr);
            byte[] key = Encoding.ASCII.GetBytes(KeyStr);

            CryptoStream cryptoStream = new CryptoStream(clearStream,
                symmetricAlgorithm.CreateDecryptor(key, rgbIv), CryptoStreamMode.Write);

            cryptoStream.Write(encryptedBytes, 0, encryptedBytes.Length);
            cryptoStream.Close();

            return System.Text.Encoding.UTF8.GetString(clearStream.ToArray());
        }
    }
}
