/*
 * Checks ZipHelper's round trip: a dictionary of file names to bytes, written by CreateZipFile,
 * comes back from UnzipFile with or without a password, and a wrong password raises Ionic.Zip's
 * BadPasswordException. Each test instance writes to its own temp path, deleted in Dispose.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using ConfigBase.Helpers;
using Ionic.Zip;
using Xunit;

namespace Tests.ConfigBase
{
    public class ZipHelperTests : IDisposable
    {
        private readonly string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".zip");

        public void Dispose()
        {
            File.Delete(this.path);
        }

        [Theory]
        [InlineData(null)]
        [InlineData("secret")]
        public void FilesComeBackWithTheSamePassword(string password)
        {
            // A null content is written as an entry that reads back as empty.
            var files = new Dictionary<string, byte[]> { { "DevSettings.xml", Encoding.UTF8.GetBytes("<a/>") }, { "LanguageSetting.1033", null } };

            ZipHelper.CreateZipFile(this.path, files, password);
            var back = ZipHelper.UnzipFile(this.path, password);

            Assert.Equal("<a/>", Encoding.UTF8.GetString(back["DevSettings.xml"]));
            Assert.Empty(back["LanguageSetting.1033"]);
        }

        [Fact]
        public void WrongPasswordFails()
        {
            ZipHelper.CreateZipFile(this.path, new Dictionary<string, byte[]> { { "a.txt", new byte[] { 1, 2, 3 } } }, "secret");

            Assert.Throws<BadPasswordException>(() => ZipHelper.UnzipFile(this.path, "wrong"));
        }
    }
}
