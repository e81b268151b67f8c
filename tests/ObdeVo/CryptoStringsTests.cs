/*
 * Checks CryptoStrings: encrypting gives a different string that hides the words and decrypts back
 * exactly, non-ASCII characters included, while empty input to Encrypt and null to Decrypt throw
 * ArgumentNullException.
 */
using System;
using ValbeLia.ObdeVo.Repositories;
using Xunit;

namespace Tests.ObdeVo
{
    public class CryptoStringsTests
    {
        [Fact]
        public void EncryptThenDecryptGivesTheTextBack()
        {
            const string text = "Patient Ågren, 12 dB HL";

            var cipher = CryptoStrings.Encrypt(text);

            Assert.NotEqual(text, cipher);
            Assert.DoesNotContain("Patient", cipher);
            Assert.Equal(text, CryptoStrings.Decrypt(cipher));
        }

        [Fact]
        public void EmptyTextIsRefused()
        {
            Assert.Throws<ArgumentNullException>(() => CryptoStrings.Encrypt(""));
            Assert.Throws<ArgumentNullException>(() => CryptoStrings.Decrypt(null));
        }
    }
}
