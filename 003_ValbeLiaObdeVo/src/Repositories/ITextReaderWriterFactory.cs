using System.IO;

namespace ValbeLia.ObdeVo.Repositories
{
    /// <summary>
    /// Creates the writers and readers of the text files of a repository.
    /// </summary>
    public interface ITextReaderWriterFactory
    {
        TextWriter CreateTextWriter(string pathName);

        TextReader CreateTextReader(string pathName);
    }
}
