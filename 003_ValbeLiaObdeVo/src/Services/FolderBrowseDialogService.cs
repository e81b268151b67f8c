/*
 * Base for folder picker services. It holds the starting folder and description text that a
 * subclass's ShowDialog passes to the real dialog, and the chosen folder comes back in FolderPath.
 */
using System;
using System.Runtime.Serialization;

namespace ValbeLia.ObdeVo.Services
{
    public abstract class FolderBrowseDialogService : IFolderBrowseDialogService
    {
        private string folderPath;
        private string description;

        protected FolderBrowseDialogService()
        {
            // Description is not set here, so it stays null until assigned; both setters turn null
            // into an empty string.
            folderPath = string.Empty;
        }

        public string FolderPath
        {
            get { return folderPath; }
            set { folderPath = value ?? String.Empty; }
        }

        public string Description
        {
            get { return description; }
            set { description = value ?? String.Empty; }
        }

        public abstract bool ShowDialog();

        /// <summary>
        /// No implementation needed, but building unit tests is simpler with.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            throw new NotSupportedException();
        }
    }
}
