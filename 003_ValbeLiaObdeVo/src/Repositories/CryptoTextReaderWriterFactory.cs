/*
 * Opens files as text readers and writers that pass through AES. Every file uses the same static
 * key and IV. The key is derived once from the CryptoFields pass phrase and salt with
 * Rfc2898DeriveBytes, and the IV is the ASCII bytes of CryptoFields.InitVector, so
 * CreateTextReader can read back anything CreateTextWriter wrote. Writers come wrapped in
 * CryptoStreamWriter, whose Close finishes the encrypted stream.
 */
using NLog;
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace ValbeLia.ObdeVo.Repositories
{
    public class CryptoTextReaderWriterFactory : ITextReaderWriterFactory
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private readonly AesCryptoServiceProvider cryptoAlgorithm;
        private static readonly byte[] InitVectorBytes = Encoding.ASCII.GetBytes(CryptoFields.InitVector);
        /// <summary>
        /// BitsInKey of 256 divided by 8 gives 32 bytes, the size of an AES-256 key.
        /// </summary>
        private static readonly byte[] KeyBytes = new Rfc2898DeriveBytes(CryptoFields.PassPhrase,
                                                                         Encoding.ASCII.GetBytes(CryptoFields.SaltValue))
                                                     .GetBytes(CryptoFields.BitsInKey / 8);

        public CryptoTextReaderWriterFactory()
        {
            cryptoAlgorithm = new AesCryptoServiceProvider();
        }

        public TextWriter CreateTextWriter(string pathName)
        {
            // A null or empty path returns null instead of throwing, so callers must check the
            // result.
            if (String.IsNullOrEmpty(pathName))
            {
                return null;
            }

            Logger.Debug("CreateTextWriter - pathName = " + pathName);
            // FileMode.Create truncates an existing file or creates a new one; the returned writer
            // holds the file stream through the CryptoStream.
            return new CryptoStreamWriter(
                new CryptoStream(
                    File.Open(pathName, FileMode.Create),
                    cryptoAlgorithm.CreateEncryptor(KeyBytes, InitVectorBytes),
                    CryptoStreamMode.Write));
        }

        public TextReader CreateTextReader(string pathName)
        {
            if (String.IsNullOrEmpty(pathName))
            {
                return null;
            }

            Logger.Debug("CreateTextReader - pathName = " + pathName);
            // Decrypts with the same key and IV as the writer; FileMode.Open throws if the file
            // does not exist.
            return new StreamReader(
                new CryptoStream(
                    File.Open(pathName, FileMode.Open, FileAccess.Read),
                    cryptoAlgorithm.CreateDecryptor(KeyBytes, InitVectorBytes),
                    CryptoStreamMode.Read));
        }

        private class CryptoStreamWriter : StreamWriter
        {
            private readonly CryptoStream cryptoStream;

            public CryptoStreamWriter(CryptoStream cryptoStream)
                : base(cryptoStream)
            {
                this.cryptoStream = cryptoStream;
            }

            /// <summary>
            /// The writer's buffered text has to reach the CryptoStream before FlushFinalBlock pads
            /// and writes the last block, because nothing more can be encrypted after that;
            /// base.Close then closes the underlying streams.
            /// </summary>
            public override void Close()
            {
                Flush();
                cryptoStream.FlushFinalBlock();
                base.Close();
            }
        }
    }
}
