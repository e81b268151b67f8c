/*
 * Tests both text reader/writer factories on temporary files. The crypto factory's writer stores
 * text that its own reader gives back unchanged, while the raw file, read as text, no longer
 * contains the plain words. For an empty or null path the crypto factory returns null, where the
 * plain factory throws ArgumentException.
 */
using System;
using System.IO;
using ValbeLia.ObdeVo.Repositories;
using Xunit;

namespace Tests.ObdeVo
{
    public class TextReaderWriterFactoryTests
    {
        [Fact]
        public void EncryptedFileGivesTheTextBackAndIsNotPlainOnDisk()
        {
            const string text = "Patient Ågren, 12 dB HL";
            var path = Path.GetTempFileName();
            var factory = new CryptoTextReaderWriterFactory();

            var writer = factory.CreateTextWriter(path);
            writer.Write(text);
            // The writer is closed before the file is read, so all the written text has reached
            // the disk.
            writer.Close();

            Assert.DoesNotContain("Patient", File.ReadAllText(path));
            using (var reader = factory.CreateTextReader(path))
            {
                Assert.Equal(text, reader.ReadToEnd());
            }
            File.Delete(path);
        }

        [Fact]
        public void EmptyPathGivesNoCryptoWriterAndNoPlainWriter()
        {
            var crypto = new CryptoTextReaderWriterFactory();
            Assert.Null(crypto.CreateTextWriter(""));
            Assert.Null(crypto.CreateTextReader(null));

            var plain = new PlainTextReaderWriterFactory();
            Assert.Throws<ArgumentException>(() => plain.CreateTextWriter(""));
            Assert.Throws<ArgumentException>(() => plain.CreateTextReader(""));
        }
    }
}
