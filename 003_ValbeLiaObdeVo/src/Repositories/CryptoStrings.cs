using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace ValbeLia.ObdeVo.Repositories
{
    /// <summary>
    /// Encrypts strings to base64 and back with AES, using a key derived from the CryptoFields pass
    /// phrase and salt. Encrypt and Decrypt must keep the same byte layout.
    /// </summary>
    public class CryptoStrings
    {
        /// <summary>
        /// Output layout is the IV length as 4 BitConverter bytes, then the IV, then the ciphertext
        /// of the text written as UTF-8. A new AES object has a random IV, so the same input gives
        /// different output on each call. For example, a 16-byte IV is prefixed by 16,0,0,0 on a
        /// little-endian host. "hi" pads to one 16-byte block, so 4+16+16 = 36 bytes encode to 48
        /// base64 characters.
        /// </summary>
        public static string Encrypt(string plainText)
        {
            //
            // Check arguments.
            // 
            if (String.IsNullOrEmpty(plainText))
            {
                // Empty input is rejected as well as null, with the same exception type.
                throw new ArgumentNullException("plainText");
            }

            //
            // Declare the AES object
            // used to encrypt the data.
            //
            AesCryptoServiceProvider crypto = null;

            // This is assigned only after the CryptoStream has been disposed, because disposing it
            // writes the final padded block. If the bytes were taken earlier, the ciphertext would
            // be cut short.
            string result = null;
            try
            {
                //
                // Generate the key from a plaintext key material.
                //
                var key = new Rfc2898DeriveBytes(CryptoFields.PassPhrase,
                                                 Encoding.ASCII.GetBytes(CryptoFields.SaltValue));
                //
                // Create a new AES object.
                //
                crypto = new AesCryptoServiceProvider();

                //
                // Initialize the crypto algorithm using a cryptographic key.
                //
                crypto.Key = key.GetBytes(crypto.KeySize / 8);

                //
                // Create the encryptor.
                //
                ICryptoTransform encryptor = crypto.CreateEncryptor(crypto.Key,
                                                                    crypto.IV);

                //
                // Create a streams used to encrypt the data stream.
                //
                using (var memoryStrean = new MemoryStream())
                {
                    //
                    // Save the size of the initialization vector.
                    //
                    memoryStrean.Write(BitConverter.GetBytes(crypto.IV.Length),
                                       0,
                                       4);

                    //
                    // Save the initialization vector to the stream.
                    //
                    memoryStrean.Write(crypto.IV, 0, crypto.IV.Length);

                    //
                    // Create a CryptoStream object used to
                    // encrypt data in the target stream.
                    //
                    using (var cryptoStream = new CryptoStream(memoryStrean,
                                                               encryptor,
                                                               CryptoStreamMode.Write))
                    {
                        //
                        // Create a StreamWriter object to write
                        // plain text into the crypto stream.
                        //
                        using (var streamWriter = new StreamWriter(cryptoStream))
                        {
                            //
                            // Encrypt the plain text.
                            // Disposing the writer will
                            // flush the crypto stream.
                            //
                            streamWriter.Write(plainText);
                        }
                    }

                    //
                    // Convert the binary data to a base64 string.
                    //
                    result = Convert.ToBase64String(memoryStrean.ToArray());
                }
            }
            finally
            {
                //
                // Clear resources.
                //
                crypto?.Clear();
            }

            return result;
        }
        /// <summary>
        /// Reverses Encrypt. It reads the length-prefixed IV from the decoded bytes and decrypts
        /// the rest with a key derived from the same CryptoFields values. Input that is not valid
        /// base64 throws FormatException from Convert.FromBase64String.
        /// </summary>
        public static string Decrypt(string cipherText)
        {
            //
            // Check arguments.
            // 
            if (String.IsNullOrEmpty(cipherText))
            {
                // Empty input is rejected like null.
                throw new ArgumentNullException("cipherText");
            }

            //
            // Declare the AES object
            // used to decrypt the data.
            //
            AesCryptoServiceProvider crypto = null;

            string decipheredResult = null;

            try
            {
                //
                // Generate the key from a plaintext key material.
                //
                var key = new Rfc2898DeriveBytes(CryptoFields.PassPhrase,
                                                 Encoding.ASCII.GetBytes(CryptoFields.SaltValue));
                
                //
                // Create the memory stream to handle the input.
                //
                using (var memoryStrean = new MemoryStream(Convert.FromBase64String(cipherText)))
                {
                    //
                    // Create new AES crypto object.
                    //
                    crypto = new AesCryptoServiceProvider();
 
                    //
                    // Initialize the crypto algorithm using a cryptographic key and
                    // the initialization vector (IV) stored in the input.
                    //
                    crypto.Key = key.GetBytes(crypto.KeySize / 8);
                    // This must run before the decryptor is created and before the CryptoStream
                    // wraps the stream. Reading the IV leaves the stream at the first ciphertext
                    // byte.
                    crypto.IV = ReadByteArray(memoryStrean);

                    //
                    // Create a decrytor to perform the stream transform.
                    //
                    ICryptoTransform decryptor = crypto.CreateDecryptor(crypto.Key,
                                                                        crypto.IV);

                    //
                    // Create the stream that will do
                    // the actual decrypting
                    //
                    using (var cryptoStreamDecr = new CryptoStream(memoryStrean,
                                                                   decryptor,
                                                                   CryptoStreamMode.Read))
                    {
                        //
                        // Create a decrypted text stream to 
                        // hold the decrypted data
                        //
                        using (var srDecrypted = new StreamReader(cryptoStreamDecr))
                        {
                            //
                            // Read the data out as plain text.
                            //
                            decipheredResult = srDecrypted.ReadToEnd();
                        }
                    }
                }
            }
            finally
            {
                //
                // Clear resources.
                //
                crypto?.Clear();
            }

            return decipheredResult;
        }

        
        // Recovers a consecutive sequence of bytes from the specified stream
        // by treatingthe first 4 bytes as an int that contains the length of the remainder of the data.
        private static byte[] ReadByteArray(Stream s)
        {
            // The prefix is read with BitConverter, as Encrypt wrote it, so both sides use the
            // same byte order.
            var rawLength = new byte[sizeof(int)];
            if (s.Read(rawLength, 0, rawLength.Length) != rawLength.Length)
            {
                throw new SystemException("Stream did not contain properly formatted byte array");
            }

            // The length comes from the data itself. A negative value throws when the array is
            // allocated.
            var buffer = new byte[BitConverter.ToInt32(rawLength, 0)];
            // Fewer bytes than declared means the input ended before the IV did.
            if (s.Read(buffer, 0, buffer.Length) != buffer.Length)
            {
                throw new SystemException("Did not read byte array properly");
            }

            return buffer;
        }
    }
}
