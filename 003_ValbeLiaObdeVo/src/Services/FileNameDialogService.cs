/*
 * Base for file dialog services. It holds the settings a caller fills in before a subclass's
 * ShowDialog opens the real dialog and writes the chosen path back to FileName. FileName,
 * DefaultExt and Filter never hold null, because the constructor and their setters turn null into
 * an empty string; InitialDirectory and FilterIndex are stored as given.
 */
using System;
using System.Runtime.Serialization;

namespace ValbeLia.ObdeVo.Services
{
    public abstract class FileNameDialogService : IFileNameDialogService
    {
        private string fileName;
        private string defaultExt;
        private string filter;
        private int filterIndex;
        private string initialDirectory;

        public abstract bool ShowDialog();

        protected FileNameDialogService()
        {
            fileName = String.Empty;
            defaultExt = String.Empty;
            filter = String.Empty;
            FilterIndex = 0;
            initialDirectory = String.Empty;
        }

        public string FileName
        {
            get { return fileName; }
            set { fileName = value ?? String.Empty; }
        }

        public string DefaultExt
        {
            get { return defaultExt; }
            set { defaultExt = value ?? String.Empty; }
        }

        public string Filter
        {
            get { return filter; }
            set { filter = value ?? String.Empty; }
        }

        public int FilterIndex
        {
            get { return filterIndex; }
            set { filterIndex = value; }
        }

        public string InitialDirectory
        {
            get { return initialDirectory; }
            set { initialDirectory = value; }
        }

        /// <summary>
        /// No implementation needed, but building unit tests is simpler with.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Throws on every call, so instances cannot be serialized through this method.
            throw new NotSupportedException();
        }
    }
}
