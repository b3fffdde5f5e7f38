using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Zentavio.Core
{
    /// <summary>Appends lines to the product's log file.</summary>
    public class SimpleLogger
    {
        public static readonly SimpleLogger Instance = new SimpleLogger();

        /// <summary>The log file; the environment variable ZENTAVIO_LOG_FILE overrides the default in the temp folder.</summary>
        public static string LogFile
        {
            get
            {
                string file = Environment.GetEnvironmentVariable("ZENTAVIO_LOG_FILE");
                return string.IsNullOrEmpty(file) ? Path.Combine(Path.GetTempPath(), "Zentavio.log") : file;
            }
        }

        protected void Append(string level, string text)
        {
            lock (typeof(SimpleLogger))
            {
                File.AppendAllText(LogFile, string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} {1} {2}{3}", DateTime.Now, level, text, Environment.NewLine));
            }
        }

        public void WriteNormal(string text)
        {
            Append("INFO ", text);
        }
    }

    public class ZentavioLogger : SimpleLogger
    {
        public static new readonly ZentavioLogger Instance = new ZentavioLogger();

        public void WriteError(string format, params object[] args)
        {
            Append("ERROR", string.Format(format, args));
        }
    }

    public static class Crypto
    {
        /// <summary>
        /// Decrypts base64 text encrypted with AES-256 (CBC, PKCS7), the key derived from pwHash and
        /// saltKey (PBKDF2), the IV the 16 characters of viKey.
        /// </summary>
        public static string Decrypt(string cipher, string pwHash, string saltKey, string viKey)
        {
            byte[] cipherBytes = Convert.FromBase64String(cipher);
            byte[] key = new Rfc2898DeriveBytes(pwHash, Encoding.ASCII.GetBytes(saltKey)).GetBytes(32);
            using (Aes aes = Aes.Create())
            using (ICryptoTransform decryptor = aes.CreateDecryptor(key, Encoding.ASCII.GetBytes(viKey)))
            {
                byte[] plain = decryptor.TransformFinalBlock(cipherBytes, 0, cipherBytes.Length);
                return Encoding.UTF8.GetString(plain);
            }
        }
    }
}
