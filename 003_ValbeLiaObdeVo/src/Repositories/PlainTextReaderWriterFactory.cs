/*
 * Unencrypted counterpart of the crypto factory that opens files directly as text readers and
 * writers, with writes overwriting the file.
 */
using System.IO;

namespace ValbeLia.ObdeVo.Repositories
{
    public class PlainTextReaderWriterFactory : ITextReaderWriterFactory
    {
        public TextWriter CreateTextWriter(string pathName)
        {
            return new StreamWriter(pathName, false);
        }

        public TextReader CreateTextReader(string pathName)
        {
            return new StreamReader(pathName);
        }
    }
}
