using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace ExchangeConnectorSettings
{
    /// <summary>
    /// Symmetric encryption of the stored passwords and activation data. The text is encrypted
    /// with AES under a key derived from the product's passphrase; a new IV leads every result,
    /// and the whole is written as base64 so that the XML files can hold it.
    /// </summary>
    public class Cripto
    {
        private const string PassPhrase = "POP3 conneX Exchange Connector";
        private static readonly byte[] Salt = Encoding.ASCII.GetBytes("VELTADOR.POP3conneX");

        private static Aes CreateAes()
        {
            Aes aes = Aes.Create();
            using (Rfc2898DeriveBytes keyMaker = new Rfc2898DeriveBytes(PassPhrase, Salt, 1000))
                aes.Key = keyMaker.GetBytes(32);
            return aes;
        }

        public static string EncryptString(string PlainText)
        {
            using (Aes aes = CreateAes())
            using (MemoryStream output = new MemoryStream())
            {
                output.Write(aes.IV, 0, aes.IV.Length);
                using (CryptoStream crypto = new CryptoStream(output, aes.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    byte[] data = Encoding.UTF8.GetBytes(PlainText);
                    crypto.Write(data, 0, data.Length);
                }
                return Convert.ToBase64String(output.ToArray());
            }
        }

        /// <summary>
        /// Throws when the text was not made by EncryptString (not base64, too short, bad padding).
        /// </summary>
        public static string DecryptString(string CipherText)
        {
            byte[] data = Convert.FromBase64String(CipherText);
            using (Aes aes = CreateAes())
            {
                byte[] iv = new byte[aes.BlockSize / 8];
                if (data.Length < iv.Length * 2) throw new CryptographicException("The text is not an encrypted value.");
                Array.Copy(data, iv, iv.Length);
                using (ICryptoTransform decryptor = aes.CreateDecryptor(aes.Key, iv))
                    return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data, iv.Length, data.Length - iv.Length));
            }
        }
    }
}
